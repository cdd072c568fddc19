/*
 * Admin page that lists top-level category rows from Categories_A as HTML table rows. Each row
 * shows how many Categories_B rows share its aid. On the first request Page_Load does nothing yet,
 * and InitEditData is empty. ShowPaging is virtual, and Category_B overrides it with the same
 * structure for the next level down. When there is more than one page of rows, a pager row with
 * totals is added.
 */
using System;
using WebUti;

namespace NorlaVia._SA.Categories
{

    /// <summary>
    /// 分类大类！
    /// </summary>
    public class Category_A : WebPageBaseClass
    {
        /// <summary>
        /// Category_B runs this after it has parsed its query string; both branches currently do no
        /// work.
        /// </summary>
        protected override void Page_Load(Object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
            }
        }

        protected void InitEditData()
        {
        }        
        
        ///<summary>
        /// <para>
        /// 1、载入分页数据。
        /// </para>
        /// <para>
        /// 2、单击内容连接的时进入编辑/修改数据功能。
        /// </para>
        /// </summary>
        protected virtual void ShowPaging()
        {
            // A null filter means every row of Categories_A is paged.
            String where = null;

            //加载数据!
            SqlPaging myPaging = new SqlPaging();
            myPaging.TbName = "Categories_A";
            // The correlated subquery counts the child rows in Categories_B for each aid and
            // returns the result as the seventh column, bcount.
            myPaging.Fields = "aid,tit,dir,pri,spell,state,(SELECT COUNT(*) FROM [Categories_B] WHERE aid=[Categories_A].aid) AS bcount";
            myPaging.PrimaryKey = "aid";
            myPaging.Where = where;
            myPaging.PageSize = 20;
            myPaging.PageNumber = 5;
            //进行查询
            System.Data.DataSet ds = myPaging.GetDataSet();
            // Both guards return before any output is written, so a failed query and an empty
            // table look the same: no rows.
            if (ds == null) return;
            System.Data.DataTable myTable = ds.Tables[0];
            if (myPaging.RecordCount == 0) return;
            String aid, tit, dir, pri, spell, state, bcount;

            System.Data.DataRow myRow = null;
            // The fields are read by position, so the indexes must follow the order in Fields;
            // reordering Fields means changing these indexes.
            for (Int32 i = 0; i < myTable.Rows.Count; i++)
            {
                myRow = myTable.Rows[i];
                aid = myRow[0] + "";
                tit = myRow[1] + "";
                dir = myRow[2] + "";
                pri = myRow[3] + "";
                spell = myRow[4] + "";
                state = myRow[5] + "";
                bcount = myRow[6] + "";
                Response.Write("<tr onmouseover=\"ms(this);\">");
                // The title links to TransList.aspx for this aid and shows the child count, e.g.
                // "Hotels (3)".
                Response.Write("<td><a href=\"TransList.aspx?aid=" + aid + "\">" + tit + " (" + bcount+ ")</a></td>");

                Response.Write("<td>" + dir + "</td>");
                Response.Write("<td>" + pri + "</td>");
                Response.Write("<td>" + spell + "</td>");
                Response.Write("<td>" + state + "</td>");
                // The edit link reloads this same page with only the aid in the query string.
                Response.Write("<td><a href=\"?aid=" + aid + "\">编辑</a></td>");
                Response.Write("</tr>");
            }

            // The pager appears only when there is more than one page: with 20 per page, 21
            // records show it and 20 do not. colspan 6 matches the six cells per row.
            if(myPaging.PageSize<myPaging.RecordCount)
            {
                Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
                Response.Write("<td colspan=\"6\">");
                Response.Write(myPaging.GetNormalPagingBar(null));
                Response.Write("共[" + myPaging.RecordCount + "]条，合计[" + myPaging.PageCount + "]页，每页显示[" + myPaging.PageSize + "]条，当前第[" + myPaging.CurrentPage + "]页");
                Response.Write("</td>");
                Response.Write("</tr>");
            }
        }
    }
}
