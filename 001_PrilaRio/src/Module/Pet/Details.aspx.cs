/*
 * Pet trading detail page that behaves like the flea market detail page but sets area id 7.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PrilaRio.Module.Pet
{
    ///<summary>
    ///宠物交易-详情
    ///</summary>
    public partial class Details : PrilaRio.Module.FleaMarket.Details
    {
        protected override void Reinitialize()
        {
            AId = 7;
        }
    }
}
