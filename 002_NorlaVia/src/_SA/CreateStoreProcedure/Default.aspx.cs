/*
 * Generates stored-procedure scaffolding for a database table from two text templates. A form post
 * supplies the table name, a target folder and the two template paths. MadeStoreProcedure checks
 * that outputs stay under /wizard/ and templates under /_sa/CreateStoreProcedure/tpls/, then reads
 * each column's name, type, byte length and MS_Description. It writes an XML column map plus a
 * .sql file filled from the first template, and returns the second template, filled in and
 * converted for HTML display, as the page response. GetSqlDatabaseTableNames and PostFormElements
 * reuse the same column queries to emit option lists and per-column form blocks.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using WebUti;
using System.IO;
using System.Text.RegularExpressions;

namespace NorlaVia._SA.CreateStoreProcedure
{
    public class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            BtnSubmit_Click();
        }

        private void BtnSubmit_Click()
        {
            // A request with no form fields skips generation.
            if (Request.Form.Count < 1) return;

            string tableName = Request.Form["tableName"].Trim();
            string spTargetUrl = Request.Form["spTargetUrl"].Trim();
            string storeProcedureSqlURL = Request.Form["storeProcedureSqlURL"].Trim();
            string storeProcedureTxtURL = Request.Form["storeProcedureTxtURL"].Trim();

            Response.Write(MadeStoreProcedure(tableName, spTargetUrl, storeProcedureSqlURL, storeProcedureTxtURL));
            Response.End();

        }

        protected string MadeStoreProcedure(string tableName, string spTargetUrl, string storeProcedureSqlURL, string storeProcedureTxtURL)
        {
            string[] columnNamesList, dataTypeList;

            // The trailing slash lets the file paths below be built by plain concatenation, e.g.
            // '/wizard/x' plus 'xml/sp_T.xml' gives '/wizard/x/xml/sp_T.xml'.
            if (!spTargetUrl.EndsWith("/"))
            {
                spTargetUrl += "/";
            }

            //生成的文件只写在向导目录 /wizard/ 之内，模板只读 tpls 目录之内的文件
            if (!IsInsideFolder("/wizard/", spTargetUrl, spTargetUrl + "xml/sp_" + tableName + ".xml", spTargetUrl + "sql/sp_" + tableName + ".sql")
                || !IsInsideFolder("/_sa/CreateStoreProcedure/tpls/", storeProcedureSqlURL, storeProcedureTxtURL))
            {
                // Nothing is created or read when any path fails the check, and this message
                // becomes the whole response.
                return "生成目录须在 /wizard/ 之内，模板须在 /_sa/CreateStoreProcedure/tpls/ 之内";
            }

            FileUtil.CreateDirectory(spTargetUrl + "xml");
            FileUtil.CreateDirectory(spTargetUrl + "sql");

            // The name is bracketed with ']' doubled, e.g. a]b becomes [a]]b]; only the column
            // names and type names of the result are used.
            SqlDatabase.ColumnProperty("SELECT TOP 1 * FROM [" + tableName.Replace("]", "]]") + "]", out columnNamesList, out dataTypeList);

            int count = columnNamesList.Length;
            string propertyValue = "";

            string[] declareList = new string[count];
            string[] updateColumnsList = new string[count];
            string[] sqlColumns = new string[count];

            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sbXml.Append("<root storeProcedure=\"sp_" + tableName + "\">");

            for (int i = 0; i < count; i++)
            {
                string columnName = columnNamesList[i];
                string dataType = dataTypeList[i].Trim();
                // COL_LENGTH returns the column's size in bytes; single quotes are doubled, so O'x
                // is passed as 'O''x'.
                string sql = "SELECT COL_LENGTH('" + tableName.Replace("'", "''") + "', '" + columnName.Replace("'", "''") + "')";
                string length = SqlDatabase.ExecuteScalar(sql).ToString();
                int valueLength = int.Parse(length);

                // Any type containing 'text', such as text and ntext, gets no length suffix and a
                // fixed size of 320000 in the XML.
                if (Regex.IsMatch(dataType, @"(n?)?text", RegexOptions.IgnoreCase))
                {
                    valueLength = 320000;
                    propertyValue = "";
                }
                else if (Regex.IsMatch(dataType, @"(n?var)?char", RegexOptions.IgnoreCase))
                {
                    switch (dataType)
                    {
                        case "nvarchar":
                            // nvarchar stores two bytes per character, so an nvarchar(50) column
                            // reports 100 and is declared as (50); the other matching types keep
                            // the byte count as their length.
                            valueLength = int.Parse(length) / 2;
                            propertyValue = "(" + valueLength + ")";
                            break;
                        default:
                            propertyValue = "(" + length + ")";
                            break;
                    }
                }
                else
                {
                    // Every branch assigns propertyValue, so a suffix never carries over from the
                    // previous column.
                    propertyValue = "";
                }

                sql = "SELECT value FROM ::fn_ListExtendedProperty('MS_Description','user','dbo','table','" + tableName.Replace("'", "''") + "','column','" + columnName.Replace("'", "''") + "')";

                // A column without a description yields null, which concatenates as nothing and
                // leaves a bare '--' after the declaration.
                string description = SqlDatabase.ExecuteScalar(sql) as string;

                sqlColumns[i] = "\t\t@" + columnName;

                // Each declaration ends with its own comma, description comment and line break,
                // which is why declareList is later joined with an empty separator.
                declareList[i] = sqlColumns[i] + " " + dataType + " " + propertyValue + ", --" + description + "\r\n\t";
                updateColumnsList[i] = "\t\t" + columnName + " = " + sqlColumns[i];

                // The trash column is left out of the XML only; its SQL entries were already
                // stored above.
                if (columnName == "trash") continue;

                sbXml.Append("<node>");
                sbXml.Append("<columnName>" + columnName + "</columnName>");
                sbXml.Append("<size>" + valueLength + "</size>");
                sbXml.Append("<sqlDbType>" + dataType + "</sqlDbType>");
                sbXml.Append("</node>");
            }

            sbXml.Append("</root>");

            //下面开始生成存储过程相应的xml模板文件和添加记录或者修改表记录的sql语句
            string xmlURL = spTargetUrl + "xml/sp_" + tableName + ".xml";

            // The XML is written as UTF-8 to match its declaration, while the .sql output below
            // uses the system default encoding.
            FileUtil.CreateFile(sbXml.ToString(), xmlURL, System.Text.Encoding.UTF8);

            string source = FileUtil.ReadFileToEnd(storeProcedureSqlURL);
            source = source.Replace("[@tableName]", tableName);//将表名换为当前表名
            source = source.Replace("[@declareColumns]", string.Join("", declareList));//所有表字段的申明
            source = source.Replace("[@updateColumns]", string.Join(",\r\n\t", updateColumnsList));//修改记录时表的字段项
            // Stripping '@' turns the parameter list into the plain column list, e.g. '@id'
            // becomes 'id'.
            source = source.Replace("[@columnNames]", string.Join(",\r\n\t", sqlColumns).Replace("@", ""));//表的字段名，page视图模式返回参数时用到
            source = source.Replace("[@columnValues]", string.Join(",\r\n\t", sqlColumns));//表的变量名

            string storeProcedureURL = spTargetUrl + "sql/sp_" + tableName + ".sql";

            FileUtil.CreateFile(source, storeProcedureURL, System.Text.Encoding.Default);

            source = FileUtil.ReadFileToEnd(storeProcedureTxtURL);
            source = source.Replace("[@tableName]", tableName);
            source = source.Replace("[@spXmlUrl]", xmlURL);
            // Line breaks become <br/> and tabs become full-width spaces, so the filled text keeps
            // its layout when written into HTML.
            source = source.Replace(Environment.NewLine, "<br/>");
            source = Regex.Replace(source, "\t", "　");
            return source;
        }

        /// <summary>
        /// Returns true only if every URL, after ParseUtil.Path, lies inside folder according to
        /// FileUtil.IsInsideFolder. It stops at the first failure and returns true when no URLs are
        /// given.
        /// </summary>
        private bool IsInsideFolder(string folder, params string[] urls)
        {
            foreach (string url in urls)
            {
                if (!FileUtil.IsInsideFolder(ParseUtil.Path(url), ParseUtil.Path(folder))) return false;
            }
            return true;
        }

        protected string GetSqlDatabaseTableNames()
        {
            DataRowCollection drs;
            int count;
            string[] options;

            // XType 'U' selects user tables, and each name becomes one <option>, sorted by name.
            drs = SqlDatabase.GetDataSet("SELECT name FROM PrilaRioSqlDb..SysObjects WHERE XType='U' ORDER BY name").Tables[0].Rows;
            //目标数据表

            count = drs.Count;
            options = new string[count];

            for (int i = 0; i < count; i++)
            {
                options[i] = "<option>" + drs[i][0] + "</option>";
            }
            return string.Join("", options);
        }

        /// <summary>
        /// Writes one &lt;dl&gt; block per column of tableName, labelled with the column's
        /// MS_Description, using the same length and description queries as MadeStoreProcedure.
        /// </summary>
        protected void PostFormElements(string tableName)
        {
            string[] columnNamesList, dataTypeList;
            string propertyValue;

            SqlDatabase.ColumnProperty("SELECT TOP 1 * FROM [" + tableName.Replace("]", "]]") + "]", out columnNamesList, out dataTypeList);

            int count = columnNamesList.Length;
            propertyValue = null;

            string[] declareList = new string[count];
            string[] updateColumnsList = new string[count];
            string[] sqlColumns = new string[count];

            string[] inputs = new string[count];

            for (int i = 0; i < count; i++)
            {
                string columnName = columnNamesList[i];
                string dataType = dataTypeList[i].Trim();
                string length;

                length = SqlDatabase.ExecuteScalar("SELECT COL_LENGTH('" + tableName.Replace("'", "''") + "', '" + columnName.Replace("'", "''") + "')").ToString();

                if (Regex.IsMatch(dataType, @"(n?var)?char", RegexOptions.IgnoreCase))
                {
                    switch (dataType)
                    {
                        case "nvarchar":
                            propertyValue = "(" + (int.Parse(length) / 2) + ")";
                            break;
                        default:
                            propertyValue = "(" + length + ")";
                            break;
                    }
                    inputs[i] = "<input type=\"text\" name=\"" + columnName + "\" id=\"" + columnName + "\" size=\"" + propertyValue + "\" value=\"\" />";
                }
                else
                {
                    propertyValue = "";
                }

                string sql = "SELECT value FROM ::fn_ListExtendedProperty('MS_Description','user','dbo','table','" + tableName.Replace("'", "''") + "','column','" + columnName.Replace("'", "''") + "')";
                string description = SqlDatabase.ExecuteScalar(sql) as string;

                Response.Write("<dl>");
                Response.Write("<dt>" + description + "：</dt><dd><textarea id=\"description\" name=\"description\" style=\"height:20px;\"></textarea></dd>");
                Response.Write("</dl>");
            }
        }
    }
}
