/*
 * Manages partner categories in the Partners_Category table through OLE DB. Page_Load takes the
 * aid and the act from the request, and the base class's load then runs. Initialize saves a posted
 * form as an insert or update. BindGrid writes a paged list of categories as table rows, with each
 * category's item count. ShowUpdateData writes e(column, value) script calls that fill an edit
 * form, keeping the slide-effect script aside in a field.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebUti;

namespace NorlaVia._SA.MgmtPartners
{
    public class Default : WebPageBaseClass
    {
        /// <summary>
        /// Set only by ShowUpdateData. The local variable of the same name inside BindGrid shadows
        /// it and never changes it.
        /// </summary>
        protected String slideEffectScript;

        protected override void Page_Load(object sender, EventArgs e)
        {
            // AId and Action are set before base.Page_Load so they are available when the base
            // handling runs.
            this.AId = Utility.GetInt32("aid");
            this.Action = Request["act"];
            base.Page_Load(sender, e);
        }

        protected internal override void Initialize()
        {
            this.BtnSubmit_Click();
        }

        protected internal override void Startup()
        {
            
        }

        /// <summary>
        /// In "update" mode no rows are written. Otherwise categories are listed by pri descending,
        /// then aid descending, 20 per page. Field 7 is a subquery counting the Partners_DataList
        /// rows that share the category's aid.
        /// </summary>
        protected virtual void BindGrid()
        {
            if (this.Action == "update")
            {
                
            }
            else
            {
                String Where = null;
                AccPaging paging = new AccPaging();
                paging.TbName = "Partners_Category";
                paging.Fields = "aid,tit,pri,imageShowMode,displayNumber,isRunSlideEffect,slideEffectScript,(select count(*) from [Partners_DataList] where [Partners_DataList].aid=[Partners_Category].aid)";
                paging.PrimaryKey = "aid";
                paging.Where = Where;
                paging.Column = "pri DESC,aid DESC";
                paging.PageSize = 20;
                paging.PageNumber = 5;

                try
                {
                    DataTable dt = paging.GetDataSet().Tables[0];
                    // With zero records, neither rows nor the paging footer are written.
                    if (paging.RecordCount > 0)
                    {
                        String aid, tit, pri, displayNum;
                        Boolean showMode, runEffect;
                        String slideEffectScript;
                        String eff = null;
                        DataRow dr = null;
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            dr = dt.Rows[i];
                            aid = dr[0].ToString();
                            tit = dr[1].ToString();
                            pri = dr[2].ToString();

                            showMode = (Boolean)dr[3];
                            displayNum = dr[4].ToString();

                            runEffect = (Boolean)dr[5];
                            slideEffectScript = dr[6].ToString();
                            eff = null;
                            // An empty script leaves eff null, so the cell is blank. Otherwise an
                            // icon is shown with the script in a hidden span for
                            // slideEffectScriptViewer.
                            if (slideEffectScript != "")
                            {
                                eff = "<img src=\"/ig/imagelist/11.gif\" onclick=\"slideEffectScriptViewer(this);\" /><span class=\"hide\">" + slideEffectScript + "</span>";
                            }

                            Response.Write("<tr onmouseover=\"ms(this);\">");
                            Response.Write("<td>" + aid + "</td>");
                            // The title is HTML-encoded, and the item count from field 7 follows
                            // it in parentheses.
                            Response.Write("<td><a href=\"datalist.aspx?aid=" + aid + "\">" + HttpUtility.HtmlEncode(tit) + "</a> (" + dr[7] + ")</td>");
                            Response.Write("<td>" + this.SetImageShowMode(showMode) + "</td>");
                            Response.Write("<td>" + pri + "</td>");
                            Response.Write("<td>" + displayNum + "</td>");
                            Response.Write("<td>" + eff + "</td>");
                            Response.Write("<td>" + this.SetSlideEffectRunStatus(runEffect) + "</td>");
                            Response.Write("<td><a href=\"?aid=" + aid + "&act=update\">编辑</a></td>");
                            Response.Write("<td><a href=\"?aid=" + aid + "&act=remove\" onclick=\"return del(this,1);\">删除</a></td>");
                            Response.Write("</tr>");
                        }
                        Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
                        Response.Write("<td colspan=\"9\">");
                        // The paging bar and the totals line go into one footer cell spanning nine
                        // columns.
                        paging.ShowPagingBar(null);
                        Response.Write("共[" + paging.RecordCount + "]条，合计[" + paging.PageCount + "]页，每页显示[" + paging.PageSize + "]条，当前第[" + paging.CurrentPage + "]页");
                        Response.Write("</td>");
                        Response.Write("</tr>");
                    }
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException during fetching or rendering is turned into a
                    // single "no data" row.
                    Response.Write("<tr><td colspan=\"6\" id=\"noRecordsMathed\">没有搜索到相关数据！</td></tr>");
                }
            }
        }

        /// <summary>
        /// true gives image 31 with the title 图片格式, and false gives image 32 with the title 文字格式.
        /// </summary>
        protected String SetImageShowMode(Boolean imageShowMode)
        {
            String txt, img;
            if (imageShowMode)
            {
                txt = "图片"; img = "31";
            }
            else
            {
                txt = "文字"; img = "32";
            }
            return "<img src=\"/ig/imagelist/" + img + ".gif\" title=\"" + txt + "格式\" />";
        }

        /// <summary>
        /// Running shows "已运行滚动效果" in green; otherwise "未运行滚动效果" in the colour named scrollbar.
        /// </summary>
        protected String SetSlideEffectRunStatus(Boolean isRunSlideEffect)
        {
            String txt, color;
            if (isRunSlideEffect)
            {
                txt = "已"; color = "green";
            }
            else
            {
                txt = "未"; color = "scrollbar";
            }
            return "<font color=\"" + color + "\">" + txt + "运行滚动效果</font>";
        }

        /// <summary>
        /// Needs an AId of 1 or more and reads Rows[0], which throws if no category has that aid.
        /// Every column except slideEffectScript becomes e('column','value') with the value passed
        /// through JavaScriptStringEncode.
        /// </summary>
        protected virtual void ShowUpdateData()
        {
            if (this.AId < 1)
                return;
            DataTable dt = AccDatabase.GetDataSet("SELECT aid,tit,pri,imageShowMode,displayNumber,isRunSlideEffect,slideEffectScript FROM [Partners_Category] WHERE aid=" + this.AId).Tables[0];
            int count = dt.Columns.Count;
            String key, val;
            for (int i = 0; i < count; i++)
            {
                key = dt.Columns[i].ColumnName;
                val = dt.Rows[0][i].ToString();
                if (key == "slideEffectScript")
                {
                    slideEffectScript = val;
                }
                else
                {
                    Response.Write("e('" + key + "','" + HttpUtility.JavaScriptStringEncode(val) + "');");
                }
            }
        }

        protected virtual void BtnSubmit_Click()
        {
            // Runs only for a form post with at least four fields and act equal to "submit". A
            // missing field later throws on Trim.
            if (Request.Form.Count < 4 || Request.Form["act"] != "submit") return;


            String tit = Request.Form["tit"].Trim();
            // Byte.Parse limits pri and displayNumber to 0 to 255, and Boolean.Parse accepts only
            // "true" or "false" (in any case). Other input throws.
            Byte pri = Byte.Parse(Request.Form["pri"].Trim());
            Boolean imageShowMode = Boolean.Parse(Request.Form["imageShowMode"].Trim());
            Byte displayNumber = Byte.Parse(Request.Form["displayNumber"].Trim());
            Boolean isRunSlideEffect = Boolean.Parse(Request.Form["isRunSlideEffect"].Trim());
            String slideEffectScript = Request.Form["slideEffectScript"].Trim();

            String act = this.AId > 0 ? "修改" : "发布";

            String sql;
            // A positive AId updates that row; zero or less inserts a new one.
            if (this.AId > 0)
            {
                sql = "UPDATE [Partners_Category] SET tit=?,pri=?,imageShowMode=?,displayNumber=?,isRunSlideEffect=?,slideEffectScript=? WHERE aid=" + this.AId;
                act = "修改";
            }
            else
            {
                sql = "INSERT INTO [Partners_Category] (tit,pri,imageShowMode,displayNumber,isRunSlideEffect,slideEffectScript) VALUES (?,?,?,?,?,?)";
                act = "发布";
            }
            // Parameter sizes and OLE DB types follow the field order: 50 characters for tit, 1
            // for each byte and boolean, and 320000 for slideEffectScript.
            int sucs = AccDatabase.InsertAndUpdate(
                sql, "aid", this.AId,
                new String[] { "tit", "pri", "imageShowMode", "displayNumber", "isRunSlideEffect", "slideEffectScript" }, new int[] { 50, 1, 1, 1, 1, 320000 },
                new System.Data.OleDb.OleDbType[] { System.Data.OleDb.OleDbType.VarChar, System.Data.OleDb.OleDbType.TinyInt, System.Data.OleDb.OleDbType.Boolean, 
                                                    System.Data.OleDb.OleDbType.TinyInt, System.Data.OleDb.OleDbType.Boolean, System.Data.OleDb.OleDbType.VarChar },
               new object[] { tit, pri, imageShowMode, displayNumber, isRunSlideEffect, slideEffectScript }
            );
            // Fewer than one affected row ends with a failure message. Otherwise a success message
            // is shown with the encoded title and a link to ?a= plus the AId.
            if (sucs < 1)
                MessageUtil.Terminator(act + "失败！");
            MessageUtil.Warning("", HttpUtility.HtmlEncode(tit) + act + "成功！", "?a=" + this.AId, 0);
        }
    }
}
