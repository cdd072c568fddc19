/*
 * Declares a menu class with only a public parameterless constructor; all behaviour comes from
 * SAClsMgmtMenuBaseClass.
 */
using WebUti;
using System.Web.UI.WebControls;

namespace PrilaRio._SA.Mgmt.Menu
{
	/// <summary>
	/// 管理首页菜单（主）
	/// </summary>
	public class SUClsMgmtMenu : SAClsMgmtMenuBaseClass {

		public SUClsMgmtMenu() { }

	}
}
