namespace PrilaRio.Module.Article
{
	/// <summary>
	/// 文章
	/// </summary>
	public class Default : Realty.Default
	{
		/// <summary>aid = 17</summary>
		protected override void Reinitialize()
		{
			AId = 17;
		}
	}
}
