/*
 * Lets an admin browse the log folder "/LogFiles". Page_Load reads act from the query and always
 * calls LogFilesDeviceViewer. With act=logdetails it first shows one log file as HTML. It then
 * always lists the folder's entries, and with act=subdirectory it expands every subdirectory into
 * detail links built by LogFiles_Load.
 */
using System;
using System.IO;
using System.Data;
using WebUti;

namespace NorlaVia._SA.MgmtLogFiles
{
	/// <summary>
	/// Summary description for MgmtLogFiles.
	/// </summary>
	public class Default : System.Web.UI.Page
	{
		// 日志主目录
		private const string m_SourceURL = "/LogFiles";

		private Kernel o = new Kernel();

		private string m_Action;
		protected string Action
		{
			get{ return m_Action; }
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// A missing act leaves this null, which gives the plain folder listing.
			m_Action = Request.QueryString["act"];
			LogFilesDeviceViewer();
		}

		/// <summary>
		/// 文件目录查看器
		/// </summary>
		public void LogFilesDeviceViewer()
		{
			// 如果用户正在查看日志文件内容
			string filePath = null;
			if (m_Action == "logdetails")
			{
				// 加载regexuti.xml文件中相关项数据
				DataRowCollection dataRowCollection = null;
				// Rows 0, 1 and 2 of the first table must exist. Column 2 of each holds the URL,
				// IPv4 and status-code pattern, in that order.
				dataRowCollection = XmlUtil.GetDataSet("xml/regexuti.xml").Tables[0].Rows;

				// 自动转换HTP为A标签
				string urlPattern = dataRowCollection[0][2].ToString().Trim();

				// 自动转换IPV4为A标签
				string ipv4Pattern = dataRowCollection[1][2].ToString().Trim();

				// 自动转换IIS、APACHE状态码
				string statusCodePattern = dataRowCollection[2][2].ToString().Trim();

				// The url query value must be present; it is mapped and must lie inside
				// "/LogFiles".
				filePath = Server.MapPath(Request.QueryString["url"].Trim());
				// 只查看日志主目录之内的文件
				if (!FileUtil.IsInsideFolder(filePath, Server.MapPath(m_SourceURL))) MessageUtil.Terminator("只能查看 " + m_SourceURL + " 之内的日志文件");
				string fileBackup = Server.MapPath("/LogFiles/tmp.log.txt");

				// 拷贝文件并查看拷贝文件，广告系统会每5分钟写入文件一次，站点访问搜索记录太多
				// 短时间访问的日志查看容易引起IO异常，所以拷贝记录文件
				if (File.Exists(fileBackup)) File.Delete(fileBackup);
				// File.Copy without overwrite throws when the target exists, which is why any
				// leftover copy is removed first. The copy is deleted again after it has been
				// read.
				File.Copy(filePath, fileBackup);

				// 过滤日志文本：替换链接
				string CleanText = Server.HtmlEncode(FileUtil.ReadUTF8File(fileBackup));
				// Patterns run on HTML-encoded text, so they must match encoded forms such as
				// &amp;. Each uses $1 for the captured text. An empty pattern skips its step.
				if ("" != urlPattern) CleanText = System.Text.RegularExpressions.Regex.Replace(CleanText, urlPattern, "<a href=\"$1\" target=\"_blank\">$1</a>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				// 替换换行符
				CleanText = CleanText.Replace(Environment.NewLine, "<br />");
				if ("" != ipv4Pattern) CleanText = System.Text.RegularExpressions.Regex.Replace(CleanText, ipv4Pattern, "<a href=\"\" onclick=\"ipv(this);\">$1</a>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				if ("" != statusCodePattern) CleanText = System.Text.RegularExpressions.Regex.Replace(CleanText, statusCodePattern, "<b class=\"$1\">$1</b>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				File.Delete(fileBackup);

				// 输出干净文本
				Response.Write("<div class=\"s\">" + CleanText + "</div>");
			}
			
			// 如果用户没有正在查看日志文件（是打开文件夹界面）
			string fileName = null;
			// There is no return after the detail view, so the listing is always written, below
			// the log text when one was shown.
			filePath = Server.MapPath(m_SourceURL);
			
			DirectoryInfo dir = new DirectoryInfo(filePath);
			FileSystemInfo[] subDirectoryListArray = dir.GetFileSystemInfos();
			foreach (FileSystemInfo fileOrDirectory in subDirectoryListArray)
			{
				fileName = fileOrDirectory.Name;

				if (fileOrDirectory is DirectoryInfo)
				{
					// Every directory link carries the same act=subdirectory flag, so one click
					// expands all subdirectories at once.
					Response.Write("<div class=\"o\"><a href=\"?act=subdirectory\" class=\"r\">" + fileName + "</a> ");
					Response.Write(" (目录创建时间：" + fileOrDirectory.CreationTime + "， ");
					Response.Write("上次写入时间：" + fileOrDirectory.LastWriteTime + "， " );
					Response.Write("上次访问时间 ：" + fileOrDirectory.LastAccessTime + ")");

					if(m_Action == "subdirectory")
					{
						LogFiles_Load(Server.MapPath( "/LogFiles/" + fileName), fileName );
                    }
				
					Response.Write("</div>");
				}
				else if (fileOrDirectory is FileInfo)
				{
					Response.Write("<a href=\"/LogFiles/" + fileName + "\" class=\"f\">" + fileName + "</a><br />");
				}
			}
		}

		public void LogFiles_Load( string subdirectoryPath,string filename )
		{
			Response.Write("<br />");
			
			DirectoryInfo dir = new DirectoryInfo(subdirectoryPath);
			FileSystemInfo[] fileOrDirectoryArray = dir.GetFileSystemInfos();
			
			// The folder part is URL-encoded and each file name is appended after it. For example,
			// directory "W3SVC1" and file "ex1.log" give
			// "?act=logdetails&url=%2fLogFiles%2fW3SVC1/ex1.log".
			string baseUrl = "?act=logdetails&url=" + Server.UrlEncode(m_SourceURL + "/" + filename );
			foreach (FileSystemInfo f in fileOrDirectoryArray)
			{
				Response.Write("　　<a href=\"" + baseUrl + "/" + f.Name + "\" class=\"sf\">" + f.Name + "</a>");
				Response.Write(" (日志创建时间：" + f.CreationTime + "， ");
				Response.Write("上次写入时间：" + f.LastWriteTime + "， ");
				Response.Write("上次访问时间 ：" + f.LastAccessTime + ")");
				Response.Write("<br />");
			}
		}
	}
}
