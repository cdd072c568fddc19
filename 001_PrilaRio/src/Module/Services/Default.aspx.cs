/*
 * Lists Services records as links, 60 per page. Initialize sets the template name, reads the wd
 * search word and adds stylesheet and script paths for the current directory. GetPageHead fills
 * the navigation and middle-toolbar placeholders in the base head. GetPageBody reads the body
 * template and puts the rendered list in place of [@Paging].
 */
using System;
using System.Web;
using PrilaRio.Components;
namespace PrilaRio.Module.Services
{
	public class Default : WebPageBaseClass
	{
		private string m_MiddleToolBar = null;
		private string m_QueryString = null;

		internal override void Initialize()
		{
			Filename = "paging";
			// Filename is set before the base Initialize runs; CurrentDirectory is read only after
			// it.
			base.Initialize();
			Word = Request.QueryString["wd"];
			HeadStyles = "/cs/module/uti.css|/cs/module/" + CurrentDirectory + ".css";
			HeadScripts = "/js/module/"+CurrentDirectory+".dat.js";
		}

		/// <summary>Default>>@PageHead</summary>
		internal override string GetPageHead()
		{
			string Html_Head = base.GetPageHead();
			Html_Head = Html_Head.Replace("[@Navigate]", " &gt;&gt; " + Navigate);
			Html_Head = Html_Head.Replace("[@MiddleToolBar]", "<div class=\"u w\"><div id=\"middlebar\">" + m_MiddleToolBar + "</div></div>");
			return Html_Head;
		}

		internal override string GetPageBody()
		{
			string Html_Body = WebUti.FileUtil.ReadFileToEnd(BodyTplsPath);
			Html_Body = Html_Body.Replace("[@Paging]", GetPaging());
			return Html_Body;
		}
		
		protected virtual string GetPaging()
		{
			string word = Word;
			WebUti.AccPaging ap = new WebUti.AccPaging();
			ap.TbName = "Services";
			ap.Fields = "id,tit";
			ap.PrimaryKey = "id";
			ap.Where = m_QueryString;
			ap.Column = "pubdate DESC";
			ap.Ascending = false;
			ap.PageSize = 60;
			ap.PageNumber = 5;
			// A null data set returns the no-data paragraph before any table is touched.
			System.Data.DataSet ds = ap.GetDataSet();
			if (ds == null)
				return "<p>抱歉，暂无相关数据。</p>";
			try
			{
				System.Data.DataTable dt = ds.Tables[0];
				int max = dt.Rows.Count;
				string[] output = new string[max];
				for (int i = 0; i < max; i++)
				{
					System.Data.DataRow dr = dt.Rows[i];
					string hid = dr[0].ToString();
					string tit = dr[1].ToString();
					string rclass = (i % 2 == 0) ? "" : " alt";
					// The title is encoded first and the word is encoded the same way, so
					// highlighting matches the encoded text.
					tit = HttpUtility.HtmlEncode(tit);
					if (!string.IsNullOrEmpty(word))
					{
						string encodedWord = HttpUtility.HtmlEncode(word);
						tit = tit.Replace(encodedWord, "<span class=\"wd\">" + encodedWord + "</span>");
					}
					// Each link has the form /<CurrentDirectory>/<id>.htm.
					output[i] ="<li><a href=\"/"+CurrentDirectory+"/"+hid+".htm\">"+tit+"</a></li>";
				}
				return "<ul onmouseover=\"ulms(this);\">"+String.Join("", output)+"</ul>"+ap.GetPagingBar(RawUrl);
			}catch(NullReferenceException)
			{
			}
			// Reached only after a NullReferenceException while the rows are read; the output is
			// m_QueryString inside a paragraph.
			return "<p>"+m_QueryString+"</p>";
		}
	}
}
