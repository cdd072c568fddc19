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

		/// <summary>只列出地址中 aid 的信息</summary>
		protected override string SetMiddleToolBar()
		{
			string bar = base.SetMiddleToolBar();
			QueryWhere += " AND (aid=" + AId + ")";
			return bar;
		}
	}
}
