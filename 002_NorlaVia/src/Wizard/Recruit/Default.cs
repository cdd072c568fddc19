/*
 * Recruit edit page built on Realty.Default, overriding three of its hooks.
 * InitUpdateStoreProcedure loads sp_Mgmt_Recruit_EditLoad: four tables (main, images, users,
 * company) for an existing record, or users and company for a new one. It redirects to the company
 * wizard when company details are missing. JavaScriptEditData reads the tables stored there and
 * writes e(name, value) calls that prefill the form, filling blank contact fields from the company
 * row and then the user row. BuildJavaScript_C writes the category lists to static JavaScript
 * files once.
 */
using System;
using System.Data;
using WebUti;

namespace NorlaVia.Wizard.Recruit
{
    
    /// <summary>
    /// Recruit
    /// </summary>
    public class Default : Realty.Default
    {
        /// <summary>
        /// Set only by InitUpdateStoreProcedure, and holds the user's company row.
        /// </summary>
        private DataTable m_DataTable_Company;

        /// <summary>
        /// Javascript写入编辑值
        /// </summary>
        protected override void JavaScriptEditData()
        {
            DataTable dataTable = null;
            DataColumnCollection dataColumnCollection = null;
            DataRow dataRow = null;
            int cCount = 0;
            string cName;
            object cValue;
            string cValue_String = null;

            // A new record, with PrimaryKey below 1, is prefilled from the company row.
            // InitUpdateStoreProcedure redirects away when that table has no rows, and Rows[0]
            // relies on that check.
            if (this.PrimaryKey < 1)
            {
                dataTable = this.m_DataTable_Company;
                dataColumnCollection = dataTable.Columns;
                dataRow = dataTable.Rows[0];
                cCount = dataColumnCollection.Count;

                for (int i = 0; i < cCount; i++)
                {
                    cName = dataColumnCollection[i].ColumnName;
                    cValue = dataRow[i];
                    cValue_String = cValue.ToString();

                    switch (cName)
                    {
                        case "content":
                            // continue skips to the next column, so no e() call is written for
                            // content.
                            continue;

                        case "name":
                            if (String.Empty == cValue_String) cValue_String = this.DataTable_Users.Rows[0]["name"].ToString();
                            break;

                        case "mobile":
                            if (String.Empty == cValue_String) cValue_String = this.DataTable_Users.Rows[0]["mobile"].ToString();
                            break;

                        case "tel":
                            if (String.Empty == cValue_String) cValue_String = this.DataTable_Users.Rows[0]["tel"].ToString();
                            break;

                        case "qq":
                            if (String.Empty == cValue_String) cValue_String = this.DataTable_Users.Rows[0]["qq"].ToString();
                            break;
                    }

                    // Strings, booleans, dates and DBNull are written as JavaScript-encoded quoted
                    // strings. DBNull becomes '', and a Boolean becomes 'True' or 'False'. Other
                    // types, such as numbers, are written bare, so an int 5 gives e('price',5).
                    // The test uses the original value type even after a fallback has replaced the
                    // text.
                    if (cValue is String || cValue is Boolean || cValue is DateTime || cValue is DBNull)
                    {
                        this.Response.Write("e('" + cName + "','" + System.Web.HttpUtility.JavaScriptStringEncode(cValue_String) + "');");
                    }
                    else
                    {
                        this.Response.Write("e('" + cName + "'," + cValue_String + ");");
                    }
                }
            }
            else
            {
                // For an existing record the main row supplies the values. Without a main row
                // nothing is written.
                dataTable = this.DataTable_Main;
                if (dataTable == null || dataTable.Rows.Count == 0) return;
                dataColumnCollection = dataTable.Columns;
                dataRow = dataTable.Rows[0];
                cCount = dataColumnCollection.Count;

                for (int i = 0; i < cCount; i++)
                {
                    cName = dataColumnCollection[i].ColumnName;
                    cValue = dataRow[i];
                    cValue_String = cValue.ToString();

                    switch (cName)
                    {
                        case "content":
                            continue;

                        case "name":
                            // The fallback runs in the order main row, then company row, then user
                            // row. The first non-empty value wins.
                            if (String.Empty == cValue_String)
                            {
                                cValue_String = m_DataTable_Company.Rows[0]["name"].ToString();

                                if (String.Empty == cValue_String)
                                {
                                    cValue_String = this.DataTable_Users.Rows[0]["name"].ToString();
                                }
                            }
                            break;

                        case "mobile":
                            if (String.Empty == cValue_String)
                            {
                                cValue_String = m_DataTable_Company.Rows[0]["mobile"].ToString();

                                if (String.Empty == cValue_String)
                                {
                                    cValue_String = this.DataTable_Users.Rows[0]["mobile"].ToString();
                                }
                            }
                            break;

                        case "tel":
                            if (String.Empty == cValue_String)
                            {
                                cValue_String = m_DataTable_Company.Rows[0]["tel"].ToString();

                                if (String.Empty == cValue_String)
                                {
                                    cValue_String = this.DataTable_Users.Rows[0]["tel"].ToString();
                                }
                            }
                            break;

                        case "qq":
                            if (String.Empty == cValue_String)
                            {
                                cValue_String = m_DataTable_Company.Rows[0]["qq"].ToString();

                                if (String.Empty == cValue_String)
                                {
                                    cValue_String = this.DataTable_Users.Rows[0]["qq"].ToString();
                                }
                            }
                            break;
                    }

                    if (cValue is String || cValue is Boolean || cValue is DateTime || cValue is DBNull)
                    {
                        this.Response.Write("e('" + cName + "','" + System.Web.HttpUtility.JavaScriptStringEncode(cValue_String) + "');");
                    }
                    else
                    {
                        this.Response.Write("e('" + cName + "'," + cValue_String + ");");
                    }
                }
            }
        }

        /// <summary>
        /// 初始化存储过程更新
        /// </summary>
        protected override void InitUpdateStoreProcedure()
        {
            int primaryKey = this.PrimaryKey;
            string spName = "sp_Mgmt_Recruit_EditLoad";
            string[] parameterNames = { "id", "userid" };
            // Passes the record id, which is 0 or less for a new record, together with o.UserId.
            // The number of returned tables depends on which case applies.
            object[] parameterValues = { primaryKey, o.UserId };
            int[] parameterSizes = { 4, 4 };
            SqlDbType[] parameterTypes = { SqlDbType.Int, SqlDbType.Int };
            DataTableCollection dataTableCollection = WebUti.SqlDatabase.UpdateReturnDataSet(spName, parameterNames, parameterValues, parameterSizes, parameterTypes).Tables;

            if (primaryKey > 0)
            {
                // For an existing record the tables come back in the order main, images, users,
                // company.
                this.DataTable_Main = dataTableCollection[0];
                this.DataTable_Images = dataTableCollection[1];
                this.DataTable_Users = dataTableCollection[2];
                this.m_DataTable_Company = dataTableCollection[3];
            }
            else
            {
                // For a new record only the users and company tables are returned.
                this.DataTable_Users = dataTableCollection[0];
                this.m_DataTable_Company = dataTableCollection[1];
            }

            //跳转至完善用户公司信息
            DataRowCollection rows = this.m_DataTable_Company.Rows;

            // With no company row, or a blank company name or mobile, the user is sent to complete
            // the company details first. Redirect with endResponse true stops the rest of the
            // page, and Spell is passed on.
            if (rows.Count == 0 || rows[0]["company"].ToString() == String.Empty || rows[0]["mobile"].ToString() == String.Empty)
            {
                this.Response.Redirect("/wizard/users_company/?spell=" + this.Spell, true);
            }
        }

        /// <summary>
        /// 构造基本信息的 JavaScript 文件
        /// </summary>
        protected override void BuildJavaScript_C()
        {
            // Both category queries select rows whose aid equals 2.
            int adsId = 2;

            #region 构建职位类别
            // The file name is the lower-cased TableName plus "_b_arraylist", placed under
            // /js/category/.
            string fileName = TableName.ToLower() + "_b_arraylist";
            string filePath = Server.MapPath("/js/category/" + fileName + ".js");

            // Only the B file is checked. If it already exists the method returns before
            // rebuilding the C file as well.
            if (System.IO.File.Exists(filePath)) return;

            string fields = "bid, tit";
            DataRowCollection rows = WebUti.SqlDatabase.GetDataSet("SELECT " + fields + " FROM [Categories_B] WHERE aid = " + adsId).Tables[0].Rows;
            int rowsCount = rows.Count;
            string[] bid = new string[rowsCount];
            string[] tit = new string[rowsCount];

            for (int i = 0; i < rows.Count; i++)
            {
                bid[i] = rows[i][0].ToString();
                // Ids are written bare and titles are wrapped in single quotes, so they become
                // JavaScript number and string literals.
                tit[i] = "'" + rows[i][1] + "'";
            }

            FileUtil.CreateFile(@"/*" + fields + @"*/var " + fileName + @"=[[" + string.Join(",", bid) + @"],[" + string.Join(",", tit) + @"]];", filePath, System.Text.Encoding.UTF8);
            #endregion

            #region 构建工种类别
            fileName = TableName.ToLower() + "_c_arraylist";
            filePath = Server.MapPath("/js/category/" + fileName + ".js");
            fields = "bid, cid, tit";
            // The C categories also use aid 2. Each row's bid links it to a B category.
            rows = WebUti.SqlDatabase.GetDataSet("SELECT " + fields + " FROM [Categories_C] WHERE aid = " + adsId).Tables[0].Rows;
            rowsCount = rows.Count;
            bid = new string[rowsCount];
            string[] cid = new string[rowsCount];
            tit = new string[rowsCount];

            for (int i = 0; i < rows.Count; i++)
            {
                bid[i] = rows[i][0].ToString();
                cid[i] = rows[i][1].ToString();
                tit[i] = "'" + rows[i][2] + "'";
            }

            // Writes three parallel arrays, bid, cid and tit, in the same layout as the B file.
            FileUtil.CreateFile(@"/*" + fields + @"*/var " + fileName + @"=[[" + string.Join(",", bid) + @"],[" + string.Join(",", cid) + @"],[" + string.Join(",", tit) + @"]];", filePath, System.Text.Encoding.UTF8);
            #endregion
        }
    }
}
