namespace PrilaRio.Module.Vehicle
{
    ///<summary>
    ///车辆买卖-详情
    ///</summary>
    public class Details : FleaMarket.Details
    {
        /// <summary>aid = 5</summary>
        protected override void Reinitialize()
        {
            AId = 5;
        }
    }
}
