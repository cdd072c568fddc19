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
		public global::ServerExplorer.ServerExplorerClass obj;
		protected void Page_Load(object sender, EventArgs e)
		{
			obj = new global::ServerExplorer.ServerExplorerClass(Response,Request,Server);
			obj.AjaxWaitCallback();
			obj.UploadPermissions = 2;
			obj.UploadFilesFormat = "gif|jpg|bmp|png|doc|xls|mdb|ppt|rar|zip|txt|swf";
			obj.RootDir = Request.QueryString["rootdir"];
			obj.NodeDir = Request.QueryString["nodedir"];
			obj.ParentPageControlId = Request.QueryString["parentpagecontrolid"];
			obj.ImageThumbnailUrl = "ig/thumbnail";
			obj.Initialize("您不具备上传权限，请联系管理员！");
			if(this.Page.IsPostBack)
			{
				obj.UploadFile = this.UploadFile;
				obj.UploadFile_Click();
			}
		}
	}
}
