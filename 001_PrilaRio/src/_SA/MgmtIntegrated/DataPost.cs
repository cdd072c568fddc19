/*
 * Integrated-entry form: it selects the "integrated." template type and reuses the article
 * Startup, which fills placeholders from the Integrated table because AId is not 17. The submit
 * override sends url, pubdate and bakdate from the form instead of source and author, and calls
 * sp_Integrated.
 */
using System;
using System.Data;
using WebUti;
using System.Text;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using PrilaRio._SA.Mgmt.Menu;
using PrilaRio._SA.MgmtArticle;
namespace PrilaRio._SA.MgmtIntegrated
{
	public class DataPost:PrilaRio._SA.MgmtArticle.DataPost
	{        
		internal override void Initialize()
		{
			// Set before base.Initialize() runs, so that call sees the integrated template type.
			PostDataTplsType="integrated.";
			base.Initialize();
		}
		protected override void BtnSubmit_Click()
		{
			if(Request.Form.Count<10)return;
			int cityid=int.Parse(Request.Form["cityid"].Trim());
			string tit=Request.Form["tit"].Trim();
			string url=Request.Form["url"].Trim();
			// DateTime.Parse throws on text it cannot read; for new records Startup prefills these
			// fields with now and now plus 30 days.
			DateTime pubdate=DateTime.Parse(Request.Form["pubdate"].Trim());
			DateTime bakdate=DateTime.Parse(Request.Form["bakdate"].Trim());
			string src=Request.Form["src"].Trim();
			string summary=Request.Form["summary"].Trim();
			string content=Request.Form["eBox1"].Trim();
			byte pri=byte.Parse(Request.Form["pri"].Trim());
			string alphabet=Request.Form["alphabet"].Trim();
			if(alphabet=="")
			{
				alphabet=SpellUtil.Convert(tit.Substring(0,1)).Substring(0,1).ToUpper();
			}
			string foreColor=Request.Form["foreColor"].Trim();
			string backColor=Request.Form["backColor"].Trim();
			bool fontBold=bool.Parse(Request.Form["fontBold"].Trim());
			string cssText=Request.Form["cssText"].Trim();
			string tipsText=(PrimaryKey>0?"修改":"发布");
			int lastId=0;
			string procedureName="sp_Integrated";
			string identityField="identity";
			// The order differs from the article procedure, with summary and content last, and the
			// four arrays must stay aligned index by index; here alphabet, the colours, cssText
			// and summary use VarChar.
			string[] fieldList={"userid","cityid","aid","bid","cid","id","tit","url","src","pri","pubdate","bakdate","alphabet","foreColor","backColor","fontBold","cssText","summary","content"};
			object[] valueList={o.UserId,cityid,AId,BId,CId,PrimaryKey,tit,url,src,pri,pubdate,bakdate,alphabet,foreColor,backColor,fontBold,cssText,summary,content};
			int[] maxLengthList={4,4,4,4,4,4,50,255,255,1,8,8,1,20,20,1,255,100,320000};//存储字段长度
			SqlDbType[] sqlDbTypeList={SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.TinyInt,SqlDbType.DateTime,SqlDbType.DateTime,SqlDbType.VarChar,SqlDbType.VarChar,SqlDbType.VarChar,SqlDbType.Bit,SqlDbType.VarChar,SqlDbType.VarChar,SqlDbType.NText};
			lastId=SqlDatabase.UpdateReturnInteger(procedureName,identityField,fieldList,valueList,maxLengthList,sqlDbTypeList);
			if(lastId<1)MessageUtil.Terminator(tipsText+"失败！");
			string tipsString=tit+tipsText+"成功！";
			MessageUtil.Warning("",tipsString,"datalist.aspx?aid="+AId+"&bid="+BId+"&cid="+CId+"&id="+lastId,0);
		}
	}
}
