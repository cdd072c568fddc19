/*
 * Extends the realty wizard page, keying the record by userid and writing e('column', value) calls
 * to the response in JavaScriptEditData. When there is no stored record, it sends every column of
 * DataTable_Users. Otherwise it sends the columns of DataTable_Main's first row. Three long text
 * columns are kept in fields behind protected properties, and empty contact columns are filled
 * from DataTable_Users.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace NorlaVia.Wizard.Hunting
{
    public class Default : NorlaVia.Wizard.Realty.Default
    {
        #region 前台类访问属性

        /// <summary>
        /// 个人简介
        /// </summary>
        private string m_Introduce;
        /// <summary>
        /// Filled only when a stored record is loaded; otherwise this property and the two below
        /// stay null.
        /// </summary>
        protected string Introduce { get { return this.m_Introduce; } }
        /// <summary>
        /// 教育背景
        /// </summary>
        private string m_EduExperience;
        protected string EduExperience { get { return this.m_EduExperience; } }
        /// <summary>
        /// 工作经验
        /// </summary>
        private string m_WorkExperience;
        protected string WorkExperience { get { return this.m_WorkExperience; } }
        #endregion

        #region 页面事件方法
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Both keys are set before the base Page_Load runs, so they are already in place when
            // it does.
            this.PrimaryKeyName = "userid";
            this.PrimaryKey = o.UserId;
            base.Page_Load(sender, e);
        }
        #endregion

        #region 保护型方法
        protected override void JavaScriptEditData()
        {
            DataTable table = null;
            DataColumnCollection columns = null;
            DataRow row = null;
            int columnCount = 0;
            string columnName;
            object value;
            
            #region 发布房源
            // A key below 1 means no stored record, so the user's own row is sent instead.
            if (this.PrimaryKey < 1)
            {
                table = this.DataTable_Users;
                columns = table.Columns;
                row = table.Rows[0];
                columnCount = columns.Count;
                
                for (int i = 0; i < columnCount; i++)
                {
                    columnName = columns[i].ColumnName;
                    value = row[i];
                    // These types are quoted and passed through JavaScriptStringEncode, so DBNull
                    // becomes '' and a bool becomes 'True' or 'False'. Anything else, such as a
                    // number, is written bare through ToString, so 12 becomes e('col',12).
                    if (value is string || value is bool || value is DateTime || value is DBNull)
                    {
                        this.Response.Write("e('" + columnName + "','" + HttpUtility.JavaScriptStringEncode(value.ToString()) + "');");
                    }
                    else
                    {
                        this.Response.Write("e('" + columnName + "'," + value + ");");
                    }
                }
            }
            else
            {
                table = this.DataTable_Main;
                // A missing or empty table writes nothing at all.
                if (table == null || table.Rows.Count == 0) return;
                columns = table.Columns;
                row = table.Rows[0];
                columnCount = columns.Count;

                for (int i = 0; i < columnCount; i++)
                {
                    columnName = columns[i].ColumnName;
                    value = row[i];
                    switch (columnName)
                    {
                        case "introduce":
                            this.m_Introduce = value.ToString();
                            // continue skips the e(...) write, so these three columns reach the
                            // page only through the properties.
                            continue;
                        case "eduexperience":
                            this.m_EduExperience = value.ToString();
                            continue;
                        case "workexperience":
                            this.m_WorkExperience = value.ToString();
                            continue;
                        case "name":
                            // DBNull also gives an empty string from ToString, so both null and
                            // empty values fall back to the user's row.
                            if (string.Empty == value.ToString())
                            {
                                // Unlike the next three cases, this takes the raw object, so a
                                // DBNull in the user's row stays DBNull and is written as ''.
                                value = this.DataTable_Users.Rows[0]["name"];
                            }
                            break;
                        case "mobile":
                            if (string.Empty == value.ToString())
                            {
                                value = this.DataTable_Users.Rows[0]["mobile"].ToString();
                            }
                            break;
                        case "tel":
                            if (string.Empty == value.ToString())
                            {
                                value = this.DataTable_Users.Rows[0]["tel"].ToString();
                            }
                            break;
                        case "qq":
                            if (string.Empty == value.ToString())
                            {
                                value = this.DataTable_Users.Rows[0]["qq"].ToString();
                            }
                            break;
                        default: break; 
                    }
                    // The same encoding rule as the first branch, applied after any fallback has
                    // replaced the value.
                    if (value is string || value is bool || value is DateTime || value is DBNull)
                    {
                        this.Response.Write("e('" + columnName + "','" + HttpUtility.JavaScriptStringEncode(value.ToString()) + "');");
                    }
                    else
                    {
                        this.Response.Write("e('" + columnName + "'," + value + ");");
                    }
                } 
            }
            #endregion
        }
        #endregion

    }
}
