/*
 * Manages the entries of /xml/viewerData.xml. Every load runs Xml_Remove, which deletes the entry
 * named in the query string when "removexml" is present. BindGrid1 writes one table row per entry,
 * and its delete links call back into that removal with removexml=1&id=….
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Web.Caching;

namespace PrilaRio._SA.XmlRotator
{
    public partial class Default : System.Web.UI.Page
    {
        protected HtmlForm form1;

        WebUti.Kernel kernel = new WebUti.Kernel();        

        protected void Page_Load(object sender, EventArgs e)
        {
            Xml_Remove();
        }

        protected void Xml_Remove() {
            // Any non-empty removexml value starts a removal, after which an id is required; a
            // missing id makes Trim throw.
            if (string.IsNullOrEmpty(Request.QueryString["removexml"]))
                return;

            string id = Request.QueryString["id"].Trim();

            string xmlPath = Server.MapPath("/xml/viewerData.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);

            // Entries are matched by their first attribute, trimmed, against the trimmed id; only
            // the first match is removed, and the file is saved once before the loop stops.
            int xmlLength = xmlDoc.DocumentElement.ChildNodes.Count;
            for (int i = 0; i < xmlLength; i++) {
                if (id == xmlDoc.DocumentElement.ChildNodes.Item(i).Attributes[0].Value.Trim()) {
                    // The removal goes through the node named "viewer", so the root element must
                    // carry that name for the child to be found there.
                    xmlDoc.SelectSingleNode("viewer").RemoveChild(xmlDoc.DocumentElement.ChildNodes.Item(i));
                    xmlDoc.Save(xmlPath); break;
                }
            }
            // The success message is shown whether or not an entry matched.
            WebUti.MessageUtil.Warning("", "删除成功", "?remove finished", 0);
        }

        protected void BindGrid1()
        {
            // The entries are the second table of the data set read from the XML, with columns
            // taken by position as id, priority, picture, second picture and URL.
            System.Data.DataTable dTabs = WebUti.XmlUtil.GetDataSet("/xml/viewerData.xml").Tables[1];

            string xId, xPri, xPic, xPic2, xUrl;
            for (int ii = 0; ii < dTabs.Rows.Count; ii++)
            {
                xId = dTabs.Rows[ii][0].ToString().Trim();
                xPri = dTabs.Rows[ii][1].ToString().Trim();
                xPic = dTabs.Rows[ii][2].ToString().Trim();
                xPic2 = dTabs.Rows[ii][3].ToString().Trim();
                xUrl = dTabs.Rows[ii][4].ToString().Trim();

                Response.Write("<tr>");
                Response.Write("<td>" + xPri + "</td>");
                // Each picture column shows a fixed icon that opens the stored image path in a new
                // window.
                Response.Write("<td><a href=\"" + xPic + "\" target=\"_blank\"><img src=\"/ig/imagelist/1.gif\" alt=\"" + xPic + "\" /></a></td>");
                Response.Write("<td><a href=\"" + xPic2 + "\" target=\"_blank\"><img src=\"/ig/imagelist/0.gif\" alt=\"" + xPic2 + "\" /></a></td>");                
                Response.Write("<td><a href=\"update?id=" + xId + "\">编辑</a></td>");
                // The delete link goes through removeXml(this) before it is followed back to this
                // page.
                Response.Write("<td><a href=\"?removexml=1&id=" + xId + "\" onclick=\"return removeXml(this);\">删除</a></td>");
                Response.Write("</tr>");
            }
        }
    }
}
