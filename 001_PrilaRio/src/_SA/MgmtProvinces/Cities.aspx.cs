/*
 * Lists and edits the cities of one province in the admin area, building on the province page
 * class. ShowPaging runs only when no action is set. It pages the province's Area_City rows with a
 * district count per city and writes them as an HTML table linking to districts, edit and remove
 * actions. BtnSubmit_Click saves a posted city through sp_Area_City, rewrites generated scripts
 * and redirects back to the list with that city highlighted. Initialize refuses a province id
 * below 1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using WebUti;

namespace PrilaRio._SA.MgmtProvinces
{
    /// <summary>
    ///Cities 的摘要说明
    /// </summary>
    public partial class Cities : Default
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        protected override void Initialize()
        {
            // ProvinceId comes from the base class, and any value below 1 stops the page with
            // "invalid provinceid".
            if (ProvinceId < 1) MessageUtil.Terminator("invalid provinceid");
        }

        protected override void ShowPaging()
        {
            // The listing is skipped whenever an action is set, so edit or remove requests do not
            // also draw the table.
            if (Action != "") return;

            SqlPaging pg = new SqlPaging();
            pg.TbName = "Area_City";
            // The seventh field is a correlated count of Area_District rows for each city, read
            // later by position as column 6.
            pg.Fields = "cityid,cityname,alphabet,spell,pri,state"
                + ",(SELECT COUNT(*) FROM [Area_District] WHERE cityid=[Area_City].cityid)";
            pg.PrimaryKey = "cityid";
            // Rows are limited to the current province, highest priority first, 35 per page.
            pg.Column = "pri DESC";
            pg.Where = "provinceid=" + ProvinceId;
            pg.PageSize = 35;
            pg.PageNumber = 5;

            try
            {
                DataTable dt = pg.GetDataSet().Tables[0];
                Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" align=\"Center\" rules=\"all\" border=\"1\" id=\"GridView1\" style=\""
                    + "color:#333333;border-color:White;border-width:1px;border-style:Solid;width:100%;border-collapse:collapse;border-bottom:1px solid #D1DDF1;\">");
                Response.Write("<tr style=\"color:White;background-color:#799AE1;font-weight:bold;\">");
                Response.Write("<th>运行状态</th>");
                Response.Write("<th>城市名称</th>");
                Response.Write("<th>英文</th>");
                Response.Write("<th>拼音</th>");
                Response.Write("<th>优先级别</th>");
                Response.Write("<th>区/县数量</th>");
                Response.Write("<th style=\"width:45px;\">修改</th>");
                Response.Write("<th style=\"width:45px;\">删除</th>");
                Response.Write("<th>地图</th>");
                Response.Write("</tr>");

                string xc_nm, xc_alpha, xc_spell, xc_value, xc_pri;
                int xc_id;
                byte xc_st;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Columns are read by position in the order given in Fields, and the byte cast
                    // for state needs a tinyint column.
                    xc_id = (int)dt.Rows[i][0];
                    xc_nm = dt.Rows[i][1].ToString();

                    xc_alpha = dt.Rows[i][2].ToString();

                    xc_spell = dt.Rows[i][3].ToString();
                    xc_pri = dt.Rows[i][4].ToString();
                    xc_st = (byte)dt.Rows[i][5];

                    xc_value = dt.Rows[i][6].ToString();
                    // A city with districts shows the count in bold, so 12 gives a bold "12"; 0
                    // becomes a grey "添加" link to the districts page instead.
                    if (xc_value != "0") xc_value = "<b style=\"font-size:16px;\">" + xc_value + "</b>"; 
                    else xc_value = "<span style=\"color:#666666;\">添加</span>";

                    string qstr = "provinceid=" + ProvinceId;
 
                    // The row whose id equals CityId is highlighted, and the other rows get a
                    // mouse-over handler instead.
                    string trclass = CityId == xc_id ? " style=\"background-color:scrollbar;\"" : "onmouseover=\"ms(this);\"";
                    Response.Write("<tr " + trclass + ">");
                    // Getstate builds the state cell from the state byte plus the province and
                    // city ids.
                    Response.Write("<td>" + Getstate(xc_st, ProvinceId, xc_id, null) + "</td>");
                    Response.Write("<td><a href=\"districts.aspx?" + qstr + "&cityid=" + xc_id + "\">" + xc_nm + "</a></td>");
                    Response.Write("<td>" + xc_alpha + "</td>");
                    Response.Write("<td>" + xc_spell + "</td>");
                    Response.Write("<td>" + xc_pri + "</td>");
                    Response.Write("<td><a href=\"districts.aspx?" + qstr + "&cityid=" + xc_id + "\">" + xc_value + "</a></td>");
                    Response.Write("<td><a href=\"?act=update_area_city&" + qstr + "&cityid=" + xc_id + "\">修改</a></td>");
                    // The remove link carries the city name in "t" and goes through del(this,0)
                    // before it is followed.
                    Response.Write("<td><a href=\"?act=remove_area_city&" + qstr + "&cityid=" + xc_id + "&t=" + xc_nm + "\" "
                        + "onclick=\"return del(this,0);\">删除</a></td>");
                    // The map link searches for the URL-encoded city name in a new window.
                    Response.Write("<td><a href=\"http://ditu.google.cn/maps?f=q&source=s_q&hl=zh-CN&q=" 
                        + Server.UrlEncode(xc_nm) + "\" target=\"_blank\">Map</a></td>");
                    Response.Write("</tr>");
                }

                Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
                // colspan 9 matches the nine header cells, so changing the columns means updating
                // both.
                Response.Write("<td colspan=\"9\">");
                // The paging bar is written inside the footer cell, followed by record count, page
                // count, page size and current page.
                pg.ShowPagingBar(null);
                Response.Write("共[" + pg.RecordCount + "]条数据，合计[" + pg.PageCount + "]页，每页显示["
                    + pg.PageSize + "]条，当前第[" + pg.CurrentPage + "]页");
                Response.Write("</td>");
                Response.Write("</tr>");
                Response.Write("</table>");
            }
            catch (NullReferenceException)
            {
                // If building the table throws NullReferenceException, only a link that opens the
                // add-city form is written.
                Response.Write("<p style=\"padding:10px 0px 0px 30px\"><a onclick=\"submitBoxHandler();this.innerHTML='';\" href=\"javascript:void(0);\">添加城市！</a></p>");
            }
        }

        protected override void BtnSubmit_Click()
        {
            // Runs only when fields were posted.
            if (Request.Form.Count < 1) return;
            string sql = "sp_Area_City";
            string pd = "identity"; //sql output*
            
            // The posted province and city ids replace the page's current values, and a missing or
            // non-numeric field in any of the parses throws here.
            ProvinceId = int.Parse(Request.Form["provinceid"].Trim());
            CityId = int.Parse(Request.Form["cityid"].Trim());
            string cityname = Request.Form["cityname"].Trim();
            if (cityname == "") MessageUtil.Terminator("请输入城市名称");

            string alphabet = Request.Form["alphabet"].Trim();
            string spell = Request.Form["spell"].Trim();
            byte pri = byte.Parse(Request.Form["pri"].Trim());
            string fC = Request.Form["foreColor"].Trim();
            byte state = byte.Parse(Request.Form["state"].Trim());


            // A posted city id above 0 means an existing city is edited and 0 means a new one is
            // added; this only picks the word in the success message.
            string str = (CityId > 0) ? "修改":"添加";           

            // Entry i of prms, values, vLength and dbt describes the same parameter; pri and state
            // are tinyint, and byte.Parse limits them to 0–255.
            string[] prms = new string[] { "provinceid", "cityid", "cityname", "alphabet", "spell", "pri", "foreColor", "state" };
            object[] values = new object[] { ProvinceId, CityId, cityname, alphabet, spell, pri, fC, state };
            int[] vLength = new int[] { 4, 4, 20, 20, 20, 1, 20, 1 };
            SqlDbType[] dbt = new SqlDbType[] { SqlDbType.Int, SqlDbType.Int, SqlDbType.NVarChar
                , SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.TinyInt, SqlDbType.VarChar, SqlDbType.TinyInt };

            // The procedure returns the saved city's id through the "identity" output, and a value
            // below 1 is treated as failure.
            CityId = SqlDatabase.UpdateReturnInteger(sql, pd, prms, values, vLength, dbt);

            if (CityId < 1)
                MessageUtil.Terminator("failed");

            // Generated scripts are rewritten only after a successful save, the base ones first
            // and then the subdomain hook.
            RewriteJavaScript();
            RewriteJavaScript_Subdomains();

            // The success message redirects to this list for the same province with the saved city
            // highlighted.
            MessageUtil.Warning("", str + cityname + "成功！", "cities.aspx?provinceid=" + ProvinceId + "&cityid=" + CityId, 0);
        }

        /// <summary>
        /// Empty here; subclasses can override it to add work after the base scripts are rewritten.
        /// </summary>
        protected virtual void RewriteJavaScript_Subdomains()
        {
        }
    }
}
