/*
 * Page_Load URL-decodes a fixed, percent-encoded query URL and writes the result to the response.
 * GetHttpWebResponse sends a GET that follows redirects and returns null on any failure.
 * CreateFTPDirectory returns a bool that is true when the FTP directory was created or when the
 * server answered with a file-unavailable status. RequestState groups a 1024-byte buffer with a
 * request, a response and a response stream.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;  
using System.IO; 

namespace PrilaRio
{
	// State object for reading client data asynchronously
	public class RequestState {
		// Size of receive buffer.  
		private const int BUFFER_SIZE = 1024;  
		// Receive  buffer.
		public byte[] BufferRead;
		public HttpWebRequest request;
		public HttpWebResponse response;
		public Stream streamResponse;
		public RequestState() {
			// The buffer is allocated once per state object, at BUFFER_SIZE bytes; response keeps
			// its default null.
			BufferRead = new byte[BUFFER_SIZE];
			request = null;
			streamResponse = null;
		}
	}
	public class MapAbc : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string url = @"http://ditu.google.cn/maps?f=q&source=s_q&hl=zh-CN&geocode=&q=%E9%83%91%E5%B7%9E&aq=&sll=34.746985,113.624899&sspn=0.801159,1.159058&brcurrent=3,0x35d76594f09b6a9d:0x7932ee19f4cced2c,0%3B5,0,0&ie=UTF8&hq=&hnear=%E6%B2%B3%E5%8D%97%E7%9C%81%E9%83%91%E5%B7%9E&z=10";
			// Server.UrlDecode turns the percent escapes into characters before writing, so the
			// client receives the decoded text.
			Response.Write(Server.UrlDecode(url));
		}

		public HttpWebResponse GetHttpWebResponse(string url) {
			HttpWebRequest request;
			try {
				request = (HttpWebRequest)WebRequest.Create(url);
				request.Method="GET";
				request.Accept="*/*";
				request.UserAgent="Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322)";
				request.AllowAutoRedirect=true;
				// The caller owns the returned response and must close it; any exception,
				// including the WebException that GetResponse raises for an error status, yields
				// null instead.
				return (HttpWebResponse)request.GetResponse();
			}catch{
				return null;
			}
		}

		private bool CreateFTPDirectory(string directory)
		{
			try
			{
				//create the directory
				FtpWebRequest requestDir = (FtpWebRequest)FtpWebRequest.Create(new Uri(directory));
				requestDir.Method = WebRequestMethods.Ftp.MakeDirectory;
				requestDir.Credentials = new NetworkCredential("username","password");
				requestDir.UsePassive = true;
				requestDir.UseBinary = true;
				requestDir.KeepAlive = false;
				FtpWebResponse response = (FtpWebResponse)requestDir.GetResponse();
				Stream ftpStream = response.GetResponseStream();
				// Stream and response are closed before returning, and KeepAlive is false, so the
				// FTP connection is not held open for reuse.
				ftpStream.Close();
				response.Close();

				return true;
			}
			catch (WebException ex)
			{
				FtpWebResponse response = (FtpWebResponse)ex.Response;
				if (response == null) return false;
				// A real creation and this status both count as success; any other status, and a
				// failure that carries no response, return false.
				if (response.StatusCode ==
				    FtpStatusCode.ActionNotTakenFileUnavailable)
				{
					//Does not exist
					response.Close();
					return true;
				}
				response.Close();
				return false;
			}
		}
	}
}
