namespace PrilaRio.Module.Edu
{
	/// <summary>
	/// 教育培训
	/// </summary>
	public class Default : Realty.Default
	{
		/// <summary>aid = 4</summary>
		protected override void Reinitialize()
		{
			AId = 4;
		}
	}
}
