/*
 * Adds and edits categories under a chosen aid and bid through one stored procedure, which creates
 * a row when given cid 0 and updates that cid otherwise. After each change it rebuilds the article
 * root JavaScript and the categories XML so they match the database.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

using WebUti;

namespace PrilaRio._SA.MgmtCategories
{
    public class Categories_C : Categories_A
    {
        /// <summary>
        /// Reads the edited grid row: editable cells hold their TextBox at control index 1, while
        /// cell 2 is plain text holding the cid. A result below 1 ends with an error; otherwise the
        /// grid leaves edit mode and rebinds.
        /// </summary>
        protected override void OnUpdateCommand_Event( object sender, DataGridCommandEventArgs e )
        {
            AId = int.Parse( ( ( TextBox ) e.Item.Cells[ 0 ].Controls[ 1 ] ).Text.Trim() );
            BId = int.Parse( ( ( TextBox ) e.Item.Cells[ 1 ].Controls[ 1 ] ).Text.Trim() );
            CId = int.Parse( e.Item.Cells[ 2 ].Text.Trim() );
            string tit = ( ( TextBox ) e.Item.Cells[ 3 ].Controls[ 1 ] ).Text.Trim();
            // byte.Parse accepts only 0 to 255 and throws on anything else.
            byte pri = byte.Parse(((TextBox)e.Item.Cells[4].Controls[1]).Text.Trim());

            string spell = ( ( TextBox ) e.Item.Cells[ 5 ].Controls[ 1 ] ).Text.Trim();

            CId = Sp_Categories_C( AId, BId, CId, tit, pri, spell );
            if ( CId < 1 )
                MessageUtil.Terminator( "update failed" );

            PrilaRio._SA.MgmtArticle.RootList.RewriteJavaScript();

            RewriteXml_Categories();

            dataGrid1.EditItemIndex = -1;
            BindGrid1();
        }

        /// <summary>
        /// Batch insert: tits and spells are whitespace-separated lists paired by position, and
        /// each non-empty title becomes a new row by passing cid 0.
        /// </summary>
        protected override void BtnSubmit_Click()
        {
            if ( string.IsNullOrEmpty( this.Request.Form[ "a_aid" ] ) )
                return;

            string sTits = this.Request.Form[ "tits" ].Trim();
            string sSpells = this.Request.Form[ "spells" ].Trim();
            AId = int.Parse( this.Request.Form[ "a_aid" ].Trim() );
            BId = int.Parse( this.Request.Form[ "b_bid" ].Trim() );
            byte pri = byte.Parse( this.Request.Form[ "pri" ].Trim() );

            if ( AId < 1 )
                MessageUtil.Terminator( "Invalid AID" );

            if ( BId < 1 )
                MessageUtil.Terminator( "Invalid BID" );

            string[] tits = Regex.Split( sTits, @"\s+" );
            string[] spells = new string[ tits.Length ];
            // With no spells, the array keeps null entries, so the Trim below throws and the catch
            // supplies an empty spell.
            if ( sSpells != "" )
                spells = Regex.Split( sSpells, @"\s+" );

            string tit = null;
            string spell = null;

            int RESULT = 0;
            for ( int i = 0; i < tits.Length;  i++ )
            {
                tit = tits[ i ].Trim();
                try
                {
                    // The catch also covers titles beyond the end of the spell list; for example,
                    // tits 'A B C' with spells 'a b' gives C an empty spell.
                    spell = spells[ i ].Trim();
                }
                catch
                {
                    spell = "";
                }
                // An empty tits field splits into a single empty string, which is skipped here.
                if ( "" == tit )
                    continue;

                CId = Sp_Categories_C( AId, BId, 0, tit, pri, spell );
                if ( CId < 1 )
                    Response.Write( "Insert failed by 【" + System.Web.HttpUtility.HtmlEncode( tit ) + "】" );
                // RESULT counts every non-empty title, including one whose insert reported
                // failure.
                RESULT++;
            }

            if ( tit != null )
            {
                PrilaRio._SA.MgmtArticle.RootList.RewriteJavaScript();

                RewriteXml_Categories();

                // The redirect carries the cid returned by the last insert.
                MessageUtil.Warning( "", "成功添加了 " + RESULT + " 条三级分类数据",
                    "?aid=" + AId + "&bid=" + BId + "&cid=" + CId, 0 );
            }
            else
            {
                MessageUtil.Warning( "", "添加失败！", "?aid=" + AId + "&bid=" + BId + "&cid=" + CId, 0 );
            }
        }

        /// <summary>
        /// Create or Update
        /// </summary>
        private int Sp_Categories_C( int aid, int bid, int cid, string tit, byte pri, string spell )
        {
            // Returns the identity output of sp_Categories_C, which both callers treat as a
            // failure when it is below 1.
            string SP_NAME = "sp_Categories_C";
            string ID_NAME = "identity";
            string[] COLUMNS_NAME = new string[] { "aid","bid","cid","tit","pri","spell" };

            // The aid and bid values come from the AId and BId members, not the parameters; both
            // callers set those members just before calling, so the two agree.
            object[] VALUES = new object[] { AId, BId, cid, tit, pri, spell };

            // Sizes follow the SQL types in order: three ints, tit up to 50 characters, a one-byte
            // tinyint and spell up to 20.
            int[] SIZES = new int[] { 4, 4, 4, 50, 1, 20 };
            SqlDbType[] SQL_TYPES = new SqlDbType[] { 
                SqlDbType.Int, SqlDbType.Int,SqlDbType.Int,SqlDbType.NVarChar,
                SqlDbType.TinyInt,SqlDbType.NVarChar };
            return SqlDatabase.UpdateReturnInteger( SP_NAME, ID_NAME, COLUMNS_NAME, VALUES, SIZES, SQL_TYPES );
        }

    }
}
