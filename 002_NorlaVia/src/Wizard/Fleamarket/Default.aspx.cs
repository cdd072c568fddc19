using System.Data.SqlClient;
using NorlaVia.Components;
using WebUti;
using NorlaVia.Wizard.Realty;

namespace NorlaVia.Wizard.Fleamarket
{
	/// <summary>
	/// 二手物品
	/// </summary>
	/// <remarks>
	/// 继续发布：/wizard/fleamarket?spell=zengcheng<br />
	/// 编辑：/wizard/fleamarket?spell=zengcheng&id=2<br />
	/// </remarks>
	public class Default : NorlaVia.Wizard.Realty.Default
	{
	}

}
