/*
 * Renders a company detail page. Initialize gets an integer id through Utility.GetInt32, calls the
 * stored procedure sp_company_Detail with that id, the city and the user, and keeps the returned
 * tables: table 0 is the company row, table 1 its image URLs and table 2 its job postings.
 * GetPageBody then reads the body template into BodyCacheData and fills its [@...] placeholders in
 * order: site name, the positions list from GetPaging, one placeholder per company column, then
 * the images. Each replacement step rewrites that shared string, so the template must be loaded
 * before any of them runs.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using WebUti;
using PrilaRio.Components;

namespace PrilaRio.Module.Company
{
public class Details : WebPageBaseClass
{
	//===========================参数属性===========================//

	private string m_BodyCacheData;


	protected string BodyCacheData
	{
		get
		{
			return m_BodyCacheData;
		}
		set
		{
			m_BodyCacheData = value;
		}
	}


	protected virtual void Reinitialize()
	{
		// An empty company table ends the request with a 404; Response.End aborts it, so the rest
		// of Initialize does not run.
		if( DatTables[0].Rows.Count == 0 )
		{
			Response.Clear();
			Response.StatusCode = 404;  // HTTP 状态码
			Response.StatusDescription = "Page Not Found";  // HTTP 状态提示信息
			Response.Write("Page Not Found");
			Response.End();
		}
		else
		{
			// Column 8 of the company row serves as title and description, and GetPaging reuses it
			// in its heading.
			PageTitle = DatTables[0].Rows[0][8].ToString();
			Keywords = "公司介绍";
			Description = PageTitle;
		}
	}


	internal override void Initialize()
	{
		PrimaryKey = Utility.GetInt32("id");
		Filename = "detail";

		base.Initialize();


		DatTables = SqlDatabase.GetDataSet
		(
			"sp_company_Detail",
			new string[]{ "id", "cityid", "userid" },
			new object[]{ PrimaryKey, CityId, o.UserId },
			new int[]{ 4, 4, 4 },
			new SqlDbType[]{ SqlDbType.Int, SqlDbType.Int, SqlDbType.Int }
		).Tables;


		Reinitialize();
		// Image rows are kept for Images_Replace, which skips its work when this field is null.
		m_Images_Rows = DatTables[1].Rows;
	}


	internal override string GetPageHead()
	{
		HeadStyles = "/cs/module/uti.css|/cs/module/job.css";
		HeadScripts = "/js/module/uti.js?a=0,0,0,0|/js/module/job.js";

		return base.GetPageHead();
	}


	internal override string GetPageBody()
	{
		BodyCacheData = FileUtil.ReadFileToEnd(BodyTplsPath);
		BodyCacheData = BodyCacheData.Replace("[@SiteName]", WebSiteName);
		BodyCacheData = BodyCacheData.Replace("[@Positions]", GetPaging());

		Details_Replace();
		Images_Replace();
		return BodyCacheData;
	}


	protected virtual void Details_Replace()
	{
		DataTable datTable = DatTables[0];
		string field, value;


		// Only the first row is used; each column named X fills the placeholder [@X].
		int i, ci = datTable.Columns.Count;
		for( i = 0; i < ci; i++ )
		{
			field = datTable.Columns[i].ColumnName;
			value = datTable.Rows[0][i].ToString();


			switch(field)
			{
			case "type"  : value = PageWriter.SelectValueFromXml("/xml/job/company_type.xml", value);  break;
			case "scale" : value = PageWriter.SelectValueFromXml("/xml/job/company_scale.xml", value);break;
			case "website":
				if( "" != value )
				{
					if( !value.StartsWith("http://") ) value = "http://" + value;
					value = HttpUtility.HtmlEncode(value);
					value = "<br />公司网站：<a href=\"" + value + "\" target=\"_blank\">" + value + "</a>";
				}
				break;
			case "name"   : if( "" != value ) value = "联系人：" + HttpUtility.HtmlEncode(value) + "<br />"; break;
			case "mobile" : if( "" != value ) value = "手 机：" + HttpUtility.HtmlEncode(value) + "<br />"; break;
			case "tel"    : if( "" != value ) value = "固 话：" + HttpUtility.HtmlEncode(value) + "<br />"; break;
			case "fax"    : if( "" != value ) value = "传 真：" + HttpUtility.HtmlEncode(value) + "<br />"; break;
			case "email"  : if( "" != value ) value = "邮 箱：" + HttpUtility.HtmlEncode(value) + "<br />"; break;
			case "qq"     : if( "" != value ) value = "Q　Q：" + HttpUtility.HtmlEncode(value); break;
			case "introduce":
				value = HttpUtility.HtmlEncode(value);
				value = value.Replace(Environment.NewLine, "<br/>");
				// The lazy \s+? matches a single whitespace character each time, so three spaces
				// become three full-width spaces; the inserted <br/> tags contain no whitespace
				// and survive.
				value = Regex.Replace(value, @"\s+?", "　");
				break;
			default:
				value = HttpUtility.HtmlEncode(value);
				break;
			}


			m_BodyCacheData = m_BodyCacheData.Replace("[@" + field + "]", value);
		}
	}


	private DataRowCollection m_Images_Rows;

	protected void Images_Replace()
	{
		if( m_Images_Rows == null ) return;


		DataRowCollection drc = m_Images_Rows;
		int i, ci = drc.Count;
		string s = null;


		// With no image rows s stays null, and String.Replace with a null replacement removes the
		// [@Images] placeholder.
		if( ci > 0 )
		{
			string[] sa = new string[ci];
			for( i = 0; i < ci; i++ )
			{
				sa[i] = "<img src=\"" + HttpUtility.HtmlEncode(drc[i][0].ToString())
					  + "\" onload=\"igDetail_load(this);\" style=\"display:none;\" />";
			}
			s = string.Join("<br />", sa);
		}


		m_BodyCacheData = m_BodyCacheData.Replace("[@Images]", s);
	}



	protected string GetPaging()
	{
		try
		{


		DataRowCollection drc = DatTables[2].Rows;
		int i, ci = drc.Count;
		string[] sa = new string[ci];


		int id;
		string title, pubDate, provinceName, cityName, cityDir;
		string salary, tempClassName;


		for( i = 0; i < ci; i++ )
		{
			// Column 0 must be an int and column 2 a byte; any other type throws
			// InvalidCastException, which is not caught here.
			id = (int)drc[i][0];
			title = drc[i][1].ToString();
			salary = PageWriter.ParseSalary((byte)drc[i][2]);
			pubDate = drc[i][3].ToString();
			provinceName = drc[i][4].ToString();
			cityDir = drc[i][5].ToString().Trim();
			cityName = drc[i][6].ToString();


			// Rows alternate classes: rows 0 and 2 get "lst", rows 1 and 3 get "lst alt".
			tempClassName = (0==i%2) ? "" : " alt";
			sa[i]
				= "<dl class=\"lst" + tempClassName + "\">"
				+ "<dt><a href=\"http://" + HttpUtility.HtmlEncode(cityDir) + Domain + "/recruit/" + id + ".htm\" target=\"_blank\">" + HttpUtility.HtmlEncode(title) + "</a></dt>"
				+ "<dd class=\"cityname\">" + HttpUtility.HtmlEncode(provinceName) + " " + HttpUtility.HtmlEncode(cityName) + "</dd>"
				+ "<dd class=\"salary\">" + salary + "</dd>"
				+ "<dd class=\"pub\">" + DateTimeUtil.FormatToMonth(pubDate) + "</dd>"
				+ "</dl>"
				;
		}


		return "<div class=\"bg0\"><b>" + HttpUtility.HtmlEncode(DatTables[0].Rows[0][8].ToString()) + "所有职位</b></div> <div id=\"positions\">" + string.Join("", sa) + "</div>";


		}
		catch(NullReferenceException){}


		// A NullReferenceException while building the list leaves the [@Positions] placeholder
		// empty.
		return "";
	}
}
}
