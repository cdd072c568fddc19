/*
 * Handles a posted password change for the current user. After base page loading, Submit_Click
 * checks the form and hashes the old and new passwords with SHA1. It passes them with o.UserId to
 * the sp_UpdatePassword stored procedure and replies with the integer it returns.
 */
namespace NorlaVia._SU.Users
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data.SqlClient;
    using WebUti;

    public class UpdatePassword : WebPageBaseClass
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Submit_Click();
        }
        private void Submit_Click()
        {
            // Ignores any request whose posted act is not UpdatePassword.
            if ("UpdatePassword" != Request.Form["act"]) return;
            try
            {
                // A missing form field makes Trim throw; the general catch writes the exception
                // text to the response.
                string OldPassword = Request.Form["old_password"].Trim();
                string NewPassword = Request.Form["new_password"].Trim();
                string NewPasswordA = Request.Form["rep_password"].Trim();
                if (OldPassword == "") MessageUtil.Terminator("invalid old_password");
                if (NewPassword == "") MessageUtil.Terminator("invalid new_password");
                // The comparison is exact and done after trimming, so surrounding spaces never
                // cause a mismatch.
                if (NewPassword != NewPasswordA) MessageUtil.Terminator("两次密码不一样");
                // Only the SHA1 hex strings, never the plain text, are sent to the procedure.
                OldPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(OldPassword, "SHA1");
                NewPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(NewPassword, "SHA1");

                string storeProcedure = "sp_UpdatePassword";
                string RowCountName = "rowcount";
                // The four arrays match by position: userid is Int size 4, the two passwords are
                // VarChar 50, and original is NVarChar 50 sent as DBNull.
                string[] arrParamName = new string[]{"userid",
													"old_password","new_password","original"};
                object[] arrParamValue = new object[]{o.UserId,
													OldPassword,NewPassword,DBNull.Value};
                int[] arrParamSize = new int[]{4,50,50,50};
                SqlDbType[] arrDbType = new SqlDbType[]{SqlDbType.Int,
													SqlDbType.VarChar,SqlDbType.VarChar,SqlDbType.NVarChar};

                // rowcount names the value whose integer is returned here and handed to
                // Terminator.
                int result = WebUti.SqlDatabase.UpdateReturnInteger(storeProcedure, RowCountName,
                    arrParamName, arrParamValue, arrParamSize, arrDbType);
                MessageUtil.Terminator(result);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Response.Write(ex.ToString());
            }
        }
    }
}
