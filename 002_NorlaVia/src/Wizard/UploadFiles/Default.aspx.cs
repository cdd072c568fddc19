/*
 * Accepts an image upload from a logged-in user and saves it under that user's folder. Page_Load
 * reads the user id from the "userid" cookie and calls UploadFile_Click only when the id is
 * positive. UploadFile_Click builds a path of the form /o/{id}/0/{name}{ext} and renames any name
 * containing CJK characters to a new GUID through ParseFileName. It saves the file only when the
 * extension is jpg, jpeg, gif, png or bmp. The response body carries the saved virtual path, a
 * plain-text message or the exception text.
 */
using System;
using System.Data.OleDb;
using WebUti;

namespace NorlaVia.Wizard.UploadFiles
{
	/// <summary>
    /// 	 文件上传处理程序。
    /// </summary>
	public class Default : System.Web.UI.Page
	{
        protected void Page_Load(Object sender, System.EventArgs e)
        {
            //得到用户编号！
            m_UserId = CookieUtil.GetCookieInt32("userid");

            // Any id of 0 or below is treated as not logged in.
            if (m_UserId > 0)//合法用户!
            {
                UploadFile_Click();
            }
            else//非法用户!
            {
                Response.Write("请先登录再上传！");
                // Ending the response here stops page processing, so the message is the whole
                // body.
                Response.End();
            }
        }

        private Int32 m_UserId = 0;

        /// <summary>
        /// 处理文件上传事件。
        /// </summary>
        /// <remarks>
        /// 格式/o/{用户编号}/分类值/文件名.gif
        /// </remarks>
        public void UploadFile_Click()
        {
            // A request with no posted files gets a 404 status with a short body and no upload
            // attempt.
            if (Request.Files.Count == 0)
            {
                Response.Clear();
                Response.Status = "404 Not Found";
                Response.Write("Page Not Found");
            }
            else
            {
                // The middle segment is always 0 here; for user 12 the folder is "/o/12/0/".
                String og = "/o/" + m_UserId + "/0/";
                try
                {
                    // Only the form field named "Filedata" is read; if it is absent this is null,
                    // the next line throws, and the catch writes the exception text.
                    System.Web.HttpPostedFile postFile = Request.Files["Filedata"];
                    String fileName = postFile.FileName;
                    // The extension is lowercased so the case-sensitive check below also accepts
                    // "A.JPG"; "照片.JPG" becomes "/o/12/0/{guid}.jpg" and "cat.PNG" becomes
                    // "/o/12/0/cat.png".
                    String file = og + ParseFileName(System.IO.Path.GetFileNameWithoutExtension(fileName)) + System.IO.Path.GetExtension(fileName).ToLower();
                    
                    //只接收图片
                    if (System.Text.RegularExpressions.Regex.IsMatch(file, @"\.(jpg|jpeg|gif|png|bmp)$"))
                    {
                        postFile.SaveAs(Server.MapPath(file));
                        // On success the client receives the virtual path it can reference.
                        Response.Write(file);
                    }
                    else Response.Write("只能上传 jpg、jpeg、gif、png、bmp 格式的图片！");
                }
                catch (System.Exception ex)
                {
                    Response.Write("UploadFile_Click() Exception:" + ex.ToString());
                }
                Response.End();
            }
        }
        /// <summary>
        ///解析文件名中文。
        /// </summary>
        private String ParseFileName(String fileName)
        {
            // The range 一-龥 covers the common CJK ideographs; one such character anywhere replaces
            // the whole base name, while the extension is kept by the caller.
            if (System.Text.RegularExpressions.Regex.IsMatch(fileName, "[一-龥]"))
            {
                return System.Guid.NewGuid().ToString();
            }
            return fileName;
        }
	}
}
