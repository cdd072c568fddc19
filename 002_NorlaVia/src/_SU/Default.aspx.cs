/*
 * Lists the current user's posts for one city and category with paging, and handles posted refresh
 * and remove actions on them. Page_Load reads the category (a) and type (t), and answers 404 when
 * o.UserId is below 1. It then looks up the city by the base Spell and the title and table name
 * for the category. That table name drives every later query: the v_ view for listing, the table
 * refresh updates, and the table and its _Images table used by remove. Refresh and remove run
 * before listing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebUti;

namespace NorlaVia._SU
{
    public class Default : WebPageBaseClass
    {
        /// <summary>
        /// Category type read from t; Page_Load turns 0 into 1.
        /// </summary>
        private byte m_Trans;
        private string m_TransTitle;
        /// <summary>
        /// Taken from the spell column of the Trans row, and prefixed or suffixed by every later
        /// query.
        /// </summary>
        private string m_TableName;
        private string m_CityName;
        private int m_CityId;

        protected byte Trans
        {
            get { return m_Trans; }
        }
        protected string TransTitle
        {
            get { return m_TransTitle; }
        }
        protected string TableName
        {
            get { return m_TableName; }
        }
        protected string CityName
        {
            get { return m_CityName; }
        }
        protected int CityId
        {
            get { return m_CityId; }
        }
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            // A missing or zero a or t defaults to 1, so a bare request uses the Trans row with
            // aid=1 and trans=1.
            this.AId = WebUti.Utility.GetInt32("a");
            if (this.AId == 0) this.AId = 1;
            m_Trans = WebUti.Utility.GetInt16("t");
            if (m_Trans == 0) m_Trans = 1;
            // Response.End stops the request by throwing ThreadAbortException, so none of the
            // queries below run for a user id under 1.
            if (this.o.UserId < 1)
            {
                Response.Clear();
                Response.Status = "404 Not Found";
                Response.Write("Page Not Found");
                Response.End();
            }

            // Two statements in one batch give two tables: index 0 holds the city, index 1 the
            // category title and table name. Both must return a row, because Rows[0] on an empty
            // table throws.
            DataTableCollection dtc = WebUti.SqlDatabase.GetDataTables(
                "SELECT cityid, cityname FROM [Area_City] WHERE spell = '" + this.Spell.Replace("'", "''") + "';"
                    + "SELECT tit,spell FROM [Trans] WHERE aid=" + this.AId + " AND trans=" + m_Trans);
            m_CityId = (int)dtc[0].Rows[0][0];
            m_CityName = (string)dtc[0].Rows[0][1];
            m_TransTitle = (string)dtc[1].Rows[0][0];
            m_TableName = (string)dtc[1].Rows[0][1];
            this.Word = Request.QueryString["wd"];
            // Each handler returns at once unless the posted act matches it, so a plain GET goes
            // straight to ShowPaging.
            this.Refresh_Click();
            this.Remove_Click();
            this.ShowPaging();
        }
        protected void ShowPaging()
        {
            string word = this.Word;
            string where;
            string transWhere = null;

            where = "userid=" + o.UserId + " AND cityid=" + m_CityId;
            // Category 2 skips the trans filter. For others m_Trans is at least 1 after Page_Load,
            // so userid 5, cityid 3 and trans 1 give "userid=5 AND cityid=3 AND trans=1".
            if (this.AId != 2)
            {
                if (m_Trans > 0) transWhere += " AND trans=" + m_Trans;
            }
            WebUti.SqlPaging pag = new WebUti.SqlPaging();
            pag.TbName = "v_" + m_TableName;
            pag.Fields = "id,title,pubdate";
            pag.PrimaryKey = "id";
            // A positive PrimaryKey replaces the whole filter with that id and skips the sort and
            // page-size settings.
            if (this.PrimaryKey > 0)
            {
                pag.Where = "id=" + PrimaryKey;
            }
            else
            {
                // A search word replaces the trans filter with a title LIKE match, with single
                // quotes in the word doubled.
                if (!string.IsNullOrEmpty(word))
                    pag.Where = where + " AND title LIKE '%" + word.Replace("'", "''") + "%'";
                else
                    pag.Where = where + transWhere;
                // The sort column is set only when CurrentPage is 1, while descending order, 20
                // rows per page and a PageNumber of 10 are set every time.
                if (pag.CurrentPage == 1) pag.Column = "pubdate DESC";
                pag.Ascending = false;
                pag.PageSize = 20;
                pag.PageNumber = 10;
            }
            DataSet ds = pag.GetDataSet();
            // A null DataSet means nothing to list. A prompt linking to the wizard for this table
            // is written instead of rows and the paging bar.
            if (ds == null)
            {
                Response.Write("<div id=\"noRecordsMatched\">");
                Response.Write("您没有发布" + m_TransTitle + "，<a href=\"/wizard/"
                    + m_TableName + "/?spell=" + this.Spell + "\">免费发布" + m_TransTitle + "</a>");
                Response.Write("</div>");
                return;
            }
            System.Data.DataRowCollection drc = ds.Tables[0].Rows;
            int rowCount = drc.Count;
            string id;
            string tit;
            string pubdate;
            int i;
            string alt;
            for (i = 0; i < rowCount; i++)
            {
                id = drc[i][0].ToString();
                tit = drc[i][1].ToString();
                pubdate = drc[i][2].ToString();

                // Even rows get no extra class and odd rows get " alt", so rows 0, 1 and 2 render
                // as lst_box, lst_box alt, lst_box.
                alt = i % 2 == 0 ? "" : " alt";
                // Highlights every exact, case-sensitive occurrence of the search word in the
                // title.
                if (!string.IsNullOrEmpty(word)) tit = tit.Replace(word, "<span class=\"wd\" style=\"color:red;\">" + word + "</span>");

                Response.Write("<dl class=\"lst_box" + alt + "\" onmouseover=\"m(this);\">");
                // Detail links point at CityURL; for example, table Realty and id 42 give CityURL
                // + "/Realty/42.htm".
                Response.Write("<dt><a href=\"" + this.CityURL + "/" + this.m_TableName + "/" + id + ".htm\" target=\"_blank\">" + tit + "</a></dt>");

                Response.Write("<dd class=\"pubdate\">" + pubdate + "</dd>");
                // The refresh and remove links pass the row element and its id to the client
                // functions refresh and remove.
                Response.Write("<dd><a href=\"javascript:;\" onclick=\"refresh(this," + id + ");\">刷新</a></dd>");
                Response.Write("<dd><a href=\"/wizard/" + this.m_TableName + "/?spell="+this.Spell+"&id=" + id + "\" target=\"_blank\">编辑</a></dd>");
                Response.Write("<dd><a href=\"javascript:;\" onclick=\"remove(this," + id + ")\">删除</a></dd>");

                Response.Write("</dl>");
            }
            Response.Write(pag.GetNormalPagingBar(null));
        }
        private void Refresh_Click()
        {
            // Acts only when the posted act is refresh.
            if ("refresh" != Request.Form["act"]) return;
            try
            {
                // A missing id throws on Trim and a non-numeric one throws in int.Parse; both land
                // in the general catch and are reported.
                int id = int.Parse(Request.Form["id"].Trim());
                if (id < 1) MessageUtil.Terminator("invalid id");

                // The userid condition limits the update to the caller's own rows, and the
                // affected row count is what Terminator receives.
                MessageUtil.Terminator(
                    WebUti.SqlDatabase.ExecuteNonQuery(
                    "UPDATE [" + this.m_TableName + "] SET pubdate=GETDATE() WHERE id=" + id + " AND userid=" + o.UserId
                    ));
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageUtil.Terminator("Refresh_Click exception:\r\n" + ex.ToString());
            }
        }
        private void Remove_Click()
        {
            // Acts only when the posted act is remove.
            if ("remove" != Request.Form["act"]) return;
            try
            {
                int id = int.Parse(Request.Form["id"].Trim());
                if (id < 1) MessageUtil.Terminator("invalid id");
                if (this.AId < 1) { MessageUtil.Terminator("aid is null"); }

                string src = null;
                System.Data.DataTable dt;
                int i;
                // Reads content first, limited to the caller's rows; a null result means there is
                // no such row for this user.
                object contentValue = WebUti.SqlDatabase.ExecuteScalar(
                        "SELECT content FROM [" + this.m_TableName + "] WHERE id=" + id + " AND userid=" + o.UserId);
                if (contentValue == null) MessageUtil.Terminator("删除失败");
                // Deletes each file listed in the _Images table for this id. Paths are mapped from
                // site-relative to physical, and files that do not exist are skipped.
                dt = WebUti.SqlDatabase.GetDataSet(
                    "SELECT src FROM [" + this.m_TableName + "_Images] WHERE id=" + id).Tables[0];
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    src = Server.MapPath(dt.Rows[i][0].ToString().Trim());
                    if (File.Exists(src)) File.Delete(src);
                }
                string content;
                content = contentValue.ToString().Trim();
                if ("" != content)
                {
                    // Group 1 of the igMobile img tag holds the image path. Only paths ending in
                    // jpg, gif, bmp, png or jpeg, in any case, go on to deletion.
                    src = WebUti.RegExpUtil.MatchSingle(content, @"<img src=""(.+?)"" id=""igMobile"" \/>", 1, RegexOptions.IgnoreCase);
                    if (!string.IsNullOrEmpty(src) && Regex.IsMatch(src, @"\.(jpg|gif|bmp|png|jpeg)$", RegexOptions.IgnoreCase))
                    {
                        src = Server.MapPath(src.Trim());
                        // 只删除当前用户上传目录 /o/{userid}/ 中的图片
                        if (File.Exists(src) && FileUtil.IsInsideFolder(src, Server.MapPath("/o/" + o.UserId + "/"))) File.Delete(src);
                    }
                }
                int result = 0;
                // The row is deleted only after file cleanup, because content and image paths can
                // be read only while the row exists.
                result = WebUti.SqlDatabase.ExecuteNonQuery(
                        "DELETE FROM [" + this.m_TableName + "] WHERE id=" + id + " AND userid=" + o.UserId);
                if (0 != result) MessageUtil.Terminator("删除失败");
                // Removes per-id PNG files; for example, AId 1 and id 42 give /o/1/42.png and
                // /o/a1/42.png.
                src = Server.MapPath("/o/1/" + id + ".png");
                if (File.Exists(src)) File.Delete(src);
                src = Server.MapPath("/o/a" + AId + "/" + id + ".png");
                if (File.Exists(src)) File.Delete(src);
                // Passes the removed id to Terminator as the reply.
                MessageUtil.Terminator(id);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageUtil.Terminator("Remove_Click exception:\r\n" + ex.ToString());
            }
        }
        /// <summary>
        /// Maps a category id to a table name. Category 2 returns recruit for trans 1 and hunting
        /// otherwise, 5 and 7 both give pet, and any unlisted id, 6 included, falls back to Realty.
        /// </summary>
        public string GetTableNameBy(int aid, byte trans)
        {
            switch (aid)
            {
                case 1: return "Realty";
                case 2:
                    if (trans == 1)
                    {
                        return "recruit";
                    }
                    return "hunting";

                case 3: return "fleamarket";
                case 4: return "edu";
                case 5: return "pet";
                case 7: return "pet";
                default: return "Realty";
            }
        }
    }
}
