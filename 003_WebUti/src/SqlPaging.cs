/*
 * Builds paged SELECT statements that use TOP, runs them, and renders page-navigation HTML for the
 * current web request. The constructor takes the current page from the request value "pg".
 * GetDataSet must run before any bar method. It counts the records and sets PageCount,
 * CurrentPage, the ListBegin/ListEnd link window and the RecordBegin/RecordEnd range. The three
 * bar methods only read those fields. ShowPagingBar writes its markup straight to the response,
 * GetPagingBar returns the same list markup as a string, and GetNormalPagingBar returns a plainer
 * div without the jump box.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace WebUti {
    /// <summary>SQL分页</summary>
    public class SqlPaging {
        /// <summary>每页多少条记录</summary>
        private int m_PageSize = 20;
        /// <summary>多少页</summary>
        private int m_PageCount = 0;
        /// <summary>总记录数</summary>
        private int m_RecordCount = 0;
        /// <summary>当前第几页</summary>
        private int m_CurrentPage = 1;
        /// <summary>中间显示数量</summary>
        private int m_PageNumber = 10;
        /// <summary>列表导航开始</summary>
        private int m_ListBegin = 0;
        /// <summary>列表导航结束</summary>
        private int m_ListEnd = 0;
        /// <summary>记录开始</summary>
        private int m_RecordBegin = 0;
        /// <summary>记录结束</summary>
        private int m_RecordEnd = 0;
        /// <summary>在优化版中需要自动递增的主键做为分页依据</summary>
        private string m_PrimaryKey = "id";
        /// <summary>升序还是降序</summary>
        private bool m_Ascending = false;
        /// <summary>一个private的变量，表示是否输出sql分页语句.</summary>
        private bool m_IsViewSqlQuery;
        /// <summary>是否输出Sql分页语句</summary>
        public bool IsViewSqlQuery { set { m_IsViewSqlQuery = value; } }
        /// <summary>表名</summary>
        private string m_TbName;
        /// <summary>字段</summary>
        private string m_Fields;
        ///<summary> Sql条件（不带WHERE)</summary>
        private string m_Where;
        /// <summary>排序字段</summary>
        private string m_Column;
        /// <summary>每页多少条记录</summary>
        public int PageSize {
            get { return m_PageSize; }
            set {
                // Values below 1 become 1, so the page-count division in GetDataSet never divides
                // by zero.
                if (value < 1) value = 1;
                m_PageSize = value;
            }
        }
        /// <summary>多少页</summary>
        public int PageCount { get { return m_PageCount; } set { m_PageCount = value; } }
        /// <summary>总记录数</summary>
        public int RecordCount { get { return m_RecordCount; } set { m_RecordCount = value; } }
        /// <summary>当前第几页</summary>
        public int CurrentPage { get { return m_CurrentPage; } set { m_CurrentPage = value; } }
        /// <summary>中间显示数量</summary>
        public int PageNumber {
            set {
                // Values below 5 become 5. The property has no getter, so the width is read only
                // inside this class.
                if (value < 5) {
                    value = 5;
                }
                m_PageNumber = value;
            }
        }
        /// <summary>列表导航开始</summary>
        public int ListBegin { get { return m_ListBegin; } }
        /// <summary>列表导航结束</summary>
        public int ListEnd { get { return m_ListEnd; } }
        /// <summary>记录开始</summary>
        public int RecordBegin { get { return m_RecordBegin; } }
        /// <summary>记录结束</summary>
        public int RecordEnd { get { return m_RecordEnd; } }
        /// <summary>需要分页的表名</summary>
        public string TbName { get { return m_TbName; } set { m_TbName = value; } }
        /// <summary>需要分页的字段</summary>
        public string Fields { get { return m_Fields; } set { m_Fields = value; } }
        /// <summary>在优化版中需要自动递增的主键做为分页依据</summary>
        public string PrimaryKey { get { return m_PrimaryKey; } set { m_PrimaryKey = value; } }
        /// <summary>附加条件</summary>
        public string Where { get { return m_Where; } set { m_Where = value; } }
        /// <summary>排序字段</summary>
        public string Column { get { return m_Column; } set { m_Column = value; } }
        /// <summary>升序还是降序</summary>
        public bool Ascending { get { return m_Ascending; } set { m_Ascending = value; } }
        /// <summary>
        /// Static shortcut to the request context; GetDataSet uses it to echo the generated SQL.
        /// </summary>
        public static HttpContext Current { get { return System.Web.HttpContext.Current; } }
        public SqlPaging() {
            // Runs first in the constructor, before the request is read.
            DateTimeUtil.LeaseExpire();
            // Reads "pg" through the request indexer, which looks in the query string, form,
            // cookies and server variables.
            string pg = HttpContext.Current.Request["pg"];
            if (null != pg) {
                pg = pg.Trim();
                if ("" != pg) {
                    // Only all-digit values are taken, so "abc" or "-3" leave the page at its
                    // default of 1.
                    if (Regex.IsMatch(pg, @"^\d+$")) {
                        this.m_CurrentPage = int.Parse(pg);
                    }
                }
            }
            // Catches "0", which passes the digit check but is not a valid page.
            if (this.m_CurrentPage < 1) this.m_CurrentPage = 1;
        }
        /// <summary>
        /// 分页
        /// </summary>
        public DataSet GetDataSet() {
            // WHERE serves the count query and the inner subqueries. frWHERE ends in "WHERE" or
            // "AND" so that a primary-key predicate can be appended straight after it.
            string WHERE, frWHERE = null;
            // A condition of two characters or fewer is treated as no condition at all.
            if (null != m_Where && m_Where.Length > 2) {
                frWHERE = " WHERE (" + m_Where + ") AND ";
                WHERE = " WHERE (" + m_Where + ") ";
            } else {
                frWHERE = " WHERE ";
                WHERE = " ";
            }
            // Makes the sort list end in a comma, so the primary key can follow it as a
            // tie-breaker. For example, "name" with Ascending false becomes "name DESC,", while
            // "name desc" becomes "name desc,". Because the field itself is rewritten, a second
            // call sees the trailing comma and adds nothing more.
            if (!string.IsNullOrEmpty(this.m_Column)) {
                if (!this.m_Column.EndsWith(",")) {
                    if (!this.m_Column.ToUpper().EndsWith("DESC")) {
                        this.m_Column += " " + (this.m_Ascending ? "" : "DESC") + ",";
                    } else {
                        this.m_Column += ",";
                    }
                }
            }
            // The count uses the same condition as the page query, so PageCount matches what can
            // be paged through.
            string s = "SELECT COUNT(*) FROM " + this.m_TbName + WHERE;
            /* 分页开始 */
            this.m_RecordCount = (int)SqlDatabase.ExecuteScalar(s);
            // With no matching rows the method returns null. PageCount, the list window and the
            // record range keep whatever values they had before.
            if (this.m_RecordCount > 0) {
                /* 计算总页数 */
                this.m_PageCount = (int)Math.Ceiling((double)this.m_RecordCount / (double)this.m_PageSize);
                if (this.m_CurrentPage > this.m_PageCount) this.m_CurrentPage = this.m_PageCount; // 页码超出总页数 (旧链接) 时取最后一页
                // Centres a window of PageNumber links on the current page. With PageNumber 10 and
                // page 8 of 20, begin is 8-5=3 and end is 8+5=13, and the exclusive loop shows
                // pages 3 to 12.
                this.m_ListBegin = this.m_CurrentPage - (int)Math.Ceiling((double)this.m_PageNumber / 2d);
                this.m_ListEnd = this.m_CurrentPage + this.m_PageNumber / 2;
                if (this.m_ListBegin < 1)
                    this.m_ListBegin = 1;
                // ListEnd is an exclusive bound for the bar loops, so clamping it to PageCount+1
                // still shows the last page.
                if (this.m_ListEnd > this.m_PageCount)
                    this.m_ListEnd = this.m_PageCount + 1;
                /* 上头部分分页结束 */
                /* SQL语句输出记录数并分页开始 */
                this.m_RecordBegin = (this.m_CurrentPage - 1) * this.m_PageSize;
                this.m_RecordEnd = this.m_RecordBegin + this.m_PageSize;
                if (this.m_CurrentPage == this.m_PageCount) {
                    this.m_RecordEnd = this.m_RecordCount;
                }
                /*  优化版 */
                if (this.m_CurrentPage == 1) {
                    s = "SELECT TOP " + this.m_PageSize + " " + this.m_Fields + " FROM " + this.m_TbName + WHERE + " ORDER BY " + this.m_Column + this.m_PrimaryKey + " " + (this.m_Ascending ? "" : "DESC") + "";
                } else if (!string.IsNullOrEmpty(this.m_Column)) {
                    //按排序字段：跳过前几页的主键，select top 20 * from UserInfo where 条件 and id not in (select top 40 id from UserInfo where 条件 order by 字段,id) order by 字段,id
                    string order = " ORDER BY " + this.m_Column + this.m_PrimaryKey + " " + (this.m_Ascending ? "" : "DESC");
                    // With a sort column, the query skips the keys of earlier pages by excluding
                    // the first PageSize*(page-1) keys taken in the same order. Page 3 at size 20
                    // selects TOP 20 rows whose key is NOT IN the TOP 40 keys. The same order
                    // string is used in both places so the two orders agree.
                    s = "SELECT TOP " + this.m_PageSize + " " + this.m_Fields + " FROM " + this.m_TbName + frWHERE + " " + this.m_PrimaryKey + " NOT IN (SELECT TOP " + (this.m_PageSize * (this.m_CurrentPage - 1)) + " " + this.m_PrimaryKey + " FROM " + this.m_TbName + WHERE + order + ")" + order;
                } else {
                    // Without a sort column, the key alone sets the order, so the query seeks past
                    // the earlier pages by value. Ascending keeps keys greater than the max of the
                    // first N keys, and descending keeps keys below their min. Here m_Column is
                    // empty and adds nothing to the ORDER BY.
                    if (this.m_Ascending) {
                        //单条件、升序、select * from UserInfo where (id>(select max(id) from (select top 40 id from UserInfo where 条件  order by id asc)T)) order by id asc  
                        s = "SELECT TOP " + this.m_PageSize + " " + this.m_Fields + " FROM " + this.m_TbName + frWHERE + " " + this.m_PrimaryKey + ">(select max(" + this.m_PrimaryKey + ") from (SELECT TOP " + (this.m_PageSize * (this.m_CurrentPage - 1)) + " " + this.m_PrimaryKey + " FROM " + this.m_TbName + WHERE + " ORDER BY " + this.m_Column + this.m_PrimaryKey + " ASC) t ) ORDER BY " + this.m_Column + this.m_PrimaryKey + " ASC";
                    } else {
                        //单条件、降序、select * from UserInfo where (id<(select min(id) from (select top 40 id from UserInfo where 条件 order by id desc)T)) order by id desc  
                        s = "SELECT TOP " + this.m_PageSize + " " + this.m_Fields + " FROM " + this.m_TbName + frWHERE + " " + m_PrimaryKey + "<(select min(" + m_PrimaryKey + ") from (SELECT TOP " + (this.m_PageSize * (this.m_CurrentPage - 1)) + " " + this.m_PrimaryKey + " FROM " + this.m_TbName + WHERE + " ORDER BY " + this.m_Column + this.m_PrimaryKey + " DESC) t ) ORDER BY " + this.m_Column + this.m_PrimaryKey + " DESC";
                    }
                }
                // When IsViewSqlQuery is set, the page query, not the count query, is written into
                // the response before it runs.
                if (this.m_IsViewSqlQuery) {
                    Current.Response.Write(s);
                }
                return SqlDatabase.GetDataSet(s);
            } else return null;
        }
        /// <summary>
        /// 显示网页导航条
        /// </summary>
        /// <param name="pgURL">URL地址</param>
        public void ShowPagingBar(string pgURL = null) {
            // No bar is written when every record fits on one page. When RecordCount equals
            // PageSize, a one-page bar still appears.
            if (this.PageSize > m_RecordCount) return;
            // Without a URL argument, the current request URL is used.
            if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
            // Removes any old "pg=digits" and "Default.aspx" so a fresh page number can be
            // appended. "/list/Default.aspx?type=2&pg=3" becomes "/list/?type=2&", which then gets
            // "pg=" added.
            pgURL = Regex.Replace(pgURL, @"(pg=\d+)|(Default\.aspx)", "", RegexOptions.IgnoreCase);
            string rxURL;
            if (pgURL.EndsWith("?") || pgURL.EndsWith("&")) {
                rxURL = pgURL + "pg=";
            } else {
                if (Regex.IsMatch(pgURL, @"\?")) {
                    rxURL = pgURL + "&pg=";
                } else {
                    // With no query string, only a relative "?pg=" is used. The browser resolves
                    // it against the current document.
                    rxURL = "?pg=";
                }
            }
            // Encodes the prefix for use inside href, so each "&" is written as "&amp;".
            rxURL = HttpUtility.HtmlAttributeEncode(rxURL);
            Write("<ul class=\"pagingBar\" id=\"pagingStrip\">");
            if (this.m_CurrentPage > 1) {
                // The first-page link appears only once the window has moved away from page 1.
                // With PageNumber 10 this needs ListEnd of 13 or more, which first happens at page
                // 8, where the window starts at page 3.
                if (this.m_ListEnd > this.m_PageNumber + 2) {
                    Write("<li><a href=\"" + rxURL + "1\" target=\"_self\">首页</a></li>");
                }
                Write("<li><a href=\"" + rxURL + (this.m_CurrentPage - 1).ToString() + "\" target=\"_self\">上一页</a></li>");
            }
            // Every page in the window is a link except the current one, which is written as plain
            // text with the currentPage class.
            for (int i = this.m_ListBegin; i < this.m_ListEnd; i++) {
                if (i != this.m_CurrentPage) { /* 前{this.m_PageNumber-1}页链接 */
                    Write("<li><a href=\"" + rxURL + i + "\" target=\"_self\">" + i + "</a></li>");
                } else {
                    Write("<li class=\"currentPage\">" + i.ToString() + "</li>");
                }
            }
            // The last page gets no next link. The last-page link appears only when more than
            // three pages follow the current one.
            if (this.m_CurrentPage != this.m_PageCount) {
                Write("<li><a href=\"" + rxURL + (this.m_CurrentPage + 1).ToString() + "\" target=\"_self\">下一页</a></li>");
                if (this.m_PageCount > this.m_CurrentPage + 3) {
                    Write("<li><a href=\"" + rxURL + this.m_PageCount + "\" target=\"_self\">尾页</a></li>");
                }
            }
            Write("<li>到</li>");
            // The tooltip sums up the total pages, record count, page size and current page. The
            // text box holds the page number the user types for the jump.
            Write("<li class=\"pagingtextbox\" title=\"共" + this.m_PageCount + "页，" + this.m_RecordCount + "条，每页" + this.m_PageSize + "条，当前第" + this.m_CurrentPage + "页\"><input type=\"text\" size=\"3\" /></li>");
            Write("<li>页</li>");
            // The confirm anchor passes itself and PageCount to the page-side function
            // paging_click.
            Write("<li><a href=\"javascript:;\" onclick=\"paging_click(this," + this.m_PageCount + ");\">确定</a></li>");
            Write("</ul>");
        }
        /// <summary>
        /// 取得网页导航条
        /// </summary>
        /// <param name="pgURL">URL地址</param>
        public string GetPagingBar(string pgURL) {
            // Same URL handling and window logic as ShowPagingBar, but the markup is built line by
            // line and returned. It returns null where that method writes nothing.
            if (this.PageSize > m_RecordCount) return null; else {
                if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
                pgURL = Regex.Replace(pgURL, @"(pg=\d+)|(Default\.aspx)", "", RegexOptions.IgnoreCase);
                string rxURL;
                if (pgURL.EndsWith("?") || pgURL.EndsWith("&")) {
                    rxURL = pgURL + "pg=";
                } else {
                    if (Regex.IsMatch(pgURL, @"\?")) {
                        rxURL = pgURL + "&pg=";
                    } else {
                        rxURL = "?pg=";
                    }
                }
                rxURL = HttpUtility.HtmlAttributeEncode(rxURL);
                StringBuilder s = new StringBuilder();
                s.AppendLine("<ul class=\"pagingBar\" id=\"pagingStrip\">");
                if (this.m_CurrentPage > 1) {
                    if (this.m_ListEnd > this.m_PageNumber + 2) {
                        s.AppendLine("<li><a href=\"" + rxURL + "1\" target=\"_self\">首页</a></li>");
                    }
                    s.AppendLine("<li><a href=\"" + rxURL + (this.m_CurrentPage - 1).ToString() + "\" target=\"_self\">上一页</a></li>");
                }
                for (int i = this.m_ListBegin; i < this.m_ListEnd; i++) {
                    if (i != this.m_CurrentPage) { /* 前{this.m_PageNumber-1}页链接 */
                        s.AppendLine("<li><a href=\"" + rxURL + i + "\" target=\"_self\">" + i + "</a></li>");
                    } else {
                        s.AppendLine("<li class=\"currentPage\">" + i.ToString() + "</li>");
                    }
                }
                if (this.m_CurrentPage != this.m_PageCount) {
                    s.AppendLine("<li><a href=\"" + rxURL + (this.m_CurrentPage + 1).ToString() + "\" target=\"_self\">下一页</a></li>");
                    if (this.m_PageCount > this.m_CurrentPage + 3) {
                        s.AppendLine("<li><a href=\"" + rxURL + this.m_PageCount + "\" target=\"_self\">尾页</a></li>");
                    }
                }
                s.AppendLine("<li>到</li>");
                s.AppendLine("<li class=\"pagingtextbox\" title=\"共" + this.m_PageCount + "页，" + this.m_RecordCount + "条，每页" + this.m_PageSize + "条，当前第" + this.m_CurrentPage + "页\"><input type=\"text\" size=\"3\" /></li>");
                s.AppendLine("<li>页</li>");
                s.AppendLine("<li><a href=\"javascript:;\" onclick=\"paging_click(this," + this.m_PageCount + ");\">确定</a></li>");
                s.AppendLine("</ul>");
                return s.ToString();
            }
        }
        /// <summary>
        /// 取得网页导航条
        /// </summary>
        /// <param name="pgURL">URL地址</param>
        public string GetNormalPagingBar(string pgURL) {
            // A simpler variant: links inside a div, the current page as bare text, and no jump
            // box.
            if (this.PageSize > m_RecordCount) return null; else {
                if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
                pgURL = Regex.Replace(pgURL, @"(pg=\d+)|(Default\.aspx)", "", RegexOptions.IgnoreCase);
                string rxURL;
                if (pgURL.EndsWith("?") || pgURL.EndsWith("&")) {
                    rxURL = pgURL + "pg=";
                } else {
                    if (Regex.IsMatch(pgURL, @"\?")) {
                        rxURL = pgURL + "&pg=";
                    } else {
                        rxURL = "?pg=";
                    }
                }
                rxURL = HttpUtility.HtmlAttributeEncode(rxURL);
                StringBuilder sb = new StringBuilder();
                // "[@tip]" is a placeholder that is swapped for the summary text once the markup
                // is complete.
                sb.AppendLine("<div id=\"pagingStrip\" title=\"[@tip]\">");
                if (this.m_CurrentPage > 1) {
                    if (this.m_ListEnd > this.m_PageNumber + 2) {
                        sb.AppendLine("<a href=\"" + rxURL + "1\" target=\"_self\">首页</a> ");
                    }
                    sb.AppendLine("<a href=\"" + rxURL + (this.m_CurrentPage - 1).ToString() + "\" target=\"_self\">上一页</a> ");
                }
                for (int i = this.m_ListBegin; i < this.m_ListEnd; i++) {
                    if (i != this.m_CurrentPage) { /* 前{this.m_PageNumber-1}页链接 */
                        sb.AppendLine("<a href=\"" + rxURL + i + "\" target=\"_self\">" + i + "</a> ");
                    } else {
                        sb.AppendLine(" " + i.ToString() + " ");
                    }
                }
                if (this.m_CurrentPage != this.m_PageCount) {
                    sb.AppendLine("<a href=\"" + rxURL + (this.m_CurrentPage + 1).ToString() + "\" target=\"_self\">下一页</a> ");
                    if (this.m_PageCount > this.m_CurrentPage + 3) {
                        sb.AppendLine("<a href=\"" + rxURL + this.m_PageCount + "\" target=\"_self\">尾页</a> ");
                    }
                }
                sb.Append("</div>");
                string r = sb.ToString();
                string tipReplaceStr = "[@tip]";
                // Replaces every occurrence of the placeholder. Only the div title contains it.
                return r.Replace(tipReplaceStr, "共" + this.m_PageCount + "页，" + this.m_RecordCount + "条，每页" + this.m_PageSize + "条，当前第" + this.m_CurrentPage + "页");
            }
        }
        /// <summary>
        /// Sends markup straight to the current response, so it appears in call order at the point
        /// where ShowPagingBar is invoked.
        /// </summary>
        private void Write(string s) {
            HttpContext.Current.Response.Write(s);
        }
    }
}
