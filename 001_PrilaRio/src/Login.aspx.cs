/*
 * Serves the sign-in page and its form actions from one endpoint. A first request with no posted
 * "act" field gets the static signin.html. The values "checkuid", "requestsignup", "requestsignin"
 * and "logout" go to handlers that each answer through MessageUtil.Terminator with a message or a
 * numeric user id. Sign-up and sign-in share the captcha code kept in Session["sn"] and hash
 * passwords the same SHA1 way, so submitted and stored hashes compare equal. Both make sure the
 * user's folder tree under /o/{userid} exists, and sign-in writes the login cookies that logout
 * later expires.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Caching;
using System.IO;
using System.Net;
using WebUti;

namespace PrilaRio
{
    /// <summary>
    /// Login 的摘要说明
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Its URI is passed to CookieUtil whenever login cookies are written or cleared.
        /// </summary>
        private Kernel kernel = new Kernel();

        private string m_Action;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks of the page's own form are ignored; only a first request is dispatched.
            if (Page.IsPostBack) return;

            // The action name arrives as a posted field, not in the query string, and is trimmed
            // before matching; an unknown value writes nothing at all.
            m_Action = Request.Form["act"];
            if (!String.IsNullOrEmpty(m_Action))
            {
                switch (m_Action.Trim())
                {
                    case "checkuid":
                        ValidateUsername();
                        break;

                    case "requestsignup":
                        SignUp_Click();
                        break;

                    case "requestsignin":
                        SignIn_Click();
                        break;

                    case "logout":
                        Logout_Click();
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Without an action, the raw HTML of /signin.html is sent in place of the page's
                // own markup, and Response.Clear drops anything buffered before it.
                string html = WebUti.FileUtil.ReadFileToEnd("/signin.html");
                Response.Clear();
                Response.Write(html);
            }
        }

        /// <summary>
        /// 会话管理：会员注册
        /// </summary>
        private void SignUp_Click()
        {
            // Each failed check calls MessageUtil.Terminator and has no return of its own, so the
            // later steps rely on that call not coming back; a missing form field makes Trim
            // throw, which the general catch reports.
            try
            {
                #region 0x1验证码

                //读取验证码
                string sn = Request.Form["sn"].Trim().ToLower();

                if (sn == "")
                    WebUti.MessageUtil.Terminator("请输入验证码！");

                // Convert.ToString turns a missing session value into an empty string, so with no
                // code in the session any non-empty input fails; both sides are lower-cased, so
                // the match ignores case.
                string cscode = Convert.ToString(Session["sn"]).Trim().ToLower();

                if (!sn.Equals(cscode))
                    WebUti.MessageUtil.Terminator("验证码输入不正确！");

                #endregion

                #region 0x2账户有效性

                //读取登录帐号
                string uid = Request.Form["uid"].Trim();
                if (uid == "")
                    WebUti.MessageUtil.Terminator("请输入登录帐号！");

                //读取登录密码
                string pwd = Request.Form["pwd"].Trim();                
                if (pwd == "")
                    WebUti.MessageUtil.Terminator("请输入登录密码！");

                string pd2 = Request.Form["pd2"].Trim();
                if (pd2 == "")
                    WebUti.MessageUtil.Terminator("请输入确认密码！");

                // Both password fields are compared after trimming, so values that differ only in
                // surrounding spaces count as equal.
                if (!pwd.Equals(pd2))
                    WebUti.MessageUtil.Terminator("两次密码输入不一样！");

                //读取性别
                string sex = Request.Form["sex"].Trim();
                if (sex == "")
                    WebUti.MessageUtil.Terminator("请选择性别！");                

                //获取登录User信息
                string ip = NetUtil.IPAddress;

                //读取登录地点
                string addr = IPQuery.GetIPRegionAddress();

                //读取系统信息
                string si = NetUtil.SystemInfo;

                // With "SHA1" the hash is 40 hexadecimal characters, which fits the 50-character
                // length given for the password parameter; SignIn_Click hashes the same way so
                // stored and submitted values match.
                string passwordHash = FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "SHA1");

                string sql = "sp_SignUp";
                string pd = "userid"; //out paramter* sql output
                // cols, values, vLength and dbt are parallel arrays where entry i of each
                // describes the same stored-procedure parameter, so adding or reordering one means
                // changing all four together.
                string[] cols = new string[] { "username", "password", "signupip", "signuplocation", "signupsys"
                    , "gender", "original" };
                int[] vLength = new int[] { 20, 50, 15, 20, 255, 1, 50 };
                
                #endregion

                // The "original" parameter is always sent as database null at sign-up.
                object[] values = new object[] { uid, passwordHash, ip, addr, si, sex, DBNull.Value };

                SqlDbType[] dbt = new SqlDbType[] { SqlDbType.NVarChar, SqlDbType.VarChar
                    , SqlDbType.VarChar, SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.NVarChar };               

                // sp_SignUp reports the new user id through the "userid" output parameter, and 0
                // is treated as the user name already being taken.
                int ouid = SqlDatabase.UpdateReturnInteger(sql, pd, cols, values, vLength, dbt);
                if (ouid == 0)
                    MessageUtil.Terminator("用户名已经存在，请重新选择！");

                // Login cookies from any earlier session are cleared; sign-up itself writes no new
                // ones.
                CookieUtil.Logout(CookieUtil.CookieNames, kernel.URI);

                // Every new account gets /o/{id} plus twenty subfolders numbered 0 to 19, for
                // example /o/57/0 through /o/57/19 for id 57.
                string dir = "/o/" + ouid;
                FileUtil.CreateDirectory(dir);
                for (int i = 0; i < 20; i++) FileUtil.CreateDirectory(dir + "/" + i);                

                // On success the reply is only the new numeric user id.
                MessageUtil.Terminator(ouid);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any other failure, including a missing form field, is answered with the full
                // exception text.
                MessageUtil.Terminator("SignUp_Click exception:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 会话管理：会员登录
        /// </summary>
        private void SignIn_Click()
        {
            #region 0x1安全检测

            //读取验证码
            string sn = Request.Form["sn"];
            // The captcha is checked only when one is posted; an empty or absent "sn" skips the
            // comparison entirely.
            if (!string.IsNullOrEmpty(sn))
            {
                string cscode = Convert.ToString(Session["sn"]).Trim().ToLower();
                if (!sn.Trim().ToLower().Equals(cscode))
                    WebUti.MessageUtil.Terminator("验证码输入不正确！");
            }

            //读取登录帐号
            string uid = Request.Form["uid"].Trim();
            if ("" == uid)
                WebUti.MessageUtil.Terminator("请输入您的登录帐号！");

            //读取登录密码
            string pwd = Request.Form["pwd"].Trim();
            if ("" == pwd)
                WebUti.MessageUtil.Terminator("请输入您的登录密码！");

            // The plain password is replaced by its SHA1 hash before use, the same form
            // SignUp_Click stores.
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "SHA1");

            // 读取其他
            string ip = WebUti.NetUtil.IPAddress;
            string addr = WebUti.IPQuery.GetIPRegionAddress();
            string si = WebUti.NetUtil.SystemInfo;

            string sql = null;
            string[] cols;
            DataRow row = null;

            try
            {
                DataTableCollection Dats;

                #region 0x2存储过程

                sql = "sp_SignIn";
                cols = new string[] { "username", "password", "signinip", "signinlocation", "signinsys" };

                // The order here must match cols, vLength and dbt entry for entry.
                object[] values = new object[] { uid, pwd, ip, addr, si };

                int[] vLength = new int[] { 20, 50, 15, 20, 255 };
                SqlDbType[] dbt = new SqlDbType[] { SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.VarChar };

                // The procedure's result sets are read as tables, and a matching login is expected
                // as the first row of the first table.
                Dats = WebUti.SqlDatabase.UpdateReturnDataSet(sql, cols, values, vLength, dbt).Tables;

                #endregion

                // Getting no result table at all is treated as a wrong account or password.
                if (0 == Dats.Count)
                {//用户账户或密码错误
                    WebUti.MessageUtil.Terminator("您的帐号或密码错误，请重新输入！");
                }
                else
                {
                    row = Dats[0].Rows[0];
                }
            }
            catch (ThreadAbortException) { }
            catch { WebUti.MessageUtil.Terminator("登录失败，意外错误！"); }

            #endregion

            #region 0x3数据分析

            // Columns are read by position: 0 user id (int), 1 user groups, 2 nickname, 3
            // privilege, 4 frozen flag (bool); the casts fail if the procedure returns other types
            // or another order.
            int userid = (int)row[0];
            string usergroups = row[1].ToString().Trim();
            string nickname = row[2].ToString().Trim();
            string privilege = row[3].ToString();
            bool frozen = (bool)row[4];
            // An empty group value falls back to the login name, so uid "u01" with blank groups
            // gives usergroups "u01".
            if (usergroups == "") usergroups = uid;

            #endregion

            try
            {
                #region 0x4创建用户Cookie

                // A frozen account is stopped before any cookie is written.
                if (frozen)
                    WebUti.MessageUtil.Terminator("抱歉，您的帐户暂时被管理员冻结了！");

                //Session/Cookie
                CookieUtil.CreateUserCookie(CookieUtil.CookieNames
                    , new object[] { userid, usergroups, privilege, nickname }
                    , kernel.URI, Request.Form["memory"]);

                // The cookie values go in the order userid, usergroups, privilege, nickname
                // together with the posted "memory" field. The id is then read back from the
                // "userid" cookie, and anything below 1 counts as a failed login.
                userid = CookieUtil.GetCookieInt32("userid");
                if (userid < 1)
                    MessageUtil.Terminator("登录失败！" + userid);

                // The captcha code is dropped after a successful login so the same code cannot
                // serve another attempt.
                Session.Remove("sn");
 
                // This check uses the physical path from Server.MapPath with backslash separators,
                // and the folders are created only when /o/{userid} is missing.
                string usrdir = Server.MapPath("/o/" + userid);
                if (!Directory.Exists(usrdir))
                {
                    FileUtil.CreateDirectory(usrdir);
                    for (int i = 0; i < 20; i++) FileUtil.CreateDirectory(usrdir + "\\" + i);
                }
                #endregion
                // The success reply is the user id as read back from the cookie.
                MessageUtil.Terminator(userid);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator("SignIn_Click:\r\n" + ex.ToString());
            }
        }

        private void Logout_Click()
        {
            Uri uri = new Uri(Request.Url.ToString());
            string host = uri.Host;
            string domain = host;
            string prefix = domain.Split('.')[0];
            domain = host.Substring(prefix.Length, host.Length - prefix.Length);

            try
            {
                // Every cookie the browser sent, except "guestid" (compared case-insensitively),
                // is replaced by an empty one that expired a day ago, at path "/" on the computed
                // domain.
                HttpCookieCollection cookies = Request.Cookies;
                int length = cookies.Count;
                for (int i = 0; i < length; i++)
                {
                    string nm = cookies[i].Name;
                    if (nm.ToLower() == "guestid") continue;
                    
                    HttpCookie cookie = new HttpCookie(nm, null);
                    cookie.Domain = domain;
                    cookie.Path = "/";
                    cookie.Expires = System.DateTime.Now.AddDays(-1);
                    Response.Cookies.Add(cookie);
                }

                // The names in CookieUtil.CookieNames are expired as well, so login cookies are
                // removed even when the browser did not send them with this request.
                string[] cks = WebUti.CookieUtil.CookieNames;
                length = cks.Length;
                for (int i = 0; i < length; i++)
                {
                    string nm = cks[i];

                    HttpCookie cookie = new HttpCookie(nm, null);
                    cookie.Domain = domain;
                    cookie.Path = "/";
                    cookie.Expires = System.DateTime.Now.AddDays(-1);
                    Response.Cookies.Add(cookie);
                }

                #region logout return

                // The reply is the value in the second column of the seventh row of the first
                // table read from /xml/cfgs.xml, so reordering rows in that file changes what
                // logout returns.
                string logoutrdr = WebUti.XmlUtil.GetDataSet("/xml/cfgs.xml").Tables[0].Rows[6][1].ToString();
                MessageUtil.Terminator(logoutrdr);

                #endregion
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator("Logout_Click exception:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 使用AJAX技术验证用户账户的有效性
        /// 存储过程：sp_UserNameExists
        /// </summary>
        private void ValidateUsername()
        {
            try
            {
                //读取登录帐号
                string uid = Request.Form["uid"].Trim();
                // An empty name is answered with a red HTML message, with no database lookup.
                if (uid == "")
                    WebUti.MessageUtil.Terminator("<b style=\"color:red;\">请输入登录帐号！</b>");

                string sql = "sp_UserNameExists";
                string[] cols = new string[] { "username" };
                object[] values = new object[] { uid };
                int[] vLength = new int[] { 20 };
                SqlDbType[] dbt = new SqlDbType[] { SqlDbType.NVarChar };

                // IsExists returning false means sp_UserNameExists found no such user, so the name
                // is free and a green HTML fragment is returned; otherwise a red one.
                if (SqlDatabase.IsExists(sql, cols, values, vLength, dbt) == false)
                {
                    //you can use this username
                    WebUti.MessageUtil.Terminator("<b style=\"color:green;\">恭喜，该账号有效！</b>");
                }
                else
                {
                    WebUti.MessageUtil.Terminator("<b style=\"color:red;\">抱歉，该账号已经存在，请重新选择！</b>");
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator("ValidateUsername exception:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 使用AJAX技术验证用户账户的有效性
        /// 存储过程：sp_Password_Exists
        /// </summary>
        private void ValidatePassword()
        {
            try
            {
                //读取登录密码
                string pwd = Request.Form["pwd"].Trim();
                if (pwd == "")
                    WebUti.MessageUtil.Terminator("Invalid Password");

                //读取登录帐户ID
                int uid = int.Parse(Request.Form["uid"].Trim());
                if (uid < 1)
                    WebUti.MessageUtil.Terminator("Invalid UserId");

                string sql = "sp_PasswordExists";
                string[] cols = new string[] { "userid", "password" };
                object[] values = new object[] { uid, FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "SHA1") };
                int[] vLength = new int[] { 4, 50 };
                SqlDbType[] dbt = new SqlDbType[] { SqlDbType.Int, SqlDbType.NVarChar };

                if (WebUti.SqlDatabase.IsExists(sql, cols, values, vLength, dbt) == false)
                {
                    WebUti.MessageUtil.Terminator("密码不正确！");
                }
                else
                {
                    WebUti.MessageUtil.Terminator(uid);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator("ValidatePassword exception:\r\n" + ex.ToString());
            }
        }
    }
}
