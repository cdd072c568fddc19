/*
 * Page with an empty Load handler. Pagination fetches one page of listings from v_realty through
 * WebUti.SQLPagination and writes the rows and a paging bar as HTML.
 */
using System;
using System.Data;

namespace NorlaVia
{
	public class WebForm1 : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

        protected void Pagination()
        {
            WebUti.SQLPagination sp = new WebUti.SQLPagination();
            sp.TbName = "v_realty";
            sp.PageSize = 10;
            sp.Fields = "userid,trans,bid,id,title,agent,price,pubdate";
            sp.Column = "pubdate";
            sp.Ascending = false;
            sp.Where = "cityid=26";
            // Table, fields, order and filter are set first so that GetDataRows uses them;
            // RecordCount is read afterward.
            System.Data.DataRowCollection dataRowCollection = sp.GetDataRows();

            Response.Write(sp.PageSize + "=" + sp.RecordCount + "<hr />");

            string title, pubdate;
            int id;
            for (int i = 0; i < dataRowCollection.Count; i++)
            {
                System.Data.DataRow rs = dataRowCollection[i];
                // The cast expects an Int32 id column; any other type throws InvalidCastException.
                id = (int)rs["id"];
                title = rs["title"].ToString();
                pubdate = rs["pubdate"].ToString();
                Response.Write("(" + id + ") [ " + pubdate + "] " + title + "<br />");
            }


            Response.Write(sp.GetNormalPagingBar(null));
        }
 
    }
}
