/*
 * Handles form posts for this page. Initialize reads the act request value into Action, and
 * Startup lower-cases it and calls one private handler per action. Each handler reads its inputs
 * from Request.Form or the WebUti.Utility helpers, checks them, runs SQL text or a stored
 * procedure through WebUti.SqlDatabase, sometimes deletes or creates files under the /o/ tree, and
 * writes one answer through a Terminator call. Handlers share the posted form, the session captcha
 * value "sn", the user cookies and o.UserId, which the ownership checks compare with stored userid
 * columns. Every handler uses the same two catches: a ThreadAbortException is swallowed, and any
 * other exception is written back as text.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace PrilaRio.Module.Backroom
{
    /// <summary>
    /// The only state declared here is the inherited Action string. Everything else comes from the
    /// request, the session, the cookies and the members CityId and o, which are used but not
    /// declared in this class.
    /// </summary>
    public class Engine : WebPageBaseClass
    {
        /// <summary>
        /// Takes act from the request. Startup depends on it: an empty Action is answered with a
        /// fixed message at Startup's first line.
        /// </summary>
        internal override void Initialize()
        {
            Action = WebUti.Utility.GetRequestString("act");
        }

        /// <summary>
        /// Chooses the handler for Action. Each handler writes its own answer, so Startup writes
        /// nothing itself except when act is missing.
        /// </summary>
        internal override void Startup()
        {
            // This check comes first because the switch below calls ToLower, and that would throw
            // if Action were null.
            if (string.IsNullOrEmpty(Action)) { WebUti.MessageUtil.Terminator("Page Node Found."); }

            // Action is lower-cased, so matching ignores case. An act that matches no case leaves
            // the switch without any answer being written.
            switch (Action.ToLower())
            {
                #region Common

                case "removeimagesframajaxpost":
                    {
                        RemoveImagesFramAjaxPost();
                    }
                break;

                // Passing zeros and a null table name makes RefreshSinglePubdate read aid, bid,
                // cid, id and the table name from the form. Passing true makes it write the
                // timestamp as the answer.
                case "refreshsinglepubdate":
                    {
                        RefreshSinglePubdate(0, 0, 0, 0, null, true);
                    }
                break;

                case "refreshmultipubdate":
                    {
                        RefreshMultiPubdate();
                    }
                break;

                // RemoveSingleDatAndImages is called the same way: zeros and null mean every value
                // comes from the form, and true means that call writes the result.
                case "removesingledatandimages":
                    {
                        RemoveSingleDatAndImages(0, 0, 0, 0, null, true);
                    }
                break;

                // The case is named removemultirealty, but RemoveMultiDat works on whatever table
                // the v field names.
                case "removemultirealty":
                    {
                        RemoveMultiDat();
                    }
                break;

                case "hitsupdate":
                    {
                        HitsUpdate();
                    }
                break;

                case "useraddfavorite":
                    {
                        UserAddFavorite();
                    }
                break;

                case "removeuserfavorite":
                    {
                        RemoveUserFavorite();
                    }
                break;

                // Zeros make StaticPageRewriter take bid and cid from the request, and true lets
                // it answer with bid.
                case "staticpagerewriter":
                    {
                        StaticPageRewriter(0, 0, true);
                    }
                break;

                // Zeros make RefreshSingleIntegrated read aid, bid, cid and id from the form
                // before it touches the Integrated table.
                case "refreshsingleintegrated":
                    {
                        RefreshSingleIntegrated(0, 0, 0, 0, true);
                    }
                break;
            
                #endregion

                #region Join members of user

                case "signup":
                    {
                        SignUp_Click();
                    }
                break;
            
                case "signin":
                    {
                        SignIn_Click();
                    }
                break;
            
                case "validateusername":
                    {
                        ValidateUsername();
                    }
                break;
            
                case "validatepassword":
                    {
                        ValidatePassword();
                    }
                break;
            
                case "logout":
                    {
                        Logout_Click();
                    }
                break;
            
                #endregion

                #region ...

                    // Both interview cases build one side of the pair from o.UserId and the other
                    // side from posted fields.
                    case "users_company_interviewee": Users_Company_Interviewee(); break;

                    case "hunting_interviewer": CompanyDeliverRequestToJobHunting_Interviewer(); break;
            
                #endregion
            }
        }

        /// <summary>
        /// Deletes one image record, one image file, or both, in a single post. igid selects a row
        /// in the dir_Images table and igurl names a file; each part is skipped when its field is
        /// zero or empty. The answer is igid, which holds the affected-row count after a delete
        /// instead of the posted id. For example, igid=0 with igurl set deletes only the file and
        /// answers 0.
        /// </summary>
        private void RemoveImagesFramAjaxPost()
        {
            try
            {
                // A missing form field makes Trim throw on null, and a non-numeric igid makes
                // int.Parse throw. Both cases end in the general catch below.
                int igid = int.Parse(Request.Form["igid"].Trim());
                string igurl = Request.Form["igurl"].Trim();
                string dir = Request.Form["dir"].Trim();
                if (igid > 0)
                {
                    // dir is pasted into the table names of both statements, so it is limited to
                    // word characters before any SQL is built.
                    if (!Regex.IsMatch(dir, @"^\w+$")) WebUti.MessageUtil.Terminator("invalid dir");
                    // A null scalar means either no image row has this igid, or its parent row in
                    // the dir table has a different userid than o.UserId.
                    if (null == WebUti.SqlDatabase.ExecuteScalar("SELECT igid FROM [" + dir + "_Images] WHERE igid=@igid AND id IN (SELECT id FROM [" + dir + "] WHERE userid=@userid)", new string[] { "igid", "userid" }, new object[] { igid, o.UserId })) WebUti.MessageUtil.Terminator("删除失败"); // 只删除自己信息的图片
                    // igid is overwritten with the affected-row count, and that count is what the
                    // final Terminator reports.
                    igid = WebUti.SqlDatabase.ExecuteNonQuery("DELETE FROM [" + dir + "_Images] WHERE igid=" + igid);
                }
                if (igurl != "")
                {
                    // MapPath turns the posted virtual path into a physical one, so IsInsideFolder
                    // can compare it with the mapped /o/{o.UserId}/ folder.
                    string abspath = Server.MapPath(igurl);
                    if (File.Exists(abspath) && WebUti.FileUtil.IsInsideFolder(abspath, Server.MapPath("/o/" + o.UserId + "/"))) File.Delete(abspath); // 只删除自己上传目录中的文件
                }
                WebUti.MessageUtil.Terminator(igid);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                // Any other failure, including a missing field, is answered with the handler name
                // and the full exception text.
                WebUti.MessageUtil.Terminator("RemoveImagesFramAjaxPost exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Adds one to the hits column of a single row and answers the new total. aid chooses the
        /// table: 1 is Realty, 3 is FleaMarket, 6 is Article, and any other positive value, for
        /// example 2 or 5, falls through to Integrated.
        /// </summary>
        private void HitsUpdate()
        {
            try
            {
                // GetInt32 results below 1 are refused, so both aid and id must be positive before
                // the table is chosen.
                int aid = WebUti.Utility.GetInt32("aid");
                if (aid < 1) WebUti.MessageUtil.Terminator("aid is null");
                int id = WebUti.Utility.GetInt32("id");
                if (id < 1) WebUti.MessageUtil.Terminator("id is null");
                string tb_name = null;
                if (aid == 1)
                {
                    tb_name = "Realty";
                }
                else if (aid == 3)
                {
                    tb_name = "FleaMarket";
                }
                else if (aid == 6)
                {
                    tb_name = "Article";
                }
                else
                {
                    tb_name = "Integrated";
                }
                // The batch runs the UPDATE and then the SELECT. The UPDATE yields no result set,
                // so the scalar read is the count after the increment: a row at 41 becomes 42, and
                // 42 is written out.
                WebUti.MessageUtil.Terminator(WebUti.SqlDatabase.ExecuteScalar("UPDATE [" + tb_name + "] SET hits=hits+1 WHERE id=" + id + ";SELECT hits FROM [" + tb_name + "] WHERE id=" + id));
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("HitsUpdate exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Saves a favourite for o.UserId through sp_User_Favorite and answers the integer the
        /// procedure call returns. aid is parsed strictly from the form, while bid and cid come
        /// through GetInt32. tit and url must be non-empty after trimming.
        /// </summary>
        private void UserAddFavorite()
        {
            try
            {
                // A user id below 1 is refused before any field is read.
                if (o.UserId < 1) WebUti.MessageUtil.Terminator("请先登录后再进行收藏！");
                int aid = int.Parse(Request.Form["aid"].Trim());
                int bid = WebUti.Utility.GetInt32("bid");
                int cid = WebUti.Utility.GetInt32("cid");
                string title = Request.Form["tit"].Trim();
                if (title == "") WebUti.MessageUtil.Terminator("invalid tit");
                string url = Request.Form["url"].Trim();
                if (url == "") WebUti.MessageUtil.Terminator("invalid url");
                // The names, values, sizes and types are parallel arrays and must keep the same
                // length and order. id is always sent as 0, the Int entries use size 4, and tit
                // and url are declared with size 255.
                int newId = WebUti.SqlDatabase.UpdateReturnInteger
                (
                    "sp_User_Favorite", "identity",
                    new string[]
                    {
                        "userid",
                        "aid",
                        "bid",
                        "cid",
                        "id",
                        "tit",
                        "url"
                    },
                    new object[]
                    {
                        o.UserId,
                        aid,
                        bid,
                        cid,
                        0,
                        title,
                        url
                    },
                    new int[] { 4, 4, 4, 4, 4, 255, 255 },
                    new SqlDbType[]
                    {
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.NVarChar,
                        SqlDbType.NVarChar
                    }
                );
                // A zero result is reported as the title already being in the favourites. Any
                // other value is answered as the new id.
                if (newId == 0) WebUti.MessageUtil.Terminator("您的收藏夹中已经有【" + title + "】");
                WebUti.MessageUtil.Terminator(newId);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("AddRealtyFavorite exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Deletes one User_Favorite row after checking that its userid equals o.UserId. A row that
        /// is missing or owned by someone else is answered with 0, the same answer as a delete that
        /// removed nothing. Otherwise the answer is the affected-row count.
        /// </summary>
        private void RemoveUserFavorite()
        {
            try
            {
                if (o.UserId < 1) WebUti.MessageUtil.Terminator("请先登录后再进行收藏！");
                int id = WebUti.Utility.GetInt32("id");
                if (id < 1) WebUti.MessageUtil.Terminator("Invalid identity");
                if (null == WebUti.SqlDatabase.ExecuteScalar("SELECT id FROM [User_Favorite] WHERE id=@id AND userid=@userid", new string[] { "id", "userid" }, new object[] { id, o.UserId })) WebUti.MessageUtil.Terminator(0); // 只删除自己的收藏
                int rd = WebUti.SqlDatabase.ExecuteNonQuery("DELETE FROM [User_Favorite] WHERE id="+id);
                WebUti.MessageUtil.Terminator(rd);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RemoveUserFavorite exception:\r\n" + e.ToString());
            }
        }

        #region Join members action

        /// <summary>
        /// Checks a proposed login name against sp_UserNameExists. The answer is a bold HTML
        /// fragment, styled green when the name is free and red when it is taken or empty.
        /// </summary>
        private void ValidateUsername()
        {
            try
            {
                string username = Request.Form["un"].Trim();
                if (username == "") WebUti.MessageUtil.Terminator("<b style=\"color:red;\">请输入登录帐号！</b>");
                // IsExists returns true when the name is already used, so the negated test selects
                // the free case. The name is bound as NVarChar with size 20.
                if (!WebUti.SqlDatabase.IsExists("sp_UserNameExists", new string[] { "username" }, new object[] { username }, new int[] { 20 }, new SqlDbType[] { SqlDbType.NVarChar }))
                {
                    WebUti.MessageUtil.Terminator("<b style=\"color:green;\">恭喜，该账号有效！</b>");
                }
                else
                {
                    WebUti.MessageUtil.Terminator("<b style=\"color:red;\">抱歉，该账号已经存在，请重新选择！</b>");
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e) {
                WebUti.MessageUtil.Terminator("ValidateUsername exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Confirms that a password belongs to user uid. It hashes the password with the same call
        /// SignUp_Click used and asks sp_PasswordExists. On a match the answer is the uid itself;
        /// otherwise it is a failure text.
        /// </summary>
        private void ValidatePassword()
        {
            try
            {
                string password = Request.Form["pwd"].Trim();
                if (password == "") WebUti.MessageUtil.Terminator("Invalid Password");
                // A missing or non-numeric uid throws here, before the range check on the next
                // line can run.
                int uid = int.Parse(Request.Form["uid"].Trim());
                if (uid < 1) WebUti.MessageUtil.Terminator("Invalid UserId");
                // HashPasswordForStoringInConfigFile with SHA1 gives the same hex string for the
                // same input. Matching therefore works only while sign-up, sign-in and this check
                // all use the identical call.
                if (!WebUti.SqlDatabase.IsExists("sp_PasswordExists", new string[] { "userid", "password" }, new object[] { uid, FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1") }, new int[] { 4, 50 }, new SqlDbType[] { SqlDbType.Int, SqlDbType.NVarChar }))
                {
                    WebUti.MessageUtil.Terminator("密码不正确！");
                }
                else
                {
                    WebUti.MessageUtil.Terminator(uid);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("ValidatePassword exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Registers a new account in this order: check the captcha against Session["sn"], check
        /// each form field, hash the password, insert through sp_SignUp, clear the current user
        /// cookies, build the new user's folder tree, then answer the new userid. The checks stop
        /// at the first failing field, so each reply names one problem.
        /// </summary>
        private void SignUp_Click()
        {
            try
            {
                string VerifyCodeText = Request.Form["sn"].Trim().ToLower();
                if (VerifyCodeText == "") WebUti.MessageUtil.Terminator("请输入验证码！");
                // Convert.ToString turns a missing session value into an empty string. Because an
                // empty entry was refused just above, a missing session code can never match.
                string VerifyCodeSession = Convert.ToString(Session["sn"]).Trim().ToLower();
                if (!VerifyCodeText.Equals(VerifyCodeSession)) WebUti.MessageUtil.Terminator("验证码输入不正确！");
                string username = Request.Form["un"].Trim();
                if (username == "") WebUti.MessageUtil.Terminator("请输入登录帐号！");
                string password = Request.Form["pd"].Trim();
                if (password == "") WebUti.MessageUtil.Terminator("请输入登录密码！");
                string password_again = Request.Form["p2"].Trim();
                if (password_again == "") WebUti.MessageUtil.Terminator("请输入确认密码！");
                // Both passwords are compared after trimming, and the comparison is
                // case-sensitive.
                if (!password.Equals(password_again)) WebUti.MessageUtil.Terminator("两次密码输入不一样！");
                string gender = Request.Form["gn"].Trim();
                if (gender == "") WebUti.MessageUtil.Terminator("请选择性别！");
                // The address, location and system text are stored with the account, declared
                // below with sizes 15, 20 and 255.
                string ip = WebUti.NetUtil.IPAddress;
                string iploc = WebUti.IPQuery.GetIPRegionAddress();
                string sys = WebUti.NetUtil.SystemInfo;
                string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
                // original is always sent as DBNull, and gender is declared with size 1. The
                // returned value is read under the name userid.
                int newid = WebUti.SqlDatabase.UpdateReturnInteger(
                    "sp_SignUp", "userid",
                    new string[]
                    {
                        "username",
                        "password",
                        "signupip",
                        "signuplocation",
                        "signupsys",
                        "gender",
                        "original"
                    },
                    new object[]
                    {
                        username,
                        pwd,
                        ip,
                        iploc,
                        sys,
                        gender,
                        DBNull.Value
                    },
                    new int[]
                    {
                        20, 50, 15, 20, 255, 1, 50
                    },
                    new SqlDbType[]
                    {
                        SqlDbType.NVarChar,
                        SqlDbType.VarChar,
                        SqlDbType.VarChar,
                        SqlDbType.NVarChar,
                        SqlDbType.VarChar,
                        SqlDbType.VarChar,
                        SqlDbType.NVarChar
                    }
                );
                // A zero userid is reported as the name already existing.
                if (newid == 0) WebUti.MessageUtil.Terminator("用户名已经存在，请重新选择！");
                // The cookies in CookieNames are cleared, so no earlier sign-in stays active in
                // this browser after registering.
                WebUti.CookieUtil.Logout(WebUti.CookieUtil.CookieNames, o.URI);
                string directory_user_id = "/o/" + newid;
                WebUti.FileUtil.CreateDirectory(directory_user_id);
                // Creates twenty numbered subfolders, 0 through 19, under /o/{newid}. SignIn_Click
                // builds the same layout when the folder is missing.
                for (int i = 0; i < 20; ++i) WebUti.FileUtil.CreateDirectory(directory_user_id + "/" + i);
                WebUti.MessageUtil.Terminator(newid);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e) {
                WebUti.MessageUtil.Terminator("SignUp_Click exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Authenticates through sp_SignIn, which receives the hashed password and sign-in details
        /// and returns the user row. It then writes the user cookies, reads the userid back, clears
        /// the captcha and makes sure the user's folders exist. The captcha is checked only when
        /// the sn field is posted and non-empty.
        /// </summary>
        private void SignIn_Click()
        {
            string VerifyCodeText = Request.Form["sn"];
            if (!string.IsNullOrEmpty(VerifyCodeText))
            {
                string VerifyCodeSession = Convert.ToString(Session["sn"]).Trim().ToLower();
                if (!VerifyCodeText.Trim().ToLower().Equals(VerifyCodeSession)) WebUti.MessageUtil.Terminator("验证码输入不正确！");
            }

            string username = Request.Form["un"].Trim();
            if ("" == username) WebUti.MessageUtil.Terminator("请输入您的登录帐号！");
            string password = Request.Form["pd"].Trim();
            if ("" == password) WebUti.MessageUtil.Terminator("请输入您的登录密码！");
            // This is the same SHA1 hash used at sign-up, so sp_SignIn receives a hash that can be
            // compared with the stored one.
            password = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");

            string ip = WebUti.NetUtil.IPAddress;
            string iploc = WebUti.IPQuery.GetIPRegionAddress();
            string sys = WebUti.NetUtil.SystemInfo;

            DataRow dr = null;
            try
            {
                DataTableCollection dtc = WebUti.SqlDatabase.UpdateReturnDataSet(
                    "sp_SignIn", new string[]
                    {
                        "username",
                        "password",
                        "signinip",
                        "signinlocation",
                        "signinsys"
                    },
                    new object[]
                    {
                        username,
                        password,
                        ip,
                        iploc,
                        sys
                    },
                    new int[]
                    {
                        20, 50, 15, 20, 255
                    },
                    new SqlDbType[]
                    {
                        SqlDbType.NVarChar,
                        SqlDbType.VarChar,
                        SqlDbType.VarChar,
                        SqlDbType.VarChar,
                        SqlDbType.VarChar
                    }
                ).Tables;

                // No result table means the name and password did not match. Otherwise only the
                // first row of the first table is used.
                if (0 == dtc.Count) { WebUti.MessageUtil.Terminator("您的帐号或密码错误，请重新输入！"); }
                else { dr = dtc[0].Rows[0]; }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch
            {
                // This catch answers a generic failure and does not include the exception text,
                // unlike the other handlers' catches.
                WebUti.MessageUtil.Terminator("登录失败，意外错误！");
            }

            // The row is read by position: 0 is userid (int), 1 usergroups, 2 nickname, 3
            // privilege and 4 frozen (bool). Reordering the columns in sp_SignIn changes what
            // lands in these variables, and the casts throw if the types differ.
            int userid = (int)dr[0];
            string usergroups = dr[1].ToString().Trim();
            string nickname = dr[2].ToString().Trim();
            string privilege = dr[3].ToString();
            bool frozen = (bool)dr[4];
            // An empty usergroups value falls back to the username. For example, a blank group for
            // user abc stores abc.
            if (usergroups == "") usergroups = username;

            try
            {
                // A frozen account is refused before any cookie is written.
                if (frozen) WebUti.MessageUtil.Terminator("抱歉，您的帐户暂时被管理员冻结了！");

                // The four values are stored under the CookieNames entries in this order. The
                // memory field is passed through unchanged.
                WebUti.CookieUtil.CreateUserCookie(WebUti.CookieUtil.CookieNames, new object[]
                {
                    userid,
                    usergroups,
                    privilege,
                    nickname
                }, o.URI, Request.Form["memory"]);

                // Reading userid back from the cookie confirms what was written. A value below 1
                // is answered as a failure with that value appended.
                userid = WebUti.CookieUtil.GetCookieInt32("userid");
                if (userid < 1) WebUti.MessageUtil.Terminator("登录失败！" + userid);
                // Removing sn means the same captcha text cannot be used again in this session.
                Session.Remove("sn");

                // The path is mapped to a physical folder and built with backslashes. Creation is
                // skipped when the top folder exists, so missing subfolders of an existing tree
                // are not added.
                string directory_user_id = Server.MapPath("/o/" + userid);
                if (!Directory.Exists(directory_user_id))
                {
                    WebUti.FileUtil.CreateDirectory(directory_user_id);
                    for (int i = 0; i < 20; ++i) WebUti.FileUtil.CreateDirectory(directory_user_id + "\\" + i);
                }

                WebUti.MessageUtil.Terminator(userid);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("SignIn_Click:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Clears the user cookies only when the posted url equals the Referer header, both trimmed
        /// and lower-cased, and answers "0". A request without a Referer leaves UrlReferrer null,
        /// which throws and is answered by the general catch.
        /// </summary>
        private void Logout_Click()
        {
            try
            {
                string url = Request.Form["url"].Trim().ToLower();
                string rfr = Request.UrlReferrer.ToString().Trim().ToLower();
                if (!url.Equals(rfr))
                {
                    WebUti.MessageUtil.Terminator("禁止外部提交!");
                }
                // Only these names are passed to Logout. This list is separate from
                // CookieUtil.CookieNames, which sign-up and sign-in use.
                WebUti.CookieUtil.Logout(new string[]
                {
                    "userid",
                    "username",
                    "signincount",
                    "usergroups",
                    "priorities",
                    "gender",
                    "points"
                }, o.URI);
                WebUti.MessageUtil.Terminator("0");
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("Logout_Click exception:\r\n" + e.ToString());
            }
        }

        #endregion

        #region RefreshSinglePubdate (将弃用)

        /// <summary>
        /// Sets pubdate to the database's GETDATE() for one row of the table named by tbname. Any
        /// argument below 1, or a null table name, is filled from the form, which lets
        /// RefreshMultiPubdate pass its values directly. isEnd decides whether this call writes the
        /// answer or leaves it to the caller.
        /// </summary>
        private void RefreshSinglePubdate(int aid, int bid, int cid, int id, string tbname, bool isEnd)
        {
            try
            {
                if (string.IsNullOrEmpty(tbname)) tbname = Request.Form["v"].Trim();
                if (tbname == "") WebUti.MessageUtil.Terminator("invalid tbname");
                // tbname is spliced into the UPDATE inside brackets, so only word characters are
                // allowed.
                if (!Regex.IsMatch(tbname, @"^\w+$")) WebUti.MessageUtil.Terminator("invalid tbname");
                // Form values are read only when the field is posted. A posted value that is not a
                // number throws and reaches the catch. bid and cid get no range check here.
                if (aid < 1 && null != Request.Form["aid"]) aid = int.Parse(Request.Form["aid"].Trim());
                if (aid < 1) WebUti.MessageUtil.Terminator("invalid aid");
                if (bid < 1 && null != Request.Form["bid"]) bid = int.Parse(Request.Form["bid"].Trim());
                if (cid < 1 && null != Request.Form["cid"]) cid = int.Parse(Request.Form["cid"].Trim());
                // id is always required, unlike the other three: a missing id field throws on
                // Trim.
                if (id < 1) id = int.Parse(Request.Form["id"].Trim());
                if (id < 1) WebUti.MessageUtil.Terminator("invalid primarykey");

                if (0 != WebUti.SqlDatabase.ExecuteNonQuery("UPDATE [" + tbname + "] SET pubdate=GETDATE() WHERE id=" + id)) WebUti.MessageUtil.Terminator("刷新失败");

                if (isEnd)
                {
                    // The answer is the web server's current time, not the GETDATE() value stored
                    // in the row.
                    WebUti.MessageUtil.Terminator(DateTime.Now);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RefreshSinglePubdate exception:\r\n" + e.ToString());
            }
        }

        #endregion

        #region RefreshMultiPubdate (将弃用)

        /// <summary>
        /// Refreshes pubdate for a list of ids posted as one string separated by |. For example,
        /// "12|15|0" refreshes 12 and 15, skips 0 and answers 2. aid and bid must be positive;
        /// RefreshSinglePubdate checks the table name for each id.
        /// </summary>
        private void RefreshMultiPubdate()
        {
            try
            {
                string tbname = Request.Form["v"].Trim();
                if (tbname == "") WebUti.MessageUtil.Terminator("invalid tbname");
                int aid = int.Parse(Request.Form["aid"].Trim());
                if (aid < 1) WebUti.MessageUtil.Terminator("invalid aid");
                int bid = int.Parse(Request.Form["bid"].Trim());
                if (bid < 1) WebUti.MessageUtil.Terminator("invalid bid");
                string ids = Request.Form["ids"].Trim();
                // An empty piece, as from a trailing |, makes int.Parse throw. That ends the whole
                // batch in the catch, after the earlier ids were already refreshed.
                string[] a = ids.Split('|');
                int count = 0;
                int i = 0;
                int n = 0;
                for (i = 0; i < a.Length; ++i)
                {
                    n = int.Parse(a[i]);
                    if (n < 1)
                    {
                        continue;
                    }
                    // isEnd false stops each single refresh from answering, so only the final
                    // count is written. cid goes in as 0, so each call may read it from the form.
                    RefreshSinglePubdate(aid, bid, 0, n, tbname, false);
                    ++count;
                }
                WebUti.MessageUtil.Terminator(count);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RefreshMultiPubdate exception:\r\n" + e.ToString());
            }
        }

        #endregion

        #region RemoveSingleDatAndImages (将弃用)

        /// <summary>
        /// Deletes one row of table tbname together with its files: every src listed in
        /// tbname_Images, one image referenced by an igMobile img tag in the content column, and a
        /// PNG named after the id under /o/1/. Arguments below 1 or a null table are filled from
        /// the form as in RefreshSinglePubdate, but here bid is also required. isEnd controls
        /// whether the result is answered.
        /// </summary>
        private void RemoveSingleDatAndImages(int aid, int bid, int cid, int id, string tbname, bool isEnd)
        {
            try
            {
                string abspath = null;
                if (string.IsNullOrEmpty(tbname)) tbname = Request.Form["v"].Trim();
                if ("" == tbname) WebUti.MessageUtil.Terminator("Invalid tbname");
                if (!Regex.IsMatch(tbname, @"^\w+$")) WebUti.MessageUtil.Terminator("Invalid tbname");
                if (aid < 1 && null != Request.Form["aid"]) aid = int.Parse(Request.Form["aid"].Trim());
                if (aid < 1) WebUti.MessageUtil.Terminator("Invalid aid");
                if (bid < 1 && null != Request.Form["bid"]) bid = int.Parse(Request.Form["bid"].Trim());
                if (bid < 1) WebUti.MessageUtil.Terminator("Invalid bid");
                if (cid < 1 && null != Request.Form["cid"]) cid = int.Parse(Request.Form["cid"].Trim());
                if (id < 1) id = int.Parse(Request.Form["id"].Trim());
                if (id < 1) WebUti.MessageUtil.Terminator("invalid primarykey");
                // The row must exist with userid equal to o.UserId before anything is removed.
                if (null == WebUti.SqlDatabase.ExecuteScalar("SELECT id FROM [" + tbname + "] WHERE id=@id AND userid=@userid", new string[] { "id", "userid" }, new object[] { id, o.UserId })) WebUti.MessageUtil.Terminator("删除失败"); // 只删除自己的信息
                // Files are removed before the row is deleted, because finding them needs the id
                // and the content column.
                DataTable dt = WebUti.SqlDatabase.GetDataSet("SELECT src FROM [" + tbname + "_Images] WHERE id=" + id).Tables[0];
                // Each listed path is mapped to a physical path and deleted when present. Files
                // that are already gone are skipped without error.
                for (int i = 0; i < dt.Rows.Count; ++i)
                {
                    abspath = Server.MapPath(dt.Rows[i][0].ToString().Trim());
                    if (File.Exists(abspath)) File.Delete(abspath);
                }

                // content is read as a scalar, converted with ToString and trimmed. An empty value
                // skips the embedded-image step.
                string content = WebUti.SqlDatabase.ExecuteScalar("SELECT content FROM [" + tbname + "] WHERE id=" + id).ToString().Trim();
                if ("" != content)
                {
                    // Group 1 of the pattern is the quoted src of an img tag whose id is igMobile,
                    // written exactly in this attribute order with a self-closing slash. Tags in
                    // any other form give no match.
                    abspath = WebUti.RegExpUtil.MatchSingle(content, "<img src=\"(.+?)\" id=\"igMobile\" \\/>", 1, RegexOptions.IgnoreCase);
                    // Only paths ending in jpg, gif, bmp, png or jpeg, in any letter case, are
                    // considered for deletion.
                    if (!string.IsNullOrEmpty(abspath) && Regex.IsMatch(abspath, @"\.(jpg|gif|bmp|png|jpeg)$", RegexOptions.IgnoreCase))
                    {
                        abspath = Server.MapPath(abspath.Trim());
                        if (File.Exists(abspath) && WebUti.FileUtil.IsInsideFolder(abspath, Server.MapPath("/o/" + o.UserId + "/"))) File.Delete(abspath); // 只删除自己上传目录中的图片
                    }
                }
                int result = WebUti.SqlDatabase.ExecuteNonQuery("DELETE FROM [" + tbname + "] WHERE id=" + id);
                if (result != 0) WebUti.MessageUtil.Terminator("删除失败(" + bid + "," + cid + "," + id + ")");
                // A PNG named after the row id in the /o/1/ folder is removed as well. For
                // example, id 58 maps to /o/1/58.png.
                abspath = Server.MapPath("/o/1/" + id + ".png");
                if (File.Exists(abspath)) File.Delete(abspath);
                if (isEnd)
                {
                    WebUti.MessageUtil.Terminator(result);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RemoveSingleDatAndImages exception:\r\n" + e.ToString());
            }
        }
        
        #endregion

        #region RemoveMultiDat (将弃用)

        /// <summary>
        /// Calls RemoveSingleDatAndImages for each id in the |-separated ids field and answers how
        /// many ids were passed on. Parsing follows RefreshMultiPubdate: ids of zero or below are
        /// skipped, and a piece that is not a number throws into the catch.
        /// </summary>
        private void RemoveMultiDat()
        {
            try
            {
                string tbname = Request.Form["v"].Trim();
                if (tbname == "") WebUti.MessageUtil.Terminator("invalid tbname");
                int aid = int.Parse(Request.Form["aid"].Trim());
                if (aid < 1) WebUti.MessageUtil.Terminator("invalid aid");
                int bid = int.Parse(Request.Form["bid"].Trim());
                if (bid < 1) WebUti.MessageUtil.Terminator("invalid bid");
                string ids = Request.Form["ids"].Trim();
                string[] a = ids.Split('|');
                int count = 0;
                int i = 0;
                int n = 0;
                for (i = 0; i < a.Length; ++i)
                {
                    n = int.Parse(a[i]);
                    if (n < 1)
                    {
                        continue;
                    }
                    // cid goes in as 0, so each call may take cid from the form. isEnd false
                    // suppresses the per-row answer.
                    RemoveSingleDatAndImages(aid, bid, 0, n, tbname, false);
                    ++count;
                }
                WebUti.MessageUtil.Terminator(count);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RemoveMultiDat exception:\r\n" + e.ToString());
            }
        }

        #endregion

        #region StaticPageRewriter (将弃用)

        /// <summary>
        /// Rebuilds list pages through PageWriter.BuildRealtyListPage. A positive bid builds the
        /// (bid, 0) page, and also the (bid, cid) page when cid is positive. Without a positive bid
        /// it builds pages for bid 0 through 5 with cid 0. The answer is bid, so a value of 0 or
        /// less means the full rebuild ran.
        /// </summary>
        private void StaticPageRewriter(int bid, int cid, bool isEnd)
        {
            try
            {
                if (bid < 1) bid = WebUti.Utility.GetInt32("bid");
                if (cid < 1) cid = WebUti.Utility.GetInt32("cid");

                if (bid > 0)
                {
                    PrilaRio.Components.PageWriter.BuildRealtyListPage(bid, 0);
                    if (cid > 0)
                    {
                        PrilaRio.Components.PageWriter.BuildRealtyListPage(bid, cid);
                    }
                }
                else
                {
                    // Six passes, j from 0 to 5, each with cid 0. Any cid from the request is not
                    // used in this branch.
                    for (int j = 0; j < 6; ++j)
                    {
                        PrilaRio.Components.PageWriter.BuildRealtyListPage(j, 0);
                    }
                }

                if (isEnd)
                {
                    WebUti.MessageUtil.Terminator(bid);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("StaticPageRewriter exception:\r\n" + e.ToString());
            }
        } 

        #endregion

        #region 发布除房产二手市场外的综合信息后刷新动态页面 (将弃用)

        /// <summary>
        /// Works like RefreshSinglePubdate, but the table is always Integrated, so no table name is
        /// read or checked. Only id is required, and a missing id field throws on Trim.
        /// </summary>
        private void RefreshSingleIntegrated(int aid, int bid, int cid, int id, bool isEnd)
        {
            try
            {
                if (aid < 1 && null != Request.Form["aid"]) aid = int.Parse(Request.Form["aid"].Trim());
                if (bid < 1 && null != Request.Form["bid"]) bid = int.Parse(Request.Form["bid"].Trim());
                if (cid < 1 && null != Request.Form["cid"]) cid = int.Parse(Request.Form["cid"].Trim());
                if (id < 1) id = int.Parse(Request.Form["id"].Trim());
                if (id < 1) WebUti.MessageUtil.Terminator("invalid primarykey");
                if (0 != WebUti.SqlDatabase.ExecuteNonQuery("UPDATE [Integrated] SET pubdate=GETDATE() WHERE id=" + id)) 
                    WebUti.MessageUtil.Terminator("刷新失败");
                // The answer is the web server time and is written only when isEnd is true.
                if (isEnd) WebUti.MessageUtil.Terminator(DateTime.Now);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("RefreshSingleIntegrated exception:\r\n" + e.ToString());
            }
        }

        #endregion

        #region ...

        /// <summary>
        /// Records one interview link through sp_Users_Company_Interviewee. The interviewee is
        /// o.UserId and the city is CityId; the recruit id comes from the id field and the
        /// interviewer from uid. Both fields are parsed before any check runs, so a missing or
        /// non-numeric field throws into the catch instead of reaching its matching message.
        /// </summary>
        private void Users_Company_Interviewee()
        {
            try
            {
                int cityid = CityId;
                int interviewee_userid = o.UserId;
                int recruit_id = int.Parse(Request.Form["id"].Trim());
                int interviewer_userid = int.Parse(Request.Form["uid"].Trim());
                if (cityid < 1) WebUti.Utility.Terminator("invlaid cityid");
                if (interviewee_userid < 1) WebUti.Utility.Terminator("invlaid interviewee_userid");
                if (interviewer_userid < 1) WebUti.Utility.Terminator("invlaid interviewer_userid");
                if (recruit_id < 1) WebUti.Utility.Terminator("invalid recruit_id");
                // The four arrays are parallel, and each Int value is declared with size 4. The
                // integer UpdateReturnInteger returns is answered unchanged.
                int result = WebUti.SqlDatabase.UpdateReturnInteger(
                    "sp_Users_Company_Interviewee",
                    "identity",
                    new string[] { "cityid", "interviewer_userid", "recruit_id", "interviewee_userid" },
                    new object[] { cityid, interviewer_userid, recruit_id, interviewee_userid },
                    new int[] { 4, 4, 4, 4 },
                    new SqlDbType[]
                    {
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int
                    }
                );
                WebUti.MessageUtil.Terminator(result);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("Users_Company_Interviewee exception:\r\n" + e.ToString());
            }
        }

        /// <summary>
        /// Mirrors Users_Company_Interviewee with the roles swapped: o.UserId is the interviewer,
        /// the interviewee comes from the interviewee_userid field, and no recruit id is sent. The
        /// result of sp_CompanyDeliverRequestToHunting_Interviewer is answered as it is.
        /// </summary>
        private void CompanyDeliverRequestToJobHunting_Interviewer()
        {
            try
            {
                int cityid = CityId;
                int interviewer_userid = o.UserId;
                int interviewee_userid = int.Parse(Request.Form["interviewee_userid"].Trim());
                if (cityid < 1) WebUti.Utility.Terminator("invlaid cityid");
                if (interviewer_userid < 1) WebUti.Utility.Terminator("invlaid interviewer_userid");
                if (interviewee_userid < 1) WebUti.Utility.Terminator("invlaid interviewee_userid");
                int result = WebUti.SqlDatabase.UpdateReturnInteger(
                    "sp_CompanyDeliverRequestToHunting_Interviewer",
                    "identity",
                    new string[] { "cityid", "interviewer_userid", "interviewee_userid" },
                    new object[] { cityid, interviewer_userid, interviewee_userid },
                    new int[] { 4, 4, 4 },
                    new SqlDbType[]
                    {
                        SqlDbType.Int,
                        SqlDbType.Int,
                        SqlDbType.Int
                    }
                );
                WebUti.MessageUtil.Terminator(result);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception e)
            {
                WebUti.MessageUtil.Terminator("Users_Company_Interviewee exception:\r\n" + e.ToString());
            }
        }
        
        #endregion
    }
}
