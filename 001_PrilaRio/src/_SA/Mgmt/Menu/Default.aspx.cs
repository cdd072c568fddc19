/*
 * Runs a two-level admin menu editor kept in two XML files: a parent list, and a child list whose
 * second column holds its parent's id. On a first, non-postback request, Page_Load first lets
 * Cls_AjaxSave handle any save or delete command, which ends the response after a short reply.
 * Only when no complete command is present does it load both data sets and write the parent grid,
 * followed by the child grid for the selected parent. Every change rebuilds the JavaScript array
 * file a.js or b.js from the XML, so client scripts see current menu data.
 */
using System;

using WebUti;

namespace PrilaRio._SA.Mgmt.Menu
{
    public class Default : System.Web.UI.Page
    {
        #region 成员变量

        /// <summary>
        /// Parent menu store: each row holds an id in column 0 and a display text in column 1, and
        /// Cls_BindGrid and RewriteClsJs read them by position.
        /// </summary>
        private const string CLS_XML_PATH = "/App_Data/mgmt/_saClsMgmtMenu.xml";
        /// <summary>
        /// Child menu store: columns are read as 0 sub id, 1 parent id, 2 text and 3 link, both
        /// when rendering and when rebuilding b.js.
        /// </summary>
        private const string SUB_XML_PATH = "/App_Data/mgmt/_saSubMgmtMenu.xml";

        #endregion

        #region 成员属性（全局变量）

        /// <summary>
        /// Filled in Page_Load and read by the grid methods during the same request; on any path
        /// that skips loading they stay null, so the grid methods must run only after it.
        /// </summary>
        private System.Data.DataSet clsDataSet;
        private System.Data.DataSet subDataSet;

        /// <summary>
        /// Set by Cls_BindGrid when it meets the selected parent row and then used in the child
        /// grid heading; it stays null if no parent id matches.
        /// </summary>
        private string selectedClsText;

        /// <summary>
        /// Selected parent id from the aid query value; it picks the highlighted parent row and
        /// filters the child grid, which is written only when the id is above zero.
        /// </summary>
        protected int m_ClsId;
        protected int m_SubId;

        private Kernel m_Kernel = new Kernel();

        #endregion

        #region 网页加载以及初始化绑定

        protected void Page_Load( object sender, EventArgs e )
        {
            if ( !this.Page.IsPostBack )
            {
                // Runs before the data sets load, because a complete command ends the response
                // inside it and so an AJAX reply never carries grid markup.
                Cls_AjaxSave();
                clsDataSet = XmlUtil.GetDataSet( CLS_XML_PATH );
                subDataSet = XmlUtil.GetDataSet( SUB_XML_PATH );
                m_ClsId = Utility.GetInt32( "aid" );
                m_SubId = Utility.GetInt32( "bid" );
                // Cls_BindGrid calls Sub_BindGrid at its end, so both grids come from this one
                // call.
                Cls_BindGrid();
            }
        }

        /// <summary>
        /// Writes the parent grid straight to the response, one row per parent with a link back to
        /// this page that carries its aid. With no parent rows it returns before writing anything,
        /// so the child grid is skipped as well.
        /// </summary>
        protected void Cls_BindGrid()
        {
            System.Data.DataSet ds = clsDataSet;
            int rc = ds.Tables[ 0 ].Rows.Count;
            if ( rc < 1 )
                return;

            Response.Write( "<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"GridView1\" class=\"gridView\">" );

            Response.Write( "<tr class=\"caption\">" );
            Response.Write( "<th width=\"40\">AID</th>" );
            Response.Write( "<th>父管理菜单</th>" );
            Response.Write( "<th width=\"40\">编辑</th>" );
            Response.Write( "<th width=\"40\">删除</th>" );
            Response.Write( "</tr>" );

            for ( int i = 0; i < rc; i++ )
            {
                int aid = int.Parse( ds.Tables[ 0 ].Rows[ i ][ 0 ].ToString() );
                string a_tit = ds.Tables[ 0 ].Rows[ i ][ 1 ].ToString();

                // Example: with ?aid=3, the row whose id is 3 is drawn in orange, and its plain
                // text is kept for the child grid heading.
                if ( aid == m_ClsId )
                {
                    selectedClsText = a_tit;
                    a_tit = "<font color=\"Orangered\">" + a_tit + "</font>";
                }

                Response.Write( "<tr onmouseover=\"m(this)\">" );
                Response.Write( "<td align=\"center\">" + ds.Tables[ 0 ].Rows[ i ][ 0 ] + "</td>" );
                Response.Write( "<td><a href=\"?aid=" + aid + "\">" + a_tit + "</a></td>" );
                // The edit and delete icons pass the row element and the aid to the client
                // functions a_e and cls_d.
                Response.Write( "<td align=\"center\"><span class=\"e\" onclick=\"a_e(this," + aid + ")\"></span></td>" );
                Response.Write( "<td align=\"center\"><span class=\"d\" onclick=\"cls_d(this," + aid + ")\"></span></td>" );
                Response.Write( "</tr>" );
            }
            Response.Write( "</table>" );

            // Runs last so that the loop above has already set selectedClsText.
            if ( m_ClsId > 0 )
            {
                Sub_BindGrid();
            }
        }

        /// <summary>
        /// Writes the children of the selected parent by matching column 1 against m_ClsId. If the
        /// child store is empty it returns before writing the table or the add prompt, so the
        /// prompt shows only when the store has rows but none for this parent.
        /// </summary>
        protected void Sub_BindGrid()
        {
            System.Data.DataSet ds = subDataSet;
            int rc = ds.Tables[ 0 ].Rows.Count;
            if ( rc < 1 )
                return;

            Response.Write( "<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"GridView2\" class=\"gridView\">" );

            Response.Write( "<tr class=\"caption\">" );
            Response.Write( "<th width=\"40\">AID</th>" );
            Response.Write( "<th width=\"40\">BID</th>" );
            // When a parent was matched, the heading shows the parent text followed by the child
            // caption; with no match the null adds nothing to the concatenation.
            Response.Write( "<th>" + ( selectedClsText != null ? selectedClsText + "&nbsp;&gt;&gt;&nbsp;" : null ) + "子管理菜单</th>" );
            Response.Write( "<th>管理地址</th>" );
            Response.Write( "<th width=\"40\">编辑</th>" );
            Response.Write( "<th width=\"40\">删除</th>" );
            Response.Write( "</tr>" );

            bool bolGotData = false;

            for ( int i = 0; i < rc; i++ )
            {
                int aid = int.Parse( ds.Tables[ 0 ].Rows[ i ][ 1 ].ToString() );

                //当一个ClsId和子SubId的父SubId相匹配上的时候，才能显示出来
                if ( aid == m_ClsId )
                {
                    string sSubId = ds.Tables[ 0 ].Rows[ i ][ 0 ].ToString();
                    Response.Write( "<tr onmouseover=\"m(this)\">" );
                    Response.Write( "<td align=\"center\">" + ds.Tables[ 0 ].Rows[ i ][ 1 ] + "</td>" );
                    Response.Write( "<td align=\"center\">" + sSubId + "</td>" );

                    // The title link and the edit icon both call b_e with the parent and sub ids;
                    // returning false keeps the empty href from reloading the page.
                    Response.Write( "<td><a href=\"\" onclick=\"b_e(this," + aid + ","
                        + sSubId + ");return false;\">" + ds.Tables[ 0 ].Rows[ i ][ 2 ] + "</a></td>" );

                    Response.Write( "<td>" + ds.Tables[ 0 ].Rows[ i ][ 3 ] + "</td>" );
                    Response.Write( "<td align=\"center\"><span class=\"e\" onclick=\"b_e(this," + aid + "," + sSubId + ")\"></span></td>" );
                    Response.Write( "<td align=\"center\"><span class=\"d\" onclick=\"sub_d(this," + aid + "," + sSubId + ")\"></span></td>" );
                    Response.Write( "</tr>" );

                    bolGotData = true;
                }
            }
            Response.Write( "</table>" );

            // No child row matched, so the prompt calls b_e with the parent id and 0 as the sub
            // id, the value UpdateAndInsert_Sub treats as a new record.
            if ( ! bolGotData )
            {
                Response.Write( "<p style=\"text-align:center;\">" );
                Response.Write( "<a href=\"javascript:b_e(null," + m_ClsId + ",0);\"><img src=\"/ig/small/excalmatory_mark.gif\" style=\"margin-bottom:10px;\" /></a><br />" );
                Response.Write( "<a href=\"javascript:b_e(null," + m_ClsId + ",0);\" style=\"color:Orangered;font-size:14px;\">" +
                    "没有任何子分类，点击这里添加子分类</a>" );
                Response.Write( "</p>" );
            }
        }
        #endregion

        #region Ajax保存
        /// <summary>
        /// Handles save and delete requests sent with act, text and clsid. If any of these is
        /// missing or empty, it returns before Response.End and the normal page renders. Otherwise
        /// it ends the response after replying with the command, id and text joined by the 卍
        /// separator, with the exception text on failure, or with nothing for an unknown command.
        /// </summary>
        private void Cls_AjaxSave()
        {
            string sCommand = Utility.GetRequestString( "act" );
            if ( string.IsNullOrEmpty(sCommand) )
                return;

            string sText = Utility.GetRequestString( "text" );
            if ( string.IsNullOrEmpty(sText) )
                return;
            
            // Quotes and angle brackets become entities before storage, so the text can sit inside
            // the single-quoted literals that the JavaScript rewrites produce and inside the HTML
            // grids.
            sText = sText.Replace("'", "&#39;").Replace("\"", "&#34;").Replace("<", "&lt;").Replace(">", "&gt;");


            string sClsId = Utility.GetRequestString( "clsid" );
            
            if ( string.IsNullOrEmpty(sClsId) )
            {
                return;
            }

            try
            {
                if ( sCommand == "CLS_UPDATE" || sCommand == "CLS_INSERT" || sCommand == "CLS_DELETE" )
                {
                    // Deleting a parent first removes every child whose parent column equals
                    // clsid, compared as strings, so a stored '3' and a sent '03' do not match.
                    if ( sCommand == "CLS_DELETE" )
                    {
                        //查找sBId在子菜单ds中是否为sClsId
                        System.Data.DataSet ds = XmlUtil.GetDataSet( SUB_XML_PATH );
                        int rc = ds.Tables[ 0 ].Rows.Count;

                        for ( int i = 0; i < rc; i++ )
                        {
                            if ( sClsId == ds.Tables[ 0 ].Rows[ i ][ 1 ].ToString() )
                            {
                                XmlUtil.Delete( SUB_XML_PATH, "bid", ds.Tables[ 0 ].Rows[ i ][ 0 ].ToString() );
                            }
                        }

                        // b.js is rebuilt whenever the child store had any rows, whether or not
                        // one was removed.
                        if ( rc > 0 )
                        {
                            RewriteSubJs();
                        }

                        XmlUtil.Delete( CLS_XML_PATH, "aid", sClsId );
                        RewriteClsJs();
                        Response.Write( sCommand + "卍" + System.Web.HttpUtility.HtmlEncode( sClsId ) + "卍" + sText );
                    }
                    else
                    {
                        UpdateAndInsert_Cls( sCommand, sText, sClsId );
                    }
                }
                else if ( sCommand == "SUB_UPDATE" || sCommand == "SUB_INSERT" || sCommand == "SUB_DELETE")
                {
                    // Child commands also need subid and link; if either is missing, the method
                    // returns before Response.End, so the normal page renders and nothing is
                    // stored.
                    string sBId = Utility.GetRequestString( "subid" );
                    if ( string.IsNullOrEmpty(sBId) )
                        return;

                    string sLink = Utility.GetRequestString( "link" );
                    if ( string.IsNullOrEmpty(sLink) )
                        return;
                    sLink = sLink.Replace("'", "&#39;").Replace("\"", "&#34;").Replace("<", "&lt;").Replace(">", "&gt;");

                    if ( sCommand == "SUB_DELETE" )
                    {
                        XmlUtil.Delete( SUB_XML_PATH, "bid", sBId );
                    }
                    else
                    {
                        UpdateAndInsert_Sub( sCommand, sText, sLink, sClsId, sBId );
                    }

                    // Runs for every child command, even after UpdateAndInsert_Sub rejected a
                    // parent id below 1. Only the delete reply is written here, because update and
                    // insert write their own.
                    RewriteSubJs();

                    if ( sCommand == "SUB_DELETE" )
                        Response.Write( sCommand + "卍" + System.Web.HttpUtility.HtmlEncode( sClsId ) + "卍" + sText + "卍" + System.Web.HttpUtility.HtmlEncode( sBId ) );
                }
            }
            catch ( System.Threading.ThreadAbortException )
            {
            }
            catch ( Exception ex )
            {
                // Any other failure, such as a non-numeric clsid or subid reaching int.Parse in
                // the helpers, comes back as the exception text in place of the normal reply.
                Response.Write( ex.ToString() );
            }

            // Ends the request so no page markup follows the reply.
            Response.End();
        }

        /// <summary>
        /// Saves a parent menu text. A positive clsid updates that row; zero or less inserts a new
        /// row and takes the generated id from XmlUtil.Insert. Example: clsid=0 with text News
        /// inserts a row and replies CLS_INSERT, the new id and News, joined by 卍. A
        /// FormatException from int.Parse is not caught here and reaches the handler in
        /// Cls_AjaxSave.
        /// </summary>
        private void UpdateAndInsert_Cls( string action, string text, string sClsId )
        {
            try
            {
                int iClsId = int.Parse( sClsId );

                string aid = null;

                if ( iClsId > 0 )
                {
                    aid = iClsId.ToString();
                    XmlUtil.Update( CLS_XML_PATH, "aid", aid, new string[] { "text" }, new object[] { text } );
                }
                else
                {
                    XmlUtil.Insert( CLS_XML_PATH, "aid", new string[] { "text" }, new object[] { text }, out aid );
                }

                // Rebuilt after every save so that a.js matches the XML.
                RewriteClsJs();
                Response.Write( action + "卍" + aid + "卍" + text );
            }
            catch ( System.Threading.ThreadAbortException )
            {
            }
            catch ( UnauthorizedAccessException ex )
            {
                Utility.Terminator( ex.ToString() );
            }
        }

        /// <summary>
        /// Saves a child entry under parent clsid. A positive subid updates that row's parent, text
        /// and link; otherwise a new row is inserted. A parent id below 1 gets a fixed error reply
        /// and nothing is stored. It does not rebuild b.js, because Cls_AjaxSave does that after it
        /// returns.
        /// </summary>
        private void UpdateAndInsert_Sub( string action, string text, string link,
            string sClsId, string sSubId )
        {
            try
            {
                int iClsId = int.Parse( sClsId );

                if ( iClsId < 1 )
                {
                    Response.Write( "clsid卍is卍null卍from server" );
                    return;
                }

                int iSubId = int.Parse( sSubId );
                
                string bid = null;

                if ( iSubId > 0 )
                {
                    bid = iSubId.ToString();
                    XmlUtil.Update( SUB_XML_PATH, "bid", bid, new string[] { "aid", "text", "link" }, new object[] { sClsId, text, link } );
                }
                else
                {
                    XmlUtil.Insert( SUB_XML_PATH, "bid", new string[] {  "aid", "text", "link" },
                        new object[] { sClsId, text, link }, out bid );
                }

                Response.Write( action + "卍" + bid + "卍" + text );
            }
            catch ( UnauthorizedAccessException ex )
            {
                Utility.Terminator( ex.ToString() );
            }
        }
        #endregion

        #region 重写javascript文件
        /// <summary>
        /// Rebuilds a.js as var clsArrayList=[[ids],[texts]] from the parent store; for example,
        /// rows (1, Home) and (2, News) give var clsArrayList=[[1,2],['Home','News']].
        /// </summary>
        public void RewriteClsJs()
        {
            string aids = null;
            string tits = null;
            System.Data.DataSet ds = XmlUtil.GetDataSet( CLS_XML_PATH );
            for ( int i = 0; i < ds.Tables[ 0 ].Rows.Count; i++ )
            {
                aids += ds.Tables[ 0 ].Rows[ i ][ 0 ] + ",";
                tits += "'" + ds.Tables[ 0 ].Rows[ i ][ 1 ] + "',";
            }

            // Each row adds a trailing comma, which is cut here; with no rows aids stays null and
            // a.js is left as it was.
            if ( aids != null && aids.IndexOf( "," ) > -1 )
            {
                aids = aids.Substring( 0, aids.Length - 1 );
                tits = tits.Substring( 0, tits.Length - 1 );

                FileUtil.CreateFile( "var clsArrayList=[[" + aids + "],[" + tits + "]]", "/_sa/mgmt/js/a.js", System.Text.Encoding.UTF8 );
            }
        }

        /// <summary>
        /// Uses the same scheme for the child store and writes four parallel arrays of sub ids,
        /// parent ids, texts and links to b.js, where index i of each array describes one row; an
        /// empty store leaves b.js unchanged.
        /// </summary>
        public void RewriteSubJs()
        {
            string aids = null;
            string bids = null;
            string tits = null;
            string links = null;
            System.Data.DataSet ds = XmlUtil.GetDataSet( SUB_XML_PATH );
            for ( int i = 0; i < ds.Tables[ 0 ].Rows.Count; i++ )
            {
                bids += ds.Tables[ 0 ].Rows[ i ][ 0 ] + ",";
                aids += ds.Tables[ 0 ].Rows[ i ][ 1 ] + ",";
                tits += "'" + ds.Tables[ 0 ].Rows[ i ][ 2 ] + "',";
                links += "'" + ds.Tables[ 0 ].Rows[ i ][ 3 ] + "',";
            }

            if ( bids != null && bids.IndexOf( "," ) > -1 )
            {
                bids = bids.Substring( 0, bids.Length - 1 );
                aids = aids.Substring( 0, aids.Length - 1 );
                tits = tits.Substring( 0, tits.Length - 1 );
                links = links.Substring( 0, links.Length - 1 );

                FileUtil.CreateFile( "var subArrayList=[[" + bids + "],[" + aids + "],[" + tits + "],[" + links + "]]",
                                    "/_sa/mgmt/js/b.js", System.Text.Encoding.UTF8 );
            }
        }
        #endregion
    }
}
