/*
 * Reads request details from the current ASP.NET context, namely the server name, client address
 * and user agent, and wraps simple outbound HTTP GETs. GetHttpWebResponse yields the response that
 * ReadWebData reads as text or SaveBinaryFile copies to disk, and each of those closes the
 * response stream when done. SERVER_NAME is a static readonly field filled once, when the type
 * initialises, from whatever request is current at that time. Without a current request, that
 * initialiser throws TypeInitializationException, and the other context members throw
 * NullReferenceException.
 */
using System;
using System.Text;
using System.Web;
using System.Net;
using System.IO;
using System.Net.Sockets;

namespace WebUti
{
    /// <summary>
    /// 网络工具类
    /// </summary>
    public class NetUtil
    {
        /// <summary>
        /// 服务器名
        /// </summary>
        public static readonly string SERVER_NAME = Context.Request.ServerVariables["SERVER_NAME"];

        /// <summary>
        /// 得到当前上下文
        /// </summary>
        public static HttpContext Context
        {
            get { return HttpContext.Current; }
        }

        /// <summary>  
        /// 得到真实客户端IP地址  
        /// </summary>  
        public static string IPAddress
        {
            get
            {
                // The forwarded-for header is checked first and returned exactly as sent, which
                // may be a comma-separated list of addresses.
                string clientIP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (string.IsNullOrEmpty( clientIP ))
                {
                    // The fallbacks run in order: REMOTE_ADDR, then UserHostAddress, then the Via
                    // header, each used only when the one before is null or empty.
                    clientIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                    if (string.IsNullOrEmpty( clientIP ))
                    {
                        clientIP = HttpContext.Current.Request.UserHostAddress;
                        if (string.IsNullOrEmpty( clientIP ))
                        {
                            clientIP = Context.Request.ServerVariables["HTTP_VIA"];
                            if (string.IsNullOrEmpty( clientIP ))
                            {
                                // The last resort resolves the server's own host name and returns
                                // its first non-empty address. That value describes the server,
                                // not the client.
                                IPHostEntry ipEntry = Dns.GetHostEntry( Dns.GetHostName() );
                                foreach (System.Net.IPAddress ipa in ipEntry.AddressList)
                                {
                                    string ip = ipa.ToString();
                                    if (!string.IsNullOrEmpty( ip ))
                                    {
                                        return ip;
                                    }
                                }
                                // This is reached only when DNS gives no usable address, so the
                                // result is the literal "unknown".
                                if (string.IsNullOrEmpty( clientIP )) clientIP = "unknown";
                            }
                        }
                    }
                }
                return clientIP;
            }
        }

        /// <summary>
        /// 获取客户端信息
        /// </summary>
        public static string SystemInfo
        {
            get
            {
                // A missing User-Agent gives an empty string rather than null.
                return (Context.Request.ServerVariables["http_user_agent"] ?? "").Trim();
            }
        }

        /// <summary>  
        /// 获取请求HttpWebResponse  
        /// </summary>  
        /// <param name="url">URL</param>  
        /// <returns>HttpWebResponse</returns>  
        public static HttpWebResponse GetHttpWebResponse( string url )
        {
            try
            {
                // Any failure returns null, so callers must check the result before passing it on.
                // This covers a malformed URL, a network error, or a non-success status, which
                // HttpWebRequest raises as WebException. The request sends a fixed browser-style
                // User-Agent and follows redirects.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create( url );
                webRequest.Method = "GET";
                webRequest.Accept = "*/*";
                webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322)";
                webRequest.AllowAutoRedirect = true;
                return (HttpWebResponse)webRequest.GetResponse();
            }
            catch
            {
                return null;
            }
        }


        // 读取网页  
        public static string ReadWebData( HttpWebResponse rep, Encoding encoding )
        {
            StringBuilder sb = null;
            Stream stream = null;
            StreamReader sr = null;
            try
            {
                stream = rep.GetResponseStream();
                // A null encoding means UTF-8. The text is read 256 characters at a time until
                // Read returns 0.
                sr = new StreamReader( stream, encoding == null ? Encoding.UTF8 : encoding );
                char[] cc = new char[256];
                int readLen = sr.Read( cc, 0, 256 );
                sb = new StringBuilder();
                while (readLen > 0)
                {
                    string str = new string( cc, 0, readLen );
                    sb.Append( str );
                    readLen = sr.Read( cc, 0, 256 );
                }
            }
            finally
            {
                // Exceptions, including a null rep, propagate after this cleanup. Closing the
                // reader also closes the stream, and the second Close has no further effect.
                if (stream != null) stream.Close();
                if (sr != null) sr.Close();
            }
            return sb.ToString();
        }

        // 保存Response的内容到文件  
        public static void SaveBinaryFile( HttpWebResponse response, String path )
        {

            Stream outStream = null;
            Stream inStream = null;
            try
            {
                // File.Create overwrites any existing file at path.
                outStream = System.IO.File.Create( path );
                inStream = response.GetResponseStream();

                byte[] buf = new byte[256];
                int l;
                do
                {
                    // Bytes are copied in 256-byte chunks until Read returns 0. If the copy fails
                    // midway, the partial file stays on disk.
                    l = inStream.Read( buf, 0, buf.Length );
                    if (l > 0)
                        outStream.Write( buf, 0, l );
                } while (l > 0);
            }
            finally
            {
                if (outStream != null) outStream.Close();
                if (inStream != null) inStream.Close();
            }
        }
    }
}
