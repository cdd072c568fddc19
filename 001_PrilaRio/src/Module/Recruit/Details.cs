using System.Data;
using PrilaRio.Components;

namespace PrilaRio.Module.Recruit
{
    ///<summary>
    ///公司招聘-详情（个人求职详情的基类）
    ///</summary>
    public class Details : Realty.Details
    {
        /// <summary>
        /// 重新初始化页面动作
        /// </summary>
        protected override void Reinitialize()
        {
            AId = 2;
            Trans = 1;

            // AJAX异步回调
            Ajax_WaitCallback();
        }

        /// <summary>
        /// AJAX异步回调
        /// </summary>
        protected virtual void Ajax_WaitCallback()
        {
        }

        /// <summary>
        /// 头部数据替换
        /// </summary>
        protected override void SetPageHead()
        {
            DataRow row = DatTables[0].Rows[0];
            BId = (int)row["bid"];
            CId = (int)row["cid"];
            Title = row["title"].ToString();
            BTit = row["btit"].ToString();
            CTit = row["ctit"].ToString();
            TransTitle = "公司招聘";
            Districtid = (int)row["distid"];
            DistrictName = row["districtname"].ToString();
            PageTitle = CityName + TransTitle + Title;
            Keywords = CityName + DistrictName + "," + TransTitle + "," + CTit;
            Description = CityName + DistrictName + TransTitle + Title + "," + row["company"].ToString();
        }

        /// <summary>
        /// 详细页替换：学历、经验、薪资，其余列同基类
        /// </summary>
        protected override void Details_Replace()
        {
            DataRow row = DatTables[0].Rows[0];
            BodyCacheData = BodyCacheData.Replace("[@degree]", PageWriter.JobDegreeArrayList[(byte)row["degree"]])
                .Replace("[@workyears]", PageWriter.GetWorkyearsDropDownList((byte)row["workyears"], "不限"))
                .Replace("[@salary]", PageWriter.ParseSalary((byte)row["salary"]));
            base.Details_Replace();
        }
    }
}
