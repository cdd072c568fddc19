/*
 * Shows a read-only profile of the user whose id is in the query string: a row of links to that
 * user's listings in each section, then every column of the user's record as a label and a value.
 */
using System;

using WebUti;

namespace PrilaRio._SA.MgmtUsers
{
    public class Update : System.Web.UI.Page
    {
        private string m_UId;
        private Kernel m_Kernel = new Kernel();
        protected void Page_Load( object sender, EventArgs e )
        {
            // Read on every request, but the profile is written only on the first, non-postback
            // load.
            m_UId = Request.QueryString[ "id" ];
            if ( !Page.IsPostBack )
            {
                UserInfoShow();
            }
        }

        protected void UserInfoShow()
        {
            int userId;
            // A missing or non-numeric id leaves userId at 0; only the parsed integer goes into
            // the query text, while the links use the raw id, URL-encoded.
            int.TryParse( m_UId, out userId );
            object[,] fields = SqlDatabase.GetColumnFields( "SELECT * FROM [Users] WHERE userid=" + userId );
            string sUId = Server.UrlEncode( m_UId );

            Response.Write( "<dl class=\"datLst\">" );
            Response.Write( "<dt>房产统计：</dt>" );
            Response.Write( "<dd>" );
            Response.Write( "<dd></dd>" );
            // The counts shown in these links are fixed at 0.
            Response.Write( "<a target=\"_blank\" href=\"/realty/a1.htm?uid=" + sUId + "\">租房售房(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/vehicle/a1.htm?uid=" + sUId + "\">车辆买卖(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/fleamarket/a1.htm?uid=" + sUId + "\">跳骚市场(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/edu/a1.htm?uid=" + sUId + "\">家教培训(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/pet/a1.htm?uid=" + sUId + "\">宠物买卖(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/recruit/a1.htm?uid=" + sUId + "\">公司招聘(0)</a> | " );
            Response.Write( "<a target=\"_blank\" href=\"/hunting/a1.htm?uid=" + sUId + "\">个人求职(0)</a>" );
            Response.Write( "</dd>" );
            Response.Write( "</dl>" );


            // Row 0 of fields holds the column names and row 1 the values; GetUpperBound gives the
            // last column index, so the loop includes it.
            int col = fields.GetUpperBound( 1 );
            string colName, colValue;
            for ( int i = 0; i <= col; i++ )
            {
                colName = fields[ 0, i ].ToString();
                colValue = fields[ 1, i ].ToString().Trim();
                Response.Write( "<dl class=\"datLst\">" );
                Response.Write( "<dd>" );
                Response.Write( "<dt>" + colName + "：</dt>" );
                // Values are HTML-encoded, while column names are written as returned.
                Response.Write( "<dd>" + System.Web.HttpUtility.HtmlEncode( colValue ) + "</dd>" );
                Response.Write( "</dl>" );
            }
        }
    }
}
