using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.HtmlControls;
using WebUti;

namespace ServerExplorer
{
	/// <summary>
	/// 服务器文件浏览器 (/Tools/ServerExplorer.aspx, /Tools/ServerExplorer/Default.aspx):
	/// 列出根目录 RootDir 下的目录 NodeDir，上传允许格式的文件，把选中的文件交回调用页的控件 ParentPageControlId
	/// </summary>
	public class ServerExplorerClass
	{
		private HttpResponse m_Response;
		private HttpRequest m_Request;
		private HttpServerUtility m_Server;

		private bool m_IsCallback		=false;
		private bool m_CanUpload		=false;
		private string m_DeniedMessage	=null;
		private string m_Root			=null;
		private string m_Node			=null;
		private string m_Folder			=null;

		private int m_UploadPermissions;
		/// <summary>可上传的最低权限 (permission Cookie 含 1..UploadPermissions 之一)</summary>
		public int UploadPermissions		{ set { m_UploadPermissions = value; } }

		private string m_UploadFilesFormat;
		/// <summary>允许上传的后缀，如 gif|jpg</summary>
		public string UploadFilesFormat		{ set { m_UploadFilesFormat = value; } }

		private string m_RootDir;
		public string RootDir				{ set { m_RootDir = value; } }

		private string m_NodeDir;
		public string NodeDir				{ set { m_NodeDir = value; } }

		private string m_ParentPageControlId;
		public string ParentPageControlId	{ set { m_ParentPageControlId = value; } }

		private string m_ImageThumbnailUrl;
		/// <summary>缩略图目录 (相对于页面)</summary>
		public string ImageThumbnailUrl		{ set { m_ImageThumbnailUrl = value; } }

		private HtmlInputFile m_UploadFile;
		public HtmlInputFile UploadFile		{ set { m_UploadFile = value; } }

		public ServerExplorerClass(HttpResponse response, HttpRequest request, HttpServerUtility server)
		{
			m_Response	=response;
			m_Request	=request;
			m_Server	=server;
		}

		/// <summary>
		/// 异步请求 (X-Requested-With: XMLHttpRequest) 只取目录列表
		/// </summary>
		public void AjaxWaitCallback()
		{
			m_IsCallback	=m_Request.Headers["X-Requested-With"]=="XMLHttpRequest";
		}

		/// <summary>
		/// 检查上传权限，输出目录列表
		/// </summary>
		public void Initialize(string deniedMessage)
		{
			m_DeniedMessage	=deniedMessage;
			Kernel o		=new Kernel();
			for(int i=1;i<=m_UploadPermissions;i++)
			{
				if(o.IsPermissions(i)) m_CanUpload=true;
			}

			// 根目录限于网站之内 (同 IIS 的 MapPath)，目录限于根目录之内
			m_Root			=("/"+(m_RootDir??"").Trim('/')+"/").Replace("//","/");
			string webPath	=Path.GetFullPath(m_Server.MapPath("/")).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
			if(!(Path.GetFullPath(m_Server.MapPath(m_Root)).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar).StartsWith(webPath)) m_Root="/";
			m_Node			=(m_NodeDir??"").Trim('/');
			m_Folder		=(m_Root+m_Node+"/").Replace("//","/");
			string rootPath	=Path.GetFullPath(m_Server.MapPath(m_Root)).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
			if(!(Path.GetFullPath(m_Server.MapPath(m_Folder)).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar).StartsWith(rootPath))
			{
				m_Node		="";
				m_Folder	=m_Root;
			}

			FolderList();
			if(m_IsCallback) m_Response.End();
		}

		private void FolderList()
		{
			string realPath	=m_Server.MapPath(m_Folder);
			if(!Directory.Exists(realPath))
			{
				m_Response.Write("path is not exists");
				return;
			}
			string query	="?rootdir="+m_Server.UrlEncode(m_RootDir)+"&parentpagecontrolid="+m_Server.UrlEncode(m_ParentPageControlId)+"&nodedir=";

			m_Response.Write("<div id=\"explorer\"><h3>"+HttpUtility.HtmlEncode(m_Folder)+"</h3><ul>");
			if(m_Node.Length>0)
			{
				m_Response.Write("<li class=\"d\"><a href=\""+query+m_Server.UrlEncode(m_Node.Contains("/")?m_Node.Substring(0,m_Node.LastIndexOf('/')):"")+"\">..</a></li>");
			}
			foreach(DirectoryInfo d in new DirectoryInfo(realPath).GetDirectories())
			{
				m_Response.Write("<li class=\"d\"><a href=\""+query+m_Server.UrlEncode((m_Node.Length>0?m_Node+"/":"")+d.Name)+"\">"+HttpUtility.HtmlEncode(d.Name)+"</a></li>");
			}
			foreach(FileInfo f in new DirectoryInfo(realPath).GetFiles())
			{
				string src	=m_Folder+f.Name;
				string pick	=String.IsNullOrEmpty(m_ParentPageControlId)?"":" onclick=\""+HttpUtility.HtmlAttributeEncode("(window.opener||window.parent).document.getElementById('"+HttpUtility.JavaScriptStringEncode(m_ParentPageControlId)+"').value='"+HttpUtility.JavaScriptStringEncode(src)+"';window.close();return false;")+"\"";
				string thumb=Regex.IsMatch(f.Extension,@"^\.(gif|jpg|bmp|png)$",RegexOptions.IgnoreCase)?"<img src=\""+HttpUtility.HtmlAttributeEncode(Thumbnail(src,f.FullName))+"\" alt=\"\" /> ":"";
				m_Response.Write("<li class=\"f\"><a href=\""+HttpUtility.HtmlAttributeEncode(src)+"\""+pick+">"+thumb+HttpUtility.HtmlEncode(f.Name)+"</a> "+Math.Ceiling(f.Length/1024d)+" KB</li>");
			}
			m_Response.Write("</ul></div>");
		}

		/// <summary>
		/// 图片的缩略图 (宽 100)，存放在 ImageThumbnailUrl 下；做不成时用原图
		/// </summary>
		private string Thumbnail(string src,string realPath)
		{
			string thumb		=m_ImageThumbnailUrl+"/"+src.Trim('/').Replace('/','_');
			string thumbPath	=m_Server.MapPath(thumb);
			try
			{
				if(!File.Exists(thumbPath))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(thumbPath));
					GraphicsUtil.SpecifyImageWidth(realPath,thumbPath,100);
				}
			}
			catch(Exception)
			{
			}
			return File.Exists(thumbPath)?thumb:src;
		}

		/// <summary>
		/// 把上传的文件存入当前目录，然后重新打开本页
		/// </summary>
		public void UploadFile_Click()
		{
			if(!m_CanUpload)
			{
				m_Response.Write("<div class=\"message\">"+m_DeniedMessage+"</div>");
				return;
			}
			HttpPostedFile postedFile	=m_UploadFile.PostedFile;
			if(postedFile==null || postedFile.ContentLength<1) return;

			string fileName				=Path.GetFileName(postedFile.FileName);
			if(!Regex.IsMatch(Path.GetExtension(fileName),@"^\.("+m_UploadFilesFormat+")$",RegexOptions.IgnoreCase))
			{
				m_Response.Write("<div class=\"message\">只允许上传以下格式的文件："+m_UploadFilesFormat+"</div>");
				return;
			}
			postedFile.SaveAs(m_Server.MapPath(m_Folder+fileName));
			m_Response.Redirect(m_Request.RawUrl,true);
		}
	}
}
