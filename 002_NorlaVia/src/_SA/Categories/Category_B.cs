/*
 * Second-level category listing built on Category_A. Page_Load reads the required "aid" and
 * "trans" query values and then runs the base Page_Load. ShowPaging writes Categories_B rows with
 * the count of their Categories_C children. Each row links down to Category_C.aspx and to an edit
 * view on this page. Both links carry aid, the row's bid and the row's trans value. For aid 4 the
 * rows are filtered by trans instead of aid.
 */
using System;

namespace NorlaVia._SA.Categories
{

    /// <summary>
    /// 分类大类！
    /// </summary>
    public class Category_B : Category_A
    {
        //分类翻译类型
        private Int32 m_Trans;
        protected override void Page_Load(Object sender, System.EventArgs e)
        {
            // Both parameters are required: a missing one makes Trim throw, and a non-numeric one
            // makes Int32.Parse throw, before any output.
            AId = Int32.Parse(Request.QueryString["aid"].Trim());
            m_Trans = Int32.Parse(Request.QueryString["trans"].Trim());
            // The base Page_Load runs last, so AId and m_Trans are already set for anything it
            // triggers.
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// <para>
        /// 1、载入分页数据。
        /// </para>
        /// <para>
        /// 2、单击内容连接的时进入编辑/修改数据功能。
        /// </para>
        /// </summary>
        protected override void ShowPaging()
        {
            //加载数据!
            WebUti.SqlPaging myPaging = new WebUti.SqlPaging();
            myPaging.TbName = "Categories_B";
            // The correlated subquery counts Categories_C rows per bid and returns the result as
            // the sixth column, named count.
            myPaging.Fields = "bid,tit,pri,spell,trans,(SELECT COUNT(*) FROM [Categories_C] WHERE bid=[Categories_B].bid) AS count";
            myPaging.PrimaryKey = "bid";
            // With aid=4&trans=2 the filter is "trans=2"; with aid=3 it is "aid=3", and trans has
            // no effect on the filter.
            if (AId == 4)
            {
                myPaging.Where = "trans=" +m_Trans;
            }
            else
            {
                myPaging.Where = "aid=" + AId;
            }
            myPaging.PageSize = 20;
            myPaging.PageNumber = 5;
            //进行查询
            System.Data.DataSet ds = myPaging.GetDataSet();
            // As in the base class, a failed query and zero records both leave the table without
            // rows.
            if (ds == null) return;
            System.Data.DataTable myTable = ds.Tables[0];
            if (myPaging.RecordCount == 0) return;
            String bid, tit, pri, spell, trans, count;

            System.Data.DataRow myRow = null;
            for (Int32 i = 0; i < myTable.Rows.Count; i++)
            {
                myRow = myTable.Rows[i];
                bid = myRow[0] + "";
                tit = myRow[1] + "";
                pri = myRow[2] + "";
                spell = myRow[3] + "";
                trans = myRow[4] + "";
                count = myRow[5] + "";
                // The trans value comes from the row, not from the request, so the links pass on
                // each row's own trans; e.g. "?aid=3&bid=8&trans=1".
                String cq = "?aid=" + AId + "&bid=" + bid + "&trans=" + trans;
                Response.Write("<tr onmouseover=\"ms(this);\">");
                Response.Write("<td><a href=\"Category_C.aspx" + cq + "\">" + tit +" ("+count+")</a></td>");
                Response.Write("<td>" + pri + "</td>");
                Response.Write("<td>" + spell + "</td>");
                Response.Write("<td>" + trans + "</td>");
                // The edit link is the bare query string, so it reopens this page with the row's
                // keys.
                Response.Write("<td><a href=\"" + cq + "\">编辑</a></td>");
                Response.Write("</tr>");
            }
            if (myPaging.PageSize < myPaging.RecordCount)
            {
                Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
                // colspan 5 matches the five cells written for each row.
                Response.Write("<td colspan=\"5\">");
                Response.Write(myPaging.GetNormalPagingBar(null));
                Response.Write("共[" + myPaging.RecordCount + "]条，合计[" + myPaging.PageCount + "]页，每页显示[" + myPaging.PageSize + "]条，当前第[" + myPaging.CurrentPage + "]页");
                Response.Write("</td>");
                Response.Write("</tr>");
            }
        }
    }
}
