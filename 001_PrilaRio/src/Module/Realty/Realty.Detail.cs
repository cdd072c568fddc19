/*
 * Renders the detail page for one listing. Initialize loads the listing through a stored procedure
 * named after the current directory, answers 404 when no row comes back, and lets user 1 delete
 * the listing through a request flag. GetPageHead fills the title, keywords, description,
 * breadcrumb and style and script lists from the first result row. GetPageBody loads the body
 * template and replaces its [@name] placeholders with formatted column values and an image list.
 * DatTables and m_Images_Rows are shared state, so Initialize must run before the head and body
 * methods, and GetPageHead before GetPageBody because the body reuses Description, Trans and BId.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using WebUti;
using PrilaRio.Components;

namespace PrilaRio.Module.Realty
{
    /// <summary>
    /// Detail page whose behaviour per category can be changed through the virtual hooks
    /// Reinitialize, SetPageHead, Details_Replace and SetNavigate.
    /// </summary>
    public class Details : WebPageBaseClass
    {
        /// <summary>
        /// Body HTML under construction: GetPageBody loads the template into it, and each replace
        /// step rewrites it in place.
        /// </summary>
        private string m_BodyCacheData;

        protected string BodyCacheData
        {
            get { return m_BodyCacheData; }
            set { m_BodyCacheData = value; }
        }

        private DataRowCollection m_Images_Rows;

        protected virtual void Reinitialize()
        {
            // Runs after the tables are loaded and before the AId < 17 test, so an AId of 0
            // becomes 1 and image rows are then taken.
            if (AId < 1) AId = 1;
        }

        /// <summary>
        /// override core Initialize
        /// </summary>
        internal override void Initialize()
        {
            // Reads the id from the request only when no key has been set already. The key and
            // Filename are both set before base.Initialize runs.
            if (PrimaryKey < 1) PrimaryKey = Utility.GetInt32("id");
            Filename = "detail";
            base.Initialize();
            // For a directory "realty" the procedure is "sp_realty_Detail". All three parameters
            // are sent as 4-byte Int values.
            string sp = "sp_" + CurrentDirectory + "_Detail";
            DataTableCollection tables = SqlDatabase.GetDataSet(sp, new string[] { "id", "cityid", "userid" }, new object[] { PrimaryKey, CityId, o.UserId }, new int[] { 4, 4, 4 }, new System.Data.SqlDbType[] { System.Data.SqlDbType.Int, System.Data.SqlDbType.Int, System.Data.SqlDbType.Int }).Tables;
            // An empty first table means the listing was not found, so the response gets status
            // 404 and the contents of a fixed HTML file.
            if (tables == null && tables.Count < 1 || tables[0].Rows.Count < 1)
            {
                Response.Status = "404 Not Found";
                string content = FileUtil.ReadFileToEnd("/wizard/alphabetic.html");
                Response.Write(content);
                Response.End();
            }

            // For listings owned by user 1, pubdate is moved to the database time when the stored
            // date is in an earlier year, or in an earlier month number. For example, January of
            // the current year seen in March is updated. The row already loaded keeps the old
            // date, so this render still shows it.
            if ((int)tables[0].Rows[0]["userid"] == 1)
            {
                DateTime dt = (DateTime)tables[0].Rows[0]["pubdate"];
                if (DateTime.Now.Year > dt.Year || DateTime.Now.Month > dt.Month)
                {
                    //update pubdate
                    SqlDatabase.ExecuteNonQuery("UPDATE [" + CurrentDirectory + "] SET pubdate=GETDATE() WHERE id=" + PrimaryKey);
                }
            }

            // Must be set before Reinitialize and before the head and body methods, all of which
            // read DatTables[0].Rows[0].
            DatTables = tables;
            Reinitialize();
            if (AId < 17)
                m_Images_Rows = tables[1].Rows;
            // When user 1 requests del=1, the listing is removed. The tip is non-empty, so
            // Remove_Click passes it to MessageUtil.Terminator once deletion is done. The 404
            // status below is written only if control comes back.
            if ("1" == Request["del"] && o.UserId == 1)
            {
                Remove_Click(PrimaryKey, "remove file successfully ");
                Response.Clear();
                Response.StatusCode = 404;
                Response.StatusDescription = "Page Not Found";
                Response.End();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Remove_Click(int id, string removeTip)
        {
            // A ThreadAbortException, which ASP.NET raises when the response is ended, is
            // swallowed so it is not reported as a removal failure.
            try
            {
                if (id < 1) MessageUtil.Terminator("invalid id");
                string path = null;
                // Deletes every image file listed for this id in the directory's _Images table.
                // Stored src values are site-relative and are mapped to physical paths, and files
                // that are missing are skipped.
                DataTable dt = SqlDatabase.GetDataSet("SELECT src FROM [" + CurrentDirectory + "_Images] WHERE id=" + id).Tables[0];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    path = Server.MapPath(dt.Rows[i][0].ToString().Trim());
                    if (File.Exists(path)) File.Delete(path);
                }
                string content = SqlDatabase.ExecuteScalar("SELECT content FROM [" + CurrentDirectory + "] WHERE id=" + id).ToString().Trim();
                if ("" != content)
                {
                    // Takes the src of the inline img tag with id igMobile from the content. The
                    // file is deleted only if its name ends in an image extension
                    // (case-insensitive) and it lies inside the owner's /o/{userid}/ folder, using
                    // the userid from the row loaded in Initialize.
                    path = RegExpUtil.MatchSingle(content, "<img src=\"(.+?)\" id=\"igMobile\" \\/>", 1, RegexOptions.IgnoreCase);
                    if (!String.IsNullOrEmpty(path) && Regex.IsMatch(path, @"\.(jpg|gif|bmp|png|jpeg)$", RegexOptions.IgnoreCase))
                    {
                        path = Server.MapPath(path.Trim());
                        if (File.Exists(path) && FileUtil.IsInsideFolder(path, Server.MapPath("/o/" + DatTables[0].Rows[0]["userid"] + "/"))) File.Delete(path); // 只删除发布者上传目录中的图片
                    }
                }
                //delete detail
                if (0 != SqlDatabase.ExecuteNonQuery("DELETE FROM [" + CurrentDirectory + "] WHERE id=" + id)) MessageUtil.Terminator("删除失败");
                // Removes the contact images from the same two places the mobile placeholder
                // checks. For id 42 and AId 3 these are /o/1/42.png and /o/a3/42.png.
                path = Server.MapPath("/o/1/" + id + ".png");
                if (File.Exists(path)) File.Delete(path);
                path = Server.MapPath("/o/a" + AId + "/" + id + ".png");
                if (File.Exists(path)) File.Delete(path);
                // The static copy of the page lives at /html/{directory}/{id}.html and is removed
                // with the listing.
                string htmlPath = Server.MapPath("/html/" + CurrentDirectory + "/" + id + ".html");
                if (File.Exists(htmlPath))
                {
                    File.Delete(htmlPath);
                }
                // SetPageHead passes null, so no message is sent in that case.
                if (!String.IsNullOrEmpty(removeTip))
                {
                    MessageUtil.Terminator(removeTip);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any other failure is reported through MessageUtil.Terminator with the full
                // exception text.
                MessageUtil.Terminator("Remove_Click exception:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// SetPageHead
        /// </summary>
        protected virtual void SetPageHead()
        {
            // Trans, BId, CId, the titles and the district set here feed SetNavigate and the
            // script query string, which is why GetPageHead calls this first. Byte.Parse throws on
            // a trans value that is not a number from 0 to 255.
            DataRow row = DatTables[0].Rows[0];
            Trans = byte.Parse(row["trans"].ToString());
            // Called after Trans is assigned from the row.
            TransTitle = GetTransSingleRow()[0].ToString();
            BId = (int)row["bid"];//业务
            CId = (int)row["cid"];
            Title = row["title"].ToString();
            BTit = row["btit"].ToString();
            CTit = row["ctit"].ToString();
            Districtid = (int)row["distid"];
            DistrictName = row["districtname"].ToString();
            // A title "Flat", city "X" and category "Rent" give "Flat - XRent", with no separator
            // between city and category.
            PageTitle = Title + " - " + CityName + BTit;
            Keywords = CityName + row["name"].ToString() + "," + BTit + "," + row["room"].ToString() + "室" + "," + row["area"].ToString() + "平米,";
            // Description is reused later as the image titles and as the fallback body when
            // content is empty.
            Description = CityName + DistrictName + row["name"].ToString() + "," + BTit + TransTitle + "," + row["address"].ToString() + ","
                + row["room"].ToString() + "室" + row["hall"].ToString() + "厅" + row["toilet"].ToString() + "卫" + row["kitchen"].ToString() + "厨"
                + row["area"].ToString() + "平米," + PrilaRio.Components.PageWriter.ParsePrice(AId, Trans, row["price"].ToString());
            // When the description contains this fixed string, the listing is removed without a
            // message and status 404 is set. The response is not ended here, so rendering goes on.
            if (Description.IndexOf("赶集") > -1)
            {
                Remove_Click(PrimaryKey, null);
                Response.Clear();
                Response.StatusCode = 404;
                Response.StatusDescription = "Page Not Found";
            }
        }

        /// <summary>
        /// override GetPageHead
        /// </summary>
        /// <returns>page head</returns>
        internal override string GetPageHead()
        {
            try
            {
                // SetPageHead must come before SetNavigate, which builds links from the values it
                // sets.
                SetPageHead();
                SetNavigate();
                string styles = "/cs/module/uti.css";
                // The query string carries five comma-separated numbers in a fixed order, for
                // example "?a=1,4,0,42,2".
                string scripts = "/js/module/uti.js?a=" + AId + "," + BId + "," + CId + "," + PrimaryKey + "," + Trans;
                if (AId == 2)//zhaopin job
                {
                    // Extra style and script paths are joined to the defaults with "|".
                    styles += "|" + "/cs/module/job.css";
                    scripts += "|" + "/js/module/job.js";
                }
                HeadStyles = styles;
                HeadScripts = scripts;
            }
            catch (IndexOutOfRangeException ex)
            {
                // An index failure, such as an empty row collection, makes the exception text the
                // head content instead of the base head.
                return ex.ToString();
            }
            return base.GetPageHead();
        }

        /// <summary>
        /// GetPageBody
        /// </summary>
        /// <returns>string</returns>
        internal override string GetPageBody()
        {
            // When building static HTML the template is read fresh. Otherwise it is cached under a
            // key per directory and AId, such as "realty_detail3_tpl".
            if (IsBuildHtml)
            {
                m_BodyCacheData = FileUtil.ReadFileToEnd(BodyTplsPath);
            }
            else
            {
                m_BodyCacheData = GetCacheData(CurrentDirectory + "_detail" + AId + "_tpl", FileUtil.ReadFileToEnd(BodyTplsPath)) as string;
            }
            // Fixed placeholders are filled first. Details_Replace then handles the column
            // placeholders, and Images_Replace the image list.
            m_BodyCacheData = m_BodyCacheData.Replace("[@infbox]", Cfgs[9][1].ToString());
            m_BodyCacheData = m_BodyCacheData.Replace("[@aid]", AId.ToString());
            Details_Replace();
            Images_Replace();
            return m_BodyCacheData;
        }

        /// <summary>
        /// @Details_Replace
        /// </summary>
        protected virtual void Details_Replace()
        {
            // Every column of the first row replaces its own [@columnname] placeholder. Columns
            // without a case are inserted as their raw ToString text, and the match is
            // case-sensitive.
            DataTable dt = DatTables[0];
            string column = null;
            string str = null;
            int colLen = dt.Columns.Count;
            for (int col = 0; col < colLen; col++)
            {
                column = dt.Columns[col].ColumnName;
                str = dt.Rows[0][col].ToString();
                switch (column)
                {
                    case "newold":
                        // Shown only for AId 7 with BId 32, 33 or 34. "0" gets the brand-new
                        // label, and "9" becomes "9成新".
                        if (AId == 7 && (BId == 34 || BId == 33 || BId == 32))
                            str = "新旧：" + (str == "0" ? "全新" : str + "成新") + "<br />";
                        else
                            str = "";
                        break;
                    case "agent":
                        // The cast requires the agent column to hold a byte value.
                        str = PageWriter.ParseAgent(AId, (byte)dt.Rows[0][col]);
                        break;
                    case "price":
                        str = PageWriter.ParsePrice(AId, Trans, str);
                        break;
                    case "area":
                        // An area of "0" or an empty area shows the unlimited label. "85" becomes
                        // "85平米".
                        str = (str == "0" || "" == str) ? "不限" : str + "平米";
                        break;
                    case "milliliter":
                        // The vehicle fields get a label and a line break only when they are
                        // non-empty; otherwise they are replaced with an empty string.
                        if ("" != str) str = "排气量：" + str + " 排量<br />";
                        break;
                    case "kilometre":
                        if ("" != str) str = "行驶里程：" + str + " 万公里<br />";
                        break;
                    case "gearbox":
                        if ("" != str) str = "变速箱：" + str + "<br />";
                        break;
                    case "regtime":
                        if ("" != str) str = "上牌时间：" + str + " 年<br />";
                        break;
                    case "color":
                        if ("" != str) str = "车身颜色：" + str + "<br />";
                        break;
                    case "title":
                        // Title, name, mobile, tel and qq are HTML-encoded before insertion.
                        str = HttpUtility.HtmlEncode(str);
                        break;
                    case "name":
                        str = "" == str ? "" : "联系人：" + HttpUtility.HtmlEncode(str) + "<br />";
                        break;
                    case "mobile":
                        {
                            // An empty mobile falls back to a contact image, checking
                            // /o/a{AId}/{id}.png before /o/1/{id}.png. If neither exists, the
                            // placeholder becomes empty.
                            if (str == "")
                            {
                                string src = "/o/a" + AId + "/" + PrimaryKey + ".png";
                                if (File.Exists(Server.MapPath(src)))
                                    str = "<img src=\"" + src + "\" alt=\"联系电话或QQ号码\" title=\"联系电话或QQ号码\" />";
                                else
                                {
                                    src = "/o/1/" + PrimaryKey + ".png";
                                    if (File.Exists(Server.MapPath(src))) str = "<img src=\"" + src + "\" alt=\"联系电话或QQ号码\" title=\"联系电话或QQ号码\" />";
                                }
                            }
                            else
                                str = "手　机：" + HttpUtility.HtmlEncode(str) + "<br />";
                        }
                        break;
                    case "tel":
                        str = "" == str ? "" : "电　话：" + HttpUtility.HtmlEncode(str) + "<br />";
                        break;
                    case "qq":
                        str = "" == str ? "" : "QQ号码：" + HttpUtility.HtmlEncode(str) + "<br />";
                        break;
                    case "pubdate":
                        // Users other than 1 see the date passed through
                        // DateTimeUtil.FormatToMonth; user 1 sees the raw value.
                        if (o.UserId != 1) str = DateTimeUtil.FormatToMonth(str);
                        break;
                    case "content":
                        if ("" != str)
                        {
                            // Newlines become <br/>. The lazy \s+? then turns each single
                            // whitespace character into a full-width space. The next line puts
                            // ordinary spaces back inside img tags so the igMobile tag stays
                            // valid.
                            str = str.Replace(Environment.NewLine, "<br/>");
                            str = Regex.Replace(str, @"\s+?", "　");
                            str = str.Replace("img　src", "img src").Replace("　id=", " id=").Replace("　/>", " />");
                            if (Regex.IsMatch(str, @"http:\/\/", RegexOptions.IgnoreCase))
                            {
                                str = Regex.Replace(str, @"(http:\/\/[\.\w\/]+\.(((html?|aspx?|php|jsp|do)(\?[\&\=\w\-\,]+)?)|((com|cn|net)\/?)))", "<a href=\"$1\" target=\"_blank\">$1</a>");
                            }
                        }
                        else
                        {
                            // Empty content is replaced by the encoded page description.
                            str = HttpUtility.HtmlEncode(Description);
                        }
                        break;
                    default:
                        break;
                }
                m_BodyCacheData = m_BodyCacheData.Replace("[@" + column + "]", str);
            }
        }

        /// <summary>
        /// @Images_Replace
        /// </summary>
        protected void Images_Replace()
        {
            if (m_Images_Rows == null)
            {
                // Null rows mean image rows were never loaded, so the placeholder is simply
                // removed.
                m_BodyCacheData = m_BodyCacheData.Replace("[@Images]", "");
            }
            else
            {
                #region IF Image
                DataRowCollection rows = m_Images_Rows;
                int Count = rows.Count;
                string imgList = null;
                if (Count > 0)
                {
                    //域名图片基本链接
                    string baseUrl = "http://www" + o.URI.Host.Replace(Spell, "");
                    string desc = Description;
                    string[] images = new string[Count];
                    for (int i = 0; i < Count; i++)
                    {
                        // Each title numbers the image, so the second of three ends in "(2/3)".
                        // Images start hidden and rely on the ig script handler running on load.
                        string title = desc + "(" + (i + 1) + "/" + Count + ")";
                        images[i] = "<img src=\"" + baseUrl + "/" + rows[i][0] + "\" onload=\"ig(this);\" style=\"visibility:hidden;\" title=\"" + HttpUtility.HtmlAttributeEncode(title) + "\" />";
                    }
                    // When there are no rows imgList stays null, and String.Replace with a null
                    // value removes the placeholder.
                    imgList = String.Join("<br />", images);
                }
                m_BodyCacheData = m_BodyCacheData.Replace("[@Images]", imgList);
                #endregion
            }
        }

        /// <summary>
        /// 返回价格指标
        /// </summary>
        private string GetPriceIndex(string priceString)
        {
            // Maps a price string to a bucket index string. An empty string gives "0", and a price
            // that matches no bucket keeps "1".
            if (String.IsNullOrEmpty(priceString)) return "0";
            string ret = "1";
            try
            {
                // "800-1200" is treated as a range. A string without "-" is a single value, and
                // only the first two parts of a range are read.
                string[] priceArray = priceString.Split('-');
                int from = 1, to = 0;
                if (priceArray.Length == 1)
                {
                    // A single value uses the first run of digits it contains.
                    from = int.Parse(RegExpUtil.MatchSingle(priceArray[0], @"(\d+)"));
                    // BId 4 or 5 uses the small scale (5 to 80+, top bucket "10"). Other BIds use
                    // the large scale (500 to 5000+, top bucket "9").
                    if (BId == 4 || 5 == BId)
                    {
                        // The bucket edges overlap, so the first matching branch wins. For
                        // example, 8 gives "2", not "3".
                        if (from >= 5 && from <= 8)
                        { ret = "2"; }
                        else if (from >= 8 && from <= 10)
                        { ret = "3"; }
                        else if (from >= 10 && from <= 12)
                        { ret = "4"; }
                        else if (from >= 12 && from <= 15)
                        { ret = "5"; }
                        else if (from >= 15 && from <= 20)
                        { ret = "6"; }
                        else if (from >= 20 && from <= 30)
                        { ret = "7"; }
                        else if (from >= 30 && from <= 50)
                        { ret = "8"; }
                        else if (from >= 50 && from <= 80)
                        { ret = "9"; }
                        else if (from > 80)
                        { ret = "10"; }
                    }
                    else
                    {
                        if (from >= 500 && from <= 800)
                        { ret = "2"; }
                        else if (from >= 800 && from <= 1000)
                        { ret = "3"; }
                        else if (from >= 1000 && from <= 1200)
                        { ret = "4"; }
                        else if (from >= 1200 && from <= 1500)
                        { ret = "5"; }
                        else if (from >= 1500 && from <= 2000)
                        { ret = "6"; }
                        else if (from >= 2000 && from <= 3000)
                        { ret = "7"; }
                        else if (from >= 3000 && from <= 5000)
                        { ret = "8"; }
                        else if (from >= 5000)
                        { ret = "9"; }
                    }
                }
                else
                {
                    // Range parts are parsed directly, so non-numeric text throws and the result
                    // stays "1".
                    from = int.Parse(priceArray[0]);
                    to = int.Parse(priceArray[1]);
                    if (BId == 4 || 5 == BId)
                    {
                        // A range must fit inside one bucket. On the large scale, "800-1200" fits
                        // none of them and gives "1".
                        if (from >= 5 && to <= 8)
                        { ret = "2"; }
                        else if (from >= 8 && to <= 10)
                        { ret = "3"; }
                        else if (from >= 10 && to <= 12)
                        { ret = "4"; }
                        else if (from >= 12 && to <= 15)
                        { ret = "5"; }
                        else if (from >= 15 && to <= 20)
                        { ret = "6"; }
                        else if (from >= 20 && to <= 30)
                        { ret = "7"; }
                        else if (from >= 30 && to <= 50)
                        { ret = "8"; }
                        else if (from >= 50 && to <= 80)
                        { ret = "9"; }
                        else if (from > 80)
                        { ret = "10"; }
                    }
                    else
                    {
                        if (from >= 500 && to <= 800)
                        { ret = "2"; }
                        else if (from >= 800 && to <= 1000)
                        { ret = "3"; }
                        else if (from >= 1000 && to <= 1200)
                        { ret = "4"; }
                        else if (from >= 1200 && to <= 1500)
                        { ret = "5"; }
                        else if (from >= 1500 && to <= 2000)
                        { ret = "6"; }
                        else if (from >= 2000 && to <= 3000)
                        { ret = "7"; }
                        else if (from >= 3000 && to <= 5000)
                        { ret = "8"; }
                        else if (from >= 5000)
                        { ret = "9"; }

                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures are written to a log file with a timestamp, and the method still
                // returns the current ret.
                FileUtil.CreateFile("PrilaRio.Module.Realty.Details.GetPriceIndex(String priceString)\r\n" + DateTime.Now.ToString() + "\r\n" + ex.ToString(), "/LogFiles/GetPriceIndex.txt");
            }
            return ret;
        }

        /// <summary>
        /// SetNavigate
        /// </summary>
        protected virtual void SetNavigate()
        {
            // Breadcrumb links share the prefix "/{directory}/a{Trans}". With Trans 2 and district
            // 5, the district link is "/realty/a2d5.htm".
            string baseUrl = "/" + CurrentDirectory + "/a" + Trans;
            string linkDistrict = "<a href=\"" + baseUrl + "d" + Districtid + ".htm\">" + DistrictName + TransTitle + "</a>";
            string linkBusiness = "<a href=\"" + baseUrl + "b" + BId + ".htm\">" + BTit + "</a>";
            Navigate = " &gt;&gt; <a href=\"" + baseUrl + ".htm\">" + CityName + TransTitle + "</a> &gt;&gt; " + linkDistrict + " &gt;&gt; " + linkBusiness;
            // The subcategory link "b{BId}c{CId}.htm" is added only when the listing has a CId
            // above zero.
            if (CId > 0)
                Navigate += " &gt;&gt; " + "<a href=\"" + baseUrl + "b" + BId + "c" + CId + ".htm\">" + CTit + "</a>";
        }
    }
}
