using System.Data;
using PrilaRio.Components;

namespace PrilaRio.Module.FleaMarket
{
    ///<summary>
    ///跳骚市场-详情（宠物、车辆详情的基类）
    ///</summary>
    public class Details : Realty.Details
    {
        protected override void Reinitialize()
        {
            AId = 3;
        }

        protected override void SetPageHead()
        {
            DataRow dr = DatTables[0].Rows[0];
            Trans = byte.Parse(dr["trans"].ToString());
            BId = (int)dr["bid"];
            CId = (int)dr["cid"];
            Title = dr["title"].ToString();
            BTit = dr["btit"].ToString();
            CTit = dr["ctit"].ToString();
            Districtid = (int)dr["distid"];
            DistrictName = dr["districtname"].ToString();
            TransTitle = GetTransSingleRow()[0].ToString();
            PageTitle = Title + " - " + CityName + BTit;
            Keywords = CityName + "," + DistrictName + "," + BTit + "," + CTit;
            Description = CityName + DistrictName + TransTitle + BTit + "," + Title + "," + PageWriter.ParsePrice(AId, Trans, dr["price"].ToString());
        }
    }
}
