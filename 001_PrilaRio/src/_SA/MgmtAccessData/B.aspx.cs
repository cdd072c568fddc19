/*
 * Manages the rows of table [B] that belong to one aid in an Access database. Page_Load reads bid,
 * runs the base load, then requires a positive aid. With act=editstatus, UpdateShow writes
 * eye(...) script calls for the fields of one row. Otherwise PagingShow writes table rows with
 * priority and state dropdowns and with edit and delete links. BtnSubmit_Click inserts or updates
 * a row from the posted form.
 */
using System;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebUti;

namespace PrilaRio._SA.MgmtAccessData
{
	public class B : A
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			// BId is assigned before the base load, so every step of that load sees the requested
			// bid.
			BId = Utility.GetInt32("bid");
			base.Page_Load(sender, e);
			// AId is not set in this class, so it is checked only after the base load has run.
			if (AId < 1)
			{
				MessageUtil.Terminator("aid is null");
			}
		}

		protected override void UpdateShow()
		{
			// Output is written only for the editstatus action with a positive bid.
			if (Action != "editstatus") return;
			if (BId < 1) return;
			string cmdText = "SELECT * FROM [B] WHERE bid="+BId;
			System.Data.DataTable dt = WebUti.AccDatabase.GetDataSet(cmdText).Tables[0];
			for (int i = 0; i < dt.Columns.Count; i++)
			{
				// String values are JavaScript-encoded and quoted; other values are written
				// unquoted as their ToString text. If no row has this bid, dt.Rows[0] throws.
				if (dt.Rows[0][i] is string)
					Response.Write("eye('"+dt.Columns[i].ColumnName+"','"+System.Web.HttpUtility.JavaScriptStringEncode(dt.Rows[0][i].ToString())+"');");
				else
					Response.Write("eye('"+dt.Columns[i].ColumnName+"',"+dt.Rows[0][i]+");");
			}
		}

		protected override void PagingShow()
		{
			if (Action == "editstatus") return;
			// Rows are sorted by pri, highest first, with ties broken by bid ascending.
			string cmdText = "SELECT bid,tit,pri,state FROM [B] WHERE aid="+AId+" ORDER BY pri DESC,bid";
			System.Data.DataTable dt = WebUti.AccDatabase.GetDataSet(cmdText).Tables[0];
			int max = dt.Rows.Count;
			string tit;
			byte pri, state;
			int bid;
			string parameter;
			for (int i = 0; i < max; i++)
			{
				// These casts require bid to be an integer column and pri and state to be byte
				// columns, which matches the Integer and TinyInt parameters used when saving.
				bid = (int)dt.Rows[i][0];
				tit = dt.Rows[i][1].ToString();
				pri = (byte)dt.Rows[i][2];
				state = (byte)dt.Rows[i][3];
				// parameter carries aid and bid into the child c.aspx link and into the edit and
				// delete links.
				parameter = "aid="+AId+"&bid="+bid+"";
				Response.Write("<tr onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">");
				Response.Write("<td>"+bid+"</td>");
				Response.Write("<td><a href=\"c.aspx?"+parameter+"\">"+System.Web.HttpUtility.HtmlEncode(tit)+"</a></td>");
				Response.Write("<td>"+Utility.GetPrioritiesDropDownList(bid, pri, "b")+"</td>");
				Response.Write("<td>"+Utility.GetShowStateDropDownList(bid, state, "b")+"</td>");
				Response.Write("<td><a href=\"?act=editstatus&"+parameter+"\" style=\"color:#215DC6;\">编辑</a></td>");
				Response.Write("<td><a onclick=\"return del(this,1);\" href=\"?act=del&tb=b&"+parameter+"\" style=\"color:#215DC6;\">删除</a></td>");
				Response.Write("</tr>");
			}
		}

		protected override void BtnSubmit_Click()
		{
			// With fewer than four form fields nothing is saved. Otherwise tit, state and pri must
			// be present, and byte.Parse throws on text outside 0-255.
			if (Request.Form.Count < 4) return;
			int bid = BId;
			string tit = Request.Form["tit"].Trim();
			byte state = byte.Parse(Request.Form["state"].Trim());
			byte pri = byte.Parse(Request.Form["pri"].Trim());
			string actionName, cmdText;
			// A positive BId edits that row; zero or less inserts a new one.
			if (bid > 0)
			{
				actionName = "编辑";
				cmdText = "UPDATE [B] SET [aid]=?,[tit]=?,[pri]=?,[state]=? WHERE [bid]="+bid;
			}
			else
			{
				actionName = "添加";
				cmdText = "INSERT INTO [B] (aid,tit,pri,state) VALUES (?,?,?,?)";
			}
			// The name, size, type and value arrays line up by position with the question marks in
			// cmdText: aid, tit, pri, state. The returned value is taken as the bid, and a value
			// below 1 counts as failure.
			bid = WebUti.AccDatabase.InsertAndUpdate(cmdText, "[bid]", bid,
			                                         new string[]{
			                                                 "[aid]",
			                                                 "[tit]",
			                                                 "[pri]",
			                                                 "[state]"
			                                         }, new int[]{
			                                                 4,
			                                                 20,
			                                                 1,
			                                                 1
			                                         }, new OleDbType[]{
			                                                 OleDbType.Integer,
			                                                 OleDbType.VarChar,
			                                                 OleDbType.TinyInt,
			                                                 OleDbType.TinyInt
			                                         },
			                                         new object[]{
			                                                 AId,
			                                                 tit,
			                                                 pri,
			                                                 state
			                                         });
			if (bid < 1) MessageUtil.Terminator(tit+actionName+"失败！");
			RewriteJavaScript();
			// The success message carries a query string with aid and the saved bid.
			MessageUtil.Warning("", tit+actionName+"成功！", "?aid="+AId+"&bid="+bid+"", 0);
		}
	}
}
