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
			// 文章地址不带 a17（PageWriter.GetRewriteUrl），而查询栏的链接按 a\d+ 拼接：补上
			RawUrl = System.Text.RegularExpressions.Regex.Replace(RawUrl, @"^/article/(?=[b-g]\d)", "/article/a17");
		}
	}
}
