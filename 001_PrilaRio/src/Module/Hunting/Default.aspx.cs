/*
 * Renders a listing page on top of Realty.Default with AId fixed at 2. A base load that throws
 * IndexOutOfRangeException becomes a 404 status. A doubled leading title segment is trimmed. One
 * page of v_Hunting_Paging rows for the current city and query filter is rendered as HTML
 * definition lists with age, sex, title and salary, followed by a paging bar.
 */
using System;
using System.Web;
using PrilaRio.Components;

namespace PrilaRio.Module.Hunting
{
	public class Default : Realty.Default
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			try
			{
				base.Page_Load(sender, e);
			}
			catch (System.IndexOutOfRangeException)
			{
				// Only an out-of-range index is mapped to 404; any other exception from the base
				// load still propagates.
				Response.StatusCode = 404;
				Response.StatusDescription = "Page Not Found";
			}
		}
		
		/// <summary>aid = 2</summary>
		protected override void Reinitialize()
		{
			AId = 2;
		}

		internal override string GetPageHead()
		{
			// Example: a title "X_X_Y" splits into X, X, Y, and because the first two match, "_X"
			// is removed, leaving "X_Y". Replace removes every occurrence of "_X", not just the
			// first.
			string[] Segs = PageTitle.Split('_');
			if (Segs.Length > 1 && Segs[0] == Segs[1])
			{
				PageTitle = PageTitle.Replace("_"+Segs[1], "");
			}
			return base.GetPageHead();
		}

		protected override string GetPaging()
		{
			WebUti.SQLPagination sp = new WebUti.SQLPagination();
			sp.TbName = "v_Hunting_Paging";
			sp.Fields = "userid,age,sex,title,salary,pubdate,btit,ctit,districtname";
			sp.Column = "pubdate";
			sp.Ascending = false;
			// QueryWhere is appended straight after the city condition, so when it is not empty it
			// must begin with its own connector.
			sp.Where = "cityid=" + CityId + QueryWhere;
			sp.PageSize = 20;
			sp.PageNumber = 10;
			System.Data.DataRowCollection drc = sp.GetDataRows();
			if (sp.RecordCount == 0)
			{
				return "暂无相关数据";
			}
			else
			{
				int max = drc.Count;
				string[] output = new string[max];
				for (int i = 0; i < max; i++)
				{
					System.Data.DataRow dr = drc[i];
					// Columns come back in the order of Fields, so dr[0] is userid and must hold
					// an int for this unboxing cast.
					int vid = (int)dr[0];
					string age = dr[1].ToString();
					string sex = dr[2].ToString();
					string title = dr[3].ToString();
					string salary = PageWriter.ParsePrice(AId, 0, dr[4]);
					string pubdat = dr[5].ToString();
					string btitle = dr[6].ToString();
					string ctitle = dr[7].ToString();
					string districtname = dr[8].ToString();
					// Odd rows get the alt class, so the list alternates styles.
					string rclass = (i % 2 == 0) ? "" : " alt";
					// The title is truncated to 25 characters before encoding, so no entity is
					// cut. The search word is then encoded the same way, so it matches inside the
					// encoded text and the inserted span stays markup.
					string shortTitle = HttpUtility.HtmlEncode(WebUti.Utility.Truncate(title, 25, ".."));
					title = HttpUtility.HtmlEncode(title);
					if (!string.IsNullOrEmpty(Word))
					{
						string encodedWord = HttpUtility.HtmlEncode(Word);
						shortTitle = shortTitle.Replace(encodedWord, "<span class=\"wd\">" + encodedWord + "</span>");
					}
					// Only the part of pubdat after its first space is shown, so the date value
					// must contain a space or the index throws.
					output[i] = "<dl class=\"lst" + rclass + "\">" +
					            "<dt class=\"jobtit\"><a href=\"/hunting/" + vid + ".htm\" target=\"_blank\" title=\"" + title + "\">" + shortTitle + "</a> (" + btitle + ")</dt>" +
					            "<dd class=\"age\">" + sex + "</dd>" +
					            "<dd class=\"sex\">" + age + "岁</dd>" +
					            "<dd class=\"ctit\">" + ctitle + "</dd>" +
					            "<dd class=\"salary\">" + salary + "</dd>" +
					            "<dd class=\"districtname\">" + districtname + "</dd>" +
					            "<dd class=\"pub\" title=\"" + pubdat + "\">" + pubdat.Split(' ')[1] + "</dd>" +
					            "</dl>";
				}
				// The paging bar is built from RawUrl and placed after all the rows.
				return string.Join("", output)+sp.GetNormalPagingBar(RawUrl);
			}

			
		}
	}
}
