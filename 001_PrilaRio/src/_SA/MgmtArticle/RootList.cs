using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebUti;
using PrilaRio.Components;

namespace PrilaRio._SA.MgmtArticle {
	public class RootList:WebPageBaseClass {
		private string m_TplsDataCache;
		private string m_PostDataTplsType;
		private string m_TplsPath;
		private string m_ForegroundDynamicUrl;

		protected string TplsDataCache {
			get { return m_TplsDataCache; }
			set { m_TplsDataCache=value; }
		}
		protected string PostDataTplsType {
			get { return m_PostDataTplsType; }
			set { m_PostDataTplsType=value; }
		}
		protected string TplsPath {
			get { return m_TplsPath; }
			set { m_TplsPath=value; }
		}
		protected string ForegroundPageUrl {
			get { return m_ForegroundDynamicUrl; }
			set { m_ForegroundDynamicUrl=value; }
		}
		protected override void Page_Load(object sender,System.EventArgs e) {
			base.Page_Load(sender,e);
		}
		internal override void Initialize() {
			base.Initialize();
			AId=Utility.GetInt32("aid");
			BId=Utility.GetInt32("bid");
			CId=Utility.GetInt32("cid");
			PrimaryKey=Utility.GetInt32("id");
			Trans=Utility.GetInt16("trans");
			Action=Request.QueryString["act"];
			if(AId<1) MessageUtil.Terminator("Invalid AId");

			BtnSubmit_Click();

            DataRow Row=SqlDatabase.GetDataSet("SELECT tit,spell FROM [Categories_A] WHERE aid="+AId).Tables[0].Rows[0];
            PageTitle=Row[0].ToString();
            m_ForegroundDynamicUrl=Row[1].ToString();

			string[] Segments=o.URI.LocalPath.Split('/');
			m_TplsPath="/_sa/tpls/"+Segments[Segments.Length-1].Split('.')[0]+"."+m_PostDataTplsType+"tpl";
			m_TplsDataCache=FileUtil.ReadFileToEnd(m_TplsPath);
			m_TplsDataCache=m_TplsDataCache.Replace("[@AId]",AId.ToString());
			m_TplsDataCache=m_TplsDataCache.Replace("[@BId]",BId.ToString());
			m_TplsDataCache=m_TplsDataCache.Replace("[@CId]",CId.ToString());
			m_TplsDataCache=m_TplsDataCache.Replace("[@Id]",PrimaryKey.ToString());
            m_TplsDataCache=m_TplsDataCache.Replace("[@PageTitle]",this.PageTitle);
		}
		internal override void Startup() {
            m_TplsDataCache=m_TplsDataCache.Replace("[@UpdateStatus]",GetUpdateStatus());
			m_TplsDataCache=m_TplsDataCache.Replace("[@PagingList]",GetPaging());
			Response.Write(m_TplsDataCache);
		}

		protected virtual string GetUpdateStatus() {
			StringBuilder UpdateStatus=new StringBuilder();
			UpdateStatus.Append("var act='"+Action+"',");

			//act==editstatus 时显示编辑数据
			if(Action=="editstatus" && BId>0) {
                DataTable Ret=SqlDatabase.GetDataSet("SELECT * FROM [Categories_B] WHERE bid="+BId).Tables[0];
				int Columns=Ret.Columns.Count;
				for(int i=0;i<Columns;i++) {
					if(Ret.Rows[0][i] is int || Ret.Rows[0][i] is byte) {
						UpdateStatus.Append(Ret.Columns[i]+"="+Ret.Rows[0][i]);
					}
					else {
						UpdateStatus.Append(Ret.Columns[i]+"='"+FilterUtil.QuotationMarks(Ret.Rows[0][i].ToString())+"'");
					}
					UpdateStatus.Append(i==Columns-1? ";":",");
				}

			}
			else {
				UpdateStatus.Append("aid="+AId+",bid="+BId+",pri=0;");
			}

			return UpdateStatus.ToString();
		}
		protected virtual string GetPaging() {
			if(Action=="editstatus") return null;
			string TableName=CurrentDirectory.ToLower().Replace("mgmt","");

            string Command="SELECT bid,tit,pri,(select count(*) from [Categories_C] where bid=[Categories_B].bid) AS nodes,(select count(*) from ["+TableName.Replace("]","]]")+"] where bid=[Categories_B].bid) AS datas FROM [Categories_B] WHERE aid="+AId+" ORDER BY pri DESC,bid DESC"; 

            DataTable Ret=SqlDatabase.GetDataSet(Command).Tables[0];

			int Count=Ret.Rows.Count;
			byte Pri=0;
            String[] Rows=new String[Count];

			for(int i=0;i<Count;i++) {
				int Id=(int)Ret.Rows[i][0];
				string Name=HttpUtility.HtmlEncode(Ret.Rows[i][1].ToString());
				Pri=(byte)Ret.Rows[i][2];
				int NodeCount=(int)Ret.Rows[i][3];
				int DataCount=(int)Ret.Rows[i][4];
				string QueryString="aid="+AId+"&bid="+Id;
				string ForegroundStaticUrl=PageWriter.GetRewriteUrl(AId,Id,0,0);
				Rows[i]="<tr align=\"center\" onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">"+
					"<td>"+Id+"</td>"+
					"<td align=\"left\"><a style=\"float:left\" href=\"dataList.aspx?"+QueryString+"\" title=\""+Name+"下共有("+DataCount+")条"+this.PageTitle+"数据\">"+Name+"("+DataCount+")</a></td>"+
					"<td><a title=\""+Name+"下共有("+NodeCount+")个子分类\" href=\"nodeList.aspx?"+QueryString+"\">管理子分类("+NodeCount+")</a></td>"+
					"<td>"+Utility.GetPrioritiesDropDownList(Id,Pri,"bid")+"</td>"+
					"<td>"+
                    "[<a title=\"查看前台(动态模式)"+this.PageTitle+"列表\" href=\""+m_ForegroundDynamicUrl+"&bid="+Id+"\" target=\"_blank\">动态</a>]　"+
                    "[<a title=\"查看前台(静态模式)"+this.PageTitle+"列表\" href=\""+ForegroundStaticUrl+"\" target=\"_blank\">静态</a>]　"+
					"</td>"+
                    "<td>"+
                    "<a title=\"查看后台"+this.PageTitle+"列表\" href=\"dataList.aspx?"+QueryString+"\">[数据列表]</a>　"+
					"<a title=\"添加新"+this.PageTitle+"\" href=\"dataPost.aspx?"+QueryString+"\">[添加数据]</a>"+
					"</td>"+
					"<td><a href=\"?act=editstatus&"+QueryString+"\" style=\"color:#215DC6;\" title=\"编辑"+Name+"\">编辑</a></td>"+
					"<td><a onclick=\"return del(this,1);\" href=\"?remove=1&"+QueryString+"\" style=\"color:#215DC6;\" title=\"删除"+Name+"\">删除</a></td>"+
					"</tr>";
			}
			return string.Join("",Rows);
		}

		public static void RewriteJavaScript() {
			StringBuilder Content=new StringBuilder();
			string AId=null;
			string BId=null;
			string CId=null;
			string Title=null;
			string Directory=null;
			string Spell=null;
			string Trans=null;
			string SelectCommand="SELECT aid,tit,dir,spell FROM [Categories_A]";
            DataSet Ret=SqlDatabase.GetDataSet(SelectCommand);
			int Rows=Ret.Tables[0].Rows.Count;
			for(int i=0;i<Rows;i++) {
				AId+=Ret.Tables[0].Rows[i][0]+",";
                Title+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][1].ToString())+"',";
                Directory+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][2].ToString())+"',";
                Spell+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][3].ToString())+"',";
			}
			if(AId!=null && AId.IndexOf(",")>-1) {
				AId=AId.Substring(0,AId.Length-1);
				Title=Title.Substring(0,Title.Length-1);
				Directory=Directory.Substring(0,Directory.Length-1);
                Spell=Spell.Substring(0,Spell.Length-1);
                Content.Append("var A=[["+AId+"],["+Title+"],["+Directory+"],["+Spell+"]];");
			}

			Ret.Clear();
			Ret=null;
			AId=null;
			Title=null;
			Directory=null;
			Spell=null;
			Rows=0;
			SelectCommand="SELECT aid,bid,tit,spell,trans FROM [Categories_B]";
            Ret=SqlDatabase.GetDataSet(SelectCommand);
			Rows=Ret.Tables[0].Rows.Count;
			for(int i=0;i<Rows;i++) {
                    AId+=Ret.Tables[0].Rows[i][0]+",";
                    BId+=Ret.Tables[0].Rows[i][1]+",";
                    Title+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][2].ToString())+"',";
                    Spell+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][3].ToString())+"',";
                    Trans+=Ret.Tables[0].Rows[i][4]+",";
			}
			if(AId!=null && AId.IndexOf(",")>-1) {
				AId=AId.Substring(0,AId.Length-1);
				BId=BId.Substring(0,BId.Length-1);
				Title=Title.Substring(0,Title.Length-1);
                Spell=Spell.Substring(0,Spell.Length-1);
                Content.Append("var B=[["+AId+"],["+BId+"],["+Title+"],["+Spell+"],["+Trans+"]];");
			}

			Ret.Clear();
			Ret=null;
			AId=null;
			BId=null;
			Title=null;
			Spell=null;
			Trans=null;
			Rows=0;
			SelectCommand="SELECT bid,cid,tit,spell FROM [Categories_C]";
            Ret=SqlDatabase.GetDataSet(SelectCommand);
			Rows=Ret.Tables[0].Rows.Count;
			for(int i=0;i<Rows;i++) {
                BId+=Ret.Tables[0].Rows[i][0]+",";
                CId+=Ret.Tables[0].Rows[i][1]+",";
                Title+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][2].ToString())+"',";
                Spell+="'"+FilterUtil.QuotationMarks(Ret.Tables[0].Rows[i][3].ToString())+"',";
			}
			if(BId!=null && BId.IndexOf(",")>-1) {
				BId=BId.Substring(0,BId.Length-1);
				CId=CId.Substring(0,CId.Length-1);
				Title=Title.Substring(0,Title.Length-1);
				Spell=Spell.Substring(0,Spell.Length-1);
				Content.Append("var C=[["+BId+"],["+CId+"],["+Title+"],["+Spell+"]];");
			}
			FileUtil.CreateFile(Content.ToString(),"/js/categories.js",Encoding.UTF8);
		}
		protected virtual void BtnSubmit_Click() {
			if(Request.Form.Count<3) return;
            String Title=Request.Form["tit"].Trim();
			byte Pri=byte.Parse(Request.Form["pri"].Trim());
			string ActionDescription=BId>0? "修改":"发布";
            int pRet=0;
			pRet=SqlDatabase.UpdateReturnInteger("sp_Categories_B","identity",
            new string[]{"aid","bid","tit","pri"},
            new object[]{AId,BId,Title,Pri},
            new int[]{4,4,50,1},
            new System.Data.SqlDbType[]{System.Data.SqlDbType.Int,System.Data.SqlDbType.Int,System.Data.SqlDbType.NVarChar,System.Data.SqlDbType.TinyInt});
            if(pRet<1) MessageUtil.Terminator(ActionDescription+"失败！");
			RewriteJavaScript();
			MessageUtil.Warning("",Title+ActionDescription+"成功！","?aid="+AId+"&bid="+pRet,0);
		}
	}
}
