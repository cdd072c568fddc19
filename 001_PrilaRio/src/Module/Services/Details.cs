/*
 * Renders the detail page for one record of the services table. Initialize reads the id and loads
 * that record together with its A, B and C titles. From them it builds the page title, keywords,
 * description and a breadcrumb. GetPageHead and GetPageBody then fill template placeholders from
 * that shared state, and GetPageBody reads m_DataTable, so Initialize must run first. The body
 * also counts a hit and ends with a side list of the newest entries from five other sections for
 * the current city.
 */
using System;
using System.Data;
using System.Web;

namespace PrilaRio.Module.Services {
    public class Details:WebPageBaseClass {
        private DataTable m_DataTable;
        internal override void Initialize() {
            // An id below 1 gets a 404 response and ends the request before any query runs.
            PrimaryKey = WebUti.Utility.GetInt32("id");
            if(PrimaryKey<1) {
                Response.StatusCode=404;
                Response.StatusDescription="Not found";
                Response.Write("Page Not Found");
                Response.End();
            }
            Filename="detail";
            HeadStyles="/cs/module/uti.css|/cs/module/"+CurrentDirectory+".css";
            HeadScripts="/js/module/"+CurrentDirectory+".dat.js";

            // The inner join requires a matching A row, while the left joins allow B and C titles
            // to be empty. The three titles fill columns 0–2, so the services columns start at
            // index 3 and the positional reads below follow the services table's column order.
            string sql="SELECT [A].tit,[B].tit,[C].tit,[S].* FROM ((([services] AS [S] INNER JOIN [A] ON [S].aid=[A].aid) LEFT JOIN [B] ON [B].bid=[S].bid) LEFT JOIN [C] ON [C].cid=[S].cid) WHERE [S].id="+PrimaryKey;
            m_DataTable=WebUti.AccDatabase.GetDataSet(sql).Tables[0];
            if(m_DataTable.Rows.Count<1) {
                Response.StatusCode=404;
                Response.StatusDescription="Not found";
                Response.Write("Page Not Found");
                Response.End();
            }
            DataRow dr=m_DataTable.Rows[0];
            // The int casts need non-null integer values in columns 4–6.
            AId=(int)dr[4];
            BId=(int)dr[5];
            CId=(int)dr[6];
            ATit=dr[0].ToString();
            BTit=dr[1].ToString();
            CTit=dr[2].ToString();
            Title=dr[8].ToString()+"电话";
            PageTitle=CityName+Title;
            Keywords=CityName+","+ATit;
            Description=CityName+ATit+dr[16]+BTit+CTit+Title+"号码详细信息。";
            // For example, with AId 3, BId 7 and CId 12, the deepest link becomes "/" +
            // CurrentDirectory + "/a3b7c12.htm". The C level is added only when B also has a
            // title.
            String CurrentURL="/"+CurrentDirectory+"/a"+AId;
            Navigate="<a href=\""+CurrentURL+".htm\">"+HttpUtility.HtmlEncode(ATit)+"</a>";
            if(BTit!="") {
                CurrentURL+="b"+BId;
                Navigate=Navigate+" &gt;&gt; <a href=\""+CurrentURL+".htm\">"+HttpUtility.HtmlEncode(BTit)+"</a>";
                Keywords+=","+BTit;
                if(CTit!="") {
                    CurrentURL+="c"+CId;
                    Navigate=Navigate+" &gt;&gt; <a href=\""+CurrentURL+".htm\">"+HttpUtility.HtmlEncode(CTit)+"</a>";
                    Keywords+=","+CTit;
                }
            }
            Navigate=Navigate+" &gt;&gt; "+HttpUtility.HtmlEncode(Title);
            base.Initialize();
        }
        internal override string GetPageHead() {
            string tpl_content=base.GetPageHead();
            // Navigate already starts with a link, so the head placeholder gets a leading
            // separator, while the toolbar puts it after the home link.
            tpl_content=tpl_content.Replace("[@Navigate]"," &gt;&gt; "+Navigate);
            tpl_content=tpl_content.Replace("[@MiddleToolBar]","<div class=\"u w\"><div id=\"middlebar\"><a href=\"/\">首页</a> &gt;&gt; "+Navigate+"</div></div>");
            return tpl_content;
        }
        internal override string GetPageBody() {
            string tpl_content=WebUti.FileUtil.ReadFileToEnd(BodyTplsPath);
            DataTable dt=m_DataTable;
            int fc=dt.Columns.Count;
            // Each column fills every [@columnname] placeholder. Because String.Replace swaps all
            // occurrences, the first column named tit, which holds A's title, fills every [@tit].
            for(int i=0;i<fc;i++) {
                string f=dt.Columns[i].ColumnName;
                string val=dt.Rows[0][i].ToString();
                switch(f) {
                    case "src":
                        if(val!="") {
                            val="<div id=\"igbox\"><img src=\""+HttpUtility.HtmlAttributeEncode(val)+"\" onload=\"igloader(this);\" /></div>";
                        }
                        break;
                    case "tit":
                        val=HttpUtility.HtmlEncode(val);
                        break;
                    // This value is inserted unencoded so its markup renders. Every other value is
                    // HTML-encoded.
                    case "content": //发布页编辑器的正文，按HTML输出
                        break;
                    default:
                        val=HttpUtility.HtmlEncode(val);
                        break;
                }
                tpl_content=tpl_content.Replace("[@"+f+"]",val);
            }
            // The share text is URL-encoded with the gb2312 code page rather than UTF-8.
            string shareUrl=HttpUtility.UrlEncode(CityName+Title,System.Text.Encoding.GetEncoding("gb2312"));
            tpl_content=tpl_content.Replace("[@tit]",HttpUtility.HtmlEncode(Title));
            tpl_content=tpl_content.Replace("[@EncodedTitle]",shareUrl);
            // The hits counter rises only when o.IsPermissions(1) returns false.
            if(!o.IsPermissions(1)) {
                WebUti.AccDatabase.ExecuteNonQuery("UPDATE ["+CurrentDirectory+"] SET hits=hits+1 WHERE id="+PrimaryKey+"");
            }
            tpl_content=tpl_content.Replace("[@RelatedList]",GetRightDataList());
            return tpl_content;
        }
        private String GetRightDataList() {
            String[] tit={"租房售房","车辆买卖","跳骚市场","家教培训","宠物买卖"};
            String[] link={"realty","vehicle","fleamarket","edu","pet"};
            // Five queries run in one batch, with {0} set to 3 and {1} set to CityId. Their result
            // tables come back in the same order as the tit and link arrays, which index i relies
            // on.
            DataTableCollection dtc=WebUti.SqlDatabase.GetDataSet("SELECT TOP {0} id,title FROM [v_realty] WHERE cityid={1} ORDER BY pubdate DESC;SELECT TOP {0} id,title FROM [v_vehicle] WHERE cityid={1} ORDER BY pubdate DESC;SELECT TOP {0} id,title FROM [v_fleamarket] WHERE cityid={1} ORDER BY pubdate DESC;SELECT TOP {0} id,title FROM [v_edu] WHERE cityid={1} ORDER BY pubdate DESC;SELECT TOP {0} id,title FROM [v_pet] WHERE cityid={1} ORDER BY pubdate DESC;".Replace("{0}","3").Replace("{1}",CityId.ToString())).Tables;
            int sl=dtc.Count;
            System.Text.StringBuilder sb=new System.Text.StringBuilder();
            for(int i=0;i<sl;i++) {
                // Each section header links to that section's a0.htm page, even when its table has
                // no rows.
                sb.Append("<div class=\"rboxTits\"><a href=\"/"+link[i]+"/a0.htm\">"+tit[i]+"</a></div>");
                DataRowCollection drc=dtc[i].Rows;
                int rl=drc.Count;
                for(int j=0;j<rl;j++) {
                    DataRow dr=drc[j];
                    String rid=dr[0].ToString();
                    String rtit=dr[1].ToString();
                    // The title attribute keeps the full text, while the visible link text is cut
                    // to 20 characters with "..".
                    sb.Append("<a href=\"/"+link[i]+"/"+HttpUtility.UrlEncode(rid)+".htm\" title=\""+HttpUtility.HtmlAttributeEncode(rtit)+"\">"+HttpUtility.HtmlEncode(WebUti.Utility.Truncate(rtit,20,".."))+"</a><br />");
                }
            }
            return sb.ToString();
        }
    }
}
