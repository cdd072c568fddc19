/*
 * Drives the post-and-edit wizard for one classified table, chosen by the request URL. Page_Load
 * runs in a fixed order: it requires a signed-in user and sets the title. It then handles a delete
 * request, a form submission and an image removal, and only after that loads the main, image and
 * user tables through a single stored procedure. Last, it writes the category script file. The
 * loaded tables stay in fields that JavaScriptEditData, Images_Load and
 * UpdateUserInfoPageDisplayValue read later, so those helpers must run after Page_Load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using NorlaVia.Components;
using WebUti;
namespace NorlaVia.Wizard.Realty
{
	/// <summary>
	/// 房屋租售
	/// </summary>
	/// <remarks>
	/// 继续发布：/wizard/realty?spell=zengcheng<br />
	/// 编辑：/wizard/realty?spell=zengcheng&id=2<br />
	/// </remarks>
	public class Default : WebPageBaseClass
	{
		/// <summary>
		/// Set in Page_Load from the URL and null before that. It is spliced into stored-procedure
		/// names, SQL table names, file paths and links, so every method below depends on Page_Load
		/// having run first.
		/// </summary>
		string m_TableName = null;
		/// <summary>
		/// Page_Load changes this to "编辑" when an existing record is being edited.
		/// </summary>
		string m_PostType = "发布";

		/// <summary>
		/// Names both the key column and the request value read into PrimaryKey. It is also used in
		/// WHERE clauses and in the edit link built after a submit. It is settable so a derived
		/// page can use a different key.
		/// </summary>
		string m_PrimaryKeyName = "id";

		protected string PostType
		{
			get
			{
				return m_PostType;
			}
		}
		protected string TableName
		{
			get
			{
				return m_TableName;
			}
		}
		protected string PrimaryKeyName
		{
			get
			{
				return m_PrimaryKeyName;
			}
			set
			{
				m_PrimaryKeyName = value;
			}
		}
		// 当前数据表的当前数据的属性列表和列值列表
		private DataTable m_DataTable_Main = null;
		/// <summary>
		/// Row 0 is the record being edited; this is filled only when PrimaryKey &gt; 0.
		/// </summary>
		protected DataTable DataTable_Main
		{
			get
			{
				return m_DataTable_Main;
			}
			set
			{
				m_DataTable_Main = value;
			}
		}
		private DataTable m_DataTable_Users = null;
		/// <summary>
		/// The current user's row, filled in both new and edit modes. It also supplies the name,
		/// mobile, tel and qq fallbacks.
		/// </summary>
		protected DataTable DataTable_Users
		{
			get
			{
				return m_DataTable_Users;
			}
			set
			{
				m_DataTable_Users = value;
			}
		}

		private DataTable m_DataTable_Images = null;
		/// <summary>
		/// Images of the edited record, with column 0 holding the image id and column 1 the src.
		/// </summary>
		protected DataTable DataTable_Images
		{
			get
			{
				return m_DataTable_Images;
			}
			set
			{
				m_DataTable_Images = value;
			}
		}


		protected string UpdateUserInfoPageDisplayValue
		{
			get
			{
				DataRow dataRow = m_DataTable_Users.Rows[0];

				// Needs the user table to be loaded with at least one row. A blank mobile or name
				// returns null, which leaves the user-info part visible; when both are filled it
				// returns "display:none". For example, name "" gives null.
				if (dataRow["mobile"].ToString().Trim() == "" || dataRow["name"].ToString().Trim() == "")
				{
					return null;
				}
				return "display:none";
			}
		}


		/// <summary>
		/// m_TableName is the second-to-last '/' segment of RawUrl. For example,
		/// "/wizard/realty/?spell=zengcheng" splits into "", "wizard", "realty",
		/// "?spell=zengcheng", which gives "realty". The table name must therefore sit right before
		/// the last slash, as it does in the links that Submit_Click builds.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			// 基础信息初始化（包括GET和POST）
			base.Page_Load(sender, e);
			// 设置当前表（与用户浏览URL有关）
			string[] urlArray = this.RawUrl.Split('/');
			//'urlArray.Length-2 房屋成功信息路径': '/realty/'
			m_TableName = urlArray[urlArray.Length - 2];

			// Request["spell"] searches the query, form, cookies and server variables. A request
			// with no spell value at all makes Trim throw here.
			Spell = Request["spell"].Trim();

			// With no user id the visitor gets a sign-in warning that carries the current raw URL
			// as done. None of the handlers or loads below run.
			if (o.UserId == 0)
			{
				string loginPageUrl = "/signin.html?done=" + Server.UrlEncode(Request.RawUrl);
				MessageUtil.Warning("请先登录", "请先登录", loginPageUrl, 115);
			}
			else
			{
				// 设置标题
				switch (m_TableName.ToLower())
				{
					// Matched in lower case. A table not listed here leaves PageTitle unchanged.
					case "realty":
						PageTitle = "房屋租售";
						break;

					case "fleamarket":
						PageTitle = "二手物品";
						break;

					case "edu":
						PageTitle = "教育培训";
						break;

					case "pet":
						PageTitle = "宠物/宠物用品";
						break;

					case "recruit":
						PageTitle = "招聘员工";
						break;

					case "vehicle":
						PageTitle = "二手车辆买卖";
						break;

					case "hunting":
						PageTitle = "求职简历";
						break;

					case "users_company":
						PageTitle = "公司资料";
						break;
				}
				// 获取当前数据的ID号（id|dxid|...|...|PrimaryKey）
				if (PrimaryKey == 0)
				{
					// Filled from the key name only when PrimaryKey is still 0 at this point.
					PrimaryKey = Utility.GetInt32(m_PrimaryKeyName);
				}
				// ==============请谨慎编辑这段代码的位置==============
				Remove_Click();// 删除信息
				Submit_Click();// 提交表单信息--必须在InitUpdateDataSet();方法之前

				// Each of the three handlers returns at once unless act carries its own value.
				// Running them all before InitUpdateStoreProcedure means the load that follows
				// sees rows as they are after any change.
				Images_Remove();
				// 获得相关表（主表、图像表）的结构和数据，用于输出HTML代码、JAVASCRIPT代码或其他验证操作
				InitUpdateStoreProcedure();

				// A key above 0 means edit mode. InitUpdateStoreProcedure has already filled the
				// main table for it.
				if (PrimaryKey > 0)
				{
					m_PostType = "编辑";
					if (m_DataTable_Main != null)
					{
						// 如果是职业页执行这段代码
						if (Regex.IsMatch(m_TableName, "^(hunting|users_company)$", RegexOptions.IgnoreCase))
						{
						}
						else
						{
							// 如果是非职业页执行这段代码
							Content = m_DataTable_Main.Rows[0]["content"].ToString();
						}
					}
				}

				

				// Runs on every signed-in request, but BuildJavaScript_C writes its script file
				// only when the file is missing.
				BuildJavaScript_C();
			}
		}
		/// <summary>
		/// 修改表单时，会返回当前分类的所有表单数据，并用这个方法输出JavaScript代码来填满这些数据
		/// </summary>
		protected virtual void JavaScriptEditData()
		{
			// Writes one e(name, value) script call per column, so the form can be filled in. A
			// new post is prefilled from the user row; an edit is filled from the record row. Both
			// paths read tables that InitUpdateStoreProcedure loaded, so this must run after
			// Page_Load.
			DataTable dataTable = null;

			// 如果是新发布信息
			if (PrimaryKey < 1)
			{
				// A new post has no record row yet, so only the user's own details are written.
				dataTable = m_DataTable_Users;

				DataColumnCollection columns = dataTable.Columns;
				DataRow row = dataTable.Rows[0];

				int columnCount = columns.Count;
				for (int i = 0; i < columnCount; i++)
				{
					string columnName = columns[i].ColumnName;
					object columnValue = row[i];

					// Strings, bools, dates and DBNull are quoted and JavaScript-encoded. For
					// example, qq "123" gives e('qq','123'), and DBNull gives e('qq','') because
					// DBNull.ToString() is empty.
					if (columnValue is string || columnValue is bool || columnValue is DateTime || columnValue is DBNull)
					{
						Response.Write("e('" + columnName + "','" + HttpUtility.JavaScriptStringEncode(columnValue.ToString()) + "');");
					}
					else
					{
						// Other values are written bare. For example, an int cityid 5 gives
						// e('cityid',5).
						Response.Write("e('" + columnName + "'," + columnValue + ");");
					}
				}
			}
			// 如果是编辑
			else
			{
				dataTable = m_DataTable_Main;
				// An edit whose load returned no record writes nothing.
				if (dataTable == null || dataTable.Rows.Count == 0) return;

				string columnValueString = null;

				DataColumnCollection columns = dataTable.Columns;
				DataRow row = dataTable.Rows[0];

				int columnCount = columns.Count;
				for (int i = 0; i < columnCount; i++)
				{
					string columnName = columns[i].ColumnName;
					object columnValue = row[i];

					columnValueString = columnValue.ToString();

					switch (columnName)
					{
						case "content":
							// The content column is skipped here because Page_Load copies it into
							// Content instead.
							continue;

						case "name":
							// A blank contact field in the record falls back to the same column of
							// the user row. The same rule applies to mobile, tel and qq below.
							if ("" == columnValueString)
							{
								columnValueString = m_DataTable_Users.Rows[0]["name"].ToString();
							}
							break;

						case "mobile":
							if ("" == columnValueString)
							{
								columnValueString = m_DataTable_Users.Rows[0]["mobile"].ToString();
							}
							break;

						case "tel":
							if ("" == columnValueString)
							{
								columnValueString = m_DataTable_Users.Rows[0]["tel"].ToString();
							}
							break;

						case "qq":
							if ("" == columnValueString)
							{
								columnValueString = m_DataTable_Users.Rows[0]["qq"].ToString();
							}
							break;
					}

					// The type test looks at the original column value, not the fallback text. So
					// a DBNull name that was replaced by the user's name is still written quoted.
					if (columnValue is string || columnValue is bool || columnValue is DateTime || columnValue is DBNull)
					{
						Response.Write("e('" + columnName + "','" + HttpUtility.JavaScriptStringEncode(columnValueString) + "');");
					}
					else
					{
						Response.Write("e('" + columnName + "'," + columnValueString + ");");
					}
				}
			}
		}


		/// <summary>
		/// 这个方法用来初始化数据库存储过程操作
		/// </summary>
		protected virtual void InitUpdateStoreProcedure()
		{
			// Calls a procedure named from the table, such as "sp_Mgmt_realty_EditLoad", with the
			// int parameters id and userid. An id of 0 loads user data only.
			int primaryKey = PrimaryKey;

			string storeProcedureName = "sp_Mgmt_" + m_TableName + "_EditLoad";
			string[] parameterNames = new string[] { "id", "userid" };
			object[] parameterValues = new object[] { primaryKey, o.UserId };
			int[] parameterSizes = new int[] { 4, 4 };
			SqlDbType[] parameterDbTypes = new SqlDbType[] { SqlDbType.Int, SqlDbType.Int };

			DataSet ds = SqlDatabase.UpdateReturnDataSet(storeProcedureName, parameterNames, parameterValues, parameterSizes, parameterDbTypes);

			DataTableCollection dataTables = ds.Tables;
			// In edit mode the procedure is expected to return three tables in the order main,
			// images, users. For a new post it returns one table, the user table.
			if (primaryKey > 0)
			{
				m_DataTable_Main = dataTables[0];
				m_DataTable_Images = dataTables[1];
				m_DataTable_Users = dataTables[2];
			}
			else
			{
				m_DataTable_Users = dataTables[0];
			}
		}

		/// <summary>
		/// 事件 - 提交表单信息
		/// </summary>
		protected virtual void Submit_Click()
		{
			// 这个判断很重要，它可以判断是否提交了表单
			if (("sp_" + m_TableName) != Request.Form["act"] || Request.Form.Count < 15)
			{
				return;
			}

			// Reached only when act equals "sp_" plus the table name (for example "sp_realty") and
			// the form has at least 15 fields. Every other postback returns without doing
			// anything.
			try
			{
				// int.Parse throws on a missing or non-numeric value. The exception falls to the
				// general catch below, which writes it to the response.
				int cityId = int.Parse(Request.Form["cityid"].Trim());
				if (cityId < 1)
				{
					MessageUtil.Terminator("invalid cityid");
				}
				
				int id = int.Parse(Request.Form["id"].Trim());
				SqlDatabase.DebugPostColumnView(null);

				// id=0(发布)，id>0(编辑)，编辑指令不会删除原先已经发布的地图标点记录
				int newOrEditReturnId = SqlDatabase.ExecuteStoreProcedureReturnInteger("identity", "xml/sp_" + m_TableName + ".xml");

				// 0:ERROR, -1为重复记录，-1:内容重复（系统参数为10条记录之内）, -2:用户分类今日10条记录之内
				if (newOrEditReturnId < 1)
				{
					// A result below 1 means nothing was saved; the comment above lists the error
					// codes.
					MessageUtil.Terminator("请不要发布重复数据，谢谢！");
				}
				// Images are attached under the id that was just returned, so they follow a
				// successful save only.
				Submit_Images(newOrEditReturnId);

					string postSuccessUrl = "http://" + Spell + Host + "/" + m_TableName + "/" + newOrEditReturnId + ".htm";
					// Built to the same "/wizard/{table}/?spell=" shape that Page_Load parses. For
					// example: "/wizard/realty/?spell=zengcheng&id=57".
					string editUrl = "/wizard/" + m_TableName + "/?spell=" + Spell + "&" + m_PrimaryKeyName + "=" + newOrEditReturnId;

					string postTitle = Request.Form["title"].Trim();

					// 主题标题
					string pageTitle = postTitle + m_PostType + "成功！";

					// 主题内容（主要是统计和显示一些相关链接）
					string messageContent = "<ol>";
					// Link targets are attribute-encoded and the posted title is HTML-encoded
					// before they go into the message markup.
					messageContent += "<li><a href=\"" + HttpUtility.HtmlAttributeEncode(postSuccessUrl) + "\">查看发布的信息</a></li>";
					messageContent += "<li><a href=\"" + HttpUtility.HtmlAttributeEncode(editUrl) + "\">修改【" + HttpUtility.HtmlEncode(postTitle) + "】</a></li>";
					messageContent += "<li><a href=\"/wizard/" + m_TableName + "/?spell=" + HttpUtility.HtmlAttributeEncode(Spell) + "\">继续发布</a></li>";
					messageContent += "</ol>";

					// 显示消息
					MessageUtil.Warning(
						pageTitle,
						messageContent,
						postSuccessUrl,
						3
					);
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Warning(...) 产生的异常，忽略即可
			}
			catch (Exception ex)
			{
				// Any other error is written as text into the page.
				Response.Write(ex.ToString());
			}
		}

		/// <summary>
		/// 初始化已经上传的图片
		/// </summary>
		protected void Images_Load()
		{
			// A new post has no stored images.
			if (PrimaryKey < 1) return;

			DataTable dataTable = m_DataTable_Images;
			if (dataTable == null || dataTable.Rows.Count == 0) return;

			DataRowCollection dataRowCollection = dataTable.Rows;
			int dataRowCollectionCount = dataRowCollection.Count;
			string imageId, src;
			for (int i = 0; i < dataRowCollectionCount; i++)
			{
				imageId = dataRowCollection[i][0].ToString();
				src = dataRowCollection[i][1].ToString();

				Response.Write("<dl>");
				// Column 0 is the image id and goes into the igload and removeImage handlers and
				// into the kb span id. Column 1 is the src and is attribute-encoded.
				Response.Write("<dt><img src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" onload=\"igload(this," + imageId + ");\" /></dt>");
				Response.Write("<dd>大小：<span id=\"kb" + imageId + "\">000</span> KB<br />");
				Response.Write("<a href=\"javascript:;\" onclick=\"removeImage(this," + imageId + ");\">删除</a> | ");
				Response.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" target=\"_blank\">浏览</a></dd>");
				Response.Write("</dl>");
			}
		}

		/// <summary>
		/// 保存上传的图片
		/// </summary>
		/// <param name="id"></param>
		protected void Submit_Images( int id )
		{
			// 上传图片隐藏表单域的ID，可参考sp_xxx_Images.xml定义的文件
			string newUploadedSrc = Request.Form["igs"];
			// igs holds comma-separated paths. Nothing is saved when it is empty or when the
			// record id is below 1.
			if (string.IsNullOrEmpty(newUploadedSrc) || id < 1) return;

			string 
			spId = "sp_" + m_TableName + "_Images";

			string[] imageSrcArray = newUploadedSrc.Split(',');

			for (int i = 0; i < imageSrcArray.Length; i++)
			{
				string imageSrc = imageSrcArray[i].Trim();
				// 只保存当前用户上传目录 /o/{userid}/ 中的图片
				string folder = "/o/" + o.UserId + "/";
				// The prefix test alone would pass paths that use ".." to leave the folder, so the
				// mapped path is checked as well. For example, with user 5 and igs "/o/5/a.jpg,
				// /o/6/b.jpg", only the first path is saved.
				if (imageSrc == "" || !imageSrc.StartsWith(folder) || !FileUtil.IsInsideFolder(Server.MapPath(imageSrc), Server.MapPath(folder))) continue;
				
				SqlDatabase.UpdateReturnInteger(spId, "identity",
					new string[] { "id", "igid", "src", "tit" },
					new object[] { id, 0, imageSrc, "" },
					new int[] { 4, 4, 255, 50 },
					new SqlDbType[] { SqlDbType.Int, SqlDbType.Int, SqlDbType.VarChar, SqlDbType.NVarChar }
				);
			}
		}


		/// <summary>
		/// 响应页面发送的removeimage消息
		/// </summary>
		protected void Images_Remove()
		{
			// Runs only for a posted act of "removeimage".
			if ("removeimage" != Request.Form["act"]) return;

			try
			{
				// The image counts as the user's own only when its record row carries the user's
				// id. Any other image ends with "删除失败".
				int igid = int.Parse(Request.Form["igid"].Trim());
				// 只删除当前用户自己信息的图片
				if (null == SqlDatabase.ExecuteScalar("SELECT igid FROM [" + m_TableName + "_Images] WHERE igid=@igid AND id IN (SELECT " + m_PrimaryKeyName + " FROM [" + m_TableName + "] WHERE userid=@userid)", new string[] { "igid", "userid" }, new object[] { igid, o.UserId })) MessageUtil.Terminator("删除失败");
				// The src is read before the row is deleted, so the file path is still known
				// afterwards.
				object storedSrc = SqlDatabase.ExecuteScalar("SELECT src FROM [" + m_TableName + "_Images] WHERE igid=" + igid);
				int retInt = SqlDatabase.ExecuteNonQuery("DELETE FROM [" + m_TableName + "_Images] WHERE igid=" + igid);
				// 删除数据表记录成功，也可以更新数值
				if (retInt == 0)
				{
					string srcFile = storedSrc == null ? "" : storedSrc.ToString().Trim();
					if (srcFile != "")
					{
						string srcFileRealPath = Server.MapPath(srcFile);

						if (File.Exists(srcFileRealPath))
						{
							File.Delete(srcFileRealPath);
						}
					}
					
					MessageUtil.Terminator(retInt);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Warning(...) 产生的异常，忽略即可
			}
			catch (Exception ex)
			{
				Response.Write(ex.ToString());
			}
		}

		/// <summary>
		/// 用户单击了“删除”按钮，删除指定的分类信息
		/// </summary>
		private void Remove_Click()
		{
			// Request["act"] accepts act from either the query or the form. Nothing is removed
			// without a key of 1 or more.
			if ("del" != Request["act"] || PrimaryKey < 1) return;

			try
			{
				int id = PrimaryKey;
				// 只能删除当前用户自己的信息
				if (SqlDatabase.ExecuteScalar("SELECT userid FROM [" + m_TableName + "] WHERE " + m_PrimaryKeyName + "=@id AND userid=@userid", new string[] { "id", "userid" }, new object[] { id, o.UserId }) == null) MessageUtil.Terminator("删除失败");
				// AId picks which ad image folder is cleaned up below. users_company has no entry,
				// so it stays 0 and that step is skipped.
				if (AId < 1)
				{
					switch (m_TableName.ToLower())
					{
						case "realty":
							AId = 1;// 房屋租售
							break;

						case "fleamarket":
							AId = 3;// 二手物品
							break;

						case "edu":
							AId = 4;// 教育培训
							break;

						case "pet":
							AId = 7;// 宠物/宠物用品
							break;

						case "recruit":
							AId = 2;// 招聘员工
							break;
							
						case "vehicle":
							AId = 5;// 二手车辆买卖
							break;

						case "hunting":
							AId = 2;// 求职简历
							break;
					}
				}

				string srcFileRealPath = null;
				// 找到与数据有关的图片文件，并删除
				DataTable dt = null;
				// Deletes the file of every image row that belongs to the record.
				dt = SqlDatabase.GetDataSet("SELECT src FROM [" + m_TableName + "_Images] WHERE id=" + id).Tables[0];
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					srcFileRealPath = Server.MapPath(dt.Rows[i][0].ToString().Trim());
					if (File.Exists(srcFileRealPath)) File.Delete(srcFileRealPath);
				}
				// 脚本：清除文本信息中的图片、视频、MP3等
				// 获取图片地址，这是手机版的图片路径
				string content = SqlDatabase.ExecuteScalar("SELECT content FROM [" + m_TableName + "] WHERE " + m_PrimaryKeyName + "=" + id).ToString().Trim();
				if ("" != content)
				{
					// Takes the src of the img tag with id "igMobile" from the stored content. The
					// file is removed only if it has an image extension and lies inside the user's
					// own /o/{userid}/ folder.
					srcFileRealPath = RegExpUtil.MatchSingle(content, @"<img src=""(.+?)"" id=""igMobile"" \/>", 1, RegexOptions.IgnoreCase);
					if ( !string.IsNullOrEmpty(srcFileRealPath) && Regex.IsMatch(srcFileRealPath, @"\.(jpg|gif|bmp|png|jpeg)$", RegexOptions.IgnoreCase))
					{
						srcFileRealPath = Server.MapPath(srcFileRealPath.Trim());
						// 只删除当前用户上传目录 /o/{userid}/ 中的图片
						if (File.Exists(srcFileRealPath) && FileUtil.IsInsideFolder(srcFileRealPath, Server.MapPath("/o/" + o.UserId + "/"))) File.Delete(srcFileRealPath);
					}
				}


				int retInt = 0;
				retInt = SqlDatabase.ExecuteNonQuery("DELETE FROM [" + m_TableName + "] WHERE " + m_PrimaryKeyName + "=" + id);
				if (retInt != 0) MessageUtil.Terminator("删除失败");

				// 删除地图坐标图片
				srcFileRealPath = Server.MapPath("/o/1/" + id + ".png");
				// For example, id 42 removes "/o/1/42.png" if it exists.
				if (File.Exists(srcFileRealPath)) File.Delete(srcFileRealPath);
				// 为某些版权的广告产品删除图片
				if (AId > 0)
				{
					// For example, AId 3 and id 42 give "/o/a3/42.png".
					srcFileRealPath = Server.MapPath("/o/a" + AId + "/" + id + ".png");
					if (File.Exists(srcFileRealPath)) File.Delete(srcFileRealPath);
				}

				MessageUtil.Terminator("删除完毕");
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Warning(...) 产生的异常，忽略即可
			}
			catch (Exception ex)
			{
				// Errors are reported through Terminator along with their full text.
				MessageUtil.Terminator("Remove_Click exception:\r\n" + ex.ToString());
			}
		}

		/// <summary>
		/// 显示（大）适用于范围的信息选项
		/// </summary>
		/// <param name="aid"></param>
		protected void Categories_B_DropDownList(int aid)
		{
			// Writes one option per Categories_B row of the given aid, with bid as the value and
			// tit as the text.
			DataRowCollection dataRows = SqlDatabase.GetDataRows("SELECT aid, bid, tit,spell, trans FROM [Categories_B] WHERE aid=" + aid);
			for (int i = 0; i < dataRows.Count; i++)
			{
				Response.Write("<option value=\"" + dataRows[i]["bid"] + "\">" + dataRows[i]["tit"] + "</option>");
			}
		}
		/// <summary>
		///  适用于XxxStore过程
		/// </summary>
		/// <param name="aid"></param>
		protected void TransDropDownList(int aid)
		{
			// Same as above for Trans rows, with trans as the value, sorted by pri from highest to
			// lowest.
			DataRowCollection dataRows = SqlDatabase.GetDataRows("SELECT aid, trans, tit,spell, id FROM [Trans] WHERE aid=" + aid+ " ORDER BY pri DESC");
			for (int i = 0; i < dataRows.Count; i++)
			{
				Response.Write("<option value=\"" + dataRows[i]["trans"] + "\">" + dataRows[i]["tit"] + "</option>");
			}
		}

		/// <summary>
		/// 创建 [Categories_C] 的JavaScript 二位数组数据表，用于动态生成详细分类选项
		/// </summary>
		protected virtual void BuildJavaScript_C()
		{
			// Unlike Page_Load, this switch compares the table name as-is, so case matters.
			// recruit, hunting, users_company and any other name fall to the default.
			int adsId = 0;
			switch (m_TableName)
			{
				case "realty":
					adsId = 1;// 房屋租售
					break;

				case "fleamarket":
					adsId = 3;// 二手物品
					break;

				case "edu":
					adsId = 4;// 教育培训
					break;

				case "vehicle":
					adsId = 5;// 二手车辆买卖
					break;

				case "pet":
					adsId = 7;// 宠物/宠物用品
					break;

				default:
					adsId = 2;// 求职（招聘、简历）指数
					break;
			}

			string szName = m_TableName.ToLower();

			// 文件是否已经存在
			string filePath = Server.MapPath("/js/category/" + szName + ".js");
			// The file acts as a cache. Once it exists, later Categories_C changes do not reach it
			// until it is removed.
			if (File.Exists(filePath)) return;

			//aid为分类ID：分类表 = Categories_C
			DataRowCollection dataRows = SqlDatabase.GetDataSet("SELECT bid, cid, tit FROM [Categories_C] WHERE aid = " + adsId).Tables[0].Rows;
			int dataRowsCount = dataRows.Count;

			string[] bidList = new string[dataRowsCount];	// 大分类索引
			string[] cidList = new string[dataRowsCount];	// 小分类索引
			string[] titList = new string[dataRowsCount];	// 内容标题

			for (int i = 0; i < dataRows.Count; i++)
			{
				           //bid, cid, tit列的值赋值给bidlist[i],cidlist[i],titlist[i]
					bidList[i] = dataRows[i][0].ToString();
					cidList[i] = dataRows[i][1].ToString();
					// Each title is wrapped in single quotes so it becomes a script string; bid
					// and cid are written bare.
					titList[i] = ("'" + dataRows[i][2] + "'");//titlist[i]要加''
					}

			// For example, rows (1,10,A) and (1,11,B) give "var
			// realty_arraylist=[[1,1],[10,11],['A','B']];". No rows give "[[],[],[]]".
			string scriptContents =
				"/*bid, cid, tit*/" +
				"var " + szName + "_arraylist=[" +
				"[" + string.Join(",", bidList) + "]" +
				",[" + string.Join(",", cidList) + "]" +
				",[" + string.Join(",", titList) + "]" +
				"];";
			//新建filepath为/js/category/szName.js文件/js/category/realty.js
			FileUtil.CreateFile(scriptContents, filePath, System.Text.Encoding.UTF8);
		}
	}
}
