/*
 * Admin page for the districts of one city. ShowPaging runs only when no action is requested. It
 * pages through Area_District for the current CityId and writes an HTML table with each district's
 * listing counts from seven other tables, plus edit and delete links that carry the province, city
 * and district ids. BtnSubmit_Click splits the posted names and optional alphabets on whitespace
 * and saves each pair through Sp_Area_District, which sends the page's CityId and DistrictId to
 * sp_Area_District. The JavaScript file is rewritten afterwards, and Initialize requires positive
 * province and city ids.
 */
#region <<命 名 空 间>>
using System;
using WebUti;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using PrilaRio.Components;
#endregion
namespace PrilaRio._SA.MgmtProvinces {
	/// <summary>
	/// 区县地区管理
	/// </summary>
	public class Districts : Default {
		/// <summary>
		/// 页面加载时
		/// </summary>
		/// <param name="sender">对象</param>
		/// <param name="e">事 件</param>
		protected override void Page_Load(object sender, EventArgs e) { base.Page_Load(sender, e); }
		/// <summary>
		/// 页面初始化化分页参数
		/// </summary>
		protected override void Initialize() {
			// 验证省级地区			
			if (ProvinceId < 1) { MessageUtil.Terminator("invalid provinceid"); }
			// 验证市级地区
			if (CityId < 1) { MessageUtil.Terminator("invalid cityid"); }
		}
		/// <summary>
		/// 页面内容显示
		/// </summary>
		protected override void ShowPaging() {
			// 页面被请求处理
			if (Action != "") { return; }
			// 实例分页类
			WebUti.SqlPaging page = new WebUti.SqlPaging {
				TbName = "Area_District", //返回数据的表列
				Fields = "districtid,districtname,alphabet,pri,"
				       + "(SELECT COUNT(*) FROM [Realty] WHERE districtid=[Area_District].districtid) AS RealtyCount,"
				       + "(SELECT COUNT(*) FROM [Recruit] WHERE districtid=[Area_District].districtid) AS RecruitCount,"
				       + "(SELECT COUNT(*) FROM [Hunting] WHERE districtid=[Area_District].districtid) AS HuntingCount,"
				       + "(SELECT COUNT(*) FROM [FleaMarket] WHERE districtid=[Area_District].districtid) AS FleaMarketCount,"
				       + "(SELECT COUNT(*) FROM [Edu] WHERE districtid=[Area_District].districtid) AS EduCount,"
				       + "(SELECT COUNT(*) FROM [Vehicle] WHERE districtid=[Area_District].districtid) AS VehicleCount,"
				       + "(SELECT COUNT(*) FROM [Pet] WHERE districtid=[Area_District].districtid) AS PetCount", //需要查询的字段,
				PrimaryKey = "districtid", //表的主键列
				Column = "pri DESC", //返回的字段列的列名
				Where = "cityid=" + CityId, //查询的条件
				PageSize = 35, //每一页显示的记录条数
				PageNumber = 5 // 用于数字页码显示的限制页数 			
			};
			// Rows come 35 per page, sorted by pri DESC. Each count column is a correlated
			// subquery on districtid. A NullReferenceException anywhere in this block replaces the
			// output with a single link that opens the add form.
			try {
				//返回信息集
				DataTable table = page.GetDataSet().Tables[0];
				// The header has 12 columns, matching the colspan of the footer row.
				Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" align=\"Center\" rules=\"all\" border=\"1\" id=\"GridView1\" style=\"color:#333333;border-color:White;border-width:1px;border-style:Solid;width:100%;border-collapse:collapse;border-bottom:1px solid #D1DDF1;\">");
				Response.Write("<tr style=\"color:White;background-color:#799AE1;font-weight:bold;\">");
				Response.Write("<th>区县</th>");
				Response.Write("<th>拼音</th>");
				Response.Write("<th>级别</th>");
				Response.Write("<th>房产</th>");
				Response.Write("<th>招聘</th>");
				Response.Write("<th>求职</th>");
				Response.Write("<th>二手</th>");
				Response.Write("<th>教育</th>");
				Response.Write("<th>车辆</th>");
				Response.Write("<th>宠物</th>");
				Response.Write("<th style=\"width:45px;\">修改</th>");
				Response.Write("<th style=\"width:45px;\">删除</th>");
				Response.Write("</tr>");
				string districtid, districtname, alphabet, __pri, __bgcolor;
				int __realtycount, __recruitcount, __huntingcount, __fmcount, __educount, __vehiclecount, __petcount;
				string __argv_str;
				for (int racursor = 0; racursor < table.Rows.Count; racursor++) {
					// Columns are read by position in the order of the Fields list: 0 to 3 are id,
					// name, alphabet and pri, and 4 to 10 are the seven counts.
					districtid = table.Rows[racursor][0].ToString();
					districtname = table.Rows[racursor][1].ToString();
					alphabet = table.Rows[racursor][2].ToString();
					__pri = table.Rows[racursor][3].ToString();
					// COUNT(*) returns int in SQL Server, so the unboxing casts to Int32 hold for
					// the count columns.
					__realtycount = (Int32)table.Rows[racursor][4];
					__recruitcount = (Int32)table.Rows[racursor][5];
					__huntingcount = (Int32)table.Rows[racursor][6];
					__fmcount = (Int32)table.Rows[racursor][7];
					__educount = (Int32)table.Rows[racursor][8];
					__vehiclecount = (Int32)table.Rows[racursor][9];
					__petcount = (Int32)table.Rows[racursor][10];
					// The district named by the current DistrictId is highlighted, and every other
					// row gets the mouse-over handler instead.
					__bgcolor = DistrictId.ToString() == districtid ? " style=\"background-color:scrollbar;\"": @" onmouseover=""ms(this);""";
					// Every link on the row reuses this query string, so the edit and delete
					// actions keep the same province and city.
					__argv_str = @"provinceid=" + ProvinceId + @"&cityid=" + CityId + @"&districtid=" + districtid;
					Response.Write("<tr" + __bgcolor + ">");
					Response.Write("<td><a href=\"?act=update_area_distric&" + __argv_str + "\">" + districtname + "</a></td>");
					Response.Write("<td>" + alphabet + "</td>");
					Response.Write("<td>" + __pri + "</td>");
					// Each count links to that section's listing page for this district, opened in
					// a new window.
					Response.Write("<td><a target=\"_blank\" href=\"/realty/a0d" + districtid + ".htm\">" + __realtycount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/recruit/a1d" + districtid + ".htm\">" + __recruitcount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/hunting/a2d" + districtid + ".htm\">" + __huntingcount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/fleamarket/a0d" + districtid + ".htm\">" + __fmcount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/edu/a0d" + districtid + ".htm\">" + __educount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/vehicle/a0d" + districtid + ".htm\">" + __vehiclecount + "</a></td>");
					Response.Write("<td><a target=\"_blank\" href=\"/pet/a0d" + districtid + ".htm\">" + __petcount + "</a></td>");
					Response.Write("<td><a href=\"?act=update_area_distric&" + __argv_str + "\">修改</a></td>");
					Response.Write("<td><a href=\"?act=remove_area_distric&" + __argv_str + "&t=" + districtname + "\" onclick=\"return del(this,0);\">删除</a></td>");
					Response.Write("</tr>");
				}
				#region <<合计和分页>>
				Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
				Response.Write("<td colspan=\"12\">");
				page.ShowPagingBar();
				// RecordCount, PageCount and CurrentPage are read from the paging object after
				// GetDataSet has run.
				Response.Write("共[" + page.RecordCount + "]条数据，合计[" + page.PageCount + "]页，每页显示[" + page.PageSize + "]条，当前第[" + page.CurrentPage + "]页");
				Response.Write("</td>");
				Response.Write("</tr>");
				Response.Write("</table>");
				#endregion
			} catch (NullReferenceException) { Response.Write("<p style=\"padding:10px 0px 0px 30px\"><a onclick=\"submitBoxHandler();this.innerHTML='';\" href=\"javascript:void(0);\">添加县区！</a></p>"); }
		}
		/// <summary>
		/// 表单提交方法
		/// </summary>
		protected override void BtnSubmit_Click() {
			//如果表单未有数据提交
			if (Request.Form.Count < 1) { return; }
			//验证省级地区
			if (ProvinceId < 1) { MessageUtil.Terminator("invalid provincedid"); }
			//验证市级地区
			if (CityId < 1) { MessageUtil.Terminator("invalid cityid"); }
			//设置郡县
			DistrictId = Int32.Parse(Request.Form["districtid"].Trim());
			//郡县名称
			string districtname = Request.Form["districtname"].Trim();
			//检查请求的数据
			if (districtname == "") { MessageUtil.Terminator("请输入区县名称"); }
			//查询拼音字母
			string alphabet = Request.Form["alphabet"].Trim();
			//排序方向
			byte pri = Byte.Parse(Request.Form["pri"].Trim());
			//操作名词
			string formatActionName = (DistrictId > 0) ? @"修改" : @"添加";
			//准备拆分区县名称列表
			string[] rannArrDistrictName = System.Text.RegularExpressions.Regex.Split(districtname, @"\s+");
			//准备拆分拼音字母列表
			string[] rannArrAlphabet = new string[rannArrDistrictName.Length];
			//未提供拼音字母时,所有地区的拼音以文字转字母的方式设置
			if (alphabet != "") { rannArrAlphabet = System.Text.RegularExpressions.Regex.Split(alphabet, @"\s+"); }
			// Both values are reassigned on every pass. The alphabet falls back to
			// SpellUtil.Convert of the name when its slot is missing or blank, so names A B with
			// alphabet x give B a converted spelling.
			string pstrDistrictName = null, pstrAlphabet = null;
			int SubmitRecordCount = 0;

			//开始循环类型表逐一进行添加
			for (int racursor = 0; racursor < rannArrDistrictName.Length; racursor++) {
				//读取当前的游标此名称				
				pstrDistrictName = rannArrDistrictName[racursor].Trim();
				//读取拼音字母				
				try { pstrAlphabet = rannArrAlphabet[racursor].Trim(); } catch { pstrAlphabet = ""; }
				//跳过过空白的district值
				if ("" == pstrDistrictName) { continue; }
				//检测拼音字母是否有长度,没有长度文字转换为拼音
				if ("" == pstrAlphabet) { pstrAlphabet = SpellUtil.Convert(pstrDistrictName); }
				//提交数据,如果错误,输出提示
				int _districtid = Sp_Area_District(pstrDistrictName, pstrAlphabet, pri);
				// A failed save writes a message, but the loop goes on with the next name.
				if (_districtid < 1) { Response.Write("Insert failed by 【" + HttpUtility.HtmlEncode(pstrDistrictName) + "】"); }
				//增加计数
				SubmitRecordCount++;
			}
			//强制重写javascript静态文件
			base.RewriteJavaScript();
			// The message quotes the whole posted name text, not each split item.
			string __message = formatActionName + districtname + "成功！";
			// The redirect keeps the same province, city and district, so a saved existing
			// district is highlighted when the list reloads.
			MessageUtil.Warning("", __message, "Districts.aspx?provinceid=" + ProvinceId + "&cityid=" + CityId + "&districtid=" + DistrictId);
		}

		/// <summary>
		/// 调用存储过程 sp_Area_District 添加或修改区县
		/// </summary>
		/// <param name="districtname">区县名称</param>
		/// <param name="alphabet">拼音字母</param>
		/// <param name="pri">排序</param>
		private Int32 Sp_Area_District(string districtname, string alphabet, Byte pri) {
			//变 量 准 备
			string __procedure = "sp_Area_District"; //存储过程名
			// __key names the output value that the call returns as the district id.
			string __key = "identity"; //输出返回值对象名称
			//准备参数列表
			string[] _keys = { "cityid", "districtid", "districtname", "alphabet", "pri" };
			// CityId and DistrictId come from the page, not the arguments, so every name in one
			// submit is saved with the same DistrictId: 0 adds, and a positive id updates that
			// district.
			object[] _vals = { CityId, DistrictId, districtname, alphabet, pri };
			// The sizes line up with the types: 4 bytes per Int, 20 characters for name and
			// alphabet, and 1 byte for the TinyInt pri.
			int[] _sizes = { 4, 4, 20, 20, 1 };
			System.Data.SqlDbType[] _SqlDbTypes = { SqlDbType.Int, SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.TinyInt };
			//提交数据
			return SqlDatabase.UpdateReturnInteger(__procedure, __key, _keys, _vals, _sizes, _SqlDbTypes);
		}
	}
}
