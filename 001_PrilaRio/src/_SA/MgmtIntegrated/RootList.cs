/*
 * The integrated root list is the article RootList page, with nothing changed.
 */
using System.Data.SqlClient;
using PrilaRio._SA.Mgmt.Menu;
using PrilaRio._SA.MgmtArticle;
using System.Web.UI.WebControls;
namespace PrilaRio._SA.MgmtIntegrated
{
	public class RootList:PrilaRio._SA.MgmtArticle.RootList
	{
		
	}
}
