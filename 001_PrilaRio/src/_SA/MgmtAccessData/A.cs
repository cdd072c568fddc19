/*
 * Manages rows of table [A], the top of an A/B/C hierarchy with Services records below, and its
 * delete action also covers B, C and Services. Page_Load sets AId and Action, then runs the ajax
 * update, delete and submit handlers in turn; each returns at once unless its own request shape is
 * present. UpdateShow, PagingShow and the DropDownList methods write script calls or HTML into the
 * page when the markup calls them. After any change to A, B or C, RewriteJavaScript regenerates a
 * script file that lists the IDs and titles of all three tables.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using WebUti;

namespace PrilaRio._SA.MgmtAccessData
{
	public class A : WebPageBaseClass
	{
		/// <summary>
		/// 页面加载时触发
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			// AId and Action must be set before the handlers run, because all of them read these
			// values; base.Page_Load runs last.
			AId       = Utility.GetInt32("aid");
			Action    = Request["act"];
			AjaxSubmit_Click();
			BtnDelete_Click();
			BtnSubmit_Click();
			base.Page_Load(sender, e);
		}
		
		internal override void Startup() {
		}
		
		internal override void Initialize() {
		}
		
		protected virtual void UpdateShow()
		{
			// Writes one eye(column, value) call per column of the row. Strings are quoted and
			// JavaScript-encoded, while other values are written raw, e.g. eye('tit','News'); then
			// eye('pri',3);.
			if ( this.Action != "editstatus" ) return;
			if ( this.AId < 1 ) return;
			string sql = string.Concat("SELECT * FROM [A] WHERE aid=", this.AId);
			DataTable dt = AccDatabase.GetDataSet(sql).Tables[0];
			
			int l = dt.Columns.Count;
			for ( int i = 0; i < l; i++ )
			{
				if ( dt.Rows[0][i] is string )
				    Response.Write(string.Concat("eye('", dt.Columns[i].ColumnName, "','", System.Web.HttpUtility.JavaScriptStringEncode(dt.Rows[0][i].ToString()), "');"));
				else
				    Response.Write(string.Concat("eye('", dt.Columns[i].ColumnName, "',", dt.Rows[0][i], ");"));
			}
		}
		
		protected virtual void PagingShow()
		{
			// The list shows every row, by priority descending, then by aid ascending.
			if ( this.Action == "editstatus" ) return;
			string sql = "SELECT aid,tit,pri,state FROM [A] ORDER BY pri DESC,aid";
			DataTable dt = AccDatabase.GetDataSet(sql).Tables[0];
			
			int l    = dt.Rows.Count;
			string tit, parameter;
			int id;
			byte pri, state;
			for ( int i = 0; i < l; i++ )
			{
				// The casts require aid to be an int column and pri and state to be byte columns.
				id       = (int)dt.Rows[i][0];
				tit      = dt.Rows[i][1].ToString();
				pri      = (byte)dt.Rows[i][2];
				state    = (byte)dt.Rows[i][3];
				parameter = string.Concat("aid=", id);
				
				Response.Write("<tr onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">");
				Response.Write(string.Concat("<td>", id, "</td>"));
				Response.Write(string.Concat("<td><a href=\"b.aspx?", parameter, "\">", System.Web.HttpUtility.HtmlEncode(tit), "</a></td>"));
				Response.Write("<td>" + Utility.GetPrioritiesDropDownList(id, pri, "a") + "</td>");
				Response.Write("<td>" + Utility.GetShowStateDropDownList(id, state, "a") + "</td>");
				Response.Write("<td><a href=\"?act=editstatus&" + parameter + "\" style=\"color:#215DC6;\">编辑</a></td>");
				// The link carries act=del&tb=a, so on the next request BtnDelete_Click deletes
				// the row once the client-side del(this,1) allows it.
				Response.Write("<td><a onclick=\"return del(this,1);\" href=\"?act=del&tb=a&" + parameter + "\" style=\"color:#215DC6;\">删除</a></td>");
				Response.Write("</tr>");
			}
		}
		
		protected virtual void BtnSubmit_Click()
		{
			// A post with fewer than three form fields is not treated as an A submit.
			if ( this.Request.Form.Count < 3 ) return;
			int id              = AId;
			string title        = this.Request.Form["tit"].Trim();
			byte state          = byte.Parse(this.Request.Form["state"].Trim());
			byte priorities     = byte.Parse(this.Request.Form["pri"].Trim());
			string actionName, sql;
			// A positive aid from the query string updates that row; otherwise a new row is
			// inserted.
			if ( id > 0 )
			{
				actionName = "编辑";
				
				sql = string.Concat("UPDATE [A] SET [tit]=?,[pri]=?,[state]=? WHERE [aid]=", id);
			}
			else
			{
				actionName = "添加";
				
				sql = "INSERT INTO [A] (tit,pri,state) VALUES (?,?,?)";
			}
			// The names, sizes (20 for tit, 1 for the byte fields), OleDb types and values line up
			// with the ? placeholders in order, and all the arrays must stay aligned. The returned
			// id below 1 means failure.
			id = AccDatabase.InsertAndUpdate(sql, "[aid]", id, 
			                                 new string[] { "[tit]", "[pri]", "[state]" }, 
			                                 new int[] { 20, 1, 1 }, 
			                                 new System.Data.OleDb.OleDbType[] { System.Data.OleDb.OleDbType.VarChar, 
			                                 	System.Data.OleDb.OleDbType.TinyInt, 
			                                 	System.Data.OleDb.OleDbType.TinyInt }, 
			                                 new object[] { title, priorities, state }
			                                );
			if ( id < 1 ) MessageUtil.Terminator(title + actionName + "失败！");
			// The script file is regenerated before the redirect, so the front end shows the new
			// title and priority.
			this.RewriteJavaScript();
			MessageUtil.Warning(string.Empty, title + actionName + "成功！", string.Concat("?aid=", id));
		}
		
		protected virtual void BtnDelete_Click()
		{
			if ( string.IsNullOrEmpty(this.Action) || this.Action != "del" ) return;
			
			string taName = this.Request.QueryString["tb"].Trim();
			if ( string.IsNullOrEmpty(taName) ) MessageUtil.Terminator("taName is null");
			
			// Each id is filled only if still below 1, so a subclass that set it earlier keeps its
			// value. AId is parsed straight from the query string; the others come from
			// Utility.GetInt32.
			if ( this.AId < 1 ) AId         = int.Parse(this.Request.QueryString["aid"].Trim());
			if ( this.BId < 1 ) BId         = Utility.GetInt32("bid");
			if ( this.CId < 1 ) CId         = Utility.GetInt32("cid");
			if ( this.PrimaryKey < 1 ) PrimaryKey = Utility.GetInt32("id");
			
			string parameter         = null;
			string src               = null;
			switch ( taName.ToLower() )
			{
				// Dependents are removed before their parent, from Services up to [a], all matched
				// by aid; the b and c cases do the same from their own level down.
				case "a" :
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [Services] WHERE aid=", AId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [c] WHERE aid=", AId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [b] WHERE aid=", AId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [a] WHERE aid=", AId));
					break;
				
				case "b":
					parameter        = string.Concat("?aid=", AId);
					
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [Services] WHERE bid=", BId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [c] WHERE bid=", BId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [b] WHERE bid=", BId));
					break;
				
				case "c":
					parameter        = string.Concat("?aid=", AId, "&bid=", BId);
					
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [Services] WHERE cid=", CId));
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [c] WHERE cid=", CId));
					break;
				
				case "services":
					parameter        = string.Concat("?aid=", AId, "&bid=", BId, "&cid=", CId);
					
					// src is read before the row is deleted, so that its file can be removed
					// afterwards.
					src              = AccDatabase.ExecuteScalar(string.Concat("SELECT src FROM [Services] WHERE id=", PrimaryKey)) as string;
					AccDatabase.ExecuteNonQuery(string.Concat("DELETE * FROM [Services] WHERE id=", PrimaryKey));
					break;
			}
			
			if ( taName == "a" || taName == "b" || taName == "c" )
			{
				this.RewriteJavaScript();
			}
			else
			{
				// Only site-rooted paths starting with "/" are mapped and deleted from disk; other
				// src values are left alone.
				if ( !string.IsNullOrEmpty(src) )
				{
					if ( src.StartsWith("/") )
					{
						string path       = this.Server.MapPath(src);
						if ( System.IO.File.Exists(path) )
						{
							System.IO.File.Delete(path);
						}
					}
				}
			}
			
			// The redirect keeps the referrer's path, drops its query and appends the level's
			// parameter. For example, with list.aspx?x=1 and tb=c, AId 3, BId 5, it goes to
			// list.aspx?aid=3&bid=5; for tb=a the parameter is null, so it goes to the bare path.
			MessageUtil.Warning(string.Empty, "删除成功！", this.Request.UrlReferrer.ToString().Split('?')[0] + parameter);
		}
		
		/// <summary>
		/// Writes an option for every A row, marks the current AId as selected and HTML-encodes the
		/// titles.
		/// </summary>
		protected void DropDownList_A()
		{
			int id = 0;
			string selected      = null;
			DataRowCollection rowCollection = AccDatabase.GetDataSet("SELECT aid,tit FROM [A]").Tables[0].Rows;
			for ( int i = 0; i < rowCollection.Count; i++ )
			{
				id = (int)rowCollection[i][0];
				selected = id == this.AId ? " selected" : null;
				Response.Write(string.Concat(
					"<option value=\"",
					id,
					"\"",
					selected,
					">",
					System.Web.HttpUtility.HtmlEncode(rowCollection[i][1].ToString()),
					"</option>"
				));
			}
		}
		
		/// <summary>
		/// Lists all B rows without filtering by aid, and marks the current BId as selected.
		/// </summary>
		protected void DropDownList_B()
		{
			int id = 0;
			string selected      = null;
			DataRowCollection rowCollection = AccDatabase.GetDataSet("SELECT bid,tit FROM [B]").Tables[0].Rows;
			for ( int i = 0; i < rowCollection.Count; i++ )
			{
				id = (int)rowCollection[i][0];
				selected = id == this.BId ? " selected" : null;
				Response.Write(string.Concat(
					"<option value=\"",
					id,
					"\"",
					selected,
					">",
					System.Web.HttpUtility.HtmlEncode(rowCollection[i][1].ToString()),
					"</option>"
				));
			}
		}
		
		protected override void AjaxSubmit_Click()
		{
			// Needs a posted form with act=ajaxpost, and updates one column of one row.
			if ( Request.Form.Count < 1 ) return;
			if ( string.IsNullOrEmpty(this.Action) || this.Action != "ajaxpost" ) return;
			
			try
			{
				string taName            = this.Request.Form["tb"].Trim();
				string identityName      = this.Request.Form["identityName"].Trim();
				int identityValue        = int.Parse(this.Request.Form["identityValue"].Trim());
				string updateColumnName  = this.Request.Form["updateColumnName"].Trim();
				string updateColumnValue = this.Request.Form["updateColumnValue"].Trim();
				
				// Names must be word characters only. The value may have a leading minus, then
				// word characters or dots, e.g. "-1" or "3.5", and is written into the statement
				// unquoted; identityValue must parse as an int.
				if ( !Regex.IsMatch(taName, @"^\w+$") || !Regex.IsMatch(identityName, @"^\w+$")
				   || !Regex.IsMatch(updateColumnName, @"^\w+$") || !Regex.IsMatch(updateColumnValue, @"^-?[\w.]+$") )
				{
					MessageUtil.Terminator("invalid parameter");
					return;
				}
				
				AccDatabase.ExecuteNonQuery(string.Concat("UPDATE [", taName, "] SET [",
					updateColumnName, "]=", updateColumnValue, " WHERE [",
					identityName, "]=", identityValue));
				
				// Echoes the stored value back to the client.
				MessageUtil.Terminator(updateColumnValue);
			}
			catch ( System.Threading.ThreadAbortException ) {}
			catch ( Exception ex )
			{
				// ThreadAbortException is caught separately so that it never reaches this handler;
				// the runtime rethrows it at the end of its catch block anyway.
				MessageUtil.Terminator(ex.ToString());
			}
		}
		
		/// <summary>
		/// 重写JavaScript文件中的A、B、C的ID和Title值，以方便前台显示JavaScript
		/// </summary>
		public void RewriteJavaScript()
		{
			// Builds parallel, index-aligned arrays, e.g. A rows (2,'News') and (1,'Jobs') give
			// var A=[[2,1],['News','Jobs']];. B adds the bid column and C adds bid and cid before
			// the titles.
			System.Text.StringBuilder jsContent   = new System.Text.StringBuilder();
			
			string aIdStr     = null;
			string titStr     = null;
			string bIdStr     = null;
			string cIdStr     = null;
			
			int aid, bid, cid;
			string sql   = "SELECT aid,tit FROM [A] ORDER BY pri DESC,aid DESC";
			DataSet ds    = AccDatabase.GetDataSet(sql);
			
			int l = ds.Tables[0].Rows.Count;
			for ( int i = 0; i < l; i++ )
			{
				aid            = (int)ds.Tables[0].Rows[i][0];
				aIdStr        += aid + ",";
				titStr        += "'" + FilterUtil.QuotationMarks(ds.Tables[0].Rows[i][1].ToString().Trim()) + "',";
			}
			// Strips the trailing comma. When the table has no rows, its variable is left out of
			// the file entirely.
			if ( aIdStr != null && aIdStr.IndexOf(",") > -1 )
			{
				aIdStr    = aIdStr.Substring(0, aIdStr.Length - 1);
				titStr    = titStr.Substring(0, titStr.Length - 1);
				
				jsContent.Append("var A=[["  + aIdStr + "],[" + titStr + "]];");
			}
			
			// ---------------------------------------------------------------
			
			ds.Clear();
			ds = null;
			
			// The strings are reset to null between sections; += then starts fresh, because string
			// concatenation treats null as empty.
			aIdStr     = null;
			titStr     = null;
			bIdStr     = null;
			cIdStr     = null;
			
			l            = 0;
			sql          = "SELECT aid,bid,tit FROM [B] ORDER BY pri DESC,bid DESC";
			ds           = AccDatabase.GetDataSet(sql);
			
			l = ds.Tables[0].Rows.Count;
			for ( int i = 0; i < l; i++ )
			{
				aid            = (int)ds.Tables[0].Rows[i][0];
				bid            = (int)ds.Tables[0].Rows[i][1];
				aIdStr        += aid + ",";
				bIdStr        += bid + ",";
				titStr        += "'" + FilterUtil.QuotationMarks(ds.Tables[0].Rows[i][2].ToString().Trim()) + "',";
			}
			if ( aIdStr != null && aIdStr.IndexOf(",") > -1 )
			{
				aIdStr    = aIdStr.Substring(0, aIdStr.Length - 1);
				bIdStr    = bIdStr.Substring(0, bIdStr.Length - 1);
				titStr    = titStr.Substring(0, titStr.Length - 1);
				
				jsContent.Append("var B=[["  + aIdStr + "],[" + bIdStr + "],[" + titStr + "]];");
			}
			
			// ---------------------------------------------------------------
			
			ds.Clear();
			ds = null;
			
			aIdStr     = null;
			titStr     = null;
			bIdStr     = null;
			cIdStr     = null;
			
			l            = 0;
			sql          = "SELECT aid,bid,cid,tit FROM [C] ORDER BY pri DESC,cid DESC";
			ds           = AccDatabase.GetDataSet(sql);
			
			l = ds.Tables[0].Rows.Count;
			for ( int i = 0; i < l; i++ )
			{
				aid            = (int)ds.Tables[0].Rows[i][0];
				bid            = (int)ds.Tables[0].Rows[i][1];
				cid            = (int)ds.Tables[0].Rows[i][2];
				aIdStr        += aid + ",";
				bIdStr        += bid + ",";
				cIdStr        += cid + ",";
				titStr        += "'" + FilterUtil.QuotationMarks(ds.Tables[0].Rows[i][3].ToString().Trim()) + "',";
			}
			if ( aIdStr != null && aIdStr.IndexOf(",") > -1 )
			{
				aIdStr    = aIdStr.Substring(0, aIdStr.Length - 1);
				bIdStr    = bIdStr.Substring(0, bIdStr.Length - 1);
				cIdStr    = cIdStr.Substring(0, cIdStr.Length - 1);
				titStr    = titStr.Substring(0, titStr.Length - 1);
				
				jsContent.Append("var C=[["  + aIdStr + "],[" + bIdStr + "],[" + cIdStr + "],[" + titStr + "]];");
			}
			
			// All three variables share one file, which is overwritten on every call.
			FileUtil.CreateFile(jsContent.ToString(), "/js/module/services.abc.js", System.Text.Encoding.UTF8);
		}
	}
}
