/*
 * Specialises the article detail page. The head is filled from the first row. When AId is 20 and
 * column 10 holds a link, the page redirects there. Otherwise a template named after AId is
 * chosen, and `[@category]` is filled with recent links from a randomly picked listing view. The
 * overridden token replacement wraps the `src` column in an image tag. For AId 19 it fills an
 * empty `content` column with search links built from PageTitle, so it relies on SetPageHead
 * having set PageTitle first.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using PrilaRio.Module.Article;
using System.Web;
using WebUti;

namespace PrilaRio.Module.Integrated {
    public class Details : PrilaRio.Module.Article.Details {
        protected override void SetPageHead() {
            //获取当前数据集
            DataRow dr=DatTables[0].Rows[0];
            AId=(Int32)dr[5];    //文章栏目aid
            if(AId==20) {
                String link=dr[10].ToString();//专题链接
                if(link!="") {
                    if(!link.StartsWith("http://")&&!link.StartsWith("https://"))link="http://"+link;
                    Response.Redirect(link,true);
                }
            }
            BId=(Int32)dr[6];     //文章栏目bid

            CId=(Int32)dr[7];    //文章栏目cid
            Title=dr[9].ToString();//栏目标题
            ATit=dr[0].ToString();//栏目标题
            BTit=dr[1].ToString();//栏目标题
            CTit=dr[2].ToString();//栏目标题

            // Reused for both PageTitle and Description, so the two always share the same prefix.
            String headTit=CityName+Title+ATit;

            //获取页面标题标签内容
            PageTitle=headTit;

            //获取页面关键字标签内容
            Keywords=CityName+","+ATit+","+BTit;

            //获取页面详情页描述标签内容
            Description=headTit+"详细信息";

            // Selects a per-category template, e.g. "detail.tpl" becomes "detail.5.tpl" when AId
            // is 5. A path not containing "detail.tpl" is left unchanged.
            BodyTplsPath=BodyTplsPath.Replace("detail.tpl","detail."+AId+".tpl");
        }
        internal override String GetPageBody() {
            String tpl=base.GetPageBody();
            // The base body is built first, then `[@category]` is filled. A new random list is
            // produced on every call.
            tpl=tpl.Replace("[@category]",GetRightDataList());
            return tpl;
        }
        //详情标签脚本
        protected override void Details_Replace() {
            DataTable dt=DatTables[0];
            String columnName,data;
            Int32 columnCount=dt.Columns.Count;
            for(Int32 j=0;j<columnCount;j++) {
                columnName=dt.Columns[j].ColumnName;
                data=dt.Rows[0][j].ToString();
                switch(columnName) {
                    case "src": //为了排除src被当做文章来源而引发的一系列问题
                        // An empty `src` stays empty rather than producing an image tag with no
                        // source.
                        if(data!="")data="<img src=\""+data+"\" />";
                        break;
                    case "content": //如果文章正文为空
                        if(data=="") {
                            if(AId==19) {
                                // `sn` is the title URL-encoded as gb2312 and is used by three of
                                // the four links. The first link encodes the title with
                                // UrlEncode's default UTF-8 instead.
                                String sn=System.Web.HttpUtility.UrlEncode(PageTitle,System.Text.Encoding.GetEncoding("gb2312"));
                                data="您还可以采用下列方法获得电话："+
                                    "<ol>"+
                                    "<li><a target=\"_blank\" href=\"http://www.baidu.com/s?wd="+System.Web.HttpUtility.UrlEncode(PageTitle)+"&inputT=5484\">用<b>百度</b>搜索"+PageTitle+"</a></li>"+
                                    "<li><a target=\"_blank\" href=\"http://www.google.com.hk/search?ie=gb2312&oe=UTF-8&hl=zh-CN&q="+sn+"&client=aff-avalanche&channel=searchbox&tbo=d&aq=f\">用<b>谷歌</b>搜索"+PageTitle+"</a></li>"+
                                    "<li><a target=\"_blank\" href=\"http://www.soso.com/q?pid=s.idx&w="+sn+"\">用<b>搜搜</b>搜索"+PageTitle+"</a></li>"+
                                    "<li><a target=\"_blank\" href=\"http://www.sogou.com/web?query="+sn+"&_asf=www.sogou.com&_ast=1308754143&w=01019900&p=40040100\">用<b>搜狗</b>搜索"+PageTitle+"</a></li>"+
                                    "</ol>";
                            }
                        }
                        break;
                }
                // Columns not matched by the switch are substituted unchanged, just like the base
                // class does.
                BodyCacheData=BodyCacheData.Replace("[@"+columnName+"]",data);
            }
        }
        /// <summary>
        /// Picks one of five names at random and reads up to 13 newest rows for CityId from the
        /// view named `v_` plus that name. It returns `&lt;br /&gt;`-joined links of the form
        /// `/name/id.htm`. An empty result gives an empty string.
        /// </summary>
        private String GetRightDataList() {
            //获取随机数据表
            String[] arr=new String[]{"realty","vehicle","fleamarket","edu","pet"};
            Random random=new Random();
            String tableName=arr[random.Next(arr.Length)];  //获得随机数据源
            //直接访问数据库
            String sql="SELECT TOP 13 id,title FROM [v_"+tableName+"] WHERE cityid="+CityId+" ORDER BY pubdate DESC";
            DataTableCollection dat=SqlDatabase.GetDataSet(sql).Tables;
            DataRowCollection dra=dat[0].Rows;
            Int32 c=dra.Count;
            var li=new String[c];
            for(Int32 i=0;i<c;i++) {
                String aid=dra[i][0].ToString();
                String btitle=dra[i][1].ToString();
                // The title attribute keeps the full encoded title. The visible text is passed
                // through Utility.Truncate with 20 and "..", then HTML-encoded.
                li[i]="<a href=\"/"+tableName+"/"+aid+".htm\" title=\""+HttpUtility.HtmlAttributeEncode(btitle)+"\">"+HttpUtility.HtmlEncode(Utility.Truncate(btitle,20,".."))+"</a>";
            }
            return String.Join("<br />",li);
        }
    }
}
