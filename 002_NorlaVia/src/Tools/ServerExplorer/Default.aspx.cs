/*
 * Hosts the server file explorer. Page_Load wraps the current Response, Request and Server in a
 * ServerExplorerClass and calls AjaxWaitCallback. It then sets the upload permission, the allowed
 * extensions, the thumbnail path, and the root, node and parent-control values taken from the
 * query string. Initialize runs only after all of these settings are in place.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using WebUti;

namespace NorlaVia.Tools.ServerExplorer
{
	/// <summary>
	/// 适用于模块 * 中间的功能部分
	/// </summary>
	/// <remarks></remarks>
	public class Default : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlInputFile UploadFile;
		public global::ServerExplorer.ServerExplorerClass seObj;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			seObj = new global::ServerExplorer.ServerExplorerClass(this.Response, this.Request, this.Server);
			seObj.AjaxWaitCallback();
			seObj.UploadPermissions = 2;
			seObj.UploadFilesFormat = "gif|jpg|bmp|png|doc|xls|mdb|ppt|rar|zip|txt|swf";
			seObj.RootDir = Request.QueryString["rootdir"];
			seObj.NodeDir = Request.QueryString["nodedir"];
			seObj.ParentPageControlId = Request.QueryString["parentpagecontrolid"];
			seObj.ImageThumbnailUrl = "ig/thumbnail";

			seObj.Initialize("您不具备上传权限，请联系管理员！");
			

			// On postback the page's file input is handed over before UploadFile_Click runs,
			// because the upload works from that input; a first GET only initializes.
			if (this.Page.IsPostBack)
			{
				seObj.UploadFile = UploadFile;
				seObj.UploadFile_Click();
			}
		}
	}
}
