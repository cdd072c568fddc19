using System;
using System.Text;

namespace WebUti
{
    /// <summary>
    /// SpellUtil 汉字转拼音：小写字母、无声调、音节直接相连（如“郑州”→“zhengzhou”）
    /// 按 GB2312 编码查表：一级汉字按拼音排序，记录每个音节所占字数；二级汉字按部首排序，逐字记录音节序号
    /// </summary>
    public class SpellUtil
    {
        /// <summary>
        /// 音节表：前 397 个依 GB2312 一级汉字顺序排列，其后为只在二级汉字中出现的音节
        /// </summary>
        private const string SyllableList =
            "a ai an ang ao ba bai ban bang bao bei ben beng bi bian biao bie bin bing bo bu ca cai can cang " +
            "cao ce ceng cha chai chan chang chao che chen cheng chi chong chou chu chuai chuan chuang chui " +
            "chun chuo ci cong cou cu cuan cui cun cuo da dai dan dang dao de deng di dian diao die ding diu " +
            "dong dou du duan dui dun duo e en er fa fan fang fei fen feng fo fou fu ga gai gan gang gao ge " +
            "gei gen geng gong gou gu gua guai guan guang gui gun guo ha hai han hang hao he hei hen heng " +
            "hong hou hu hua huai huan huang hui hun huo ji jia jian jiang jiao jie jin jing jiong jiu ju " +
            "juan jue jun ka kai kan kang kao ke ken keng kong kou ku kua kuai kuan kuang kui kun kuo la lai " +
            "lan lang lao le lei leng li lia lian liang liao lie lin ling liu long lou lu lv luan lue lun " +
            "luo ma mai man mang mao me mei men meng mi mian miao mie min ming miu mo mou mu na nai nan nang " +
            "nao ne nei nen neng ni nian niang niao nie nin ning niu nong nu nv nuan nue nuo o ou pa pai pan " +
            "pang pao pei pen peng pi pian piao pie pin ping po pou pu qi qia qian qiang qiao qie qin qing " +
            "qiong qiu qu quan que qun ran rang rao re ren reng ri rong rou ru ruan rui run ruo sa sai san " +
            "sang sao se sen seng sha shai shan shang shao she shen sheng shi shou shu shua shuai shuan " +
            "shuang shui shun shuo si song sou su suan sui sun suo ta tai tan tang tao te teng ti tian tiao " +
            "tie ting tong tou tu tuan tui tun tuo wa wai wan wang wei wen weng wo wu xi xia xian xiang xiao " +
            "xie xin xing xiong xiu xu xuan xue xun ya yan yang yao ye yi yin ying yo yong you yu yuan yue " +
            "yun za zai zan zang zao ze zei zen zeng zha zhai zhan zhang zhao zhe zhen zheng zhi zhong zhou " +
            "zhu zhua zhuai zhuan zhuang zhui zhun zhuo zi zong zou zu zuan zui zun zuo cen ei n nou";

        /// <summary>
        /// 一级汉字（0xB0A1 起）每个音节依次所占的字数，字符值减 35
        /// </summary>
        private const string Level1Counts =
            "%0,&,5+2/42');/''),6.$.*(((%.&-0,)-23(/3$*)(*%/)$'&+&))/2(/&*63,*,$-+1)',/0$++4./22$$P%).,-4$%*2,5)&" +
            ".&3&)$*6&,5%'(,*5,(118)-X4K0?>7<%4<*-.'()*'2'%''*('%+.''*&2*,%.&E$1.0(/1.,)71)%*/,),)/$3&+1,+%))$4&2" +
            "*(&$($%$$.*%%*$)''&$$%'$*))+(*,%14''%(,+$2G&9+2(.0%+0.+%'(&%-%$-&-%&%%&''&'&$$,%3+./3.R-D%'%&'''3+'/" +
            "&.&+,,50.$'2+(&-0'.%)&.*%4-D-&,@F0=758-2*,6-)13D422X35$27P7-/&*'&1'$$'1)42--32N.1=%$)*)%.2*'+%'%+";

        /// <summary>
        /// 二级汉字（0xD8A1 - 0xF7FE，共 3008 字）每字的音节序号，9 位一组连续排列，Base64 编码
        /// </summary>
        private const string Level2Data =
            "E58pZXaUOdJdEZbZhKM9ldgNoVdrt6HtSsCZspaml9PjJYJ8eS+BUTMNujY1raIlFerZPd5mTIOtxisg6r9IQaUMyLTh8jFFSzrR" +
            "D2PdfQlGghBuqhhxbY8EsrprVDpYfDCNvrXRVkr5gnlCaJ9PhMsiVRl9r85DqAbLGE1bUj7Ulld1jeRSekNcWEkC0pQNm5kSSGKN" +
            "bqJ8o+GV0zCLeElMQZ+QCFnlXHE8oMbemIs4yHtMrJyNAeTIJeJyKpVlcontbCZnXNRWLwCVhWiiCR0VNOlK+vbDraBOUYcCGZph" +
            "Nw9uz8r6YURiPh5jhgft5PVWexaTGOw+Eo9ljgeloiP1YrxKstXAQ9wrqYo5lceX13P1weyIrd0ESBQRVpb0QYHH2MBVTK96auHF" +
            "bpo54TNMNb6TC4pZPCTpBVeHsxPt6vqWe53tCksJaphVdMyraHrdgurvjGHVZSE53Wz8jRuLa9q1RlVRRFgeg5D8oBwLfYLJRNkB" +
            "8sZuo9LLd4TDpr6keQHLCtHyvEIkoTRY4ErRAIaLjEZZhXsAjjxorKps16AVfdLSdE+iQ3ShAsCjOZbsy3sanElSdNfDKAZJFeh8" +
            "or6eVPKtbtBQPikJSGdN6hdOD4vfFLejyjAOvqTr7FLDsVoFY6GgD5EhVVbUsC5sL6YUaek3gQNFyGnh5vs7exVglTfp5rLDPiAE" +
            "p/WlTrJdQS2lxyviMBsepVkJS7sikn1OKstsg9jhkT9hFiDeVMlKCZLyAsgD86sp3BpVnw4GdbQw5P1FsJhNbzKUEp9HDyLeSZph" +
            "KBLhnaucVXPt4j0JYpLBVJNp8UgIP0nT9hssrXpEpimGKqfiTqyoPNZRELxR8XpOeRyqJyo9fpMqBptmMJrNOLSkPb8OJOaq+L9f" +
            "TCmG1fplsctkVBWLEfXk/ERVcYEQKAtNfWCJnFeALIPhjAyGeCpehkIFyrT4soCq4STNmkBLFB+k90b0RWlhvRru9RV+LGRYO7pq" +
            "eEPeJZdfmo3jwUEh8SY6UNyrVdKtLr43UhKBoKND4sFpRRWMKrIbXJLMskoTB8jh5Gypr9QBouMp5qtfcSWJJ8YK+uTZLrGWokUB" +
            "epdyl9tpmMPhStzeYCqwF2mh0GcWsQ4CZBT6kkIoIA2ZSkTKBsaZQsqsAkQKuSjfPL4AkrIqPapuEUvLYAx5tIABAMvNU8EjmUQZ" +
            "dbysIMlQ9XzoRCoeIoQDffCvDY8NqCRFfh7phIVPbLo5+ZSzOirsllfNlO9HvTmmYmtxoo9KW91KpOPjyejyflapwExqeAp0R5DP" +
            "tVG5gXLCr5DQFZvKgTsprZhqBoSSIg9dolqo9lGquwq7jspPl1VQ8CNfHwkJ4xrNcOadpgfPFdvSAfkYfr7ARlWrYtFNcpQg6Wj8" +
            "uBqHUllp1gllfNC0aMbGK+Ogco9HXbMuqDRCoqNZO4pPcusF6j0zoNMgllElfp4Tsp6DkqYtVQUQwDLdNLMzlqtPoQCsoNLwEQQe" +
            "qKqsNSHQ0D1LvTgEtLRYfFUpBzYOgndA2rmMaJVEFfr88rYaRdZR9oBUpeiZTVfm79e9TKAfowmOgztCZJSjwT2BsreljQb2EonV" +
            "S9nB5kdbo5yYSNmCwTSFT9lD9MpB6JT8fxunD+Nb1cb1krylAcKVmY6/JC+MIOpBso6hLEgVqvrkooSrXK0q7joRyYSDO9HVJ9vF" +
            "gPN9PlWPM0rJ/Vh0rMJldLTtHwiHxoIpi7O99eVMlJFwjpX5YKAvjhkV8jqNbX6AlR4qznP1XpS7rb4R8bXFheKkhMwPQNqpVmbk" +
            "YZ4sNQTwZOi0O6mvtfV9XLEglEYjU8DydlqkHAeU0JeINNuENdRsNnKJtAq/Mw5X1kETXej0paoeh3Px+FtapaEt1fJh9QY3ObkC" +
            "ikfdQm7/TNHO6vFJ4fdNAhgmCspyqQ1RYEtTh8PM/vSOvR8JQXpiGDyDbS+KoNsohk5QrdLsoNQWFMzYssoG18jD3rUCkCxQDtDi" +
            "kd1Dp0vHtHJSDB6BD4NDzaAlmndLMDFdIBdokUlberrD6iutMjANai1khWKxVbWFQKIBNslBVw9fbQ3qB1dSkeSPwQXvVLAisjAP" +
            "F4ePlPlFlvhboqYtDpkBYqJVvhVE43ShsP5eqE3VbyKEZM5Jj6sftFwqPp83YB5lAOMGCYSCvEJLSkr5+CLrW6iY0SqKouJ/ej2O" +
            "+Jrp8FNqsZBPlHCNIRCPVo+G7vYR9Jhfq1aNldWlMPKmeVheR0TVbF9FESGXNls1NZgBmaCPFhGYvq91eIXfivBtrpFHtE0pYPeQ" +
            "cWqkdLArsLPwnEYvqBPcN9ZN6u6tQruV9NqFkvVCvSrMA9UhJEaOUFagV6vBleU7MSFOpxMyBWKHAVWJxhKqIwsvVYnKJFel2Wgr" +
            "U5oPw9Q2HjjKuSmTx8dqGfZGFYiWAcQ1XXdhvBQmEuqJaGZak4Rg99qKCeryE8zvp0LFnfNCRD2fCvxdMQ1mUVbVQTDlkAjFGMZn" +
            "FoUzrHB8CNfghKMKPV96r94OikrsevT9V93aVGFuFGCvVVHPz1Pp8PiMHhXP1scCrCgMuLpeJWThYNsyLVuqVoQhuta5sofaLyEd" +
            "eEFbPIUNZmq6ZALDoNZrtMZYLjyYr96wpXQV4Tr7Pg4KoePlMHtlMCCfh+P7tXJhpZhPiGPzqRz3hwGLYGXLHGZ+iEgD6veL8dg6" +
            "pwpIdasCPtDxEiAIpAslmNFnpUHPCDhUxL+DZFdeitIaKV59jl8xhivD8vSDMpDraWhxqdV4X1BWg1ctFaiDrZQsuGIJ+GDKX9DJ" +
            "UgEdhLawCM2vQoMK9iUYUyqstMr8WqUbB8OQ0qB4PkBgMJ0KB8T1lcy5uiDaKsr9co5IeseOl9q8xr1cpZrXggrZ0stHIwJq4OoC" +
            "sW8ZtFfspOltORAyB46q1MUh0Qh0KEelFOvT8OhVxi+vQuvE5eQepmEpkBmsyI59PLbZ9cwr+ejCmryI65XhZstlG1YYB8LA5PYh" +
            "JFawgOKRNAKkVtyng9TlCKtTXFNe1zIbMLdKeRHBRBERFQI9q4Ou5niL5fhIHh/Cq9CaMvRVKtWX6TJDAHEds1fluFEjGTp+Hsvr" +
            "TRlrphcqTK5R7DdYjRiqMM7Br9nBOvEbos/KpZMKkrbpTykPlxNxkQ6CK1fd92VE+FMYXgdbYUmKGA70J6Nnp7AtlvJhR7vCgTs7" +
            "HmQ+k8eq8wBrRdJJRygJlkEZ9ZleHI/sCLvpBIR1fppiw/vMTEszAUJUCdmqRuKkLRKGqyViLPyffCGAD1bwLHaPTRhPbmQ8ywr3" +
            "RcoJQclR3AKuepQXbFLaHZCsr59CIPma3WljxFXHoeRDxV5HTzxGT1Hh7wlfDgPvccGt6BuFYsgWB8KqfR8EvB8ibSKsBMyANtMd" +
            "5AOljQtmBN4MJDV78EkoJl6MVVWITUhhstOm9LYACBQsOhKFy7pddP1hu6sVCAQtlOivMjNIKBUkYUlkLCPHFyct9q59rVfvSgpY" +
            "1p0WvpQMNHstlHCcr5zDquPsSEjFA58PAPWlhuatsAmA6dr4+dI+flflNMfWDB1dnJER9lrKGstfDjIgiCXbjHLzLaQUwjUx+B4n" +
            "m4NQxJGwKBKwByeEl3esJcbpqyJGiCUWFEEoPagmbgVx/yDFIBBHCra5iTIEmRreRsQJusKPNZKwDVW8RNsJdp0ej7PgdPJbXpVd" +
            "MLpxtQJfIlgEhrMJuUlkgFyfarEdkfR9Zl6lD8nabeSArjGjl3jVLUgnKr1fLypllKBoNFfdM5ftFT69FkHZRVTKPKsqstkVz7By" +
            "5fAEW64Wtmpgkmbkjx4DLrmdMp97usiXLoPLjjB7XoeUzBUhFfhUsL5psevtlPhFPh+u2FOj6d42jtuMCklE5PoOEiTBtOrb9vNo" +
            "jxZcMaqD5tz3vsNelCBo4SVmqF4TJ4OZgKCkBoklbBIivIxmH1rHgTTt8stlEtMarbFMYr4NvYHJ5bV99t1MjVHXsfDIlXr4ah9f" +
            "cWBo9esvQMzplOXwFUk5pmFC6qw0QOdrF1WhD7P5dPlfVdMvpQPzqN1fX16eTyro6Kr8QqGVOFtbKu5/jxBLF8r5hGNCpzDvVbi4" +
            "jnyiTTmOk3qxqmagCiApiGUlZjw1JD6rAxCAJmB+Kr1vRVjCkoR9CcxTL2BtOpx8QCnPgtOwkvQ+Cd6PxAFF7QxJGrqhDVW7yE6I" +
            "eJOGN9VQeVOJqN6H7FqrFdJ0REZMOFL8rvWFfKDsqkpE7PjmKEWsABpy2ESGBM5wqQsotpS/s1CwUuQ6GWj8Ez6WNLtbGAisBVSs" +
            "hPAruaSvlZVOcxMyBo5MPiAp9ZLykUx+j05M8WO58fKrw5QTQfMLRaQ/j2FKJAJT7Kp4B0SAjymBkrqhB9YW7CsZmjGLUg2rg2ey" +
            "3PyGhBgBSBnqUMI9OZbR4NVzzS4RIq7AtbU9Qowkp9bnU0sYPTS5gE5PmFqr9QoRO6pYp5Xx8RN9XzyAkbVQ3E9kptffhFUj5C4C" +
            "KNkpdbpj7Ndy";

        private static readonly Encoding Gb2312 = Encoding.GetEncoding(936);
        private static readonly string[] Syllables = SyllableList.Split(' ');
        private static readonly short[] CodeMap = BuildCodeMap();

        /// <summary>
        /// 建立 GB2312 汉字区（0xB0A1 - 0xF7FE，72 区 x 94 位）到音节序号的对照表，-1 表示无字
        /// </summary>
        private static short[] BuildCodeMap()
        {
            short[] map = new short[72 * 94];
            for (int i = 0; i < map.Length; i++) { map[i] = -1; }
            int pos = 0;
            for (int s = 0; s < Level1Counts.Length; s++)
            {
                for (int n = Level1Counts[s] - 35; n > 0; n--) { map[pos++] = (short)s; }
            }
            byte[] data = System.Convert.FromBase64String(Level2Data);
            for (int i = 0; i < 3008; i++)
            {
                int bit = i * 9;
                int word = (data[bit >> 3] << 8) | data[(bit >> 3) + 1];
                map[40 * 94 + i] = (short)((word >> (7 - (bit & 7))) & 0x1FF);
            }
            return map;
        }

        /// <summary>
        /// 汉字转拼音（小写，无声调，无分隔）；英文字母转小写、数字保留，其余字符忽略
        /// 若没有可转换的字符，返回原串首字符，保证非空输入得到非空结果
        /// </summary>
        public static string Convert(string s)
        {
            if (string.IsNullOrEmpty(s)) { return ""; }
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c)) { sb.Append(char.ToLowerInvariant(c)); }
                    continue;
                }
                byte[] code = Gb2312.GetBytes(c.ToString());
                if (code.Length != 2) { continue; }
                int row = code[0] - 0xB0, col = code[1] - 0xA1;
                if (row < 0 || row >= 72 || col < 0 || col >= 94) { continue; }
                int k = CodeMap[row * 94 + col];
                if (k >= 0) { sb.Append(Syllables[k]); }
            }
            return sb.Length > 0 ? sb.ToString() : s.Substring(0, 1);
        }
    }
}
