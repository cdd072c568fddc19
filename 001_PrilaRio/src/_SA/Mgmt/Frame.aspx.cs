/*
 * Renders the frame's hover menu from the two menu DataSets that the base page loads. Each
 * top-level row becomes a label div, followed by an absolutely positioned hidden div that holds
 * that row's sub-menu links. The client script (clsMouseover, gourl) shows these divs and follows
 * the links.
 */
using System.Data;
using WebUti;
using PrilaRio._SA.Mgmt.Menu;
using System.Web.UI.HtmlControls;
namespace PrilaRio._SA.Mgmt
{
	public class MenuFrame:SAClsMgmtMenuBaseClass
	{		
		private Kernel o=new Kernel();
		protected override string GetIdentifier()
		{
			// Takes the characters at index 2 and 3 of the raw URL, and the base class prefixes
			// both menu table names with them; a raw URL shorter than four characters makes
			// Substring throw.
			return Request.RawUrl.Substring(2,2);
		}
		protected override void ShowMenus()
		{
			ShowClsMenu();
		}
		protected void ShowClsMenu()
		{
			DataRowCollection drc=ClsDataSet.Tables[0].Rows;
			int rows=drc.Count;
			string clsId;
			for(int i=0;i<rows;i++)
			{
				clsId=drc[i][0].ToString();
				Response.Write("<div id=\"cls"+clsId+"\" class=\"clsClose\" onmouseover=\"clsMouseover(this,"+clsId+");\">"+drc[i][1]+"</div>");
				Response.Write("<div id=\"sub"+clsId+"\" class=\"sub\" style=\"visibility:hidden;position:absolute;\">");
				ShowSubMenus(clsId);				
				Response.Write("</div>");
			}
		}
		private void ShowSubMenus(string clsId)
		{
			DataRowCollection drc=SubDataSet.Tables[0].Rows;
			int rows=drc.Count;
			string aid;
			string tit;
			string url;
			for(int i=0;i<rows;i++)
			{
				aid=drc[i][0].ToString();
				// Sub rows are matched to the parent by comparing the aid column as text, so every
				// sub row is scanned once for each parent.
				if(aid==clsId)
				{
					tit=drc[i][2].ToString();
					url=drc[i][3].ToString();
					Response.Write("<a href=\""+url+"\" class=\"l0\" onclick=\"return gourl(this);\">"+tit+"</a><br />");
				}
			}
		}
	}
}
