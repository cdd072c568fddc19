/*
 * Applies the [B] pattern one level down, managing [C] rows under a bid. Page_Load reads cid, then
 * the B load reads bid and runs the shared load, and the page stops unless both aid and bid are
 * positive. Listing rows link to list.aspx. Saves store aid and bid together with tit, pri and
 * state.
 */
using System;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebUti;

namespace PrilaRio._SA.MgmtAccessData
{
	public class C : B
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			// CId is set before base.Page_Load, which sets BId and runs the shared load; the
			// combined check comes after both.
			CId = Utility.GetInt32("cid");
			base.Page_Load(sender, e);
			if (AId < 1 || BId < 1)
			{
				MessageUtil.Terminator("invalid request");
			}
		}

		protected override void UpdateShow()
		{
			// Output is written only for editstatus with a positive cid.
			if (Action != "editstatus") return;
			if (CId < 1) return;
			string cmdText = "SELECT * FROM [C] WHERE cid="+CId;
			System.Data.DataTable dt = WebUti.AccDatabase.GetDataSet(cmdText).Tables[0];
			for (int i = 0; i < dt.Columns.Count; i++)
			{
				// String values are JavaScript-encoded and quoted; other values are written
				// unquoted. If no row has this cid, dt.Rows[0] throws.
				if (dt.Rows[0][i] is string)
					Response.Write("eye('"+dt.Columns[i].ColumnName+"','"+System.Web.HttpUtility.JavaScriptStringEncode(dt.Rows[0][i].ToString())+"');");
				else
					Response.Write("eye('"+dt.Columns[i].ColumnName+"',"+dt.Rows[0][i]+");");
			}
		}

		protected override void PagingShow()
		{
			if (Action == "editstatus") return;
			// Only rows of the current bid are listed, sorted by pri descending and then by cid.
			string cmdText = "SELECT cid,tit,pri,state FROM [C] WHERE bid="+BId+" ORDER BY pri DESC,cid";
			System.Data.DataTable dt = WebUti.AccDatabase.GetDataSet(cmdText).Tables[0];
			int max = dt.Rows.Count;
			string tit;
			byte pri, state;
			int cid;
			string parameter;
			for (int i = 0; i < max; i++)
			{
				// cid must be an integer column and pri and state byte columns for these casts to
				// succeed.
				cid = (int)dt.Rows[i][0];
				tit = dt.Rows[i][1].ToString();
				pri = (byte)dt.Rows[i][2];
				state = (byte)dt.Rows[i][3];
				// parameter carries aid, bid and cid into the list.aspx, edit and delete links.
				parameter = "aid="+AId+"&bid="+BId+"&cid="+cid+"";
				Response.Write("<tr onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">");
				Response.Write("<td>"+cid+"</td>");
				Response.Write("<td><a href=\"list.aspx?"+parameter+"\">"+System.Web.HttpUtility.HtmlEncode(tit)+"</a></td>");
				Response.Write("<td>"+Utility.GetPrioritiesDropDownList(cid, pri, "c")+"</td>");
				Response.Write("<td>"+Utility.GetShowStateDropDownList(cid, state, "c")+"</td>");
				Response.Write("<td><a href=\"?act=editstatus&"+parameter+"\" style=\"color:#215DC6;\">编辑</a></td>");
				Response.Write("<td><a onclick=\"return del(this,1);\" href=\"?act=del&tb=c&"+parameter+"\" style=\"color:#215DC6;\">删除</a></td>");
				Response.Write("</tr>");
			}
		}

		protected override void BtnSubmit_Click()
		{
			// At least four form fields are required; byte.Parse throws on state or pri text
			// outside 0-255.
			if (Request.Form.Count < 4) return;
			int cid = CId;
			string tit = Request.Form["tit"].Trim();
			byte state = byte.Parse(Request.Form["state"].Trim());
			byte pri = byte.Parse(Request.Form["pri"].Trim());
			string actionName, cmdText;
			// A positive CId edits that row; zero or less inserts a new one.
			if (cid > 0)
			{
				actionName = "编辑";
				cmdText = "UPDATE [C] SET [aid]=?,[bid]=?,[tit]=?,[pri]=?,[state]=? WHERE [cid]="+cid;
			}
			else
			{
				actionName = "添加";
				cmdText = "INSERT INTO [C] (aid,bid,tit,pri,state) VALUES (?,?,?,?,?)";
			}
			// The arrays match the question marks by position: aid, bid, tit, pri, state. AId and
			// BId come from the query, not the form. A return value below 1 counts as failure.
			cid = WebUti.AccDatabase.InsertAndUpdate(cmdText, "[cid]", cid,
			                                         new string[]{
			                                                 "[aid]",
			                                                 "[bid]",
			                                                 "[tit]",
			                                                 "[pri]",
			                                                 "[state]"
			                                         }, new int[]{
			                                                 4,
			                                                 4,
			                                                 20,
			                                                 1,
			                                                 1
			                                         }, new OleDbType[]{
			                                                 OleDbType.Integer,
			                                                 OleDbType.Integer,
			                                                 OleDbType.VarChar,
			                                                 OleDbType.TinyInt,
			                                                 OleDbType.TinyInt
			                                         },
			                                         new object[]{
			                                                 AId,
			                                                 BId,
			                                                 tit,
			                                                 pri,
			                                                 state
			                                         });
			if (cid < 1) MessageUtil.Terminator(tit+actionName+"失败！");
			RewriteJavaScript();
			// The success message carries aid, bid and the saved cid.
			MessageUtil.Warning("", tit+actionName+"成功！", "?aid="+AId+"&bid="+BId+"&cid="+cid+"", 0);
		}
	}
}
