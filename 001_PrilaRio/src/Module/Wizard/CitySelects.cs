/*
 * Produces the city chooser page. Initialize loads active provinces and cities in one batch,
 * builds province options and reads cities.tpl, filling its shared placeholders. With a build
 * action it writes two static city list files, by letter and by province, and may build city home
 * pages. Otherwise it writes the letter view to the response. Page_Load runs AjaxSubmit_Click
 * first; when the form fields are posted, that answers with "name|spell" through Terminator. The
 * list and script helpers all read m_Area_City, m_Area_Province and m_Host, so Initialize must
 * have filled them before they are called.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using WebUti;
namespace PrilaRio.Module.Wizard {
    public class CitySelects:WebPageBaseClass {
        /// <summary>
        /// AjaxSubmit_Click returns at once unless both dftSpell and dftName are posted, so an
        /// ordinary request falls through to the base Page_Load.
        /// </summary>
        protected override void Page_Load(Object sender,EventArgs e) { AjaxSubmit_Click();base.Page_Load(sender,e); }
        internal override void Startup() { }
        public String BuildMode { get; set; }
        /// <summary>
        /// Initialize only ever sets this to true, for the two build actions. A true value assigned
        /// beforehand therefore stays true.
        /// </summary>
        public Boolean StaticMode { get { return m_StaticMode; } set { m_StaticMode=value; } }
        internal override void Initialize() {
            //输出按省份查看和按字母查看的静态页面
            //(输出仅扫描数据库，不受比较表限制)
            if(String.IsNullOrEmpty(Action))Action=Request.QueryString["act"];
            if(Action!=null && (Action=="Build-Cities" || "Build-Cities-FormHoemPage"==Action))m_StaticMode=true;

            //获取域名
            m_Host=o.URI.Host.ToLower().Replace("www","");

            //取得省份列表和城市列表结果集
            DataTableCollection dat=SqlDatabase.GetDataSet("SELECT provinceid,provincename FROM [Area_Province] WHERE state=1;SELECT provinceid,cityid,cityname,spell,foreColor FROM [Area_City] WHERE state=1").Tables;
            m_Area_Province=dat[0];//省份结果集
            m_Area_City=dat[1];                 //城市列表结果集

            //取得省份下拉菜单
            DataRowCollection dr=m_Area_Province.Rows; int c=dr.Count; m_ProvinceOptions=new String[c];
            // Each option's value is the province id and its text is the name, both written
            // unencoded.
            for(Int32 i=0;i<c;i++)m_ProvinceOptions[i]="<option value=\""+dr[i][0]+"\">"+dr[i][1]+"</option>";

            //"/tpls/cities.tpl"文件内容
            String cityTplsCache=FileUtil.ReadFileToEnd("/tpls/cities.tpl");
            //附带变量[@Host]得实现
            cityTplsCache=cityTplsCache.Replace("[@Host]",m_Host);
            //附带变量[@ICP]的实现
            cityTplsCache=cityTplsCache.Replace("[@ICP]","豫ICP备: 11009500");
            //附带变量[@CityJavaScript]的实现
            cityTplsCache=cityTplsCache.Replace("[@CityJavaScript]",GetCityJavaScript());
            //附带变量[@ProvinceOptions]的实现
            cityTplsCache=cityTplsCache.Replace("[@ProvinceOptions]",String.Join("",m_ProvinceOptions));
            // Strings are immutable, so the replacements inside each CreateHtmlOfCities call leave
            // this cityTplsCache untouched. Each call therefore starts from the same unfilled
            // `[@ViewMode]` and `[@AreaList]` tokens.
            if(m_StaticMode) {
                //输出按字母查看
                CreateHtmlOfCities(cityTplsCache,GetAreaByAlphabet(),"按省份查看");
                //输出按省份查看
                CreateHtmlOfCities(cityTplsCache,GetAreaByProvince(),"按字母查看");
                //输出各城市静态首页
                if("Build-Cities-FormHoemPage"==Action)PrilaRio.Components.PageWriter.BuildHomePage(m_Area_City);
                // After "Build-Cities", a small page is written that links to the generated files.
                if("Build-Cities"==Action) {
                    Response.Write("<html><head></head><body>");
                    Response.Write("<dl>");
                    Response.Write("<dt>Build Succeeded</dt>");
                    Response.Write("<dd><a href=\"/wizard/cities.html\">cities.html</a></dd>");
                    Response.Write("<dd><a href=\"/wizard/cities_province.html\">cities_province.html</a></dd>");
                    Response.Write("<dd><a href=\"/wizard/cities.aspx\">cities.aspx</a></dd>");
                    Response.Write("</dl>");
                    Response.Write("</body></html>");
                }
            } else {
                // The dynamic view always shows the letter list, with a link to the static
                // province page.
                cityTplsCache=cityTplsCache.Replace("[@ViewMode]","<a href=\"/wizard/cities_province.html\">按省份查看</a>");
                cityTplsCache=cityTplsCache.Replace("[@ViewModeTitle]","按字母");
                cityTplsCache=cityTplsCache.Replace("[@AreaList]",GetAreaByAlphabet());
                Response.Write(cityTplsCache);
            }
        }
        private String m_Host;
        private DataTable m_Area_City;
        private DataTable m_Area_Province;
        private String m_ViewModeTitle;
        private String[] m_ProvinceOptions;
        private Boolean m_StaticMode;
        /// <summary>
        /// Chooses the output file and the link to the other view from viewModeTitle and Action.
        /// "Build-Cities" writes under /wizard/; any other action writes /default.html and
        /// /province.html at the root. For example, "按省份查看" with "Build-Cities" writes
        /// /wizard/cities.html, linking to /wizard/cities_province.html. Only the two titles
        /// Initialize passes select a path; any other title leaves both paths null.
        /// </summary>
        public void CreateHtmlOfCities(String cityTplsCache,String areaList,String viewModeTitle) {
            String relativeSourcePath=null;
            String htmlFilePath=null;
            if(viewModeTitle=="按省份查看") {
                m_ViewModeTitle="按字母";
                if("Build-Cities"==Action) {
                    htmlFilePath="/wizard/cities.html";
                    relativeSourcePath="/wizard/cities_province.html";
                } else {
                    htmlFilePath="/default.html";
                    relativeSourcePath="/province.html";
                }
            } else if(viewModeTitle=="按字母查看") {
                m_ViewModeTitle="按省份";
                if("Build-Cities"==Action) {
                    htmlFilePath="/wizard/cities_province.html";
                    relativeSourcePath="/wizard/cities.html";
                } else {
                    htmlFilePath="/province.html";
                    relativeSourcePath="/default.html";
                }
            }
            // m_ViewModeTitle only carries the chosen title from the branches above to this
            // replacement.
            cityTplsCache=cityTplsCache.Replace("[@ViewModeTitle]",m_ViewModeTitle);
            cityTplsCache=cityTplsCache.Replace("[@ViewMode]","<a href=\""+relativeSourcePath+"\">"+viewModeTitle+"</a>");
            //替换新的适应内容
            cityTplsCache=cityTplsCache.Replace("[@AreaList]",areaList);
            //输出城市列表静态页面
            FileUtil.CreateFile(cityTplsCache,htmlFilePath);
        }
        protected override void AjaxSubmit_Click() {
            String spell=Request.Form["dftSpell"];
            if(String.IsNullOrEmpty(spell))return;
            String name=Request.Form["dftName"];
            if(String.IsNullOrEmpty(name))return;
            try {
                // The visitor's region text is compared with each active city name. If none
                // matches, the posted name and spell are returned unchanged.
                String region=IPQuery.GetIPRegionAddress();
                DataRowCollection dr=SqlDatabase.GetDataSet("SELECT cityname,spell FROM [Area_City] WHERE state=1").Tables[0].Rows;
                Int32 c=dr.Count;
                String cityname=name;
                for(Int32 i=0;i<c;i++) {
                    cityname=dr[i][0].ToString().Trim();
                    // The city name is used as a regular expression and may match anywhere in the
                    // region text. The first match in table order wins.
                    if(Regex.IsMatch(region,cityname)) {
                        name=cityname;
                        spell=dr[i][1].ToString();
                        break;
                    }
                }
                WebUti.MessageUtil.Terminator(name+"|"+spell);
            }catch(ThreadAbortException) {
            }catch(Exception ex) {
                WebUti.MessageUtil.Terminator(ex.ToString());
            }
        }
        //根据字母来呈现全部城市列表
        public String GetAreaByAlphabet() {
            String[] alphabet=new String[] {"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"};
            Int32 alphabetLength=alphabet.Length;        //26个字母
            String[] eachLetterList=new String[alphabetLength];
            String eachLetterCity=null;                  //每个字母下包含的城市链接
            for(Int32 i=0;i<alphabetLength;i++) {//26个字母分别获得对于他们的城市链接
                eachLetterCity=GetCityByAlphabet(alphabet[i]);
                if(eachLetterCity=="")continue;//如果字母下没有城市链接则跳出本次循环
                eachLetterList[i]="<dl><dt>"+alphabet[i]+".</dt><dd>"+eachLetterCity+"</dd></dl>";
            }
            return String.Join("",eachLetterList);
        }
        //获取每个字母下的城市
        protected String GetCityByAlphabet(String alphabet) {
            DataRowCollection dr=m_Area_City.Rows;
            Int32 c=dr.Count;
            String[] cityList=new String[c];
            Int32 cityid; String cityname;String spell;String color;
            for(Int32 j=0;j<c;j++) {
                spell=dr[j][3].ToString();
                // Matches the first letter of spell case-insensitively. Rows that do not match
                // leave null entries that join as empty.
                if(!spell.ToLower().StartsWith(alphabet.ToLower()))continue;
                cityid=(Int32)dr[j][1];
                cityname=dr[j][2].ToString();
                color=dr[j][4].ToString();
                // An empty foreColor yields null, which concatenates as nothing, so no style
                // attribute is emitted.
                color=(""!=color)?" style=\"color:"+color+";\"":null;
                cityList[j]="<a href=\"http://"+spell+m_Host+"\""+color+">"+cityname+"</a>";
            }
            return String.Join("",cityList);
        }
        //根据省份来呈现全部城市列表
        public String GetAreaByProvince() {
            DataRowCollection dr=m_Area_Province.Rows;
            Int32 provinceLength=dr.Count;
            String[] eachProvinceList=new String[provinceLength];
            Int32 provinceid;String provincename;
            for(Int32 i=0;i<provinceLength;i++) {
                provinceid=(Int32)dr[i][0];
                provincename=dr[i][1].ToString();
                // Provinces whose id is below 5 get no block at all.
                if(provinceid<5)continue;
                eachProvinceList[i]="<dl><dt>"+provincename+"</dt><dd>"+GetAreaCity(provinceid)+"</dd></dl>";
            }
            return String.Join("",eachProvinceList);
        }
        //根据省份获取城市
        protected String GetAreaCity(Int32 provinceid) {
            DataRowCollection dr=m_Area_City.Rows;     
            Int32 c=dr.Count;
            String[] cityList=new String[c];
            Int32 cityid; String cityname,spell,color;
            for(Int32 j=0;j<c;j++) {
                // Cities are selected by column 0, the province id, so a province with no active
                // cities gets an empty `<dd>`.
                if(provinceid!=(Int32)dr[j][0])continue;
                cityid=(Int32)dr[j][1];
                cityname=dr[j][2].ToString();
                spell=dr[j][3].ToString();
                color=dr[j][4].ToString();
                color=(""!=color)?" style=\"color:"+color+";\"":null;
                cityList[j]="<a href=\"http://"+spell+m_Host+"\""+color+">"+cityname+"</a>";
            }
            return String.Join("",cityList);
        }
        //获取城市脚本
        private String GetCityJavaScript() {
            //获取城市数据集
            DataRowCollection dr=m_Area_City.Rows;
            Int32 c=dr.Count;
            String cityid,cityname,spell;
            String cityidList=null;         //城市id清单
            String citynameList=null;       //城市名称清单
            String spellList=null;          //城市拼音清单
            for(Int32 i=0;i<c;i++) {
                cityid=dr[i][1].ToString();
                cityname=dr[i][2].ToString();
                spell=dr[i][3].ToString();
                cityidList+=cityid+",";
                // Names and spells pass through FilterUtil.QuotationMarks before being wrapped in
                // single quotes.
                citynameList+="'"+FilterUtil.QuotationMarks(cityname)+"',";
                spellList+="'"+FilterUtil.QuotationMarks(spell)+"',";
            }
            //去掉多余的字符
            cityidList=cityidList.Substring(0,cityidList.Length-1);
            citynameList=citynameList.Substring(0,citynameList.Length-1);
            spellList=spellList.Substring(0,spellList.Length-1);
            //拼写JS对象
            return "[["+cityidList+"],["+citynameList+"],["+spellList+"]]";
        }
    }
}
