/*
 * Pages query results for an ASP.NET page and renders page-number navigation for them. The
 * constructor reads the requested page from the "pg" request value. The caller then sets the
 * table, fields, ordering and filter and calls GetDataRows, which runs the sp_Pagination stored
 * procedure. GetDataRows stores the record count, page count, visible page-number window and
 * record offsets in instance fields. ShowPagingBar, GetPagingBar and GetNormalPagingBar read those
 * fields, so they give meaningful output only after GetDataRows has run; each builds a link base
 * from a URL and emits markup, either writing it to the response or returning it.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;

namespace WebUti
{
    public class SQLPagination
    {
        private bool m_IsViewSqlQuery = false;

        public bool IsViewSqlQuery
        {
            set { m_IsViewSqlQuery = value; }
        }

        /// <summary>
        /// 每页数量，默认20
        /// </summary>
        private int m_PageSize = 20;
        /// <summary>
        /// 每页数量，默认20
        /// </summary>
        public int PageSize
        {
            get { return m_PageSize; }
            set
            {
                // Values below 1 become 1, which keeps m_PageSize positive; GetDataRows divides by
                // it and takes a remainder with it.
                if (value < 1) value = 1;
                m_PageSize = value;
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        private int m_PageCount = 0;
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get { return m_PageCount; }
            set { m_PageCount = value; }
        }

        /// <summary>
        /// 记录总条数
        /// </summary>
        private int m_RecordCount = 0;
        /// <summary>
        /// 记录总条数
        /// </summary>
        public int RecordCount
        {
            get { return m_RecordCount; }
            set { m_RecordCount = value; }
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        private int m_CurrentPage = 1;
        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentPage
        {
            get { return m_CurrentPage; }
            set
            {
                // No range check here: only the constructor raises values below 1, and GetDataRows
                // lowers a page past the end to the last page.
                m_CurrentPage = value;
            }
        }

        /// <summary>
        /// 分页条最多显示的页码数量
        /// </summary>
        private int m_PageNumber = 10;
        /// <summary>
        /// 分页条最多显示的页码数量
        /// </summary>
        public int PageNumber
        {
            set
            {
                // Windows smaller than five pages are raised to five. For 5, GetDataRows sets the
                // window to show three pages before the current page through one page after it,
                // five numbers in all.
                if (value < 5)
                {
                    value = 5;
                }
                m_PageNumber = value;
            }
        }

        /// <summary>
        /// 列表起始索引
        /// </summary>
        private int m_ListBegin = 0;
        /// <summary>
        /// 列表起始索引
        /// </summary>
        public int ListBegin
        {
            // First page number shown in the bar, set by GetDataRows and never below 1.
            get { return m_ListBegin; }
        }

        /// <summary>
        /// 列表结束索引
        /// </summary>
        private int m_ListEnd = 0;
        /// <summary>
        /// 列表结束索引
        /// </summary>
        public int ListEnd
        {
            // Exclusive upper bound of the page numbers shown, because the bar loops while i is
            // below it; GetDataRows lowers it to PageCount + 1 when it would pass the last page.
            get { return m_ListEnd; }
        }

        /// <summary>
        /// 结果集起始索引
        /// </summary>
        private int m_RecordBegin = 0;
        /// <summary>
        /// 结果集起始索引
        /// </summary>
        public int RecordBegin
        {
            // Zero-based offset of the first record on the current page.
            get { return m_RecordBegin; }
        }

        /// <summary>
        /// 结果集结束索引
        /// </summary>
        private int m_RecordEnd = 0;

        /// <summary>
        /// 结果集结束索引
        /// </summary>
        public int RecordEnd
        {
            // Offset just past the last record on the current page; on the last page it equals
            // RecordCount.
            get { return m_RecordEnd; }
        }

        /// <summary>
        /// 表名
        /// </summary>
        private string m_TbName = null;
        /// <summary>
        /// 表名
        /// </summary>
        public string TbName
        {
            get { return m_TbName; }
            set
            {
                m_TbName = value;
            }
        }

        /// <summary>
        /// 字段名，字段名之间用逗号(,)分隔
        /// </summary>
        private string m_Fields = null;
        /// <summary>
        /// 字段名，字段名之间用逗号(,)分隔
        /// </summary>
        public string Fields
        {
            get { return m_Fields; }
            set { m_Fields = value; }
        }

        /// <summary>
        /// 主键名
        /// </summary>
        private string m_PrimaryKey = "id";

        /// <summary>
        /// 主键名
        /// </summary>
        public string PrimaryKey
        {
            get { return m_PrimaryKey; }
            set { m_PrimaryKey = value; }
        }

        /// <summary>
        /// SQL条件：Where 子句，无需添加 WHERE
        /// </summary>
        private string m_Where = "";

        /// <summary>
        /// SQL条件：Where 子句，无需添加 WHERE
        /// </summary>
        public string Where
        {
            get { return m_Where; }
            set { m_Where = value; }
        }

        /// <summary>
        /// 依据排序的列名，如果不设定，默认为主键
        /// </summary>
        private string m_Column = null;
        /// <summary>
        /// 依据排序的列名，如果不设定，默认为主键
        /// </summary>
        public string Column
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        private bool m_Ascending = false;
        /// <summary>
        /// 排序方式
        /// </summary>
        public bool Ascending
        {
            get { return m_Ascending; }
            set { m_Ascending = value; }
        }

        /// <summary>
        /// 当前环境的 HttpContext 实例。
        /// </summary>
        public static HttpContext Current
        {
            get { return HttpContext.Current; }
        }

        /// <summary>
        /// 初始化 SQLPagination 类的新实例。
        /// </summary>
        public SQLPagination()
        {
            DateTimeUtil.LeaseExpire();
            // The HttpRequest indexer looks through the query string, form, cookies and server
            // variables; if pg is absent, the page stays at 1.
            string pg = HttpContext.Current.Request["pg"];
            if (pg != null)
            {
                pg = pg.Trim();
                if ("" != pg)
                {
                    // Only all-digit values are parsed, so "-2", "3a" or "2.5" leave the page at
                    // 1.
                    if (System.Text.RegularExpressions.Regex.IsMatch(pg, @"^\d+$"))
                    {
                        m_CurrentPage = int.Parse(pg);
                    }
                }
            }
            // A pg of "0" parses to 0 and is raised here to 1.
            if (m_CurrentPage < 1) m_CurrentPage = 1;
        }

        /// <summary>
        /// 执行分页操作，填充目标数据并返回结果集。
        /// 如果 RecordCount 大于 0，则填充 PageCount、ListBegin、ListEnd、RecordBegin、RecordEnd 等目标数据。
        /// </summary>
        public DataRowCollection GetDataRows()
        {
            // The four arrays are parallel: each parameter name lines up with its value, declared
            // size and SQL type. The procedure returns two tables. The first holds the total
            // record count as a single cell, and the second holds the rows of the current page.
            DataTableCollection dtc = SqlDatabase.GetDataTables("sp_Pagination",
                                        new string[] { "tableName", "columnNames", "orderByColumnName", "PageSize", "CurrentPage", "Ascending", "queryCondition" },
                                        new object[] { m_TbName, m_Fields, m_Column, m_PageSize, m_CurrentPage, Ascending, m_Where },
                                        new int[] { 255, 1000, 255, 4, 4, 1, 1500 },
                                        new SqlDbType[] { SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.Int, SqlDbType.Int, SqlDbType.Bit, SqlDbType.VarChar }
                                        );
            // The unboxing cast requires the count to come back as an SQL int.
            m_RecordCount = (int)dtc[0].Rows[0][0];
            if (m_RecordCount > 0)
            {
                // Example: 45 records at 20 per page give ceil(2.25) = 3 pages.
                m_PageCount = (int)Math.Ceiling((double)m_RecordCount / (double)m_PageSize);
                // 页码超出总页数 (如记录删除后的旧链接) 时取最后一页
                if (m_CurrentPage > m_PageCount)
                {
                    // The second call queries the last page, and if the record count is unchanged
                    // it does not recurse again. With no records this block is skipped, and the
                    // page stays as requested.
                    m_CurrentPage = m_PageCount;
                    return GetDataRows();
                }
                // Example: with PageNumber 10 and page 7, ListBegin is 2 and ListEnd is 12, so
                // pages 2 to 11 are shown; with only 8 pages, ListEnd becomes 9 and the bar shows
                // 2 to 8.
                m_ListBegin = m_CurrentPage - (int)Math.Ceiling(m_PageNumber / 2.0d);
                m_ListEnd = m_CurrentPage + m_PageNumber / 2;
                if (m_ListBegin < 1) m_ListBegin = 1;
                if (m_ListEnd > m_PageCount) m_ListEnd = m_PageCount + 1;

                // Example: for 45 records on page 3, RecordBegin is 40 and RecordEnd is 60 before
                // the last-page correction below.
                m_RecordBegin = (m_CurrentPage - 1) * m_PageSize;
                m_RecordEnd = m_RecordBegin + m_PageSize;
                if (m_CurrentPage == m_PageCount)
                {
                    //最后一页，重新计算结束索引
                    int remainder = m_RecordCount % m_PageSize;
                    // 45 % 20 = 5, so RecordEnd becomes 45; a remainder of 0 means the last page
                    // is full.
                    m_RecordEnd = m_RecordBegin + (remainder == 0 ? m_PageSize : remainder);
                }
            }
            // When the record count is 0, the page count, window and offsets keep whatever values
            // they already had.
            return dtc[1].Rows;
        }

        /// <summary>
        /// 输出分页块。
        /// </summary>
        public void ShowPagingBar(string pgURL)
        {
            // Nothing is written when RecordCount is below PageSize. Since this reads RecordCount,
            // GetDataRows must run first.
            if (PageSize > m_RecordCount) return;
            // With no URL given, the current request URL becomes the base.
            if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
            // Strips any pg=number and any Default.aspx, case-insensitively, so links don't carry
            // two pg values. Example: "/list.aspx?type=2&pg=5" becomes "/list.aspx?type=2&".
            pgURL = Regex.Replace(pgURL, "(pg=\\d+)|(Default\\.aspx)", "", RegexOptions.IgnoreCase);
            string href;
            // That example ends with "&", so it becomes "/list.aspx?type=2&pg=". A URL with a
            // query string but no trailing separator gets "&pg=". One with no "?" at all is
            // replaced by the relative "?pg=", which drops its path; the browser resolves that
            // against the current page.
            if (pgURL.EndsWith("?") || pgURL.EndsWith("&"))
            {
                href = pgURL + "pg=";
            }
            else
            {
                if (Regex.IsMatch(pgURL, @"\?"))
                {
                    href = pgURL + "&pg=";
                }
                else
                {
                    href = "?pg=";
                }
            }
            // Encoding turns "&" into "&amp;" so the base is valid inside href attributes; only
            // digits are appended after it.
            href = HttpUtility.HtmlAttributeEncode(href);
            Write("<ul class=\"pagingBar\" id=\"pagingStrip\">");
            if (m_CurrentPage > 1)
            {
                // The first-page link depends on the window end passing PageNumber. Example: with
                // PageNumber 10 and 20 pages, it appears from page 6 on.
                if (m_ListEnd > m_PageNumber)
                {
                    Write("<li><a href=\"" + href + "1\" target=\"_self\">首页</a></li>");
                }
                Write("<li><a href=\"" + href + (m_CurrentPage - 1) + "\" target=\"_self\">上一页</a></li>");
            }
            // Visits ListBegin up to ListEnd - 1; the current page is rendered as plain text with
            // the currentPage class instead of a link.
            for (int i = m_ListBegin; i < m_ListEnd; i++)
            {
                if (i != m_CurrentPage)
                {
                    Write("<li><a href=\"" + href + i + "\" target=\"_self\">" + i + "</a></li>");
                }
                else
                {
                    Write("<li class=\"currentPage\">" + i.ToString() + "</li>");
                }
            }
            // On the last page neither the next-page nor the last-page link is written.
            if (m_CurrentPage != m_PageCount)
            {
                Write("<li><a href=\"" + href + (m_CurrentPage + 1) + "\" target=\"_self\">下一页</a></li>");
                // The last-page link appears only when the last page is more than three pages
                // ahead, e.g. on page 5 of 9 but not on page 6 of 9.
                if (m_PageCount > m_CurrentPage + 3)
                {
                    Write("<li><a href=\"" + href + (m_PageCount) + "\" target=\"_self\">尾页</a></li>");
                }
            }

            Write("<li>到</li>");
            // The title shows the totals. The confirm link below passes itself and the page count
            // to paging_click.
            Write("<li class=\"pagingtextbox\" title=\"共" + m_PageCount + "页，" + m_RecordCount + "条，每页" + m_PageSize + "条，当前第" + m_CurrentPage + "页\"><input type=\"text\" size=\"3\" /></li>");
            Write("<li>页</li>");
            Write("<li><a href=\"javascript:;\" onclick=\"paging_click(this," + m_PageCount + ");\">确定</a></li>");

            Write("</ul>");

        }

        /// <summary>
        /// 获得分页。返回null表示无分页。
        /// </summary>
        public string GetPagingBar(string pgURL)
        {
            // Builds the same markup as ShowPagingBar into a string with line breaks, and returns
            // null where ShowPagingBar writes nothing.
            if (PageSize > m_RecordCount) return null;
            if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
            pgURL = Regex.Replace(pgURL, "(pg=\\d+)|(Default\\.aspx)", "", RegexOptions.IgnoreCase);
            string href;
            if (pgURL.EndsWith("?") || pgURL.EndsWith("&"))
            {
                href = pgURL + "pg=";
            }
            else
            {
                if (Regex.IsMatch(pgURL, @"\?"))
                {
                    href = pgURL + "&pg=";
                }
                else
                {
                    href = "?pg=";
                }
            }
            href = HttpUtility.HtmlAttributeEncode(href);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<ul class=\"pagingBar\" id=\"pagingStrip\">");
            if (m_CurrentPage > 1)
            {
                if (m_ListEnd > m_PageNumber)
                {
                    sb.AppendLine("<li><a href=\"" + href + "1\" target=\"_self\">首页</a></li>");
                }
                sb.AppendLine("<li><a href=\"" + href + (m_CurrentPage - 1) + "\" target=\"_self\">上一页</a></li>");
            }
            for (int i = m_ListBegin; i < m_ListEnd; i++)
            {
                if (i != m_CurrentPage)
                {
                    sb.AppendLine("<li><a href=\"" + href + i + "\" target=\"_self\">" + i + "</a></li>");
                }
                else
                {
                    sb.AppendLine("<li class=\"currentPage\">" + i.ToString() + "</li>");
                }
            }
            if (m_CurrentPage != m_PageCount)
            {
                sb.AppendLine("<li><a href=\"" + href + (m_CurrentPage + 1) + "\" target=\"_self\">下一页</a></li>");
                if (m_PageCount > m_CurrentPage + 3)
                {
                    sb.AppendLine("<li><a href=\"" + href + (m_PageCount) + "\" target=\"_self\">尾页</a></li>");
                }
            }

            sb.AppendLine("<li>到</li>");
            sb.AppendLine("<li class=\"pagingtextbox\" title=\"共" + m_PageCount + "页，" + m_RecordCount + "条，每页" + m_PageSize + "条，当前第" + m_CurrentPage + "页\"><input type=\"text\" size=\"3\" /></li>");
            sb.AppendLine("<li>页</li>");
            sb.AppendLine("<li><a href=\"javascript:;\" onclick=\"paging_click(this," + m_PageCount + ");\">确定</a></li>");

            sb.AppendLine("</ul>");
            return sb.ToString();
        }

        /// <summary>
        /// 获得分页。返回null表示无分页。
        /// </summary>
        public string GetNormalPagingBar(string pgURL)
        {
            if (PageSize > m_RecordCount) return null;
            if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
            pgURL = Regex.Replace(pgURL, "(pg=\\d+)|(Default\\.aspx)", "", RegexOptions.IgnoreCase);
            string href;
            if (pgURL.EndsWith("?") || pgURL.EndsWith("&"))
            {
                href = pgURL + "pg=";
            }
            else
            {
                if (Regex.IsMatch(pgURL, @"\?"))
                {
                    href = pgURL + "&pg=";
                }
                else
                {
                    href = "?pg=";
                }
            }
            href = HttpUtility.HtmlAttributeEncode(href);
            StringBuilder sb = new StringBuilder();
            // The [@tip] placeholder in the title is replaced with the totals once the whole
            // markup is built.
            sb.AppendLine("<div id=\"pagingStrip\" title=\"[@tip]\">");
            if (m_CurrentPage > 1)
            {
                if (m_ListEnd > m_PageNumber)
                {
                    sb.AppendLine("<a href=\"" + href + "1\" target=\"_self\">首页</a> ");
                }
                sb.AppendLine("<a href=\"" + href + (m_CurrentPage - 1) + "\" target=\"_self\">上一页</a> ");
            }
            for (int i = m_ListBegin; i < m_ListEnd; i++)
            {
                if (i != m_CurrentPage)
                {
                    sb.AppendLine("<a href=\"" + href + i + "\" target=\"_self\">" + i + "</a> ");
                }
                else
                {
                    // Unlike the list versions, the current page is bare text with no element or
                    // class around it.
                    sb.AppendLine(" " + i.ToString() + " ");
                }
            }
            // This variant has no jump-to-page box.
            if (m_CurrentPage != m_PageCount)
            {
                sb.AppendLine("<a href=\"" + href + (m_CurrentPage + 1) + "\" target=\"_self\">下一页</a> ");
                if (m_PageCount > m_CurrentPage + 3)
                {
                    sb.AppendLine("<a href=\"" + href + (m_PageCount) + "\" target=\"_self\">尾页</a> ");
                }
            }

            sb.Append("</div>");

            string s = sb.ToString();
            return s.Replace("[@tip]", "共" + m_PageCount + "页，" + m_RecordCount + "条，每页" + m_PageSize + "条，当前第" + m_CurrentPage + "页");
        }

        private void Write(string s)
        {
            // Each fragment from ShowPagingBar goes straight to the current response in call
            // order, so the bar appears wherever the response stands when ShowPagingBar is called.
            HttpContext.Current.Response.Write(s);
        }
    }
}
