/*
 * Lets an admin edit an XML file of rule entries through a DataGrid. Page_Load takes the file's
 * URL, a title and a target URL from the query string, maps the file to a disk path and loads it
 * into m_DataSet on every request, before any grid command handler runs. The edit and cancel
 * commands only change which row is in edit mode. The update command writes a new file from the
 * loaded rows, with the edited row's values swapped in, then reloads the file and rebinds the
 * grid.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebUti;
namespace PrilaRio.JALMENIA.MgmtGatherer
{
	public class XmlRegexUtilEdiotr : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DataGrid dataGrid1;

		#region Define Fields and Properties
		private string m_RegexXmlUrl;
		protected string RegexXmlUrl { get { return this.m_RegexXmlUrl; } }
		/// <summary>
		/// Physical path from Server.MapPath; the same path is read in Page_Load and overwritten on
		/// update.
		/// </summary>
		private string m_RegexXmlPath;
		protected string RegexXmlPath { get { return this.m_RegexXmlPath; } }
		private string m_TargetUrl;
		protected string TargetUrl { get { return this.m_TargetUrl; } }
		private string m_Title;
		protected string CurrentTitle { get { return this.m_Title; } }
		/// <summary>
		/// Loaded only when xmlurl is present; otherwise it stays null and the grid binds to
		/// nothing.
		/// </summary>
		private DataSet m_DataSet;
		#endregion
		
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.m_RegexXmlUrl = this.Request.QueryString["xmlurl"];
			if ( !string.IsNullOrEmpty(this.m_RegexXmlUrl) )
			{
				this.m_RegexXmlPath = this.Server.MapPath(this.m_RegexXmlUrl.Trim());
				this.m_Title = this.Request.QueryString["title"].Trim();
				this.m_TargetUrl = this.Request.QueryString["targeturl"].Trim();
				this.m_DataSet = XmlUtil.GetDataSet(this.m_RegexXmlPath);
			}
			// Postbacks rebuild the grid from view state; only a command handler rebinds it after
			// the first request.
			if ( !this.Page.IsPostBack )
			{
				this.BindGrid();
			}
		}
		
		#region Grid Event Functions
		protected virtual void BindGrid()
		{
			this.dataGrid1.DataSource = m_DataSet;
			this.dataGrid1.DataBind();
		}

		
		protected virtual void OnEditCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			// The grid must be rebound for the chosen row to render with its edit template.
			this.dataGrid1.EditItemIndex = e.Item.ItemIndex;
			BindGrid();
		}
		
		protected virtual void OnCancelCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			this.dataGrid1.EditItemIndex = -1;
			BindGrid();
		}
		
		protected virtual void OnUpdateCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			// Cell 0 holds the key as plain text, and cells 1 and 2 hold the edit TextBoxes at
			// control index 1 of their template.
			string title = e.Item.Cells[0].Text.Trim();
			string title1 = ((TextBox)e.Item.Cells[1].Controls[1]).Text.Trim();
			string title2 = ((TextBox)e.Item.Cells[2].Controls[1]).Text.Trim();
			StringBuilder s = new StringBuilder();
			s.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			s.AppendLine("<a>");
			// The whole file is regenerated from this request's DataSet. Every row whose trimmed
			// first column equals the key gets the new values, so duplicate keys would all be
			// overwritten.
			DataRowCollection rows = m_DataSet.Tables[0].Rows;
			int l = rows.Count;
			string t, t1, t2;
			for ( int i = 0; i < l; i++ )
			{
				t = rows[i][0].ToString().Trim();
				if ( title == t )
				{
					t1 = title1;
					t2 = title2;
				}
				else
				{
					t1 = rows[i][1].ToString().Trim();
					t2 = rows[i][2].ToString().Trim();
				}
				s.AppendLine("<b>");
				s.AppendLine("<c>" + t + "</c>");
				// CDATA keeps characters such as < and & in the values literal, without escaping.
				s.AppendLine("<d><![CDATA[" + t1 + "]]></d>");
				s.AppendLine("<e><![CDATA[" + t2 + "]]></e>");
				s.AppendLine("</b>");
			}
			s.AppendLine("</a>");
			
			FileUtil.CreateFile(s.ToString(), this.m_RegexXmlPath, Encoding.UTF8);
			this.m_DataSet = XmlUtil.GetDataSet(this.m_RegexXmlPath);//重新读取，显示保存后的规则
			
			this.dataGrid1.EditItemIndex = -1;
			BindGrid();
		}
		
		protected virtual void OnDeleteCommand_Event(object sender, DataGridCommandEventArgs e)
		{
		}
		
		protected virtual void OnItemCreated_Event(object sender, DataGridItemEventArgs e)
		{
			// The last cell's first control is the delete LinkButton; returning del(this) from
			// onclick lets the client cancel the postback by returning false.
			if ( e.Item.ItemType == ListItemType.Item
			   || e.Item.ItemType == ListItemType.AlternatingItem
			   || e.Item.ItemType == ListItemType.EditItem )
			{
				LinkButton doDel = (LinkButton)e.Item.Cells[e.Item.Cells.Count - 1].Controls[0];
				doDel.Attributes.Add("onclick", "return del(this);");
			}
			// Header and footer rows have ItemIndex -1, so only data rows get the hover handler.
			if ( e.Item.ItemIndex >= 0 )
				e.Item.Attributes.Add("onmouseover", "m(this);");

		}
		#endregion
	}
}
