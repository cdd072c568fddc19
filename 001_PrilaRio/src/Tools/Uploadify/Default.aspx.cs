/*
 * For a request carrying a timestamp, echoes "timestamp,token,count", where count is the number of
 * posted form fields; Request[...] searches query string, form, cookies and server variables, and
 * an absent token leaves the middle field empty.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PrilaRio.Tools.Uploadify
{
    public partial class Default : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string timestamp = Request["timestamp"];
            string token = Request["token"];
            if (!string.IsNullOrEmpty(timestamp)) {
                Response.Write(HttpUtility.HtmlEncode(timestamp) + "," + HttpUtility.HtmlEncode(token) + "," + Request.Form.Count);                
            }
        }
    }
}
