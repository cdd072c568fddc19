/*
 * Education detail page: it reuses Realty.Details, changing only the area id and how the page head
 * is filled from the first result row.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebUti;

namespace PrilaRio.Module.Edu
{
    ///<summary>
    ///教育培训-详情
    ///</summary>
    public partial class Details : Realty.Details
    {
        protected override void Reinitialize()
        {
            AId = 4;
        }

        protected override void SetPageHead()
        {
            // All values come from the first row of the first table. The title is "{title} -
            // {city}{btit}", so "Piano", "CityA" and "Music" give "Piano - CityAMusic", and the
            // description takes column 16 by position.
            DataRow dr = DatTables[0].Rows[0];
            Trans = byte.Parse(dr["trans"].ToString());
            BId = (int)dr["bid"];
            CId = (int)dr["cid"];
            Title = dr["title"].ToString();
            BTit = dr["btit"].ToString();
            CTit = dr["ctit"].ToString();
            Districtid = (int)dr["distid"];
            DistrictName = dr["districtname"].ToString();
            TransTitle = dr["transTit"].ToString();
            PageTitle = Title + " - " + CityName + BTit;
            Keywords = CityName + "," + DistrictName + "," + BTit;
            Description = CityName + DistrictName + dr[16] + TransTitle + BTit;
        }
    }
}
