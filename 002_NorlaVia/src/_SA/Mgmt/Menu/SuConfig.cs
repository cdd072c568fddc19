/*
 * Reuses the SaConfig menu editor for a second pair of XML menu files and a second pair of
 * generated script files. All request handling, rendering and cascading deletes are inherited
 * unchanged. The overrides only repoint the data files and write the arrays to su_a.js and su_b.js
 * instead of sa_a.js and sa_b.js. Because the overrides are virtual dispatch targets, the
 * inherited save code calls these versions whenever it regenerates scripts.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebUti;

namespace NorlaVia._SA.Mgmt.Menu
{
    public class SuConfig : _Sa.Mgmt.Menu.SaConfig
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            // These assignments must come before base.Page_Load, which reads both files and
            // handles the action.
            ClsXmlPath = "/App_Data/mgmt/_suClsMgmtMenu.xml";
            SubXmlPath = "/App_Data/mgmt/_suSubMgmtMenu.xml";

            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Same output as the base version, read through ClsXmlPath so the swapped file is used.
        /// </summary>
        protected override void RewriteClsJs()
        {
            String idmsg = null;
            String textmsg = null;

            DataSet ds = XmlUtil.GetDataSet(ClsXmlPath);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                idmsg += ds.Tables[0].Rows[i][0] + ",";
                textmsg += "'" + ds.Tables[0].Rows[i][1] + "',";
            }

            if (idmsg != null && idmsg.IndexOf(",") > -1)
            {
                idmsg = idmsg.Substring(0, idmsg.Length - 1);
                textmsg = textmsg.Substring(0, textmsg.Length - 1);

                FileUtil.CreateFile(
                    "var clsArrayList=[[" + idmsg + "],[" + textmsg + "]]",
                    "/_sa/mgmt/js/su_a.js",
                    System.Text.Encoding.UTF8
                );
            }
        }

        /// <summary>
        /// Writes the four-array child script for the swapped child file.
        /// </summary>
        protected override void RewriteSubJs()
        {
            String idmsg = null;
            String clsIdmsg = null;
            String textmsg = null;
            String linkmsg = null;

            DataSet ds = XmlUtil.GetDataSet(SubXmlPath);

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
                    "var subArrayList=[[" + idmsg + "],[" + clsIdmsg + "],[" + textmsg + "],[" + linkmsg + "]]", "/_sa/mgmt/js/su_b.js",
                    System.Text.Encoding.UTF8
                );
            }
        }
    }
}
