/*
 * Shows a source file as HTML text by reading Default.aspx.cs, turning line breaks into br tags
 * and each space into two non-breaking spaces.
 */
using System;
using System.Web;
using WebUti;

namespace NorlaVia.Tools.SMSReceiver
{
	public class GetSMSReceiverCode: System.Web.UI.Page
	{
		protected
		void Page_Load(object sender, System.EventArgs e)
		{
				
		}

		protected
		void ShowSMSReceiverCode()
		{
			string Html = WebUti.FileUtil.ReadFileToEnd("Default.aspx.cs");

			Html = Html.Replace( Environment.NewLine, "<br/>" );
			Html = Html.Replace( " ", "&nbsp;&nbsp;" );

			Response.Write( Html );
		}
	}
}
