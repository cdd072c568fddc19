/*
 * Receives one posted image and stores it in a per-user folder, then reports back to the parent
 * frame through a JavaScript call. Each request checks the UserId cookie and the extension, picks
 * a free file name, saves the file and sets UploadFileCompletedScript to the saved path or the
 * error message.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PrilaRio.Tools.FileUpload
{
	public class Default : System.Web.UI.Page
	{
		/// <summary>
		/// Stays null when no file was posted, so no callback script is produced.
		/// </summary>
		private string m_UploadFileCompletedScript	=null;

		#region
		protected string UploadFileCompletedScript
		{
			get{return m_UploadFileCompletedScript;}
		}
		#endregion

		#region
		protected void Page_Load(object sender, System.EventArgs e)
		{
			FileUpload_Click();
		}
		#endregion

		#region
		public void FileUpload_Click()
		{
			HttpPostedFile postedFile	=Request.Files["uploadFile"];

			if(postedFile==null)return;
			
			try{

				string userId			=Request.Cookies["UserId"].Value;
				// The cookie value must be a single file-name segment, so separators or dot names
				// cannot move the path out of /o/.
				if(userId.Length==0 || userId=="." || userId==".." || userId!=Path.GetFileName(userId))
				{
					throw new ArgumentException("UserId");
				}

				string tmpSavePath		="/o/"+userId+"/0/";

				string oldFileName		=Path.GetFileNameWithoutExtension(postedFile.FileName);
				// Names containing CJK ideographs are replaced with a generated name; the
				// extension is kept.
				if(Regex.IsMatch(oldFileName,"[一-龥]+"))
				{
					oldFileName			=CreateNewImageFileName();
				}
				string oldFileExtension	=Path.GetExtension(postedFile.FileName).ToLower();
				if(!Regex.IsMatch(oldFileExtension,@"^\.(jpg|jpeg|gif|png|bmp)$"))
				{
					throw new ArgumentException("uploadFile");
				}

				string relativeFullName	=tmpSavePath+oldFileName+oldFileExtension;
				string savePath			=Server.MapPath(relativeFullName);


				// On a clash, one random name is tried, then a GUID name.
				if(File.Exists(savePath))
				{
					relativeFullName	=tmpSavePath+CreateNewImageFileName()+oldFileExtension;
					savePath			=Server.MapPath(relativeFullName);

					if(File.Exists(savePath))
					{
						relativeFullName=tmpSavePath+Guid.NewGuid()+oldFileExtension;
						savePath		=Server.MapPath(relativeFullName);
					}
				}


				// The mapped path must still lie inside the user's folder before anything is
				// written.
				if(!WebUti.FileUtil.IsInsideFolder(savePath,Server.MapPath(tmpSavePath)))
				{
					throw new ArgumentException("uploadFile");
				}

				postedFile.SaveAs(savePath);

				m_UploadFileCompletedScript="window.parent.uploadFileCompleted('"+HttpUtility.JavaScriptStringEncode(relativeFullName)+"');";
			}
			catch(Exception error)
			{
				// Error form: an empty path plus the exception message on one line.
				m_UploadFileCompletedScript="window.parent.uploadFileCompleted('','"+HttpUtility.JavaScriptStringEncode(error.Message.Replace(Environment.NewLine," "))+"');";
			}
		}
		#endregion

		#region
		protected string CreateNewImageFileName()
		{
			string chars			="aBcDeFgHiJkLmNoPqRsTuVwXyZzYxWvUtSrQpOnMlKjIhGfEdCbA";
			// chars has 52 letters, so r is clamped to 47 to keep the five-letter Substring in
			// range: r=50 becomes 47 and takes the last five letters. The suffix is a millisecond
			// value from 0 to 999.
			int r					=new Random().Next(chars.Length);
			int i					=chars.Length-5;
			if(r>i)r				=i;

			return chars.Substring(r,5)+DateTime.Now.Millisecond;
		}
		#endregion
	}
}
