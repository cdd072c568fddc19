/*
 * Renders the admin list of Integrated records as HTML table rows for the current city and aid,
 * optionally narrowed by bid and cid. It reuses the article DataList page and replaces only the
 * row markup and the submit handler.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;

using WebUti;

namespace PrilaRio._SA.MgmtIntegrated
{
    public class DataList : PrilaRio._SA.MgmtArticle.DataList
    {
        protected override string GetPaging()
        {
            string sWhere = null;
            // The cid filter is added only when bid is also set, so cid alone never narrows the
            // list.
            if ( BId > 0 )
            {
                sWhere = " AND bid=" + BId;

                if ( CId > 0 )
                    sWhere += "AND cid=" + CId;
            }

            WebUti.SqlPaging   sqlPaging = new SqlPaging
            {
                TbName = "Integrated",
                Fields = "bid,cid,id,tit,url,src,pri,hits,pubdate,bakdate,foreColor,backColor,fontBold,cssText",
                PrimaryKey = "id"
            };
            // cityid and aid always filter the list; sWhere may be null, which adds nothing to the
            // string.
            sqlPaging.Where = "cityid=" + CityId
                + " AND aid=" + AId
                + sWhere;
            // Lists the newest records first, 50 rows per page.
            sqlPaging.Column = "pubdate DESC";
            sqlPaging.Ascending = false;
            sqlPaging.PageSize = 50;
            sqlPaging.PageNumber = 5;
            try
            {
                DataTable dt = sqlPaging.GetDataSet().Tables[ 0 ];
                DataRow dr = null;
                int recordCount = dt.Rows.Count;
                string[] tab = new string[ recordCount ];
                byte pri;
                int bid, cid, id;
                string tit, hits, pubdate;
                string sRewriteUrl;
                for ( int i = 0; i < recordCount; i++ )
                {
                    dr = dt.Rows[ i ];
                    // The direct casts need int columns for bid, cid and id and a tinyint for pri;
                    // a DBNull or other type throws InvalidCastException, which the catch below
                    // does not handle.
                    bid = ( int ) dr[ 0 ];
                    cid = ( int ) dr[ 1 ];
                    id = ( int ) dr[ 2 ];

                    tit = dr[ 3 ].ToString();
                    pri = ( byte ) dr[ 6 ];
                    hits = dr[ 7 ].ToString();
                    pubdate = dr[ 8 ].ToString();

                    // The title link opens the rewritten public address, and the refresh icon
                    // passes the same four ids to refresh_click.
                    sRewriteUrl = PrilaRio.Components.PageWriter.GetRewriteUrl( AId, bid, cid, id );
                    tab[ i ] = "<tr align=\"center\" onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">"
                        + "<td>" + id + "</td>"
                        + "<td><a style=\"float:left\" href=\"" + sRewriteUrl + "\" target=\"_blank\">" + tit + "</a> "
                        + "<img onclick=\"refresh_click(this," + AId + "," + bid + "," + cid + "," + id + ");\" "
                        + "src=\"/ig/btns/refresh.gif\" style=\"float:right;cursor:pointer;\" title=\"刷新" + tit + "\" /></td>"
                        + "<td>" + hits + "</td>"
                        + "<td>" + Utility.GetPrioritiesDropDownList( id, pri, "id" ) + "</a></td>"
                        + "<td>" + pubdate + "</td>"
                        + "<td><a href=\"datapost.aspx?aid=" + AId + "&bid=" + bid + "&cid=" + cid + "&id=" + id + "\" style=\"color:#215DC6;\" title=\"编辑" + tit + "\">编辑</a></td>"
                        + "<td><a onclick=\"return del(this,1);\" href=\"\" style=\"color:#215DC6;\" title=\"删除" + tit + "\">删除</a></td>"
                        + "</tr>";
                }
                // All rows are joined and followed by one pager row spanning the seven cells each
                // data row has: id, title, hits, priority, date, edit and delete.
                return string.Join( "", tab )
                    + "<tr style=\"text-align:center;background:#799AE1;color:white;\">"
                    + "<td colspan=\"7\">" + sqlPaging.GetPagingBar( null )
                    + "</td>"
                    + "</tr>";
            }
            catch ( NullReferenceException )
            {
                // A NullReferenceException anywhere above, including one from the returned data
                // set, yields a single row inviting the user to add a record under the current
                // ids.
                return "<tr style=\"text-align:center;background:#799AE1;color:white;\"><td colspan=\"7\">"
                    + "<a href=\"datapost.aspx?aid=" + AId + "&bid=" + BId + "&cid=" + CId +
                    "\" style=\"color:white;font-size:14px;\">" +
                    "没有任何数据，" +
                    "立即添加" + PageTitle + "</a></td></tr>";
            }
        }

        /// <summary>
        /// An empty override, so for this list the submit handler does nothing.
        /// </summary>
        protected override void BtnSubmit_Click()
        {
        }
    }
}
