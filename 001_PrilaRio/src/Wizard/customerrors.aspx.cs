/*
 * For an ASP.NET error redirect, sends a permanent redirect to a static copy under /html when that
 * file exists, and otherwise answers 404 with a fixed page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

using WebUti;

namespace PrilaRio.Wizard
{
	public class CustomErrors : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string aspxerrorpath = Request["aspxerrorpath"]; // ASP.NET 提供此项
			// Example: aspxerrorpath "/a/b.htm" becomes "/html/a/b.html", because an "l" is
			// appended to the extension.
			string htmlerrorpath = "/html"+aspxerrorpath+"l";
			Response.Clear(); // 确保 ASP.NET 不执行它已经准备好的任何其他处理
			if (File.Exists(Server.MapPath(htmlerrorpath)))
			{
				Response.Status = "301 Moved Permanently";
				Response.AddHeader("Location", htmlerrorpath);//从 ASP.NET 代码 
			}
			else
			{
				Response.Status = "404 Not Found"; //通知搜索引擎蜘蛛此文件不存在
				string ErrorBody = FileUtil.ReadFileToEnd("/wizard/alphabetic.html");
				Response.Write(ErrorBody);
			}
		}
	}
}
