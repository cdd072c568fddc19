namespace PrilaRio.Module.FleaMarket
{
	/// <summary>
	/// 跳骚市场
	/// </summary>
	public class Default : Realty.Default
	{
		/// <summary>aid = 3</summary>
		protected override void Reinitialize()
		{
			AId = 3;
		}
	}
}
