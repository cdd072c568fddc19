/*
 * Renders and edits a two-level admin menu stored in two XML files: parent entries keyed by "aid",
 * and child entries keyed by "bid" that carry a parent aid, a text and a link. On a first request
 * Cls_AjaxSave runs before anything else. When the query carries an action, a text and a clsid, it
 * applies an insert, update or delete, writes a "卍"-separated reply and ends the response, so no
 * grid is rendered for that call. Otherwise both files are loaded into DataSets, the selected aid
 * is read from the query, and Cls_BindGrid writes the parent table as raw HTML, followed by the
 * child table when a parent is selected. Every change regenerates a JavaScript array file from the
 * XML through RewriteClsJs or RewriteSubJs.
 */
using System;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebUti;


namespace NorlaVia._Sa.Mgmt.Menu
{
    public class SaConfig : Page
    {
        private Kernel o = new Kernel();
        /// <summary>
        /// Filled in Page_Load from the parent XML and read by Cls_BindGrid, so it only holds data
        /// during a first request that Cls_AjaxSave did not end.
        /// </summary>
        private DataSet clsDataSet;
        private DataSet subDataSet;
        /// <summary>
        /// Set by Cls_BindGrid when a parent row's aid matches m_ClsId, and used as a breadcrumb
        /// prefix in the child table header. It stays null when no row matches.
        /// </summary>
        private String selectedClsText;
        /// <summary>
        /// Read from the "aid" query value. A value above zero causes the child table to be
        /// rendered for that parent.
        /// </summary>
        protected int m_ClsId;
        protected int m_SubId;
        protected HtmlForm form1;
        /// <summary>
        /// Both paths are site-relative and are read through the properties below, so a subclass
        /// can swap in other files.
        /// </summary>
        private String m_ClsXmlPath = "/App_Data/mgmt/_saClsMgmtMenu.xml";
        private String m_SubXmlPath = "/App_Data/mgmt/_saSubMgmtMenu.xml";

        /// <summary>
        /// The setters only take effect if they run before base Page_Load, because that is where
        /// the files are first read.
        /// </summary>
        protected String ClsXmlPath
        {
            get
            {
                return m_ClsXmlPath;
            }
            set
            {
                m_ClsXmlPath = value;
            }
        }

        protected String SubXmlPath
        {
            get
            {
                return m_SubXmlPath;
            }
            set
            {
                m_SubXmlPath = value;
            }
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Runs first so that an action request is answered and ended before any grid HTML
                // is written.
                Cls_AjaxSave();

                clsDataSet = XmlUtil.GetDataSet(m_ClsXmlPath);
                subDataSet = XmlUtil.GetDataSet(m_SubXmlPath);

                m_ClsId = Utility.GetInt32("aid");
                m_SubId = Utility.GetInt32("bid");

                Cls_BindGrid();
            }
        }

        /// <summary>
        /// Column 0 of the parent XML is the aid and column 1 is the text. An empty file writes
        /// nothing at all, and the child table is skipped too, because its call sits at the end of
        /// this method.
        /// </summary>
        protected void Cls_BindGrid()
        {
            DataSet ds = clsDataSet;
            int rows = ds.Tables[0].Rows.Count;
            if (rows < 1) return;

            Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"GridView1\" class=\"gridView\">");

            Response.Write("<tr class=\"caption\">");
            Response.Write("<th width=\"40\">AID</th>");
            Response.Write("<th>父管理菜单</th>");
            Response.Write("<th width=\"40\">编辑</th>");
            Response.Write("<th width=\"40\">删除</th>");
            Response.Write("</tr>");

            for (int i = 0; i < rows; i++)
            {
                // int.Parse throws if a stored aid is not numeric.
                int clsId = int.Parse(ds.Tables[0].Rows[i][0].ToString());
                String text = ds.Tables[0].Rows[i][1].ToString();
                if (clsId == m_ClsId)
                {
                    selectedClsText = text;
                    text = "<font color=\"Orangered\">" + text + "</font>";
                }
                Response.Write("<tr onmouseover=\"m(this)\">");
                Response.Write("<td align=\"center\">" + ds.Tables[0].Rows[i][0] + "</td>");
                Response.Write("<td><a href=\"?aid=" + clsId + "\">" + text + "</a></td>");
                Response.Write("<td align=\"center\"><span class=\"e\" onclick=\"a_e(this," + clsId + ")\"></span></td>");
                Response.Write("<td align=\"center\"><span class=\"d\" onclick=\"cls_d(this," + clsId + ")\"></span></td>");
                Response.Write("</tr>");
            }

            Response.Write("</table>");

            // This runs after the loop so that selectedClsText is already set when the child
            // header is built.
            if (m_ClsId > 0) Sub_BindGrid();
        }

        /// <summary>
        /// Child columns are 0 bid, 1 parent aid, 2 text and 3 link. Only rows whose parent aid
        /// equals m_ClsId are written.
        /// </summary>
        protected void Sub_BindGrid()
        {
            DataSet ds = subDataSet;
            int rows = ds.Tables[0].Rows.Count;
            if (rows < 1) return;

            Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"GridView2\" class=\"gridView\">");

            Response.Write("<tr class=\"caption\">");
            Response.Write("<th width=\"40\">AID</th>");
            Response.Write("<th width=\"40\">BID</th>");
            // For example, if the selected parent's text is "Users", the header reads "Users >>
            // 子管理菜单"; with no match it is just "子管理菜单".
            Response.Write("<th>" + (selectedClsText != null ? selectedClsText + "&nbsp;&gt;&gt;&nbsp;" : null) + "子管理菜单</th>");
            Response.Write("<th>管理地址</th>");
            Response.Write("<th width=\"40\">编辑</th>");
            Response.Write("<th width=\"40\">删除</th>");
            Response.Write("</tr>");

            // If no child row matched, a prompt calling b_e(null, aid, 0) is written instead. A
            // bid of 0 makes UpdateAndInsert_Sub insert a new row.
            Boolean isRow = false;
            for (int i = 0; i < rows; i++)
            {
                int clsId = int.Parse(ds.Tables[0].Rows[i][1].ToString());
                if (clsId == m_ClsId)
                {
                    String subId = ds.Tables[0].Rows[i][0].ToString();
                    Response.Write("<tr onmouseover=\"m(this)\">");
                    Response.Write("<td align=\"center\">" + ds.Tables[0].Rows[i][1] + "</td>");
                    Response.Write("<td align=\"center\">" + subId + "</td>");
                    // The "return false" keeps the empty href from reloading the page when the
                    // text link is clicked.
                    Response.Write("<td><a href=\"\" onclick=\"b_e(this," + clsId + "," + subId + ");return false;\">" + ds.Tables[0].Rows[i][2] + "</a></td>");
                    Response.Write("<td>" + ds.Tables[0].Rows[i][3] + "</td>");
                    Response.Write("<td align=\"center\"><span class=\"e\" onclick=\"b_e(this," + clsId + "," + subId + ")\"></span></td>");
                    Response.Write("<td align=\"center\"><span class=\"d\" onclick=\"sub_d(this," + clsId + "," + subId + ")\"></span></td>");
                    Response.Write("</tr>");
                    isRow = true;
                }
            }

            Response.Write("</table>");

            if (!isRow)
            {
                Response.Write("<p style=\"text-align:center;\">");
                Response.Write("<a href=\"javascript:b_e(null," + m_ClsId + ",0);\"><img src=\"/ig/small/excalmatory_mark.gif\" style=\"margin-bottom:10px;\" /></a><br />");
                Response.Write("<a href=\"javascript:b_e(null," + m_ClsId + ",0);\" style=\"color:Orangered;font-size:14px;\">没有任何子分类，点击这里添加子分类</a>");
                Response.Write("</p>");
            }
        }

        /// <summary>
        /// An action needs non-empty act, text and clsid values, even a delete, because the text is
        /// echoed back in the reply. If any of them is missing, the method returns without ending
        /// the response, and the page renders normally.
        /// </summary>
        private void Cls_AjaxSave()
        {
            String action = Utility.GetRequestString("act");
            if (String.IsNullOrEmpty(action))
                return;

            String text = Utility.GetRequestString("text");
            if (String.IsNullOrEmpty(text))
            {
                return;
            }
            // Quotes, angle brackets and backslashes become character references. For example,
            // O'Neil is stored as O&#39;Neil, so it cannot close the single-quoted strings that
            // the Rewrite methods generate.
            text = text.Replace("'", "&#39;").Replace("\"", "&#34;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\\", "&#92;");

            String sClsId = Utility.GetRequestString("clsid");
            if (String.IsNullOrEmpty(sClsId)) return;

            try
            {
                if (action == "CLS_UPDATE" || action == "CLS_INSERT" || action == "CLS_DELETE")
                {
                    // A delete cascades. Every child whose parent aid equals clsid, compared as
                    // strings, is removed before the parent itself.
                    if (action == "CLS_DELETE")
                    {
                        DataSet ds = XmlUtil.GetDataSet(m_SubXmlPath);
                        int rows = ds.Tables[0].Rows.Count;
                        // The row count and the values come from a snapshot taken before any
                        // delete. Deletes go to the file, not to ds, so the indices stay valid
                        // while the loop runs.
                        for (int i = 0; i < rows; i++)
                        {
                            if (sClsId == ds.Tables[0].Rows[i][1].ToString())
                            {
                                XmlUtil.Delete(m_SubXmlPath, "bid", ds.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        // The child script is regenerated whenever the child file had any rows,
                        // even if none of them belonged to this parent.
                        if (rows > 0)
                        {
                            RewriteSubJs();
                        }
                        XmlUtil.Delete(m_ClsXmlPath, "aid", sClsId);
                        RewriteClsJs();
                        // The reply format is action卍id卍text, the same layout UpdateAndInsert_Cls
                        // writes.
                        Response.Write(action + "卍" + sClsId + "卍" + text);
                    }
                    else
                    {
                        UpdateAndInsert_Cls(action, text, sClsId);
                    }
                }
                else if (action == "SUB_UPDATE" || action == "SUB_INSERT" || action == "SUB_DELETE")
                {
                    // Child actions also require a subid and a link, deletes included.
                    String sSubId = Utility.GetRequestString("subid");
                    if (String.IsNullOrEmpty(sSubId)) return;

                    String link = Utility.GetRequestString("link");

                    if (String.IsNullOrEmpty(link)) return;

                    link = link.Replace("'", "&#39;").Replace("\"", "&#34;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\\", "&#92;");

                    if (action == "SUB_DELETE")
                    {
                        XmlUtil.Delete(m_SubXmlPath, "bid", sSubId);
                    }
                    else
                    {
                        UpdateAndInsert_Sub(action, text, link, sClsId, sSubId);
                    }

                    // Runs after every child action. Insert and update replies are written inside
                    // UpdateAndInsert_Sub, and the delete reply on the next line.
                    RewriteSubJs();

                    if (action == "SUB_DELETE") Response.Write(action + "卍" + sClsId + "卍" + text + "卍" + sSubId);

                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any other failure is written to the client as its reply text, including a
                // FormatException from parsing clsid or subid.
                Response.Write(ex);
            }
            // Reached for every request that got past the three checks, even an unrecognised act,
            // so those requests never render the grids.
            Response.End();
        }

        /// <summary>
        /// A positive clsid updates the text of that aid. Zero or less inserts a new row, and
        /// XmlUtil.Insert hands the new key back through msg; for example, clsid "0" inserts.
        /// </summary>
        private void UpdateAndInsert_Cls(String action, String text, String sClsId)
        {
            try
            {
                int clsId = int.Parse(sClsId);
                String msg = null;
                if (clsId > 0)
                {
                    msg = clsId.ToString();
                    XmlUtil.Update(m_ClsXmlPath, "aid", msg, new String[] { "text" }, new Object[] { text });
                }
                else
                {
                    XmlUtil.Insert(m_ClsXmlPath, "aid", new String[] { "text" }, new Object[] { text }, out msg);
                }
                // The reply carries msg, so after an insert the client learns the new aid.
                RewriteClsJs();
                Response.Write(action + "卍" + msg + "卍" + text);
            }
            catch (ThreadAbortException) { }
            catch (UnauthorizedAccessException ex)
            {
                Utility.Terminator(ex.ToString());
            }
        }

        /// <summary>
        /// The parent id must be positive. A bid above zero updates that child and anything else
        /// inserts one. Unlike the parent path, this method does not regenerate the script;
        /// Cls_AjaxSave does that afterwards.
        /// </summary>
        private void UpdateAndInsert_Sub(String action, String text, String link, String sClsId, String sSubId)
        {
            try
            {
                int clsId = int.Parse(sClsId);
                if (clsId < 1)
                {
                    // The error reply keeps the 卍 separators so the client can split it like a
                    // normal reply.
                    Response.Write("clsid卍is卍null卍from server");
                    return;
                }
                int subId = int.Parse(sSubId);
                String msg = null;
                if (subId > 0)
                {
                    msg = subId.ToString();
                    XmlUtil.Update(m_SubXmlPath, "bid", msg, new String[] { "aid", "text", "link" }, new Object[] { sClsId, text, link });
                }
                else
                {
                    XmlUtil.Insert(m_SubXmlPath, "bid", new String[] { "aid", "text", "link" }, new Object[] { sClsId, text, link }, out msg);
                }
                Response.Write(action + "卍" + msg + "卍" + text);
            }
            catch (UnauthorizedAccessException ex)
            {
                Utility.Terminator(ex.ToString());
            }
        }

        /// <summary>
        /// The rows are joined into two parallel lists. For example, rows (1,"A") and (2,"B") give
        /// var clsArrayList=[[1,2],['A','B']]. Both strings start null, and C# concatenation treats
        /// null as empty.
        /// </summary>
        protected virtual void RewriteClsJs()
        {
            String idmsg = null;
            String textmsg = null;

            DataSet ds = XmlUtil.GetDataSet(m_ClsXmlPath);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                idmsg += ds.Tables[0].Rows[i][0] + ",";
                textmsg += "'" + ds.Tables[0].Rows[i][1] + "',";
            }

            // With no rows, idmsg stays null and no file is written.
            if (idmsg != null && idmsg.IndexOf(",") > -1)
            {
                // Drops the trailing comma that the loop appends after the last item.
                idmsg = idmsg.Substring(0, idmsg.Length - 1);
                textmsg = textmsg.Substring(0, textmsg.Length - 1);

                FileUtil.CreateFile(
                    "var clsArrayList=[[" + idmsg + "],[" + textmsg + "]]",
                    "/_sa/mgmt/js/sa_a.js",
                    System.Text.Encoding.UTF8
                );
            }
        }

        /// <summary>
        /// Builds four parallel arrays (bids, parent aids, texts, links) in the same way as
        /// RewriteClsJs. For example, one row (3,1,"Edit","/e.aspx") gives var
        /// subArrayList=[[3],[1],['Edit'],['/e.aspx']].
        /// </summary>
        protected virtual void RewriteSubJs()
        {
            String idmsg = null;
            String clsIdmsg = null;
            String textmsg = null;
            String linkmsg = null;

            DataSet ds = XmlUtil.GetDataSet(m_SubXmlPath);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                idmsg += ds.Tables[0].Rows[i][0] + ",";
                clsIdmsg += ds.Tables[0].Rows[i][1] + ",";
                textmsg += "'" + ds.Tables[0].Rows[i][2] + "',";
                linkmsg += "'" + ds.Tables[0].Rows[i][3] + "',";
            }

            if (idmsg != null && idmsg.IndexOf(",") > -1)
            {
                idmsg = idmsg.Substring(0, idmsg.Length - 1);
                clsIdmsg = clsIdmsg.Substring(0, clsIdmsg.Length - 1);
                textmsg = textmsg.Substring(0, textmsg.Length - 1);
                linkmsg = linkmsg.Substring(0, linkmsg.Length - 1);

                FileUtil.CreateFile(
                    "var subArrayList=[[" + idmsg + "],[" + clsIdmsg + "],[" + textmsg + "],[" + linkmsg + "]]",
                    "/_sa/mgmt/js/sa_b.js",
                    System.Text.Encoding.UTF8
                );
            }
        }
    }
}
