/*
 * Edit page for one Services record under an A/B/C category, reusing A's load sequence, delete
 * handling and script rewriting. Page_Load fills BId, CId and PrimaryKey from the query string
 * before the base reads aid and act and runs the handlers, which here are this class's own submit
 * and ajax overrides. Fields_Load and XmlConfig_Load write script calls that prefill the form. The
 * returnMode value stored in config.xml decides where the page goes after a save, and an ajax call
 * changes it.
 */
using System;
using System.Data;
using WebUti;

namespace PrilaRio._SA.MgmtAccessData
{
	public class Post : A
	{
		/// <summary>
		/// Holds the content column, which Fields_Load keeps out of the e() calls for the page
		/// markup.
		/// </summary>
		protected string m_Content;
		
		/// <summary>
		/// 页面加载时触发
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			// The base Page_Load sets AId again from "aid" afterwards, so only BId, CId and
			// PrimaryKey keep these values.
			if ( this.AId < 1 ) AId              = Utility.GetInt32("aid");
			if ( this.BId < 1 ) BId              = Utility.GetInt32("bid");
			if ( this.CId < 1 ) CId              = Utility.GetInt32("cid");
			if ( this.PrimaryKey < 1 ) PrimaryKey   = Utility.GetInt32("id");
			base.Page_Load(sender, e);
		}
		
		protected void XmlConfig_Load() {
            // Writes the second column of config.xml's first row unquoted, as
            // e('returnMode',value).
            DataRowCollection rowCollection = XmlUtil.GetDataSet(Server.MapPath("config.xml")).Tables[0].Rows;
            Response.Write(string.Concat("e('returnMode',", rowCollection[0][1], ");"));
		}
		
		protected void Fields_Load(bool outputFields) {
			// Writes only on requests without form fields. With false it declares act and the ids
			// as script variables; with true it needs a positive PrimaryKey and writes one e()
			// call per column except content.
			if ( Request.Form.Count > 0 ) return;
			if ( !outputFields )
			    Response.Write(string.Concat("var act='", System.Web.HttpUtility.JavaScriptStringEncode(this.Action),
                   "',aid=", AId, ",bid=", BId, ",cid=", CId, ",id=", this.PrimaryKey, ";"));
			else
			{
				if ( PrimaryKey < 1 ) return;
				
				string sql       = string.Concat("SELECT * FROM [Services] WHERE id=", this.PrimaryKey);
				DataTable dt     = AccDatabase.GetDataSet(sql).Tables[0];
				DataColumnCollection dtColumn    = dt.Columns;
				DataRow dr       = dt.Rows[0];
				string cName, value;
				for ( int i = 0; i < dtColumn.Count; i++ )
				{
					cName    = dt.Columns[i].ColumnName;
					value    = dr[i].ToString();
					if ( cName == "content" )
					{
						this.m_Content    = value;
					}
					else
					{
						// Int values go out unquoted, e.g. e('id',7); everything else is quoted
						// and JavaScript-encoded.
						if ( dr[i] is int ) {
							Response.Write(string.Concat("e('", cName, "',", value, ");"));
						} else {
							Response.Write(string.Concat("e('", cName, "','", System.Web.HttpUtility.JavaScriptStringEncode(value), "');"));
						}
					}
				}
			}
		}
		
		protected override void BtnSubmit_Click()
		{
			// At least ten form fields are required. cityid and aid must be posted, while bid, cid
			// and id are optional and otherwise keep their query-string values.
			if ( this.Request.Form.Count < 10 ) return;
			CityId                               = int.Parse(this.Request.Form["cityid"].Trim());
			AId                                  = int.Parse(this.Request.Form["aid"].Trim());
			if ( this.Request.Form["bid"] != null ) BId    = int.Parse(this.Request.Form["bid"].Trim());
			if ( this.Request.Form["cid"] != null ) CId    = int.Parse(this.Request.Form["cid"].Trim());
			if ( this.Request.Form["id"] != null  ) PrimaryKey = int.Parse(this.Request.Form["id"].Trim());
			
			string url        = this.Request.Form["url"].Trim();
			string title        = this.Request.Form["tit"].Trim();
			string src        = this.Request.Form["src"].Trim();
			string summary        = this.Request.Form["summary"].Trim();
			string content        = this.Request.Form["eBox1"].Trim();
			byte priorities     = byte.Parse(this.Request.Form["pri"].Trim());
			byte state          = byte.Parse(this.Request.Form["state"].Trim());
			string alphabet        = this.Request.Form["alphabet"].Trim();
			string foreColor        = this.Request.Form["foreColor"].Trim();
			// An empty alphabet is derived from the title's first character via SpellUtil.Convert,
			// taking the first letter, uppercased.
			if ( alphabet == string.Empty )
			{
				alphabet             = SpellUtil.Convert(title.Substring(0, 1)).Substring(0, 1).ToUpper();
			}
			string backColor        = this.Request.Form["backColor"].Trim();
			bool fontBold       = bool.Parse(this.Request.Form["fontBold"].Trim());
			string cssText        = this.Request.Form["cssText"].Trim();
			
			#region .................................
			// A positive PrimaryKey updates the record and stamps pubdate with Now() in the SQL
			// itself; otherwise a new record is inserted.
			string actionName    = this.PrimaryKey > 0 ? "修改" : "发布";
			string sql;
			if (this.PrimaryKey > 0)
			{
				sql        = string.Concat("UPDATE [Services] SET cityid=?,aid=?,bid=?,cid=?,tit=?,url=?,src=?,pri=?,state=?,pubdate=Now(),alphabet=?,foreColor=?,backColor=?,fontBold=?,cssText=?,summary=?,content=? WHERE id=", this.PrimaryKey);
				
				actionName = "修改";
			}
			else
			{
				sql = "INSERT INTO [Services] (cityid,aid,bid,cid,tit,url,src,pri,state,alphabet,foreColor,backColor,fontBold,cssText,summary,content) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
				
				actionName = "发布";
			}
			// The sixteen names, sizes, types and values must match the ? order. The size for
			// content is its own length.
			int id = AccDatabase.InsertAndUpdate(sql, this.PrimaryKey, 
			                                     new string[] { "cityid", "aid", "bid", "cid", "tit", "url", "src", 
			                                     	"pri", "state", "alphabet", "foreColor", "backColor", "fontBold", 
			                                     	"cssText", "summary", "content" }, 
			                                     new int[] { 4, 4, 4, 4, 50, 255, 1000, 1, 1, 1, 20, 20, 1, 255, 255, content.Length }, 
			                                     new System.Data.OleDb.OleDbType[] { System.Data.OleDb.OleDbType.Integer, 
			                                     	System.Data.OleDb.OleDbType.Integer, System.Data.OleDb.OleDbType.Integer, 
			                                     	System.Data.OleDb.OleDbType.Integer, System.Data.OleDb.OleDbType.VarChar, 
			                                     	System.Data.OleDb.OleDbType.VarChar, System.Data.OleDb.OleDbType.VarChar, 
			                                     	System.Data.OleDb.OleDbType.TinyInt, System.Data.OleDb.OleDbType.TinyInt, 
			                                     	System.Data.OleDb.OleDbType.VarChar, System.Data.OleDb.OleDbType.VarChar, 
			                                     	System.Data.OleDb.OleDbType.VarChar, System.Data.OleDb.OleDbType.Boolean, 
			                                     	System.Data.OleDb.OleDbType.VarChar, System.Data.OleDb.OleDbType.VarChar, 
			                                     	System.Data.OleDb.OleDbType.VarChar }, 
			                                     new object[] { CityId, AId, BId, CId, title, url, src, 
			                                     	priorities, state, alphabet, foreColor, backColor, fontBold, cssText, summary, content }
			                                    );
			#endregion
			
			if ( id < 1 ) MessageUtil.Terminator(actionName + "失败！");
			string returnMode       = this.Request.Form["returnMode"].Trim();
			// Mode 0 returns to an empty form in the same category, 1 reopens the saved record and
			// 2 goes to the list. Any other value keeps the posted url field as the redirect
			// target.
			switch ( returnMode )
			{
				case "0":
				    url    = string.Concat("post.aspx?aid=", AId, "&bid=", BId, "&cid=", CId);
					break;
				
				case "1":
				    url    = string.Concat("post.aspx?aid=", AId, "&bid=", BId, "&cid=", CId, "&id=", id);
					break;
				
				case "2":
				    url    = string.Concat("list.aspx?aid=", AId, "&bid=", BId, "&cid=", CId, "&id=", id);
					break;
			}
			MessageUtil.Warning(string.Empty, title + actionName + "成功！", url);
		}
		
		protected override void AjaxSubmit_Click()
		{
			// Stores the posted returnMode in the config.xml row whose id is 1, then echoes the
			// value back. Unlike the base handler, it does not check the form field count.
			if ( string.IsNullOrEmpty(this.Action) || this.Action != "ajaxPostReturnMode" ) return;
			
			try
			{
				string returnMode        = this.Request.Form["returnMode"].Trim();
				string path       = Server.MapPath("config.xml");
				XmlUtil.Update(path, "id", "1", new string[] { "returnMode" }, new object[] { returnMode });
				
				MessageUtil.Terminator(returnMode);
			}
			catch ( System.Threading.ThreadAbortException ) {}
			catch ( Exception ex )
			{
				MessageUtil.Terminator(ex.ToString());
			}
		}
	}
}
