/*
 * Builds and runs a paged query against an Access database file, then renders the page-navigation
 * bar as HTML. The constructor takes the requested page from the "pg" query-string value of the
 * current HTTP request. The caller then sets the table, fields, key, filter and sort column, and
 * calls GetDataSet. GetDataSet counts the matching rows, clamps the current page, works out the
 * navigation and record ranges, and fetches one page with TOP plus a max/min key subquery.
 * GetPagingBar reads the counts and ranges that GetDataSet stores, so it only gives a meaningful
 * bar after GetDataSet has run.
 */
using System.Web;
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using WebUti;

namespace NorlaVia.Tools.BankQuery
{
    /// <summary>
    /// 分页对象
    /// </summary>
    public class AccPaging
    {
        /// <summary>
        /// The default is 10. The PageSize setter raises values below 1 to 1, so the page-count
        /// division in GetDataSet never divides by zero.
        /// </summary>
        private int m_PageSize = 10;
        private int m_PageCount = 0;
        private int m_RecordCount = 0;
        private int m_CurrentPage = 1;
        private int m_PageNumber = 10;
        /// <summary>
        /// ListBegin and ListEnd bound the page numbers in the bar as a half-open range: ListEnd
        /// itself is not drawn. RecordBegin and RecordEnd are the zero-based record range of the
        /// current page.
        /// </summary>
        private int m_ListBegin = 0;
        private int m_ListEnd = 0;
        private int m_RecordBegin = 0;
        private int m_RecordEnd = 0;
        private string m_TbName;
        private string m_Fields;
        /// <summary>
        /// The page query compares this column with the max or min key of the preceding rows. Its
        /// values therefore have to be unique and follow the same order as the sort.
        /// </summary>
        private string m_PrimaryKey = "id";
        private string m_Where;
        private string m_Column;            //排序字段
        private bool m_Ascending = false;   //是否升序
        private string m_DbPath;

        /// <summary>
        /// 每页显示记录数
        /// </summary>
        public int PageSize { get { return m_PageSize; } set { if (value < 1) value = 1; m_PageSize = value; } }

        /// <summary>
        /// 总页面数
        /// </summary>
        public int PageCount { get { return m_PageCount; } set { m_PageCount = value; } }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int RecordCount { get { return m_RecordCount; } set { m_RecordCount = value; } }

        /// <summary>
        /// 当前页面
        /// </summary>
        public int CurrentPage { get { return m_CurrentPage; } set { m_CurrentPage = value; } }

        /// <summary>
        /// 导航页面数
        /// </summary>
        public int PageNumber { set { if (value < 5) { value = 5; } m_PageNumber = value; } }

        /// <summary>
        /// 导航起始页
        /// </summary>
        public int ListBegin { get { return m_ListBegin; } }

        /// <summary>
        /// 导航结束页
        /// </summary>
        public int ListEnd { get { return m_ListEnd; } }

        /// <summary>
        /// 记录起始数
        /// </summary>
        public int RecordBegin { get { return m_RecordBegin; } }

        /// <summary>
        /// 记录终止数
        /// </summary>
        public int RecordEnd { get { return m_RecordEnd; } }

        /// <summary>
        /// 数据表名称
        /// </summary>
        public string TbName { set { m_TbName = value; } }

        /// <summary>
        /// 字段
        /// </summary>
        public string Fields { set { m_Fields = value; } }

        /// <summary>
        /// 主键
        /// </summary>
        public string PrimaryKey { set { m_PrimaryKey = value; } }

        /// <summary>
        /// 过滤条件
        /// </summary>
        public string Where { set { m_Where = value; } }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string Column { set { m_Column = value; } }

        /// <summary>
        /// 正排还是倒排
        /// <remarks>true表示升序，否则为降序</remarks>
        /// </summary>
        public bool Ascending { set { m_Ascending = value; } }

        /// <summary>
        /// The constructor and GetPagingBar read the request through this, so the class needs a
        /// live ASP.NET request.
        /// </summary>
        public static HttpContext Current { get { return HttpContext.Current; } }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dbPath">数据库物理路径</param>
        public AccPaging(string dbPath)
        {
            m_DbPath = dbPath;
            //对当前页进行处理
            string tmp = Current.Request.QueryString["pg"];
            // A missing or empty "pg" leaves the current page at its default of 1.
            if (!string.IsNullOrEmpty(tmp))
            {
                string proStr = tmp.Trim();
                // The pattern accepts only positive integers with no leading zero. "3" and "12"
                // match, while "0", "03", "-1" and "2.5" do not and keep page 1. A matching value
                // too large for int makes int.Parse throw.
                if (Regex.IsMatch(proStr, @"^[1-9](\d+)?$"))//必须是正整数，不能包含小数点
                {
                    m_CurrentPage = int.Parse(proStr);
                }
            }
        }

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <returns>包含当前页数据的数据集</returns>
        public DataSet GetDataSet()
        {
            string EXWHERE = null;
            string WHERE = null;
            // A filter of two characters or fewer counts as no filter at all.
            if (m_Where != null && m_Where.Length > 2)
            {
                // EXWHERE ends in AND so that the key comparison of a later page can be appended.
                // WHERE serves the count query and the inner subquery.
                EXWHERE = " WHERE (" + m_Where + ") AND "; //针对Access的WHERE + AND
                WHERE = " WHERE (" + m_Where + ") "; //正常的WHERE
            }
            else
            {
                // With no filter, EXWHERE is a bare WHERE for the key comparison and WHERE is just
                // a space.
                EXWHERE = " WHERE ";
                WHERE = " ";
            }

            //排序
            if (!string.IsNullOrEmpty(m_Column))
            {
                // Leaves the sort column ending in a comma so the primary key can follow it in
                // ORDER BY. For example, "price" with Ascending false becomes "price DESC,", and
                // "price DESC" becomes "price DESC,". A value that already ends in a comma is left
                // alone, so repeated calls do not append twice.
                if (!m_Column.EndsWith(","))
                {
                    if (!m_Column.ToUpper().EndsWith("DESC"))
                    {
                        m_Column = m_Column + " " + (m_Ascending ? "" : "DESC") + ",";
                    }
                    else m_Column = m_Column + ",";
                }
            }

            string cmdTxt_Count = "SELECT COUNT(*) FROM " + m_TbName + WHERE;
            m_RecordCount = WebUti.AccDatabase.GetRecordCount(cmdTxt_Count, m_DbPath);
            if (RecordCount > 0)
            {
                // For example, 23 records with a page size of 10 give Ceiling(2.3) = 3 pages.
                m_PageCount = (int)Math.Ceiling((double)m_RecordCount / (double)m_PageSize);
                if (m_CurrentPage > m_PageCount) m_CurrentPage = m_PageCount; // 页码超出总页数 (旧链接) 时取最后一页
                // With PageNumber 5 and current page 7 of 20, begin = 7 - 3 = 4 and end = 7 + 2 =
                // 9, so the bar shows pages 4 to 8. On page 19 of 20, end 21 is over the page
                // count and is set to 21, so pages 16 to 20 are shown.
                m_ListBegin = m_CurrentPage - (int)Math.Ceiling(m_PageNumber / 2.0);
                m_ListEnd = m_CurrentPage + m_PageNumber / 2;
                if (m_ListBegin < 1) m_ListBegin = 1;
                if (m_ListEnd > m_PageCount) m_ListEnd = m_PageCount + 1;
                // Page 3 with a page size of 10 gives records 20 to 30. On the last page the end
                // becomes the record count instead, for example 23.
                m_RecordBegin = (m_CurrentPage - 1) * m_PageSize;
                m_RecordEnd = m_RecordBegin + m_PageSize;
                if (m_CurrentPage == m_PageCount)
                {
                    m_RecordEnd = m_RecordCount;//只有最后一页显示记录数不该简单处理
                }

                // The first page needs no skipping, so TOP with the filter and order is enough.
                if (m_CurrentPage == 1)
                {
                    //第一页数据
                    cmdTxt_Count = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + WHERE + " ORDER BY " + m_Column + m_PrimaryKey + " " + (m_Ascending ? "" : "DESC");
                }
                else
                {
                    // For ascending order, later pages take keys greater than the largest key
                    // among the first (page-1)*size rows. For page 3 with size 10, the inner query
                    // takes the TOP 20 keys, and the outer query returns the next 10 keys above
                    // their max.
                    if (m_Ascending)
                    {
                        cmdTxt_Count = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + EXWHERE + " " + m_PrimaryKey
                            + ">(select max(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + WHERE + " ORDER BY " + m_Column + m_PrimaryKey + " ASC) t ) ORDER BY " + m_Column + m_PrimaryKey + " ASC";
                    }
                    else
                    {
                        // For descending order the same skip uses keys below the smallest key of
                        // the preceding rows.
                        cmdTxt_Count = "SELECT TOP " + m_PageSize + " " + m_Fields + " FROM " + m_TbName + EXWHERE + " " + m_PrimaryKey
                            + "<(select min(" + m_PrimaryKey + ") from (SELECT TOP " + (m_PageSize * (m_CurrentPage - 1)) + " " + m_PrimaryKey + " FROM " + m_TbName + WHERE + " ORDER BY " + m_Column + m_PrimaryKey + " DESC) t ) ORDER BY " + m_Column + m_PrimaryKey + " DESC";
                    }
                }

                //检索，并返回数据集
                return WebUti.AccDatabase.GetDataSet(cmdTxt_Count, m_DbPath);
            }
            else
                return null; //记录数为0
        }

        /// <summary>
        /// 获得当前分页设置造成的分页条
        /// <remarks>针对ASP.NET有效</remarks>
        /// </summary>
        /// <param name="pgURL">查询字符串，为 null 表示系统当前 URL</param>
        /// <returns>分页条 HTML</returns>
        public string GetPagingBar(string pgURL)
        {
            // Returns null when every record fits on one page with room to spare. When the record
            // count equals the page size, a bar with a single page is still produced.
            if (PageSize > m_RecordCount) return null;
            if (string.IsNullOrEmpty(pgURL)) pgURL = HttpContext.Current.Request.Url.ToString();
            // Strips any existing pg=N so links do not carry two page values. For example,
            // "list.aspx?a=1&pg=3" becomes "list.aspx?a=1&", which then gets "pg=" appended
            // directly.
            pgURL = Regex.Replace(pgURL, @"(pg=\d+)", "", RegexOptions.IgnoreCase);
            string url;

            if (pgURL.EndsWith("?") || pgURL.EndsWith("&"))
            {
                url = pgURL + "pg=";
            }
            else
            {
                if (Regex.IsMatch(pgURL, @"\?"))
                {
                    url = pgURL + "&pg=";
                }
                else
                {
                    // A URL with no '?' is replaced by the relative "?pg=", so the links point at
                    // the current page with only the page parameter.
                    url = "?pg=";
                }
            }

            // The base URL goes into href attributes, so it is attribute-encoded. For example, &
            // becomes &amp;.
            url = HttpUtility.HtmlAttributeEncode(url);

            StringBuilder str = new StringBuilder();
            str.Append("<div id=\"pagingStrip\">");

            // The first-page and previous-page links appear only beyond page 1.
            if (m_CurrentPage > 1)
            {
                str.Append(@"<a id=""first"" href=""" + url + @"1"" target=""_self"">首页</a>" + "&nbsp;");
                str.Append(@"&nbsp;<a id=""prov"" href=""" + url + (m_CurrentPage - 1) + @""" target=""_self"">上一页</a>&nbsp;");
            }
            // The loop runs over the half-open range [ListBegin, ListEnd). The current page is
            // written as plain text, not as a link.
            for (int i = m_ListBegin; i < m_ListEnd; i++)
            {
                if (i != m_CurrentPage)
                    str.Append(@"&nbsp;<a href=""" + url + i + @""" target=""_self"">[" + i + @"]</a>&nbsp;");
                else
                    str.Append("&nbsp;" + i.ToString() + "&nbsp;");
            }
            if (m_CurrentPage != m_PageCount)
            {
                str.Append(@"&nbsp;<a id=""next"" href=""" + url + (m_CurrentPage + 1) + @""" target=""_self"">下一页</a>&nbsp;");
                // The last-page link needs more than three pages after the current one. Page 2 of
                // 6 shows it, while page 3 of 6 does not.
                if (m_PageCount > m_CurrentPage + 3)
                {
                    str.Append(@"&nbsp;<a id=""last"" href=""" + url + m_PageCount + @""" target=""_self"">尾页</a>");
                }
            }

            str.Append(@"<span id=""pageInfo"" ");
            // The tooltip carries the full totals, and the visible text shows only the current
            // page and the page count.
            str.Append(@"title=""共[" + m_RecordCount + @"]条数据，合计[" + m_PageCount + @"]页，每页显示[" + m_PageSize + @"]条，当前第[" + m_CurrentPage + @"]页"">");
            str.Append(@"第" + m_CurrentPage + @"页/共" + PageCount + @"页</span>");

            str.Append("</div>");

            return str.ToString();
        }
    }
}
