/*
 * Outputs an image through GraphicsUtil.CreateImage only when the query string "n" is non-empty.
 * The image is built from a serial number generated for the session key "sn".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using WebUti;


namespace PrilaRio.Tools.DrawImage {
    public class Default: System.Web.UI.Page {
        private WebUti.Kernel o=new WebUti.Kernel();
        protected void Page_Load(object sender,EventArgs e) { ImageSerialNumber_Load("sn"); }

        private void ImageSerialNumber_Load(String sessionKey) {
            // Without "n", nothing is written by this page.
            if(String.IsNullOrEmpty(Request.QueryString["n"])) return;
            WebUti.GraphicsUtil.CreateImage(WebUti.GraphicsUtil.GenerateSessionSerialNumber(sessionKey));
        }
    }
}
