/*
 * Admin page that lists site users ten at a time. On a request that is not a postback, ShowPaging
 * queries the Users table through SqlPaging, newest sign-in first. It writes one table row per
 * user, with an icon chosen by the priorities value, sign-in details in a tooltip and a delete
 * link, and a footer with the paging bar and totals. When the query finds no users nothing is
 * written, and a NullReferenceException in the block is shown as a no-data message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebUti;

namespace PrilaRio._SA.MgmtUsers {
	/// <summary>
	/// 用户管理
	/// </summary>
	public class Default : System.Web.UI.Page {
		#region <<基 本 公 共 性 处 理>>
		/// <summary>
		/// A Kernel is created with each page instance, so there is a new one on every request.
		/// </summary>
		WebUti.Kernel o = new WebUti.Kernel();
		#endregion
		protected void Page_Load(object sender, System.EventArgs e) {
			// Postbacks render nothing; the list appears only on a request that is not a postback.
			if (!this.Page.IsPostBack) { ShowPaging(); }
		}
		#region <<删 除 用 户>>
		/// <summary>
		/// 删除用户事件
		/// </summary>
		private void Remove_Event() {
		}
		#endregion
				
		#region <<页 面 显 示>>
		/// <summary>
		/// 显示分页基本信息
		/// </summary>
		protected void ShowPaging() {
			// 模糊查询准备
			string Where = null;

			// 实例分页类
			WebUti.SqlPaging page = new WebUti.SqlPaging {
				TbName = "Users",
				Fields = "userid,username,signupdate,signindate,signinip,signinlocation,signinsys"
				+ ",signincount,usergroups,priorities,gender,locked,points,realtycount", //需要查询的字段,
				PrimaryKey = "userid", //表的主键列 
				Where = Where, //查询的条件
				PageSize = 10, //每一页显示的记录条数
				PageNumber = 5, // 用于数字页码显示的限制页数 
				Column = "signindate DESC" //返回的字段列的列名				
			};

			// Where stays null, so no condition is passed to the paging query.
			try {
				//返回信息集
				DataTable table = page.GetDataSet().Tables[0];
				// An empty result writes nothing at all, not even the header row.
				if (page.RecordCount > 0) {
					Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" align=\"Center\" rules=\"all\" border=\"1\" id=\"GridView1\" style=\"color:#333333;border-color:White;border-width:1px;border-style:Solid;width:100%;border-collapse:collapse;border-bottom:1px solid #D1DDF1;\">");
					Response.Write("<tr style=\"color:White;background-color:#799AE1;font-weight:bold;\">");
					Response.Write("<th>登录名</th>");
					Response.Write("<th>注册时间</th>");
					Response.Write("<th>登录时间</th>");
					Response.Write("<th>IP属地</th>");
					Response.Write("<th>登录次数</th>");
					Response.Write("<th>用户权限</th>");
					Response.Write("<th>屏蔽状态</th>");
					Response.Write("<th>积分</th>");
					Response.Write("<th style=\"width:45px;\">删除</th>");
					Response.Write("</tr>");
					//行列数据准备
					string userid, username, signupdate, signindate, signinip, signinlocation, signinsys, signincount, usergroups, priorities, gender, locked, points, realtycount;
					DataRow dr = null;
					//循环替换所有的列数据
					for (int i = 0; i < table.Rows.Count; i++) {
						dr = table.Rows[i];
						// Values are read by position in the order of the Fields list, so adding
						// or reordering fields means changing these indexes.
						userid = dr[0].ToString();//id
						username = dr[1].ToString();//re-username
						signupdate = dr[2].ToString();//signupdate
						signindate = dr[3].ToString();//signindate
						signinip = dr[4].ToString();//signinip
						signinlocation = dr[5].ToString();//signinlocation
						signinsys = dr[6].ToString();//signinsys
						signincount = dr[7].ToString();//signincount
						usergroups = dr[8].ToString();//usergroups
						priorities = dr[9].ToString();//priorities
						gender = dr[10].ToString();//gender						
						locked = dr[11].ToString();//locked
						points = dr[12].ToString();//points
						realtycount = dr[13].ToString();//realtycount

						Response.Write("<tr onmouseover=\"ms(this);\">");
						// priorities is used as the icon file name, so each permission level needs
						// a matching gif. The user name is HTML-encoded for display.
						Response.Write("<td><a style=\"background:url(/ig/small/" + priorities + ".gif) no-repeat;padding-left:15px;\" href=\"update.aspx?id=" + userid + "\">" + HttpUtility.HtmlEncode(username) + "</a></td>");
						Response.Write("<td>" + signupdate + "</td>");
						Response.Write("<td>" + signindate + "</td>");
						// The IP and system text go inside a title attribute and are
						// attribute-encoded, while the location is encoded as element text.
						Response.Write("<td title=\"IP:" + HttpUtility.HtmlAttributeEncode(signinip) + "，系统信息：" + HttpUtility.HtmlAttributeEncode(signinsys) + "\">" + HttpUtility.HtmlEncode(signinlocation) + "</td>");
						Response.Write("<td>" + signincount + "</td>");
						Response.Write("<td title=\"用户组：" + HttpUtility.HtmlAttributeEncode(usergroups) + "\">" + priorities + "</td>");
						Response.Write("<td>" + locked + "</td>");
						Response.Write("<td>" + points + "</td>");
						// The user name is URL-encoded here because it travels in the query string
						// of the delete link.
						Response.Write("<td><a href=\"?act=remove&id=" + userid + "&t=" + HttpUtility.UrlEncode(username) + "\" onclick=\"return del(this,0);\">删除</a></td>");
						Response.Write("</tr>");
					}

					#region <<合计和分页>>
					Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
					Response.Write("<td colspan=\"11\">");
					// The totals come from the paging object after GetDataSet has run.
					page.ShowPagingBar();
					Response.Write("共[" + page.RecordCount + "]条会员，合计[" + page.PageCount + "]页，每页显示[" + page.PageSize + "]条，当前第[" + page.CurrentPage + "]页");
					Response.Write("</td>");
					Response.Write("</tr>");
					Response.Write("</table>");
					#endregion
				}
			} catch (NullReferenceException) { Response.Write("<div id=\"noRecordsMathed\">没有搜索到相关数据！</div>"); }
		}
		#endregion
	}
}
