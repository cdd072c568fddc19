/*
 * Hosts a ServerExplorerClass that browses and uploads files, configured on every request from the
 * query string and a fixed list of allowed extensions.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace PrilaRio.Tools
{
	public class ServerExplorer : System.Web.UI.Page
	{
		protected HtmlForm form1;
		protected HtmlInputFile UploadFile;
		public global::ServerExplorer.ServerExplorerClass seObj;
		protected void Page_Load(object sender, EventArgs e)
		{
			seObj = new global::ServerExplorer.ServerExplorerClass(Response,Request,Server);
			// AjaxWaitCallback is called before any of the settings below are assigned.
			seObj.AjaxWaitCallback();
			seObj.UploadPermissions = 2;
			seObj.UploadFilesFormat = "gif|jpg|bmp|png|doc|xls|mdb|ppt|rar|zip|txt|swf";
			seObj.RootDir = Request.QueryString["rootdir"];
			seObj.NodeDir = Request.QueryString["nodedir"];
			seObj.ParentPageControlId = Request.QueryString["parentpagecontrolid"];
			seObj.ImageThumbnailUrl = "ig/thumbnail";
			// Initialize runs after every setting is in place and receives the message shown to
			// users who lack upload permission.
			seObj.Initialize("您不具备上传权限，请联系管理员！");
			if(this.Page.IsPostBack)
			{
				// On postback the posted file control is handed over before UploadFile_Click
				// processes it.
				seObj.UploadFile = this.UploadFile;
				seObj.UploadFile_Click();
			}
		}
	}
}
