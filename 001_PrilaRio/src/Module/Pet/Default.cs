/*
 * Runs the Realty listing page unchanged except that Reinitialize sets AId to 7.
 */
using System.Web.UI.HtmlControls;
using WebUti;
namespace PrilaRio.Module.Pet
{
	/// <summary>
	/// 宠物
	/// </summary>
	public class Default:PrilaRio.Module.Realty.Default
	{		
		protected override void Reinitialize()
		{
			AId = 7;
		}
	}
}
