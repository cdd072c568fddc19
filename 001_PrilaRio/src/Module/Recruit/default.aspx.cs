/*
 * Renders the recruitment listing by reusing the realty listing page and overriding its category
 * id, page heading and list markup. GetPaging reads one page from a paging view named after the
 * current directory and turns each row into HTML, or redirects to the recruitment wizard when
 * nothing matches.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PrilaRio.Components;

using WebUti;

namespace PrilaRio.Module.Recruit
{
	public class Default : PrilaRio.Module.Realty.Default
	{
		#region 改写
		protected override void Reinitialize()
		{
			AId		=2;
		}
		internal override string GetPageHead()
		{
			// Drops a doubled leading title segment: "Jobs_Jobs_City" splits into Jobs, Jobs,
			// City, and removing "_Jobs" leaves "Jobs_City".
			string[] texts=PageTitle.Split('_');
			if(texts.Length>1&&texts[0]==texts[1])
			{
				PageTitle=PageTitle.Replace("_"+texts[1],"");
			}
			return base.GetPageHead();
		}
		protected override string GetPaging()
		{
			string tbName				=CurrentDirectory;

			SQLPagination pg			=new SQLPagination();
			pg.TbName					="v_"+tbName+"_Paging";
			pg.Fields					="districtname,company,userid,id,title,salary,pubdate";
			pg.Column					="pubdate";
			pg.Ascending				=false;
			// Newest first, 20 rows a page, limited to the current city plus whatever QueryWhere
			// appends.
			pg.Where					="cityid="+CityId+QueryWhere;
			pg.PageSize					=20;
			pg.PageNumber				=10;

			DataRowCollection rows		=pg.GetDataRows();
			if(pg.RecordCount==0)
			{
				// Redirect with endResponse true ends the request, so the null return is only a
				// formal exit.
				Response.Redirect("http://www"+Domain+"/wizard/recruit/Default.aspx?spell="+Spell,true);
				return null;
			}

			string districtname,company,userid,id,title,pubdate,cssStyle;
			string price			=null;
			int length				=rows.Count;
			string[] recordList		=new string[length];

			for(int i=0;i<length;i++)
			{
				DataRow row			=rows[i];

				// Column indexes follow the order of pg.Fields, so both must change together.
				districtname		=row[0].ToString();
				company				=HttpUtility.HtmlEncode(row[1].ToString());
				userid				=row[2].ToString();
				id					=(int)row[3]+"";
				title				=HttpUtility.HtmlEncode(row[4].ToString());
				price				=PageWriter.ParsePrice(AId,0,row[5]);
				pubdate				=row[6].ToString();
				cssStyle			=(i%2==0) ? "" : " alt";

				// Highlighting runs on the already encoded title, so the search word is encoded as
				// well before matching.
				if(!string.IsNullOrEmpty(Word))title=title.Replace(HttpUtility.HtmlEncode(Word),"<span class=\"wd\">"+HttpUtility.HtmlEncode(Word)+"</span>");
				recordList[i]		="<dl class=\"lst jobtit"+cssStyle+"\">"+
					"<dd class=\"salary\">"+price+"</dd>"+
					"<dt class=\"recruit_pos\"><a href=\"/recruit/"+id+".htm\" target=\"_blank\">"+title+"</a></dt>"+
					"<dd class=\"company\"><a href=\"/company/"+userid+".htm\" target=\"_blank\">"+company+"</a></dd>"+
					"<dd class=\"districtname\">"+districtname+"</dd>"+
					"<dd class=\"pub\">"+DateTimeUtil.FormatToMonth(pubdate)+"</dd>"+
				"</dl>";
			}


			return string.Join("",recordList)+pg.GetNormalPagingBar(RawUrl);
		}
		#endregion
	}
}
