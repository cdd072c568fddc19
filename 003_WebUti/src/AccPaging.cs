/*
 * Builds paged SELECT statements for an OLE DB database and renders the matching page-number bar
 * as HTML. The constructor reads the requested page from the "pg" query-string value. Callers then
 * set the table, fields, filter, sort and page size through the write-only properties and call
 * GetDataSet or GetDataReader. Either call first counts the matching rows, then fills the shared
 * page state (PageCount, a clamped CurrentPage, ListBegin/ListEnd, RecordBegin/RecordEnd) before
 * choosing a query form. ShowPagingBar and GetPagingBar only read that state, so they must run
 * after a data call; before one, RecordCount is zero and both return without output.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.OleDb;

namespace WebUti
{
    public class AccPaging
    {
        #region  私有字段

        private string m_TbName;
        private string m_Fields;
        private string m_Where;
        private string m_Column;
        /// <summary>
        /// Rows per page; used in the page-count division and in every TOP clause.
        /// </summary>
        private int m_PageSize = 10;

        /// <summary>
        /// Ceiling of RecordCount / PageSize, filled by the data calls; for example, 23 rows at 10
        /// per page give 3.
        /// </summary>
        private int m_PageCount = 0;

        private int m_RecordCount = 0;
        private int m_CurrentPage = 1;
        /// <summary>
        /// How many page links the bar window spans around the current page.
        /// </summary>
        private int m_PageNumber = 10;
        /// <summary>
        /// First page number shown in the bar; inclusive.
        /// </summary>
        private int m_ListBegin = 0;

        /// <summary>
        /// Exclusive upper bound for the bar's link loop, so it is at most PageCount + 1.
        /// </summary>
        private int m_ListEnd = 0;
        /// <summary>
        /// Zero-based position of the first row on the current page.
        /// </summary>
        private int m_RecordBegin = 0;
        /// <summary>
        /// One past the last row on the current page; on the last page it equals RecordCount.
        /// </summary>
        private int m_RecordEnd = 0;
        /// <summary>
        /// Appended after Column in every ORDER BY as the final sort key, and used to skip the rows
        /// of earlier pages.
        /// </summary>
        private string m_PrimaryKey = "id";

        /// <summary>
        /// False (the default) sorts descending.
        /// </summary>
        private bool m_Ascending = false;
        #endregion

        #region 公共属性
        /// <summary>
        /// 每次显示记录数
        /// </summary>
        public int PageSize
        {
            set
            {
                // Zero or negative sizes become 1, which keeps the page size positive for the
                // division and the TOP clauses.
                if (value < 1) value = 1;
                m_PageSize = value;
            }
            get
            {
                return m_PageSize;
            }
        }


        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            set
            {
                m_PageCount = value;
            }
            get
            {
                return m_PageCount;
            }
        }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int RecordCount
        {
            set
            {
                m_RecordCount = value;
            }
            get
            {
                return m_RecordCount;
            }
        }


        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            set
            {
                // No range check here; the data calls lower a value above PageCount to the last
                // page.
                m_CurrentPage = value;
            }
            get
            {
                return m_CurrentPage;
            }

        }

        /// <summary>
        /// 页码数
        /// </summary>
        public int PageNumber
        {
            set
            {
                // Values below 5 are raised to 5. There is no getter, so the bar methods read the
                // field directly.
                if (value < 5)
                {
                    value = 5;
                }
                m_PageNumber = value;
            }
        }

        /// <summary>
        /// 页码起始位置
        /// </summary>
        public int ListBegin
        {
            get
            {
                return m_ListBegin;
            }
        }

        /// <summary>
        /// 页码结束位置
        /// </summary>
        public int ListEnd
        {
            get
            {
                return m_ListEnd;
            }
        }

        /// <summary>
        /// 记录查询起始位置
        /// </summary>
        public int RecordBegin
        {
            get
            {
                return m_RecordBegin;
            }
        }

        /// <summary>
        /// 记录查询结束位置
        /// </summary>
        public int RecordEnd
        {
            get
            {
                return m_RecordEnd;
            }
        }

        /// <summary>
        /// 数据表名称
        /// </summary>
        public string TbName
        {
            set
            {
                m_TbName = value;
            }
        }

        /// <summary>
        /// 要查找字段
        /// </summary>
        public string Fields
        {
            set
            {
                m_Fields = value;
            }
        }
        //如果你的表没有以id为主键的列则指明主键是什么
        public string PrimaryKey { set { m_PrimaryKey = value; } }

        /// <summary>
        /// 记录查找条件
        /// </summary>
        public string Where
        {
            set
            {
                m_Where = value;
            }
        }

        /// <summary>
        /// 支持多个表联合查时，为了排序的设置。如age desc , id desc 注意不要参杂空格
        /// </summary>
        public string Column
        {
            set
            {
                // The data calls rewrite this value so that it ends with a sort direction and a
                // comma. After the first call it already ends with a comma and is left as it is.
                m_Column = value;
            }
        }

        /// <summary>
        /// 对于设置了Column的排序是升序还是降序。
        /// True	为升序
        /// False	为降序
        /// </summary>
        public bool Ascending
        {
            set
            {
                m_Ascending = value;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only digits with no leading zero, such as "3" or "12", are taken as the page. A missing
        /// or other value leaves page 1. This needs an active HTTP request because it reads
        /// Current.
        /// </summary>
        public AccPaging()
        {
            string tmpCurrent = Current.Request.QueryString["pg"];
            if (!string.IsNullOrEmpty(tmpCurrent))
            {
                string ts = tmpCurrent.Trim();
                if (Regex.IsMatch(ts, @"^[1-9](\d+)?$"))
                {
                    m_CurrentPage = int.Parse(ts);
                }
            }
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 获取查询数据集
        /// </summary>
        /// <returns>DataSet对象</returns>
        public DataSet GetDataSet()
        {
            string prewhere = null;
            string whereTotal = null;
            // A filter longer than two characters is wrapped in parentheses. prewhere ends in AND
            // so that a key condition can follow it, and whereTotal is the filter alone. For
            // example, Where "a=1" gives prewhere " WHERE (a=1) AND " and whereTotal " WHERE (a=1)
            // ". With no filter, prewhere is " WHERE " and whereTotal is a single space.
            if (m_Where != null && m_Where.Length > 2)
            {
                prewhere = " WHERE (" + m_Where + ") AND ";
                whereTotal = " WHERE (" + m_Where + ") ";
            }
            else
            {
                prewhere = " WHERE ";
                whereTotal = " ";
            }
            // Makes Column end in a comma so the primary key can be appended. "age" becomes "age
            // DESC," when descending and "age ," when ascending, because a null concatenates as
            // empty. "age desc" only gains the comma.
            if (!string.IsNullOrEmpty(m_Column))
            {
                if (!m_Column.EndsWith(","))
                {
                    if (!m_Column.ToUpper().EndsWith("DESC"))
                    {
                        m_Column = m_Column + " " + (m_Ascending ? null : "DESC") + ",";
                    }
                    else m_Column += ",";
                }
            }
            // The count uses the filter alone; its result decides whether any page query runs.
            string sql = "SELECT COUNT(*) FROM " + m_TbName + whereTotal;
            m_RecordCount = AccDatabase.GetRecordCount(sql);

            // With no matching rows, the method returns null and leaves the page fields from
            // before, except RecordCount, which is now zero.
            if (RecordCount > 0)
            {
                m_PageCount = (int)Math.Ceiling((double)m_RecordCount / (double)m_PageSize);
                // The existing comment explains this; an old link to page 9 of a table that now
                // has 3 pages shows page 3.
                if (m_CurrentPage > m_PageCount) m_CurrentPage = m_PageCount; // 页码超出总页数 (旧链接) 时取最后一页
                // Centres the link window on the current page. With CurrentPage 7 and PageNumber
                // 10, the range is [2, 12), so links 2..11 are shown. With PageNumber 5, it is [4,
                // 9).
                m_ListBegin = m_CurrentPage - (int)Math.Ceiling(m_PageNumber / 2.0);
                m_ListEnd = m_CurrentPage + m_PageNumber / 2;
                // Near the start the window is cut at page 1, and near the end at PageCount. With
                // PageCount 9, the range [2, 12) becomes [2, 10).
                if (m_ListBegin < 1) m_ListBegin = 1;
                if (m_ListEnd > m_PageCount) m_ListEnd = m_PageCount + 1;
                // Page 3 at 10 per page with 23 rows gives RecordBegin 20 and RecordEnd 30, which
                // the last-page check then lowers to 23.
                m_RecordBegin = (m_CurrentPage - 1) * m_PageSize;
                m_RecordEnd = m_RecordBegin + m_PageSize;
                if (m_CurrentPage == m_PageCount)
                {
                    m_RecordEnd = m_RecordCount;
                }
                // The first page needs no skipping: TOP PageSize in Column-then-key order, with
                // DESC appended to the key when descending.
                if (m_CurrentPage == 1)
                {
                    sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " " + ((m_Ascending) ? "" : "DESC");
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_Column))
                    {
                        // 按 Column 排序时主键的大小不随次序：取同一次序下前几页以外的记录
                        string order = " ORDER BY " + m_Column + m_PrimaryKey + (m_Ascending ? " ASC" : " DESC");
                        // For page 3 at 10 per page, this takes TOP 10 rows whose key is NOT IN
                        // the keys of the first 20 rows in the same order.
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + " NOT IN (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + order + ")" + order;
                    }
                    else if (m_Ascending)
                    {
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + ">(select max(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " ASC) t ) ORDER BY " + m_Column + m_PrimaryKey + " ASC";
                    }
                    else
                    {
                        // Descending mirror of the branch above: the page takes keys below the
                        // smallest key among the earlier pages' rows.
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + "<(select min(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " DESC) t ) ORDER BY " + m_Column + m_PrimaryKey + " DESC";
                    }
                }
                return AccDatabase.GetDataSet(sql);
            }
            else return null;
        }


        /// <summary>
        /// 获取查询数据集
        /// </summary>
        /// <returns>DataReader对象</returns>		
        public OleDbDataReader GetDataReader()
        {
            // Same steps and page state as GetDataSet; only the final call differs. Any change to
            // the query building must be made in both methods.
            string prewhere = null;
            string whereTotal = null;
            if (m_Where != null && m_Where.Length > 2)
            {
                prewhere = " WHERE (" + m_Where + ") AND ";
                whereTotal = " WHERE (" + m_Where + ") ";
            }
            else
            {
                prewhere = " WHERE ";
                whereTotal = " ";
            }
            // Same test as string.IsNullOrEmpty in GetDataSet.
            if (m_Column != null && m_Column.Length > 0)
            {
                if (!m_Column.EndsWith(","))
                {
                    if (!m_Column.ToUpper().EndsWith("DESC"))
                    {
                        m_Column = m_Column + " " + (m_Ascending ? null : "DESC") + ",";
                    }
                    else m_Column += ",";
                }
            }
            string sql = "SELECT COUNT(*) FROM " + m_TbName + whereTotal;
            m_RecordCount = AccDatabase.GetRecordCount(sql);
            if (RecordCount > 0)
            {
                m_PageCount = (int)Math.Ceiling((double)m_RecordCount / (double)m_PageSize);
                if (m_CurrentPage > m_PageCount) m_CurrentPage = m_PageCount; // 页码超出总页数 (旧链接) 时取最后一页
                m_ListBegin = m_CurrentPage - (int)Math.Ceiling(m_PageNumber / 2.0);
                m_ListEnd = m_CurrentPage + m_PageNumber / 2;
                if (m_ListBegin < 1) m_ListBegin = 1;
                if (m_ListEnd > m_PageCount) m_ListEnd = m_PageCount + 1;
                m_RecordBegin = (m_CurrentPage - 1) * m_PageSize;
                m_RecordEnd = m_RecordBegin + m_PageSize;
                if (m_CurrentPage == m_PageCount)
                {
                    m_RecordEnd = m_RecordCount;
                }
                if (m_CurrentPage == 1)
                {
                    sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " " + ((m_Ascending) ? "" : "DESC");
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_Column))
                    {
                        // 按 Column 排序时主键的大小不随次序：取同一次序下前几页以外的记录 (同 GetDataSet)
                        string order = " ORDER BY " + m_Column + m_PrimaryKey + (m_Ascending ? " ASC" : " DESC");
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + " NOT IN (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + order + ")" + order;
                    }
                    else if (m_Ascending)
                    {
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + ">(select max(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " ASC) t ) ORDER BY " + m_Column + m_PrimaryKey + " ASC";
                    }
                    else
                    {
                        sql = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + prewhere + " " + m_PrimaryKey + "<(select min(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + whereTotal + " ORDER BY " + m_Column + m_PrimaryKey + " DESC) t ) ORDER BY " + m_Column + m_PrimaryKey + " DESC";
                    }
                }
                // The reader is returned from AccDatabase.GetDataReader unchanged.
                return AccDatabase.GetDataReader(sql);
            }
            else return null;
        }
        #endregion

        #region 页码显示方法
        /// <summary>
        /// 显示分页页码带URL参数构造函数
        /// </summary>
        public void ShowPagingBar(string url)
        {
            // No bar when all rows fit on one page, for example 8 rows at 10 per page, or when no
            // data call has run and RecordCount is still zero.
            if (PageSize > m_RecordCount) return;
            // A URL without "?" is replaced by "?pg=", making links relative to the current page.
            // "list.aspx?c=2" becomes "list.aspx?c=2&pg=".
            if (string.IsNullOrEmpty(url) || url.IndexOf("?") == -1)
            {
                url = "?pg=";
            }
            else
            {
                url += "&pg=";
            }
            // Output goes straight to the response through Write, in order; nothing is returned.
            Write("<div id=\"pagingStrip\">");
            if (m_CurrentPage > 1)
            {
                // The first-page link appears only once the window has moved well past the start.
                // With PageNumber 10 at page 8, ListEnd 13 exceeds 12.
                if (m_ListEnd > m_PageNumber + 2)
                {
                    Write("<a href=\"" + url + 1 + "\" target=\"_self\">首页</a>&nbsp;");
                }
                Write("&nbsp;<a href=\"" + url + (m_CurrentPage - 1) + "\" target=\"_self\">上一页</a>&nbsp;");

            }
            // Walks the range [ListBegin, ListEnd). The current page is plain text and the others
            // are bracketed links.
            for (int i = m_ListBegin; i < m_ListEnd; i++)
            {
                if (i != m_CurrentPage)
                {
                    Write("&nbsp;<a href=\"" + url + i + "\" target=\"_self\">[" + i + "]</a>&nbsp;");
                }
                else Write("&nbsp;" + i.ToString() + "&nbsp;");
            }
            // No "next" link on the last page. The last-page link appears only when more than
            // three pages remain after the current one.
            if (m_CurrentPage != m_PageCount)
            {
                Write("&nbsp;<a href=\"" + url + (m_CurrentPage + 1) + "\" target=\"_self\">下一页</a>&nbsp;");

                if (m_PageCount > m_CurrentPage + 3)
                {
                    Write("&nbsp;<a href=\"" + url + m_PageCount + "\" target=\"_self\">尾页(" + m_PageNumber + ")</a>");
                }

            }
            Write("</div>");
        }

        public string GetPagingBar(string pgURL)
        {
            // Returns null under the same one-page or no-data condition as ShowPagingBar.
            if (PageSize > m_RecordCount) return null;
            else
            {
                // With no URL given, it builds from the URL of the current request.
                if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
                // Removes any old "pg=N" and "Default.aspx", ignoring case, so the new page number
                // is not duplicated. "/list.aspx?c=1&pg=4" becomes "/list.aspx?c=1&", which then
                // gains "pg=".
                pgURL = Regex.Replace(pgURL, @"(pg=\d+)|(Default\.aspx)", "", RegexOptions.IgnoreCase);
                string url;
                if (pgURL.EndsWith("?") || pgURL.EndsWith("&"))
                {
                    url = pgURL + "pg=";
                }
                else
                {
                    // A query string that does not end in "?" or "&" gets "&pg=". A URL with no
                    // "?" becomes "?pg=", dropping its path.
                    if (Regex.IsMatch(pgURL, @"\?"))
                    {
                        url = pgURL + "&pg=";
                    }
                    else
                    {
                        url = "?pg=";
                    }
                }
                // Encodes the prefix for use inside the quoted href, so "&" becomes "&amp;".
                url = HttpUtility.HtmlAttributeEncode(url);

                StringBuilder backResult = new StringBuilder();
                backResult.Append("<div id=\"pagingStrip\">");
                // Unlike ShowPagingBar, the first, previous, next and last links appear whenever
                // they apply, with no window test.
                if (m_CurrentPage > 1)
                {
                    backResult.Append("<a href=\"" + url + 1 + "\" target=\"_self\">首页</a>&nbsp;");
                    backResult.Append("&nbsp;<a href=\"" + url + (m_CurrentPage - 1) + "\" target=\"_self\">上一页</a>&nbsp;");
                }
                for (int i = m_ListBegin; i < m_ListEnd; i++)
                {
                    if (i != m_CurrentPage)
                    {
                        backResult.Append("&nbsp;<a href=\"" + url + i + "\" target=\"_self\">[" + i + "]</a>&nbsp;");
                    }
                    else backResult.Append("&nbsp;" + i.ToString() + "&nbsp;");
                }
                if (m_CurrentPage != m_PageCount)
                {
                    backResult.Append("&nbsp;<a href=\"" + url + (m_CurrentPage + 1) + "\" target=\"_self\">下一页</a>&nbsp;");
                    backResult.Append("&nbsp;<a href=\"" + url + m_PageCount + "\" target=\"_self\">尾页</a>");

                }
                // Appends a summary of total rows, total pages, page size and current page after
                // the links.
                backResult.Append("&nbsp;<span>共[" + m_RecordCount + "]条数据，合计[" + m_PageCount + "]页，每页显示[" + m_PageSize + "]条，当前第[" + m_CurrentPage + "]页</span>");
                backResult.Append("</div>");
                return backResult.ToString();
            }
        }
        #endregion

        #region 输出
        /// <summary>
        /// Needs a live HttpContext; ShowPagingBar depends on it for all output.
        /// </summary>
        private void Write(string s)
        {
            HttpContext.Current.Response.Write(s);
        }
        #endregion

        #region 应用程序上下文

        /// <summary>获取当前的 System.Web.HttpContext 对象。</summary>
        /// <returns>传进方法的 System.Web.HttpContext 创建的对象。</returns>
        public static HttpContext Current
        {
            // Static shortcut used by the constructor to read the query string.
            get
            {
                return HttpContext.Current;
            }
        }
        #endregion AppContext
    }
}
