/*
 * Static helpers for file handling in a web application: checking that a path stays inside a
 * folder, choosing an icon image from an extension, writing, sizing and reading files, asking the
 * Windows shell for a file's type name, and writing temporary files. Writers and most readers
 * first pass the path through ParseUtil.Path, and text uses the ANSI code page from
 * Encoding.Default unless an encoding is passed. The write overloads without an append flag let
 * exceptions reach the caller, while the overloads with an append flag swallow them.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.Security.Permissions ;
using System.Text.RegularExpressions ;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace WebUti
{
	/// <summary>
	/// 文件 的摘要说明。
	/// </summary>
	public class FileUtil
	{
		#region IconReader

		/// <summary>
		/// Binds SHGetFileInfo from shell32. FileType passes the struct by ref and gives its
		/// unmanaged size in cbFileInfo so the shell can fill it in.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
		public static extern int GetFileInfo(string pszPath, int dwFileAttributes, ref FileInformation psfi, int cbFileInfo, int uFlags);

		#endregion

		/// <summary>
		/// 物理路径 path 是否在物理文件夹 folder 之内
		/// </summary>
		public static bool IsInsideFolder(string path,string folder)
		{
			// Trailing separators are trimmed and exactly one is added back, so "C:\data" becomes
			// "C:\data\" and "C:\database\x" does not match. The folder path without a trailing
			// separator, such as "C:\data", also returns false.
			string fullFolder		=Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			// GetFullPath resolves "." and ".." before the compare, so "C:\data\..\win\x" becomes
			// "C:\win\x" and falls outside "C:\data\".
			string fullPath			=Path.GetFullPath(path);
			// The compare is ordinal and ignores case, so "c:\DATA\a.txt" counts as inside
			// "C:\data".
			return fullPath.StartsWith(fullFolder,StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// 根据文件后缀名为其分配一个显示图片
		/// </summary>
		/// <param name="fileName">文件名字符串</param>
		/// <returns>返回所需图片相对与网站主目录的绝对地址</returns>
		public static string GetImageIcon(string fileName)
		{
			// The pattern is not anchored: it needs a dot followed by 2 to 4 word characters
			// anywhere in the name. The extension used below is whatever follows the last dot.
			if (!string.IsNullOrEmpty (fileName) && Regex.IsMatch (fileName, @"\.\w{2,4}", RegexOptions.IgnoreCase))
			{
				string[] path = fileName.Split('.');
				string ReturnStr = path[path.Length - 1].ToLower();
				// The alternation matches anywhere in the extension, so "pngs" also gives "1".
				if (Regex.IsMatch(ReturnStr, "gif|jpg|bmp|png"))
					ReturnStr = "1";
				else if (Regex.IsMatch(ReturnStr, "rar|zip"))
					ReturnStr = "25";
				else
				{
					// An extension with no case here stays as it is and becomes the image name.
					// For example, "report.docx" yields "/forum/ig/imageList/docx.gif".
					switch (ReturnStr)
					{
						case "doc":
							ReturnStr = "19";
							break;
						case "xls":
							ReturnStr = "20";
							break;
						case "ppt":
							ReturnStr = "21";
							break;
						case "mdb":
							ReturnStr = "22";
							break;
						case "txt":
							ReturnStr = "5";
							break;
						case "swf":
							ReturnStr = "17";
							break;
						case "aspx":
							ReturnStr = "4";
							break;
						case "css":
							ReturnStr = "6";
							break;
					}

				}
				return "/forum/ig/imageList/" + ReturnStr + ".gif";
			}
			// Null is returned for a null or empty name, or for a name with no dot followed by two
			// or more word characters.
			return null;
		}
		#region 文件操作

		/// <summary>
		/// 创建一个文件夹
		/// </summary>
		/// <param name="path"></param>
		public static void CreateDirectory(string path)
		{
			// Null paths and paths of four characters or fewer, such as "C:\a", are ignored
			// without error.
			if (path !=null && path.Length >4)
			{
				// Anything not starting with a drive letter and backslash, nor with the site's or the temp folder,
				// is treated as a virtual path (ParseUtil.Path). That needs HttpContext.Current, so it only works during a request.
				path = ParseUtil.Path(path);
				if (!Directory.Exists(path))
				{
					// Directory.CreateDirectory also creates any missing parent folders.
					Directory.CreateDirectory(path);
				}
			}
		}

		/// <summary>
		///  创建一个文件并写入内容
		/// </summary>
		/// <param name="content">写入的内容</param>
		/// <param name="path">创建文件的物理位置</param>
		public static void CreateFile(string content, string path)
		{
			StreamWriter stream = null;
			try
			{
				path = ParseUtil.Path(path);
				// With append set to false, an existing file is overwritten. The catch-free
				// try/finally lets an exception from mapping, opening or writing reach the caller.
				stream = new StreamWriter(path, false, Encoding.Default);
				stream.Write(content);
				stream.Flush();
				stream.Close();
			}
			finally
			{
				if (stream != null)
				{
					// The writer is closed again here so the file is released even if Write or
					// Flush throws. Closing an already closed StreamWriter does nothing.
					stream.Close();
					stream = null;
				}
			}
		}


		/// <summary>
		///  创建一个文件并写入内容
		/// </summary>
		/// <param name="append">是否附加</param>
		/// <param name="content">写入的内容</param>
		/// <param name="path">创建文件的物理位置</param>
		public static void CreateFile(bool append, string content, string path)
		{
			StreamWriter stream = null;
			try
			{
				path = ParseUtil.Path(path);
				// This overload appends when append is true and creates the file if it is missing.
				stream = new StreamWriter(path, append, Encoding.Default);
				stream.Write(content);
				stream.Flush();
				stream.Close();
			}
			catch
			{
				//dont handle
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
			}
		}

		#region 以指定编码写入文件
		/// <summary>
		///  创建一个文件并写入内容
		/// </summary>
		/// <param name="content">写入的内容</param>
		/// <param name="path">创建文件的物理位置</param>
		public static void CreateFile(string content, string path, Encoding encoding)
		{
			// A null encoding falls back to the ANSI code page.
			if (encoding == null)
			{
				encoding = Encoding.Default;
			}

			StreamWriter stream = null;
			try
			{
				path = ParseUtil.Path(path);
				stream = new StreamWriter(path, false, encoding);
				stream.Write(content);
				stream.Flush();
				stream.Close();
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
			}
		}


		/// <summary>
		///  创建一个文件并写入内容
		/// </summary>
		/// <param name="append">是否附加</param>
		/// <param name="content">写入的内容</param>
		/// <param name="path">创建文件的物理位置</param>
		public static void CreateFile(bool append, string content, string path, Encoding encoding)
		{
			if (encoding == null)
			{
				encoding = Encoding.Default;
			}

			StreamWriter stream = null;
			try
			{
				path = ParseUtil.Path(path);
				stream = new StreamWriter(path, append, encoding);
				stream.Write(content);
				stream.Flush();
				stream.Close();
			}
			catch
			{
				//dont handle
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
			}
		}
		#endregion

		/// <summary>
		/// 目录大小
		/// </summary>
		/// <param name="path">目录路径</param>
		/// <returns>文件大小</returns>
		public static long DirectorySize (string path)
		{
			// Computes the size recursively. A directory adds up the results for each of its
			// entries, and a file gives its length. A path that exists as neither gives 0 through
			// FileSize.
			long size = 0;
			if (Directory.Exists(path))
			{
				string[] pathArray = Directory.GetFileSystemEntries(path) ;
				foreach(string f in pathArray)
				{
					size += DirectorySize(f);
				}
			}
			else
			{
				size = FileSize(path);
			}
			return size;
		}

		/// <summary>
		/// 获取文件大小
		/// </summary>
		/// <param name="path">文件路径</param>
		/// <returns>文件大小</returns>
		public static long FileSize(string path)
		{
			// File.Exists is false for directories and for missing files, so both give 0.
			if (File.Exists(path))
			{
				FileInfo ftemp = new FileInfo(path);
				return ftemp.Length;
			}

			return 0;
		}

		/// <summary>
		/// 获取文件类型
		/// </summary>
		/// <param name="fullName">文件名</param>
		/// <returns>文件类型</returns>
		public static string FileType(string fullName)
		{
			FileInformation finfo = new FileInformation ();
			// SHGFI_TYPENAME asks the shell to fill szTypeName. The integer result of the call is
			// not checked.
			GetFileInfo(fullName, (int)FileAttributeFlags.FILE_ATTRIBUTE_NORMAL, ref finfo, Marshal.SizeOf(finfo), (int)GetFileInfoFlags.SHGFI_TYPENAME);
			return finfo.szTypeName;
		}


		#region TemporaryFile
		/// <summary>
		/// 临时文件
		/// </summary>
		/// <param name="content"></param>
		public static void OpenTemporaryFile(string content)
		{
			// A null path makes the overload below generate a file name in the temp folder.
			OpenTemporaryFile(content, null, true);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="content"></param>
		/// <param name="path"></param>
		public static void  OpenTemporaryFile(string content, string path, bool isOpen)
		{
			// Paths shorter than five characters are replaced. GetTempPath ends with a separator,
			// so a tick count of 123456 gives "<temp>\WebSpider123456.tmp".
			if (path == null || path.Length < 5)
				path = Path.GetTempPath() + "WebSpider" + Environment.TickCount + ".tmp";
			// The generated temp path lies in the temp folder, which CreateFile takes as physical, so it
			// does not need an HTTP context for it.
			CreateFile(content, path);
		}

		/// <summary>
		/// 临时文件储存的路径
		/// </summary>
		public void  TemporaryFile()
		{
			// Instance method that writes a text report of environment and special-folder values,
			// one "label == value" line each, into the temp folder.
			string tempPath = Path.GetTempPath(); // 当前用户的临时文件夹 (XP 上即 Documents and Settings\用户\Local Settings\Temp)

			StringBuilder temporaryPath = new StringBuilder();

			temporaryPath.Append( "CommandLine == "                 + System.Environment.CommandLine + "\r\n");
			temporaryPath.Append( "CurrentDirectory == "            + System.Environment.CurrentDirectory + "\r\n");
			temporaryPath.Append( "MachineName == "                 + System.Environment.MachineName + "\r\n");
			temporaryPath.Append( "OSVersion.Version == "           + System.Environment.OSVersion.Version.ToString() + "\r\n");
			temporaryPath.Append( "System.IO.Path.GetTempPath() == " + System.IO.Path.GetTempPath() + "\r\n");
			// GetDirectoryName of a path that ends in a separator returns that folder without its
			// trailing separator.
			temporaryPath.Append( "System.IO.Path.GetTempPath() == " + System.IO.Path.GetDirectoryName(System.IO.Path.GetTempPath()) + "\r\n");
			// GetTempFileName creates a new empty file in the temp folder as a side effect of
			// returning its name.
			temporaryPath.Append( "System.IO.Path.GetTempPath() == " + System.IO.Path.GetTempFileName() + "\r\n");
			temporaryPath.Append( "ApplicationData == "             + System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\r\n");
			temporaryPath.Append( "LocalApplicationData == "        + System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\r\n");
			temporaryPath.Append( "Templates == "                   + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Templates) + "\r\n");
			temporaryPath.Append( "CommonApplicationData =="        + System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\r\n");
			temporaryPath.Append( "CommonProgramFilder == "         + System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\r\n");
			temporaryPath.Append( "Cookies == "                     + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Cookies) + "\r\n");
			temporaryPath.Append( "Desktop == "                     + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\r\n");
			temporaryPath.Append( "DesktopDirectory == "            + System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "\r\n");
			temporaryPath.Append( "Favorites == "                   + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites) + "\r\n");
			temporaryPath.Append( "History == "                     + System.Environment.GetFolderPath(System.Environment.SpecialFolder.History) + "\r\n");
			temporaryPath.Append( "InternetCache == "               + System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache) + "\r\n");
			temporaryPath.Append( "LocalApplicationData == "        + System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\r\n");
			temporaryPath.Append( "MyComputer == "                  + System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyComputer) + "\r\n");
			temporaryPath.Append( "MyMusic == "                     + System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic) + "\r\n");
			temporaryPath.Append( "MyPictures == "                  + System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "\r\n");
			temporaryPath.Append( "MyPictures == "                  + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\r\n");
			temporaryPath.Append( "ProgramFiles == "                + System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\r\n");
			temporaryPath.Append( "Programs == "                    + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\r\n");
			temporaryPath.Append( "Recent == "                      + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Recent) + "\r\n");
			temporaryPath.Append( "SendTo == "                      + System.Environment.GetFolderPath(System.Environment.SpecialFolder.SendTo) + "\r\n");
			temporaryPath.Append( "StartMenu == "                   + System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu) + "\r\n");
			temporaryPath.Append( "UserDomainName == "              + System.Environment.UserDomainName + "\r\n");
			temporaryPath.Append( "TickCount == "                   + System.Environment.TickCount.ToString() + "\r\n");
			temporaryPath.Append( "UserInteractive == "             + System.Environment.UserInteractive.ToString() + "\r\n");
			temporaryPath.Append( "Version == "                     + System.Environment.Version.ToString() + "\r\n");

			// The file name is fixed, so each call overwrites the previous report.
			string opentempPath = Path.Combine(tempPath, "temporary.tmp");

			CreateFile(temporaryPath.ToString(), opentempPath);
		}
		#endregion
		#endregion
		#region 读取文件
		/// <summary>
		/// 返回默认的html内容
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string ReadDefaultFile(string filename)
		{
			// A drive letter followed by ":\" anywhere in the name marks it as physical. Any other
			// name is mapped through ParseUtil.Path first.
			if (!Regex.IsMatch (filename, @"[A-Z]:\\",RegexOptions.IgnoreCase))
				filename = ParseUtil.Path(filename);
			StringBuilder builder = null;
			using (FileStream stream = File.OpenRead (filename))
			{
				try
				{
					builder = new StringBuilder ();
					// The file is read in 1024-byte chunks and decoded with the ANSI code page; the
					// decoder keeps a character that is split between two chunks.
					byte[] fileBytes = new byte [1024];
					Decoder decoder = Encoding.Default.GetDecoder ();
					// GetMaxCharCount sizes the buffer so the characters decoded from one full
					// chunk always fit.
					char[] chars = new char [Encoding.Default.GetMaxCharCount (fileBytes.Length)];
					int count;
					while ( (count = stream.Read (fileBytes, 0, fileBytes.Length)) > 0 )
					{
						// Only the number of characters the decoder actually produced is appended.
						// Bytes of an unfinished character wait inside the decoder for the next
						// chunk.
						builder.Append (chars, 0, decoder.GetChars (fileBytes, 0, count, chars, 0));
					}
				}
				finally
				{
					stream.Close ();
				}
			}
			return builder.ToString ();
		}


		/// <summary>
		/// 读取一个文件
		/// </summary>
		/// <param name="path">文件地址</param>
		/// <returns></returns>
		public static string ReadFileToEnd(string path)
		{
			// The path is mapped first, and the file is decoded with the ANSI code page.
			path = ParseUtil.Path(path);
			using (StreamReader reader = new StreamReader(path, Encoding.Default))
			{
				try
				{
					// The text is returned from inside try, and the finally block still closes the
					// reader before the method leaves.
					return reader.ReadToEnd();
				}
				finally
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// 读取一个文件
		/// </summary>
		/// <param name="path">文件地址</param>
		/// <returns></returns>
		public static string ReadFileToEnd(string path, Encoding encoding)
		{
			if (encoding == null)
				encoding = Encoding.Default;

			// Unlike the overload above, this path is not mapped, so it must be a path
			// StreamReader can open directly.
			using (StreamReader reader = new StreamReader(path, encoding))
			{
				try
				{
					return reader.ReadToEnd();
				}
				finally
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// 读取UTF-8格式的字符串
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string ReadUTF8File(string filename)
		{
			StringBuilder builder = null;
			// The name is not mapped, so it must be a physical path. The file is read in 256-byte
			// chunks and decoded as UTF-8; the decoder keeps a character split between two chunks.
			using (FileStream stream = File.OpenRead (filename))
			{
				try
				{
					builder = new StringBuilder ();
					byte[] fileBytes = new byte [256];
					Decoder decoder = Encoding.UTF8.GetDecoder ();
					// The buffer is sized for the UTF-8 worst case of one chunk.
					char[] chars = new char [Encoding.UTF8.GetMaxCharCount (fileBytes.Length)];
					int count;
					while ( (count = stream.Read (fileBytes, 0, fileBytes.Length)) > 0 )
					{
						builder.Append (chars, 0, decoder.GetChars (fileBytes, 0, count, chars, 0));
					}
					stream.Flush();
				}
				finally
				{
					stream.Close ();
				}
			}
			// The builder is always set before any read, so it is not null here. A failure in
			// File.OpenRead throws before this line is reached.
			return builder.ToString ();
		}
		#endregion

	}
}
