/*
 * Sends requests for missing pages to an external wizard page, carrying the requested raw URL in
 * the aspxerrorpath query parameter.
 */
using System             ;
using System.Web         ;
using System.Web.UI      ;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace NorlaVia.Help
{
	public class FileNotFound : System.Web.UI.Page
	{
		protected
		void Page_Load(object sender, System.EventArgs e)
		{
			Response.StatusCode = 404;
			Response.StatusDescription = "Not found";
			Response.Redirect("http://www.portal.example/wizard/alphabetic.html?aspxerrorpath=" + Request.RawUrl, true);			
			Response.End();
		}
	}
}
