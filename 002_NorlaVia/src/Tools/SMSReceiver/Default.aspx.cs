/*
 * Forwards a message request to the URL given in the posturl field and echoes the remote service's
 * reply. Page_Load hands every request to Submit_Click, which chooses how to forward from where
 * the username arrived: a form body means POST, a query string means GET. It re-encodes the
 * username, password, mobiles, content, targetdate and xmlmode fields into one form-encoded string
 * and passes it to PostMethodRequest or GetMethodRequest. Both helpers return either the reply
 * text or a description of the failure, and Submit_Click writes that text as XML or as
 * HTML-encoded text depending on xmlmode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.Web.Configuration;
using System.IO;
using System.Text;
using WebUti;

namespace NorlaVia.Tools.SMSReceiver
{
    public class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Submit_Click();
        }

        protected void Submit_Click()
        {
            bool isPost = true;//是否以PostMethod方式发送

            //获取Post表单
            string username = Request.Form["username"];

            //如果没有获取到Post表单，说明以GetMethod方式访问
            if (username == null)
            {
                username = Request.QueryString["username"];
                isPost = false;
            }

            //如果用户未传入用户名，则不接收服务器提交的返回数据。
            if (username == null)
            {
                return;
            }

            // The HttpRequest indexer looks in both the query string and the form, so these reads
            // serve the POST path and the GET path alike.
            string password = Request["password"].Trim();
            string mobiles = Request["mobiles"].Trim();
            string content = Request["content"].Trim();
            string targetdate = Request["targetdate"].Trim();
            string xmlmode = Request["xmlmode"].Trim();  //提交到提供消息服务URL所必须具备的 URL参数
            string postUrl = Request["posturl"].Trim();


            // Each value is URL-encoded, with spaces as '+' and '&' as '%26', so content 'a b&c'
            // travels as 'content=a+b%26c' and cannot split into extra pairs. The same string
            // becomes the POST body or the query string.
            string postData = "username=" + Server.UrlEncode(username) + "&password=" + Server.UrlEncode(password) + "&mobiles=" + Server.UrlEncode(mobiles)
                + "&content=" + Server.UrlEncode(content) + "&targetdate=" + Server.UrlEncode(targetdate) + "&xmlmode=" + Server.UrlEncode(xmlmode);

            string result;

            if (isPost)
            {
                result = PostMethodRequest(postData, postUrl);
            }
            else
            {
                result = GetMethodRequest(postUrl + "?" + postData);
            }

            // Clear drops anything already buffered so the reply is the whole response body, and
            // End stops the page so nothing is appended after it.
            Response.Clear();
            Response.Charset = "utf-8";
            // A non-empty xmlmode passes the remote text through unchanged as XML. Otherwise the
            // text is HTML-encoded so markup or error text shows literally, e.g. '<b>' appears as
            // '&lt;b&gt;'.
            Response.ContentType = !string.IsNullOrEmpty(xmlmode) ? "text/xml" : "text/html";
            Response.Write(!string.IsNullOrEmpty(xmlmode) ? result : HttpUtility.HtmlEncode(result));
            Response.End();
        }

        public string PostMethodRequest(string postData, string postUrl)
        {
            string result = "";

            Stream postStream = null;
            HttpWebResponse response = null;
            StreamReader srReadData = null;

            try
            {
                Encoding encoding = Encoding.GetEncoding("gb2312");//GB2312

                encoding = Encoding.UTF8;
                // ContentLength must count bytes; postData is already URL-encoded ASCII, so bytes
                // and characters match here, but the length is still taken from the encoded array.
                byte[] byteData = encoding.GetBytes(postData);
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(postUrl);

                webrequest.Method = "POST";
                webrequest.ContentType = "application/x-www-form-urlencoded";
                webrequest.ContentLength = byteData.Length;

                postStream = webrequest.GetRequestStream();
                postStream.Write(byteData, 0, byteData.Length);
                postStream.Flush();

                // GetResponse throws a WebException for error statuses such as 404 or 500, so
                // those reach the catch block instead of this status check.
                response = (HttpWebResponse)webrequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    srReadData = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    result = srReadData.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Failures become the returned string, so Submit_Click echoes a description of the
                // failed call instead of the page raising an error.
                result = "postData(" + postData + ") postUrl(" + postUrl + ") " + ex.ToString();
            }
            finally
            {
                if (postStream != null)
                {
                    postStream.Close();
                    postStream.Dispose();

                }

                if (response != null)
                {
                    response.Close();
                }

                if (srReadData != null)
                {
                    srReadData.Close();
                    srReadData.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Issues a GET to the full URL, which already carries the query string, and returns the
        /// decoded body. Error statuses throw from GetResponse and come back as error text.
        /// </summary>
        public string GetMethodRequest(string postUrl)
        {
            Uri httpURL = new Uri(postUrl);
            //定义request实例，与指定URL定位资源
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(httpURL);

            string result = "";
            Stream receiveStream = null;
            StreamReader sr = null;
            HttpWebResponse webResponse = null;

            try
            {
                //以下是发送数据
                webRequest.KeepAlive = false;
                webRequest.ProtocolVersion = System.Net.HttpVersion.Version10;
                webRequest.Method = "GET";

                //设置ContentType
                webRequest.ContentType = "application/x-www-form-urlencoded";
                //自动转向
                webRequest.AllowAutoRedirect = true;
                //设最大转向10次
                webRequest.MaximumAutomaticRedirections = 10;
                //设置超时1分钟
                webRequest.Timeout = (int)new TimeSpan(0, 0, 60).TotalMilliseconds;
                //设置UserAgent
                webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";

                webResponse = (HttpWebResponse)webRequest.GetResponse();
                receiveStream = webResponse.GetResponseStream();
                // The body is always decoded as UTF-8, whatever charset the server declares.
                sr = new StreamReader(receiveStream, Encoding.UTF8);
                //获取响应数据
                result = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                result = "postUrl(" + postUrl + ") " + ex.ToString();
            }
            finally
            {
                if (receiveStream != null)
                {
                    receiveStream.Close();
                    receiveStream.Dispose();
                    receiveStream = null;
                }

                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                    sr = null;
                }

                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
            }

            return result;
        }
    }
}
