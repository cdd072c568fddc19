/*
 * Admin page for partner entries in Partners_DataList, grouped by the category AId, built on its
 * base Default page. Page_Load reads the "id" value into PrimaryKey before the base page runs.
 * BindGrid writes the entry list with edit and remove links and is skipped in "update" mode.
 * ShowUpdateData builds the category drop-down and writes e(column, value) script calls that fill
 * the edit form. BtnSubmit_Click inserts or updates an entry with positional parameters.
 * ShowNavigate writes a one-line summary of the current category.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using WebUti;

namespace NorlaVia._SA.MgmtPartners
{
    public class DataList : Default
    {
        /// <summary>
        /// This holds the option markup built by ShowUpdateData; it stays null unless that method
        /// reaches the point where it is set.
        /// </summary>
        protected String OptionsString;

        protected override void Page_Load(Object sender, System.EventArgs e)
        {
            // PrimaryKey is set before base.Page_Load so that everything the base page runs sees
            // the requested id.
            PrimaryKey = Utility.GetInt32("id");
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// This only delegates to the base page.
        /// </summary>
        protected internal override void Initialize()
        {
            base.Initialize();
        }

        protected override void BindGrid()
        {
            // In update mode the form is shown instead of the list.
            if (Action == "update") return;
            //加载数据!
            AccPaging myPaging = new AccPaging();
            myPaging.TbName = "Partners_DataList";
            myPaging.Fields = "pri,aid,id,tit,src,url,hits,pubdate";
            myPaging.PrimaryKey = "id";
            myPaging.Where = "aid=" + AId;
            // Entries are sorted by pri, highest first, and ties are broken by the newest id.
            myPaging.Column = "pri DESC,id DESC";
            myPaging.PageSize = 20;
            myPaging.PageNumber = 5;
            //进行查询
            DataTable myTable;
            try
            {
                // If GetDataSet returns null, the NullReferenceException is caught below and a "no
                // data" row is written; zero records writes nothing at all.
                myTable = myPaging.GetDataSet().Tables[0];
                if (myPaging.RecordCount > 0)//找到数据
                {
                    String pri, aid, id, src, hits, pubdate, iconSrc=null ,tit, urlTarget, allEditUpdateRemove;

                    DataRow myRow = null;
                    for (int i = 0; i < myTable.Rows.Count; i++)
                    {
                        myRow = myTable.Rows[i];
                        pri = myRow[0] + "";
                        aid = myRow[1] + "";
                        id = myRow[2] + "";
                        tit = myRow[3].ToString().Trim();
                        src = myRow[4].ToString().Trim();
                        urlTarget = myRow[5].ToString().Trim();
                        hits = myRow[6] + "";
                        pubdate = myRow[7] + "";
                        // iconSrc is reset on every row so that a row without src gets an empty
                        // cell rather than the previous row's image.
                        iconSrc = null;
                        if (src != "")
                            iconSrc = "<img src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" height=\"22\" onclick=\"window.open(this.src);\" />";

                        // With aid 3 and id 17 this gives "?aid=3&id=17&act=", and "update" or
                        // "remove" is appended.
                        allEditUpdateRemove = "?aid=" + aid + "&id=" + id + "&act=";
                        // The row tooltip shows the hit count and the publish date.
                        Response.Write("<tr onmouseover=\"ms(this);\" title=\"浏览["+hits+"]次，发表："+pubdate+"\">");
                        Response.Write("<td><a href=\"" + allEditUpdateRemove + "update\">" + HttpUtility.HtmlEncode(tit) + "</a></td>");
                        Response.Write("<td>"+iconSrc+"</td>");
                        Response.Write("<td><a href=\"" + HttpUtility.HtmlAttributeEncode(urlTarget) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(urlTarget) + "</a></td>");
                        Response.Write("<td>" + pri + "</td>");
                        Response.Write("<td><a href=\"" + allEditUpdateRemove + "update\">编辑</a></td>");
                        // The link is followed only if del(this,1) does not return false.
                        Response.Write("<td><a href=\"" + allEditUpdateRemove + "remove\" onclick=\"return del(this,1);\">删除</a></td>");
                        Response.Write("</tr>");
                    }

                    // Unlike the category pages, the pager row is written whenever there is at
                    // least one record.
                    Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");                        
                    Response.Write("<td colspan=\"6\">");
                    myPaging.ShowPagingBar("?aid=" + AId);
                    Response.Write("共[" + myPaging.RecordCount + "]条，合计[" + myPaging.PageCount + "]页，每页显示[" + myPaging.PageSize + "]条，当前第[" + myPaging.CurrentPage + "]页");
                    Response.Write("</td>");
                    Response.Write("</tr>");
                }
            }
            catch (NullReferenceException)
            {
                Response.Write("<tr><td colspan=\"6\" id=\"noRecordsMathed\">没有搜索到相关数据！</td></tr>");
            }
        }

        protected override void ShowUpdateData()
        {
            // This requires a category and the "update" action.
            if (AId < 1 || Action != "update") return;
            //一级栏目下拉菜单数据
            DataTable table = AccDatabase.GetDataSet("SELECT aid,tit,pri,imageShowMode FROM [Partners_Category]").Tables[0];
            int numberOfRows = table.Rows.Count;//数据表行数
            String[] options = new String[numberOfRows];//数据表options数组将循环输出
            for (int i = 0; i < numberOfRows; i++)
            {
                // The cast requires the aid column to be Int32, or it throws InvalidCastException.
                Int32 aid = (Int32)table.Rows[i][0];//遍历匹配 aid
                // The option matching the current AId is marked selected; concatenating null adds
                // nothing.
                options[i] = "<option value=\"" + aid + "\"" + (aid == AId ? " selected" : null) + ">" + HttpUtility.HtmlEncode(table.Rows[i][1]) + "</option>";
            }
            OptionsString = String.Join("", options);
            //修改数据准备
            if (PrimaryKey < 1) return;
            table = AccDatabase.GetDataSet("SELECT * FROM [Partners_DataList] WHERE id=" + PrimaryKey).Tables[0];
            // numberOfRows is reused here to hold the column count.
            numberOfRows = table.Columns.Count;
            for (int i = 0; i < numberOfRows; i++)
            {
                // Each column becomes one script call, e.g. e('tit','abc'); Rows[0] throws if no
                // entry has this id.
                Response.Write("e('" + table.Columns[i].ColumnName + "','" + HttpUtility.JavaScriptStringEncode(table.Rows[0][i].ToString()) + "');");
            }
        }
        
        /// <summary>
        /// 设置导航。
        /// </summary>
        protected void ShowNavigate()
        {
            // Rows[0] throws IndexOutOfRangeException when no category has this aid.
            DataRow row = AccDatabase.GetDataSet("SELECT aid,tit,pri,imageShowMode,displayNumber,slideEffectScript FROM [Partners_Category] WHERE aid=" + AId).Tables[0].Rows[0];
            String slideEffect = row[5].ToString().Trim();
            // A non-empty slide script is shown as an icon, and an empty one as "无".
            if (slideEffect != "") slideEffect = "<img src=\"/ig/imagelist/11.gif\" />";
            else slideEffect = "无";
            // row[3] must be a boolean column for the cast to succeed.
            Response.Write("当前分类：显示模式『" + SetImageShowMode((bool)row[3]) + "』，显示条数『" + row[4] + "』，滚动效果『" + slideEffect + "』");
            Response.Write("《<a href=\"default.aspx?aid=" + AId + "\" style=\"color:white\">" + HttpUtility.HtmlEncode(row[1]) + "</a>》");
        }

        protected override void BtnSubmit_Click()
        {
            // The handler runs only for at least four form fields, the "submit" action and a
            // positive AId.
            if (Request.Form.Count < 4 || Action != "submit" || AId < 1) return;
            //得到提交的值!
            String tit = Request.Form["tit"].Trim();
            // Byte.Parse throws for a missing pri, a non-number or a value outside 0–255.
            Byte pri = Byte.Parse(Request.Form["pri"].Trim());
            String src = Request.Form["src"].Trim();
            String url = Request.Form["url"].Trim();

            // The value set here is always overwritten by one of the two branches below.
            String actionWord = AId > 0 ? "修改" : "发布";
            String sql;
            // A positive PrimaryKey updates that row; otherwise a new row is inserted.
            if (PrimaryKey > 0)
            {
                sql = "UPDATE [Partners_DataList] SET pri=?,aid=?,tit=?,src=?,url=? WHERE id=" + PrimaryKey;
                actionWord = "修改";
            }
            else
            {
                sql = "INSERT INTO [Partners_DataList] (pri,aid,tit,src,url) VALUES (?,?,?,?,?)";
                actionWord = "发布";
            }
            {
                // These parallel arrays describe one parameter per index, in the same order as the
                // ? placeholders in sql: pri, aid, tit, src, url.
                String[] col = { "pri", "aid", "tit", "src", "url" };
                Int32[] len = { 1, 4, 50, 255, 255 };
                OleDbType[] dbType = { OleDbType.TinyInt, OleDbType.TinyInt, OleDbType.VarChar, OleDbType.VarChar, OleDbType.VarChar };
                Object[] obj = { pri, AId, tit, src, url };
                // A returned id below 1 is treated as failure.
                Int32 id = AccDatabase.InsertAndUpdate(sql, PrimaryKey, col, len, dbType, obj);
                if (id < 1) MessageUtil.Terminator(actionWord + "失败！");
                // The follow-up link uses the returned id, e.g. "?aid=3&id=17".
                MessageUtil.Warning("", HttpUtility.HtmlEncode(tit) + actionWord + "成功！", "?aid=" + AId + "&id=" + id, 0);
            }
        }
    }
}
