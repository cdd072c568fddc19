using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PrilaRio._SA.MgmtIntegrated
{
    public partial class NodeList : MgmtCategories.Categories_C
    {
    }
}
