/*
 * Builds the city selection pages from the enabled provinces and cities. Initialize loads both
 * tables into fields that every other method reads, so it must have run before Startup or
 * GetCityDataList. Startup acts only on a posted act of buildStaticCitiesPage: it fills the
 * cityselects.tpl template, writes the alphabetic and province pages, then writes a redirect page
 * for every city under /cities/{spell}/. Each city links to its own host built from spell and
 * o.RootDomain.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebUti;

namespace PrilaRio._SA.MgmtCitySelects
{
	public class Default : WebPageBaseClass
	{
		// 定制页面标题
		private const string TITLE_ALPHABETIC			="按字母选择城市 - 免费发布租房、车辆买卖、家教、培训、猫狗鱼虫";
		private const string TITLE_PROVINCE				="按字省份择城市 - 免费发布售房、招聘、求职、宠物买卖、跳骚市场";

		/// <summary>
		/// Output paths of the two static selection pages; each page links to the other.
		/// </summary>
		private const string PAGE_ALPHABETIC			="/wizard/alphabetic.html";
		private const string PAGE_PROVINCE				="/wizard/province.html";

		
		private string[] m_ProvinceOptions				=null;
		private string m_ViewModeTitle					=null;

		/// <summary>
		/// Cities hold provinceid, cityid, cityname, spell and foreColor, and provinces hold
		/// provinceid and provincename; the numeric column indexes below rely on that order.
		/// </summary>
		private DataTable m_Area_City;
		private DataTable m_Area_Province;

		#region	

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender,e);
		}
		#endregion
		
		#region
		internal override void Startup()
		{
			Action					=Request.Form["act"];

			if(Action!="buildStaticCitiesPage")return;

			// 生成静态文件
			try
			{
				// Passing the non-empty Action makes GetCityDataList write both static selection
				// pages.
				string pageListHeader	=GetCityDataList(Cfgs[0][1].ToString(),Cfgs[2][1].ToString(),Action);

				
				int provinceid;
				string cityName,spell;
				DataRowCollection rows	=m_Area_City.Rows;
				int length				=rows.Count;
				for(int i=0;i<length;i++)
				{					
					provinceid			=(int)rows[i][1];
					cityName			=rows[i][2].ToString();
					spell				=rows[i][3].ToString();

					pageListHeader="<html><head><title>[@CityName]地址已改变，正在重定向</title><meta http-equiv=\"refresh\" content=\"0; url=[@url]\" /><script type=\"text/javascript\">location='[@url]';</script></head><body></body>"
						.Replace("[@CityName]",cityName)
						.Replace("[@url]","http://"+spell+"."+o.RootDomain);

					FileUtil.CreateDirectory("/cities/"+spell);
					FileUtil.CreateFile(pageListHeader,"/cities/"+spell+"/index.html",Encoding.Default);
				}


				// A ThreadAbortException from the block is caught on its own and not reported,
				// while any other exception is shown with its full text.
				MessageUtil.Terminator(Action);
			}
			catch(ThreadAbortException){}
			catch(Exception error)
			{
				 MessageUtil.Terminator(error.ToString());
			}
		}

		internal override void Initialize()
		{
			// One batch, two result sets: tables[0] holds provinces and tables[1] cities, both
			// limited to state 1.
			DataSet set					=SqlDatabase.GetDataSet("SELECT provinceid,provincename FROM [Area_Province] WHERE state=1;SELECT provinceid,cityid,cityname,spell,foreColor FROM [Area_City] WHERE state=1");
			DataTableCollection tables	=set.Tables;

			m_Area_Province				=tables[0];
			m_Area_City					=tables[1];
		}
		#endregion

		#region	

		///<summary>
		///返回城市选择列表
		///</summary>
		///<returns></returns>
		public string GetCityDataList(string icpString,string siteName,string requestBuildStaticHtmlPage)
		{
			DataRowCollection rows			=m_Area_Province.Rows;
			int length						=rows.Count;
			m_ProvinceOptions				=new string[length];
			for(int i=0;i<length;m_ProvinceOptions[i]="<option value=\""+rows[i][0]+"\">"+rows[i][1]+"</option>",i++);
	
			string template					=FileUtil.ReadFileToEnd("cityselects.tpl");
			template						=template.Replace("[@Host]","."+o.RootDomain);
			template						=template.Replace("[@ICP]",icpString);
			template						=template.Replace("[@CityJavaScript]",GetCityJavaScript());
			template						=template.Replace("[@ProvinceOptions]",string.Join("",m_ProvinceOptions));
			template						=template.Replace("[@SiteName]",siteName);
			
			// When building, the template is rendered once per view; otherwise it is filled for
			// the alphabetic view. The third argument is the label of the other view, which
			// BuildCityHtmlPage uses to choose the file to write.
			if(!string.IsNullOrEmpty(requestBuildStaticHtmlPage))
			{
				BuildCityHtmlPage(template,GetAreaByAlphabet(),"按省份选择城市");
				BuildCityHtmlPage(template,GetAreaByProvince(),"按字母选择城市");
			}
			else
			{
				template						=template.Replace("[@ViewModeTitle]","按字母选择城市");
				template						=template.Replace("[@ViewMode]","<a href=\"//wizard/province.html\">按省份选择城市</a>");
				template						=template.Replace("[@AreaList]",GetAreaByAlphabet());
			}

			return template;
		}

		///<summary>
		///根据首字母获取城市下拉菜单列表
		///</summary>
		///<returns></returns>
		private string GetAreaByAlphabet()
		{
			// Letters without cities leave a null slot, which string.Join treats as empty, so only
			// letters with cities produce a block.
			string[] alphabets			={"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"};
			int length					=alphabets.Length;
			string[] cityList			=new string[length];

			string cityStrings			=null;

			for(int i=0;i<length;i++)
			{
				cityStrings				=GetCityByAlphabet(alphabets[i]);

				if(cityStrings=="")continue;

				cityList[i]				="<dl><dt>"+alphabets[i]+".</dt><dd>"+cityStrings+"</dd></dl>";
			}

			return string.Join("",cityList);
		}

		///<summary>
		///根据首字母获取省下属城市
		///</summary>
		///<returns></returns>
		private string GetCityByAlphabet(string alphabet)
		{
			string rootDomain			=o.RootDomain;

			DataRowCollection rows		=m_Area_City.Rows;
			int length					=rows.Count;
			// Sized for every city with only matching slots filled; the match is case-insensitive
			// on the first letter of spell, so "abc" is listed under A.
			string[] cityList			=new string[length];
			
			int cityid;
			string cityName,spell;
			string foreColor;

			for(int i=0;i<length;i++)
			{
				spell					=rows[i][3].ToString();

				if(!spell.ToLower().StartsWith(alphabet.ToLower()))continue;

				cityid					=(int)rows[i][1];
				cityName				=rows[i][2].ToString();
				foreColor				=rows[i][4].ToString();
				// An empty foreColor gives no style attribute; otherwise the link gets an inline
				// colour.
				foreColor				="" !=foreColor ? " style=\"color:"+foreColor+";\"":null;
			
				cityList[i]				="<a href=\"http://"+spell+"."+rootDomain+"\""+foreColor+">"+cityName+"</a>";
			}

			return string.Join("",cityList);
		}

		///<summary>
		///根据省份得到省
		///</summary>
		///<returns></returns>
		private string GetAreaByProvince()
		{
			DataRowCollection rows		=m_Area_Province.Rows;
			int length					=rows.Count;
			string[] cityList			=new string[length];
			
			int provinceid;
			string provincename;

			for(int i=0;i<length;i++)
			{
				provinceid				=(int)rows[i][0];
				provincename			=rows[i][1].ToString();

				// Provinces with provinceid below 5 get no block in the province view.
				if(provinceid<5)continue;

				cityList[i]				="<dl><dt>"+provincename+"</dt><dd>"+GetAreaCity(provinceid)+"</dd></dl>";
			}
			return string.Join("",cityList);
		}

		///<summary>
		///根据省份得到城市
		///</summary>
		///<returns></returns>
		private string GetAreaCity(int provinceid)
		{
			string rootDomain			=o.RootDomain;

			DataRowCollection rows		=m_Area_City.Rows;
			int length					=rows.Count;
			string[] cityList			=new string[length];
			
			int cityid;
			string cityName,spell,foreColor;
			
			for(int i=0;i<length;i++)
			{
				// A city belongs to a province through column 0; cities of other provinces leave
				// null slots.
				if(provinceid!=(int)rows[i][0])continue;

				cityid					=(int)rows[i][1];
				cityName				=rows[i][2].ToString();
				spell					=rows[i][3].ToString();
				foreColor				=rows[i][4].ToString();
				foreColor				="" !=foreColor ? " style=\"color:"+foreColor+";\"":null;

				cityList[i]				="<a href=\"http://"+spell+"."+rootDomain+"\""+foreColor+">"+cityName+"</a>";
			}
			return string.Join("",cityList);
		}

		///<summary>
		///取得全国城市的js列表
		///</summary>
		///<returns></returns>
		private string GetCityJavaScript()
		{
			// Builds three parallel arrays: [[1,2],['x','y'],['a','b']] for ids, quoted names and
			// quoted spells. At least one city row is needed, since the trailing comma is cut with
			// Substring.
			string cityids					=null;
			string cityNames				=null;
			string citySpells				=null;
			DataRowCollection rows			=m_Area_City.Rows;
			int length						=rows.Count;

			string cityid,cityName,spell;
			
			for(int i=0;i<length;i++)
			{
				cityid						=rows[i][1].ToString();
				cityName					=rows[i][2].ToString();
				spell						=rows[i][3].ToString();

				cityids						=cityids+cityid+",";
				cityNames					=cityNames+"'"+FilterUtil.QuotationMarks(cityName)+"',";
				citySpells					=citySpells+"'"+FilterUtil.QuotationMarks(spell)+"',";
			}
			cityids							=cityids.Substring(0,cityids.Length-1);
			cityNames						=cityNames.Substring(0,cityNames.Length-1);
			citySpells						=citySpells.Substring(0,citySpells.Length-1);

			return "[["+cityids+"],["+cityNames+"],["+citySpells+"]]";
		}

		///<summary>
		///生成城市选择页面的静态页面
		///</summary>
		///<param name="cityTplsCache"></param>
		///<param name="areaList"></param>
		///<param name="viewModeTitle"></param>
		private void BuildCityHtmlPage(string cityTplsCache,string areaList,string viewModeTitle)
		{
			string newViewModeUrl		=null;
			string newPagePath			=null;
			string pageTitle			=null;

			// viewModeTitle names the other view and becomes the link text, so the file written is
			// the opposite view: "按省份选择城市" writes the alphabetic page linking to the province
			// page.
			if(viewModeTitle=="按省份选择城市")
			{
				m_ViewModeTitle			="按字母选择城市";
				newPagePath				=PAGE_ALPHABETIC;
				newViewModeUrl			=PAGE_PROVINCE;
				pageTitle				=TITLE_ALPHABETIC;
			}
			else if(viewModeTitle=="按字母选择城市")
			{
				m_ViewModeTitle			="按省份选择城市";
				newPagePath				=PAGE_PROVINCE;
				newViewModeUrl			=PAGE_ALPHABETIC;
				pageTitle				=TITLE_PROVINCE;
			}

			string str					=cityTplsCache;
			str							=str.Replace("[@PageTitle]",pageTitle);
	
			str							=str.Replace("[@ViewModeTitle]",m_ViewModeTitle);
			str							=str.Replace("[@ViewMode]","<a href=\""+newViewModeUrl+"\">"+viewModeTitle+"</a>");
			str							=str.Replace("[@AreaList]",areaList);

			FileUtil.CreateFile(str,newPagePath);
		}

		#endregion

		#region	响应客户的表单请求
		protected override void AjaxSubmit_Click()
		{
		}
		#endregion
	}
}
