namespace PrilaRio.Module.Integrated
{
	/// <summary>
	/// 整合信息
	/// </summary>
	public class Default : Article.Default
	{
		/// <summary>aid = a（18-20）</summary>
		protected override void Reinitialize()
		{
			AId = WebUti.Utility.GetInt32("a");
		}
	}
}
