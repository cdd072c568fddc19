/*
 * Manages second-level categories on top of Categories_A. A grid edit saves one row through the
 * sp_Categories_B procedure. A form post inserts several categories at once from
 * whitespace-separated title and spelling lists. Both paths regenerate the JavaScript and XML
 * category files after writing, and Sp_Categories_B wraps the insert call with a bid of 0.
 */
using System;
using WebUti;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace PrilaRio._SA.MgmtCategories {
	/// <summary>
	/// 二级分类管理
	/// </summary>
	public class Categories_B : Categories_A {
		/// <summary>
		/// 更新二级分类
		/// </summary>
		/// <param name="sender">对象</param>
		/// <param name="e">事件</param>
		protected override void OnUpdateCommand_Event(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e) {
			// The edited row's cells are read by position: cell 0 holds aid, cell 1 the bid as
			// plain text, and cells 2, 4 and 5 the title, pri and spell. Controls[1] must be the
			// TextBox or the cast throws.
			AId = Int32.Parse(((System.Web.UI.WebControls.TextBox)e.Item.Cells[0].Controls[1]).Text.Trim());
			BId = Int32.Parse(e.Item.Cells[1].Text.Trim());
			string tit = ((System.Web.UI.WebControls.TextBox)e.Item.Cells[2].Controls[1]).Text.Trim();
			// byte.Parse throws for a non-number or anything above 255, which matches the one-byte
			// TinyInt parameter.
			byte pri = byte.Parse(((System.Web.UI.WebControls.TextBox)e.Item.Cells[4].Controls[1]).Text.Trim());
			string spell = ((System.Web.UI.WebControls.TextBox)e.Item.Cells[5].Controls[1]).Text.Trim();
			string ProcedureName = "sp_Categories_B";
			string Key = "identity";
			string[] keys = { "aid", "bid", "tit", "pri", "spell" };
			object[] vals = { AId, BId, tit, pri, spell };
			int[] sizes = { 4, 4, 20, 1, 20 };
			System.Data.SqlDbType[] sqty = { SqlDbType.Int, SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.TinyInt, SqlDbType.NVarChar };
			// Passing the existing bid makes this an update. The procedure's identity output
			// replaces BId, and a value below 1 stops the request.
			BId = SqlDatabase.UpdateReturnInteger(ProcedureName, Key, keys, vals, sizes, sqty);
			if (BId < 1) { MessageUtil.Terminator("update failed"); }
			PrilaRio._SA.MgmtArticle.RootList.RewriteJavaScript();
			RewriteXml_Categories();

			// Setting EditItemIndex to -1 leaves edit mode before the grid is rebound.
			dataGrid1.EditItemIndex = -1;
			BindGrid1();
		}

		/// <summary>
		/// 添加点击
		/// </summary>
		protected override void BtnSubmit_Click() {
			// Requests without a_aid are not add submissions and are ignored.
			if (string.IsNullOrEmpty(Request.Form["a_aid"])) { return; }
			string tits = Request.Form["tits"].Trim();
			string spells = Request.Form["spells"].Trim();
			AId = Int32.Parse(Request.Form["a_aid"].Trim());
			//设置排序
			Byte pri = Byte.Parse(Request.Form["pri"].Trim());
			//准备拆分标题列表
			string[] TitList = System.Text.RegularExpressions.Regex.Split(tits, @"\s+");
			//准备拆分标题拼音列表
			string[] SpellList = new string[TitList.Length];
			// Without spellings the array keeps nulls, so the Trim below throws and the catch
			// falls back to an empty spelling. A shorter spelling list does the same for the extra
			// titles: titles A B C with spellings a b give C an empty spelling.
			if (spells != "") { SpellList = System.Text.RegularExpressions.Regex.Split(spells, @"\s+"); }
			string instit = null, inspell = null;
			int SubmitRecordCount = 0;
			for (int racursor = 0; racursor < TitList.Length; racursor++) {
				//读取当前的游标此名称
				instit = TitList[racursor].Trim();
				//读取拼音字母				
				try { inspell = SpellList[racursor].Trim(); } catch { inspell = ""; }
				//跳过空白的标题值
				if ("" == instit) { continue; }
				// A bid of 0 asks the procedure to insert, and every title in one submit shares
				// the same aid and pri.
				BId = Sp_Categories_B(AId, 0, instit, pri, inspell);
				if (BId < 1) {
					MessageUtil.Terminator("Insert failed by 【" + HttpUtility.HtmlEncode(instit) + "】");
				}

				SubmitRecordCount++;

			}
			if (instit != null) {
				PrilaRio._SA.MgmtArticle.RootList.RewriteJavaScript();
				RewriteXml_Categories();
				// The redirect carries the BId of the last inserted category.
				MessageUtil.Warning("", @"成功添加了 " + SubmitRecordCount + " 条三级分类数据", "?aid=" + AId + "&bid=" + BId);
			} else { MessageUtil.Warning("", @"添加失败！", "?aid=" + AId + "&bid=" + BId); }
		}

		private Int32 Sp_Categories_B(int aid, int bid, string tit, byte pri, string spell) {
			//变 量 准 备
			string __procedure = "sp_Categories_B";
			string __key = "identity";

			//准备参数列表
			string[] _keys = new string[] { "aid", "bid", "tit", "pri", "spell" };
			object[] _vals = new object[] { aid, bid, tit, pri, spell };

			// The sizes match the types: 4 bytes for each Int, 20 characters for title and spell,
			// and 1 byte for the TinyInt.
			int[] _sizes = new int[] { 4, 4, 20, 1, 20 };
			System.Data.SqlDbType[] _SqlDbTypes = new System.Data.SqlDbType[] { SqlDbType.Int, SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.TinyInt, SqlDbType.NVarChar };
			//提交数据
			return SqlDatabase.UpdateReturnInteger(__procedure, __key, _keys, _vals, _sizes, _SqlDbTypes);
		}
	}
}
