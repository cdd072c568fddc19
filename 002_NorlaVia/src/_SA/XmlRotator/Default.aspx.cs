/*
 * Manages the image entries kept in "/xml/viewerData.xml". Page_Load first handles a removexml
 * request, which deletes the entry whose first attribute equals id. It then writes one table row
 * per entry with preview, edit and delete links, so a removal shows up in the same response.
 */
using System;
using System.Data;
using System.Drawing.Drawing2D;
using System.Xml;
using WebUti;

namespace NorlaVia._SA.XmlRotator
{
	/// <summary>
	/// Summary description for XmlRotator.
	/// </summary>
	public class Default : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		// Kernel和WriteLogs类来保持通用性，在所有后台管理页面可以直接引用
		private Kernel o = new Kernel();

		private void Page_Load(object sender, System.EventArgs e)
		{
			Xml_Remove();
			BindGrid1();
		}

		// 删除xml记录
		protected void Xml_Remove()
		{
			if (string.IsNullOrEmpty(Request.QueryString["removexml"])) return;

			string xmlServerPath = "/xml/viewerData.xml";
			string xmlRealPath = Server.MapPath(xmlServerPath);
			
			// A removexml request without id throws here.
			string id = Request.QueryString["id"].Trim();

			XmlDocument oXmlDocument = new XmlDocument();
			oXmlDocument.Load(xmlRealPath);

			int oXmlNodeList_length = oXmlDocument.DocumentElement.ChildNodes.Count;

			for (int i = 0; i < oXmlNodeList_length; i++)
			{
				// Compares against the first attribute of each child. The loop stops after the
				// first match because removing a node shifts the indexes and the count was taken
				// beforehand.
				if (id == oXmlDocument.DocumentElement.ChildNodes.Item(i).Attributes[0].Value.Trim())
				{
					oXmlDocument.SelectSingleNode("viewer").RemoveChild(oXmlDocument.DocumentElement.ChildNodes.Item(i));
					oXmlDocument.Save(xmlRealPath);
					break;
				}
			}
			// Shown whether or not a matching entry was found.
			MessageUtil.Warning("", "删除成功", "?remove finished", 0);
		}

		protected void BindGrid1()
		{
			// Tables[1] of the XML data set supplies, by position, the id, the title, the big
			// image src and the small image src.
			DataTable dt = XmlUtil.GetDataSet("/xml/viewerData.xml").Tables[1];
			string imageid, title, src_big, src_mini;
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				imageid = dt.Rows[i][0].ToString().Trim();
				title = dt.Rows[i][1].ToString().Trim();
				src_big = dt.Rows[i][2].ToString().Trim();
				src_mini = dt.Rows[i][3].ToString().Trim();

				Response.Write("<tr>");
				Response.Write("<td>" + title + "</td>");
				Response.Write("<td><a href=\"" + src_big + "\" target=\"_blank\"><img src=\"/ig/imagelist/1.gif\" alt=\"" + src_big + "\" /></a></td>");
				Response.Write("<td><a href=\"" + src_mini + "\" target=\"_blank\"><img src=\"/ig/imagelist/0.gif\" alt=\"" + src_mini + "\" /></a></td>");
				Response.Write("<td><a href=\"update?id=" + imageid + "\">编辑</a></td>");
				// The delete link passes through the page's removeXml handler, and its return
				// value decides whether the link is followed.
				Response.Write("<td><a href=\"?removexml=1&id=" + imageid + "\" onclick=\"return removeXml(this);\">删除</a></td>");
				Response.Write("</tr>");
			}
		}
	}
}
