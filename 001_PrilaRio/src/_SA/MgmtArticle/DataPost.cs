/*
 * Create-and-edit form page for articles (AId 17) and integrated entries. Startup fills the
 * [@name] placeholders in the cached template, either from the existing row when PrimaryKey is
 * above 0 or with defaults for a new record. It then adds the editor script and writes the page.
 * BtnSubmit_Click reads the posted form, passes it to the sp_Article stored procedure as parallel
 * arrays, and redirects to the list with the returned id.
 */
using System;
using System.Data;
using WebUti;
using System.Text;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using PrilaRio._SA.Mgmt.Menu;
namespace PrilaRio._SA.MgmtArticle
{
	public class DataPost:DataList
	{
		internal override void Initialize()
		{
			base.Initialize();
		}
		internal override void Startup()
		{
			// Each column fills the placeholder of the same name; a column tit holding "Hello"
			// replaces [@tit] with "Hello". Rows[0] throws when no row has this id.
			if(PrimaryKey>0)
			{
				string sql;
				if(AId==ARTICLE_AID)
				{
					sql="SELECT * FROM [Article] WHERE id="+PrimaryKey;
				}
				else
				{
					sql="SELECT * FROM [Integrated] WHERE id="+PrimaryKey;
				}
				DataTable relatedMetaInfo=SqlDatabase.GetDataSet(sql).Tables[0];
				int columnC=relatedMetaInfo.Columns.Count;
				for(int i=0;i<columnC;i++)
				{
					TplsDataCache=TplsDataCache.Replace("[@"+relatedMetaInfo.Columns[i].ColumnName+"]",relatedMetaInfo.Rows[0][i].ToString());
				}
			}
			else
			{
				// A new record gets its key, the city and, outside articles, a publish date of now
				// and a backup date 30 days later.
				TplsDataCache=TplsDataCache.Replace("[@Id]",PrimaryKey.ToString());
				if(AId!=ARTICLE_AID)
				{
					DateTime dtn=DateTime.Now;
					TplsDataCache=TplsDataCache.Replace("[@pubdate]",dtn.ToString());
					TplsDataCache=TplsDataCache.Replace("[@bakdate]",dtn.AddDays(30).ToString());
				}
				TplsDataCache=TplsDataCache.Replace("[@cityid]",CityId.ToString());
			}
			TplsDataCache=TplsDataCache.Replace("[@E_Clent]",FileUtil.ReadFileToEnd("/e/e_clent.inc"));//加载e编辑器JS                
			Response.Write(TplsDataCache);
		}
		private const int ARTICLE_AID=17;
		protected string content;
		protected override void BtnSubmit_Click()
		{
			// Fewer than ten posted fields means no form submission, so nothing is saved.
			if(Request.Form.Count<10)return;
			int cityid=int.Parse(Request.Form["cityid"].Trim());
			string tit=Request.Form["tit"].Trim();
			string source=Request.Form["source"].Trim();
			string author=Request.Form["author"].Trim();
			string src=Request.Form["src"].Trim();
            string summary=Request.Form["summary"].Trim();
			string content=Request.Form["eBox1"].Trim();
			byte pri=byte.Parse(Request.Form["pri"].Trim());
			string alphabet=Request.Form["alphabet"].Trim();
			string foreColor=Request.Form["foreColor"].Trim();
			if(alphabet=="")
			{
				// An empty alphabet is taken from SpellUtil's conversion of the title's first
				// character, uppercased, so tit must not be empty here.
				alphabet=SpellUtil.Convert(tit.Substring(0,1)).Substring(0,1).ToUpper();
			}
			string backColor=Request.Form["backColor"].Trim();
			bool fontBold=bool.Parse(Request.Form["fontBold"].Trim());
			string cssText=Request.Form["cssText"].Trim();
			DateTime pubdate=DateTime.Now;
			string tipsText=(PrimaryKey>0?"修改":"发布");
			int lastId=0;
			string procedureName="sp_Article";
			string identityField="identity";
			// The four arrays are positional: index i in each describes one procedure parameter,
			// so they must keep the same length and order; content is allowed up to 320000.
			string[] fieldList={"userid","cityid","aid","bid","cid","id","tit","source","author","src","summary","content","pri","pubdate","alphabet","foreColor","backColor","fontBold","cssText"};
			object[] valueList={o.UserId,cityid,AId,BId,CId,PrimaryKey,tit,source,author,src,summary,content,pri,pubdate,alphabet,foreColor,backColor,fontBold,cssText};
			int[] maxLengthList={4,4,4,4,4,4,50,255,10,255,100,320000,1,8,1,20,20,1,255};//存储字段长度
			SqlDbType[] sqlDbTypeList={SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.Int,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NText,SqlDbType.TinyInt,SqlDbType.DateTime,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.Bit,SqlDbType.NVarChar};
			lastId=SqlDatabase.UpdateReturnInteger(procedureName,identityField,fieldList,valueList,maxLengthList,sqlDbTypeList);
			if(lastId<1)MessageUtil.Terminator(tipsText+"失败！");
			string tipsString=tit+tipsText+"成功！";
			// The redirect carries the returned id so the list can locate the saved record.
			MessageUtil.Warning("",tipsString,"datalist.aspx?aid="+AId+"&bid="+BId+"&cid="+CId+"&id="+lastId,0);
		}
	}
}
