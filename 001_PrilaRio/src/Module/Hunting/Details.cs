/*
 * Serves the detail page of one job-seeker listing. Reinitialize sets AId and Trans to 2 and then
 * runs the AJAX handler. When the posted act is hunting_interviewer, that handler sends an
 * interviewer request to a stored procedure and replies with its integer result. SetPageHead fills
 * the title, keywords and description from the first row of DatTables[0]. Details_Replace walks
 * that row's columns, formats each value and puts it in place of its [@column] placeholder in
 * BodyCacheData, using IsWebLink to decide whether a website becomes a link. UtilChar adds helpers
 * that insert hyphens into an 11-character string.
 */
using System;
using System.Data;
using WebUti;
using PrilaRio.Components;
using System.Threading;
using System.Text.RegularExpressions;

namespace PrilaRio.Module.Hunting {
	public class Details : PrilaRio.Module.Recruit.Details {
		/// <summary>
		/// 重新初始化页面动作
		/// </summary>
		protected override void Reinitialize() {
			// Both values are set before the AJAX check, so they hold 2 whether or not a callback
			// request is handled.
			AId = 2;
			Trans = 2;

			// AJAX异步回调
			Ajax_WaitCallback();
		}

		/// <summary>
		/// AJAX异步回调
		/// </summary>
		protected override void Ajax_WaitCallback() {
			// 应聘用户发送的面试官请求
			string act = Request.Form["act"];
			// A normal page request has no act field and returns here, so only posted AJAX calls
			// reach the procedure below.
			if (string.IsNullOrEmpty(act)) { return; }

			// 指定用户
			if (act == "hunting_interviewer") {
				// 写入事务处理数据
				try {
					int cityid = CityId;
					int interviewer_userid = o.UserId;
					// Int32.Parse throws when interviewee_userid is missing or not a number, and
					// the general catch below turns that into an exception message.
					int interviewee_userid = Int32.Parse(Request.Form["interviewee_userid"].Trim());

					// Each id must be at least 1, and a value of 0 or less is rejected by name
					// before the database is called.
					if (cityid < 1) { WebUti.Utility.Terminator("invlaid cityid"); }
					if (interviewer_userid < 1) { WebUti.Utility.Terminator("invlaid interviewer_userid"); }
					if (interviewee_userid < 1) { WebUti.Utility.Terminator("invlaid interviewee_userid"); }

					string __procedure = "sp_CompanyDeliverRequestToHunting_Interviewer";
					string __key = "identity";
					// The keys, values, sizes and types arrays are parallel: index i of each
					// describes the same parameter, so all four must change together.
					string[] _keys = { "cityid", "interviewer_userid", "interviewee_userid" };
					object[] _vals = { cityid, interviewer_userid, interviewee_userid };
					int[] _sizes = { 4, 4, 4 };
					System.Data.SqlDbType[] _SqlDbTypes = { SqlDbType.Int, SqlDbType.Int, SqlDbType.Int };
					// __key names the output value read back as the integer return code, and that
					// code is written out as the whole AJAX reply.
					int __returncode = SqlDatabase.UpdateReturnInteger(__procedure, __key, _keys, _vals, _sizes, _SqlDbTypes);
					WebUti.MessageUtil.Terminator(__returncode);

				} catch (ThreadAbortException) {
				} catch (Exception e) {
					// ThreadAbortException is caught first and ignored because ASP.NET raises it
					// when a response is ended inside the try; every other exception is reported
					// with its full text.
					WebUti.MessageUtil.Terminator("Users_Company_Interviewee exception:\r\n" + e.ToString());
				}
			}
		}


		/// <summary>
		/// 头部数据替换
		/// </summary>
		protected override void SetPageHead() {
			try {
				// 数据导入前第一行
				DataRow row = DatTables[0].Rows[0];
				// The casts unbox the columns directly, so bid, cid and distid must come back as
				// int; a DBNull or any other type throws and is reported by the catch.
				BId = (Int32)row["bid"];
				CId = (Int32)row["cid"];
				Title = row["title"].ToString();
				BTit = row["btit"].ToString();
				CTit = row["ctit"].ToString();
				TransTitle = "个人求职";
				Districtid = (Int32)row["distid"];
				DistrictName = row["districtname"].ToString();
				// Example: with CityName "A" and Title "B", PageTitle is "A个人求职B". Description
				// repeats TransTitle and Title twice after the city and district names.
				PageTitle = CityName + TransTitle + Title;
				Keywords = CityName + DistrictName + "," + TransTitle + "," + CTit;
				Description = CityName + DistrictName + TransTitle + Title + TransTitle + Title;
			}
			catch (Exception e) { MessageUtil.Terminator("SetPageHead(): " + e.ToString()); }
		}
		/// <summary>
		/// 详细页替换
		/// </summary>
		protected override void Details_Replace() {
			try {
				//取得表信息结果集
				DataTable table = DatTables[0]; if (DatTables[0].Rows.Count == 0) { MessageUtil.Terminator(DatTables[0].Columns.Count); }
				//为了提升替换效率,行1转换为变量
				DataRow row = table.Rows[0];
				//步骤1 根据表数据信息集编号替换所有父层变量
				// 长度区域
				int columnlength = table.Columns.Count;
				//行列数据准备	
				string columnName, columnValue;

				//循环替换所有的列数据					
				for (int i = 0; i < columnlength; i++) {
					// The column name doubles as the placeholder key, so a column named salary
					// fills every [@salary] in the template.
					columnName = table.Columns[i].ColumnName;
					columnValue = row[i].ToString();

					// 特殊处理的字段：学历、经验、薪资

					switch (columnName) {
						case "introduce":
						case "eduexperience":
						case "workexperience":
							// Free-text fields are HTML-encoded first. Line breaks then become
							// <br/>, and each remaining whitespace character becomes a full-width
							// space, because the lazy \s+? matches one character at a time. HTML
							// does not collapse these full-width spaces.
							columnValue = System.Web.HttpUtility.HtmlEncode(columnValue);
							columnValue = columnValue.Replace(Environment.NewLine, "<br/>");
							columnValue = Regex.Replace(columnValue, @"\s+?", "　");
							// The full-width spaces inserted above would split img src, id= and />
							// apart, so those three sequences get their ordinary space back.
							columnValue = columnValue.Replace("img　src", "img src").Replace("　id=", " id=").Replace("　/>", " />");
							break;
						case "degree":
							// degree, workyears and salary are cast to byte, so these columns must
							// be tinyint; the byte value is what is handed to PageWriter.
							columnValue = PageWriter.JobDegreeArrayList[(byte)row[i]];
							break;
						case "workyears":
							columnValue = PageWriter.GetWorkyearsDropDownList((byte)row[i], "不限");
							break;
						case "salary":
							columnValue = PageWriter.ParseSalary((byte)row[i]);
							break;
						case "age":
							// Example: 0 shows as 不限, and 25 shows as 25岁.
							columnValue = columnValue == "0" ? "不限" : columnValue + "岁";
							break;
						case "mobile":
							// 手机
							if ("" != columnValue) columnValue = "手机：" + System.Web.HttpUtility.HtmlEncode(columnValue) + "<br />";
							break;
						case "tel":
							// 电话
							if ("" != columnValue) columnValue = "电话：" + System.Web.HttpUtility.HtmlEncode(columnValue) + "<br />";
							break;
						case "email":
							// 邮箱
							if ("" != columnValue) columnValue = "邮箱：" + System.Web.HttpUtility.HtmlEncode(columnValue) + "<br />";
							break;
						case "qq":
							// QQ
							if ("" != columnValue) columnValue = "Q　Q：" + System.Web.HttpUtility.HtmlEncode(columnValue) + "<br />";
							break;
						case "website":
							// 网站
							if ("" != columnValue) {
								string websiteText = System.Web.HttpUtility.HtmlEncode(columnValue);
								// Only the text is encoded for display; IsWebLink receives the raw
								// value to choose between a link and plain text.
								columnValue = IsWebLink(columnValue)
									? "主页：<a href=\"" + websiteText + "\" target=\"_blank\">" + websiteText + "</a><br />"
									: "主页：" + websiteText + "<br />";
							}
							break;
						default:
							// Every other column is HTML-encoded before it replaces its
							// placeholder.
							columnValue = System.Web.HttpUtility.HtmlEncode(columnValue);
							break;
					}

					//替换
					BodyCacheData = BodyCacheData.Replace("[@" + columnName + "]", columnValue);
					//特殊处理
					BodyCacheData = BodyCacheData.Replace("[@id]", "0").Replace("[@trans]", "0");
				}
			} catch (Exception e) { MessageUtil.Terminator("Details_Replace(): " + e.ToString()); }
		}

		private static bool IsWebLink(string value) {
			string v = value.Trim();
			Uri uri;
			if (Uri.TryCreate(v, UriKind.Absolute, out uri)) {
				return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
			}
			return v.IndexOf(':') < 0;
		}
	}

	/// <summary>
	/// 字符操作相关
	/// </summary>
	public static class UtilChar {
		/// <summary>
		/// Extension method that returns the character at index as a one-character string. It
		/// returns an empty string instead of throwing when index is negative or past the end.
		/// </summary>
		public static string CharAt(this string s, int index) {
			if (index >= s.Length || index < 0) return "";
			else return s.Substring(index, 1);
		}


		public static string RegexInsertHyphens(string mobile_number) {
			string mobile = mobile_number;
			// Splitting with an empty pattern yields an empty item, then one item per character,
			// then another empty item, so the characters sit at indices 1 to Length.
			string[] oSrcValue = System.Text.RegularExpressions.Regex.Split(mobile, "");

			int len = oSrcValue.Length;
			string NewValue = null;
			for (int racursor = 0; racursor < len; racursor++) {
				//读取输出行
				string value = oSrcValue[racursor];
				// Because of the leading empty item, indices 4 and 8 fall after the 3rd and 7th
				// characters: abcdefghijk becomes abc-defg-hijk. No length check is made here.
				if (racursor == 4 || 8 == racursor) {
					NewValue += "-";
				}
				NewValue += value;
			}
			return NewValue;
		}

		public static string CharAtInsertHyphens(string mobile_number) {
			string mobile = mobile_number;
			//验证字符串长度
			if (string.IsNullOrEmpty(mobile) || mobile.Length != 11) return mobile;

			// Only strings of exactly 11 characters reach this loop; null, empty or other lengths
			// were returned unchanged above.
			int len = mobile.Length;
			string NewValue = null;
			for (int racursor = 0; racursor < len; racursor++) {
				//读取输出字符
				string value = CharAt(mobile, racursor);
				// Hyphens go before indices 3 and 7, which gives the same abc-defg-hijk layout as
				// RegexInsertHyphens.
				if (racursor == 3 || 7 == racursor) { NewValue += "-"; }

				NewValue += value;
			}
			return NewValue;
		}
	}
}
