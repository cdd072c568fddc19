/*
 * Edits a user's contact details. Every load runs the base page setup and then Submit_Click, which
 * acts only on a post with act=sp_UpdateUserInfo and at least eight form fields. It runs the
 * stored procedure described in xml/sp_UpdateUserInfo.xml and shows a success message with links
 * that returns after 5 seconds. JavaScriptEditData writes one e(column, value) call per column of
 * the Users row matching o.UserId.
 */
using System.Data;
using WebUti;

namespace NorlaVia._SU.Users
{
	public class UpdateUserInfo : WebPageBaseClass
	{
		protected
		override
		void Page_Load(object sender, System.EventArgs e)
		{
				
			base.Page_Load(sender, e);
			Submit_Click();
		}

		//===================================================================================
		// User defind function
		//===================================================================================

		protected
		virtual
		void JavaScriptEditData()
		{
			DataTable uDataTable = null;
			DataColumnCollection uColumns = null;
			DataRow uRow = null;
			int uColumnsCount = 0;


			uDataTable = SqlDatabase.GetDataTable("SELECT * FROM [Users] WHERE userid=" + o.UserId);

			uColumns = uDataTable.Columns;
			uRow = uDataTable.Rows[0];
			uColumnsCount = uColumns.Count;

			for(int i=0; i<uColumnsCount; i++)
			{
				string ColumnName = uColumns[i].ColumnName;
				object obj		= uRow[i];

				// Strings, booleans, dates and DBNull are written as quoted, escaped JavaScript
				// text, so DBNull becomes ''. Other values, such as numbers, are written unquoted
				// through their ToString.
				if (obj is string || obj is bool || obj is System.DateTime || obj is System.DBNull)
				{
					string Value = System.Web.HttpUtility.JavaScriptStringEncode(obj.ToString());
					Response.Write("e('" + ColumnName + "','" + Value + "');");
				}
				else
				{
					Response.Write("e('" + ColumnName + "'," + obj + ");");
				}
			}

		}

		void Submit_Click()
		{
			if ( "sp_UpdateUserInfo" != Request.Form["act"] || Request.Form.Count < 8 ) return;

			try
			{
				SqlDatabase.DebugPostColumnView(null);

				int	rowcount =  SqlDatabase.ExecuteStoreProcedureReturnInteger("rowcount","xml/sp_UpdateUserInfo.xml");

				// A row count below 1 means no row was updated.
				if ( rowcount < 1 )
				{
					MessageUtil.Terminator("Update failed");
				}

				string ReturnURL = "/_su/Users/UpdateUserInfo.aspx?spell=" + Spell;

				MessageUtil.Warning("联系方式修改成功！",
					"<ol>" +
					"<li><a href=\"/wizard/select.html?spell=" + Spell + "\">免费发布信息</a></li>" +
					"<li><a href=\"/_su/?spell=" + Spell + "\""+">进入管理中心</a></li>" +
					"<li><a href=\""+ ReturnURL +"\">返回联系资料</a></li>" +
					"<li><a href=\"/\">返回首页</a></li>" +
					"</ol>", ReturnURL, 5);
			}
			catch (System.Threading.ThreadAbortException){}
			catch (System.Exception ex)
			{
				Response.Write( ex.ToString() );
			}		
		}
	}
}
