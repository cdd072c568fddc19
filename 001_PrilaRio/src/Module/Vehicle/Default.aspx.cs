/*
 * Behaves as Realty.Default, except that Reinitialize sets AId to 5.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace PrilaRio.Module.Vehicle
{
	public class Default : Realty.Default
	{
		/// <summary>aid = 5</summary>
		protected override void Reinitialize()
		{
			AId = 5;
		}
	}
}
