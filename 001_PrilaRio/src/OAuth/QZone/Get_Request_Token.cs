using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using Microsoft.JScript;

namespace PrilaRio.OAuth.QZone {
	public class OAuthBaseClass:System.Web.UI.Page {

		private string m_AppId=null;
		private string m_AppKey=null;
		private string m_CallBack=null;
		private string m_Signature_Method=null;
		private string m_Version=null;
		private string m_Request_Token_Url=null;
		private string m_Authorize_Url=null;
		private string m_Access_Token_Url=null;
        private string m_Get_User_Info_Url = null;

		private System.Uri m_Uri=null;
		private string m_Host=null;
		private string m_Url=null;
		private string m_RootDomain=null;

		protected string AppId {
			get { return m_AppId; }
			set { m_AppId=value; }
		}
		protected string AppKey {
			get { return m_AppKey; }
			set { m_AppKey=value; }
		}
		protected string CallBack {
			get { return m_CallBack; }
			set { m_CallBack=value; }
		}
		protected string Signature_Method {
			get { return m_Signature_Method; }
			set { m_Signature_Method=value; }
		}
		protected string Version {
			get { return m_Version; }
			set { m_Version=value; }
		}
		protected string Request_Token_Url {
			get { return m_Request_Token_Url; }
			set { m_Request_Token_Url=value; }
		}
		protected string Authorize_Url {
			get { return m_Authorize_Url; }
			set { m_Authorize_Url=value; }
		}
		protected string Access_Token_Url {
			get { return m_Access_Token_Url; }
			set { m_Access_Token_Url=value; }
		}
        protected string Get_User_Info_Url
        {
            get { return m_Get_User_Info_Url; }
            set { m_Get_User_Info_Url = value; }
        }
		protected string OAuth_Token_Secret {
			get { return (HttpContext.Current.Session["Qzone.OAuth.Token_Secret"]) as string; }
            set { HttpContext.Current.Session["Qzone.OAuth.Token_Secret"] = value; }
		}

		public System.Uri URI {
			get { return m_Uri; }
			set { m_Uri=value; }
		}
		public string Host {
			get { return m_Host; }
			set { m_Host=value; }
		}
		public string Url {
			get { return m_Url; }
			set { m_Url=value; }
		}
		public string RootDomain {
			get { return m_RootDomain; }
			set { m_RootDomain=value; }
		}

		public string EncodeURI(string url) {
			return GlobalObject.encodeURIComponent(url);
		}

		protected virtual void Page_Load(object sender,System.EventArgs e) {
			m_Url=HttpContext.Current.Request.Url.ToString().ToLower();
			m_Uri=new Uri(m_Url);
			m_Host=m_Uri.Host;
			string[] SourceDomainArray=m_Host.Split('.');
			int Length=SourceDomainArray[0].Length;
			m_RootDomain=m_Host.Substring(Length+1,m_Host.Length-Length-1);
            
			m_AppId = ConfigurationManager.AppSettings["Qzone.OAuth.AppId"];
			m_AppKey = ConfigurationManager.AppSettings["Qzone.OAuth.AppKey"];
			m_CallBack="http://"+m_Host+"/OAuth/QZone/Get_Access_Token.aspx";
			m_Signature_Method = ConfigurationManager.AppSettings["Qzone.OAuth.Signature_Method"];
			m_Version = ConfigurationManager.AppSettings["Qzone.OAuth.Version"];
			m_Request_Token_Url = ConfigurationManager.AppSettings["Qzone.OAuth.Request_Token_Url"];
			m_Authorize_Url = ConfigurationManager.AppSettings["Qzone.OAuth.Authorize_Url"];
			m_Access_Token_Url = ConfigurationManager.AppSettings["Qzone.OAuth.Access_Token_Url"];
            m_Get_User_Info_Url = ConfigurationManager.AppSettings["Qzone.OAuth.Get_User_Info_Url"];
		}
		protected virtual void QZoneoauth_Request_Token() {
		}
		protected virtual void QZoneoauth_Access_Token() {
		}

		protected string ReadWebData(string url) {
			Stream StreamReceive=null;
			StreamReader StreamReader=null;
			string ReturnData=null;
			try {
				HttpWebRequest Request=(HttpWebRequest)WebRequest.Create(url);
				Request.Method="GET";
				Request.MaximumAutomaticRedirections=3;
				Request.Timeout=10000;
				HttpWebResponse Response=(HttpWebResponse)Request.GetResponse();
				StreamReceive=Response.GetResponseStream();
				StreamReader=new StreamReader(StreamReceive);
				ReturnData=StreamReader.ReadToEnd();
			}
			catch {}
			finally {
				if(StreamReader!=null) StreamReader.Close();
				if(StreamReceive!=null) StreamReceive.Close();
			}
			return ReturnData;
		}
		protected string Create_Request_Token_Url(string url,System.Collections.Generic.Dictionary<string,string> keyvalues,string key) {
			System.Collections.Generic.List<string> list=new System.Collections.Generic.List<string>();
			foreach(System.Collections.Generic.KeyValuePair<string,string> keyvalue in keyvalues) list.Add(keyvalue.Key+"="+keyvalue.Value);
			string request=("GET"+"&"+(EncodeURI(url)+"&"+EncodeURI(string.Join("&",list.ToArray()))));
			string signature=EncodeURI(GetSignature(request,key));
            return (url+"?"+string.Join("&",list.ToArray())+"&oauth_signature="+signature);
		}
		protected int OAuth_Nonce {
			get { return DateTime.Today.Year+(DateTime.Today.Month*DateTime.Today.Day*DateTime.Now.Second+DateTime.Now.Millisecond); }
		}
		protected int OAuth_Timestamp {
			get { return System.Convert.ToInt32((DateTime.Now-TimeZone.CurrentTimeZone.ToLocalTime(System.Convert.ToDateTime("1970-1-1"))).TotalSeconds); }
		}
		protected string GetSignature(string dataToSign,string key) {
			HMACSHA1 hMACSHA1=new HMACSHA1(Encoding.ASCII.GetBytes(key));
			CryptoStream cryptoStream=new CryptoStream(Stream.Null,hMACSHA1,CryptoStreamMode.Write);
			byte[] dataBytes=Encoding.ASCII.GetBytes(dataToSign);
			cryptoStream.Write(dataBytes,0,dataBytes.Length);
			cryptoStream.Close();
			return System.Convert.ToBase64String(hMACSHA1.Hash,Base64FormattingOptions.None);
		}
	}
	public class Get_Request_Token:OAuthBaseClass {
		protected override void Page_Load(object sender,System.EventArgs e) {
			base.Page_Load(sender,e);
			QZoneoauth_Request_Token();

		}
		protected override void QZoneoauth_Request_Token() {
			int nonce=OAuth_Nonce;
			int timestamp=OAuth_Timestamp;
			System.Collections.Generic.Dictionary<string,string> keyvalues=new System.Collections.Generic.Dictionary<string,string>();
			keyvalues.Add("oauth_consumer_key",AppId);
			keyvalues.Add("oauth_nonce",nonce.ToString());
			keyvalues.Add("oauth_signature_method",Signature_Method);
			keyvalues.Add("oauth_timestamp",timestamp.ToString());
			keyvalues.Add("oauth_version",Version);
			string url=Create_Request_Token_Url(Request_Token_Url,keyvalues,AppKey+"&");
			string readdata=ReadWebData(url);
			if(readdata!=null && readdata.ToLower().Contains("error_code")==false) {
				System.Collections.Specialized.NameValueCollection dicCollection=HttpUtility.ParseQueryString(readdata);
				string jumpUrl=Authorize_Url+"?oauth_consumer_key="+AppId+"&oauth_token="+dicCollection["oauth_token"]+"&oauth_callback="+CallBack;
				OAuth_Token_Secret=dicCollection["oauth_token_secret"];
				Response.Redirect(jumpUrl,true);
			}
			else {
				Response.Write("登录失败："+readdata);
				Response.End();
			}
		}
	}
	
}
