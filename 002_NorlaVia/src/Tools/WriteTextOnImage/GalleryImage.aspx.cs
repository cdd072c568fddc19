/*
 * Writes an img tag for each picture in a site folder named by the dir query value. Page_Load is
 * empty, so GalleryDirectory produces output only when something calls it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace NorlaVia.Tools.WriteTextOnImage
{
	/// <summary>
	/// Summary description for GalleryImage.
	/// </summary>
	public class GalleryImage : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected void GalleryDirectory()
		{
			try
			{
				string relativePath = Request.QueryString["dir"];
				// A missing or empty dir ends with no output at all.
				if(string.IsNullOrEmpty(relativePath)) return;
				
				string realPath = Server.MapPath(relativePath);
				if(!Directory.Exists(realPath))
				{
					Response.Write("path is not exists");
					return;
				}
				
				DirectoryInfo dir = new DirectoryInfo(realPath);
				FileSystemInfo[] subFileList = dir.GetFileSystemInfos();
				
				foreach(FileSystemInfo f in subFileList)
				{
					if( ! Regex.IsMatch(f.Extension, @"\.(jpg||gif||png||bmp)$", RegexOptions.IgnoreCase)) continue;
					
					// The src joins dir as given with the entry name, so it stays site-relative:
					// dir "/ig/a" and file "b.gif" give "/ig/a/b.gif".
					Response.Write("<img src=\"" + relativePath + "/" + f.Name + "\" />\r\n");
				}
			}
			catch(Exception ex)
			{
				Response.Write(ex.ToString());
			}
		}
	}
}
