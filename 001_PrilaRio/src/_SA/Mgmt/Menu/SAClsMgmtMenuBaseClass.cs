/*
 * Base page for the admin menu editors, backed by two Access tables: parent menus (aid, tit, pri)
 * and sub menus (aid, bid, tit, url, pri). Page_Load reads aid and bid from the query and derives
 * a two-character identifier that prefixes both table names. It then loads both tables, handles an
 * AJAX edit if act, text and clsid are all present, and otherwise renders the grids through
 * ShowMenus. Every edit regenerates static JS files holding the menu arrays and answers with
 * fields joined by 卍. ShowMenuStripJavaScriptArrayList writes a JS array for the menu strip and
 * relies on the DataSets that Page_Load fills.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Threading;
using System.Data.OleDb;
using System.Web.UI.HtmlControls;
using WebUti;
namespace PrilaRio._SA.Mgmt.Menu
{
	public class SAClsMgmtMenuBaseClass:System.Web.UI.Page
	{
		protected DataSet ClsDataSet  //管理菜单的DataSet
		{
			get{return m_ClsDataSet;}
		}
		protected DataSet SubDataSet //当前父管理菜单的子菜单DataSet
		{
			get{return m_SubDataSet;}
		}
		protected int ClsId
		{
			get{return m_ClsId;}
		}
		protected int SubId
		{
			get{return m_SubId;}
		}
		/// <summary>
		/// Two characters from the request path that select which pair of menu tables this page
		/// edits.
		/// </summary>
		private string m_Identifier;
		/// <summary>
		/// Set by ClsBindGrid when a row matches m_ClsId and read by SubBindGrid for its header, so
		/// ClsBindGrid must run first, which it does by calling SubBindGrid at its end.
		/// </summary>
		private string selectedClsText=null;
		private DataSet m_ClsDataSet=null;
		private DataSet m_SubDataSet=null;
		private Kernel o=new Kernel();
		private int m_ClsId;
		private int m_SubId;
		private string m_ClsMgmtMenusTableName;
		private string m_SubMgmtMenusTableName;
		/// <summary>
		/// The identifier must be known before the table names are built, and both DataSets are
		/// loaded before the AJAX handler runs. When the handler acts it calls Response.End, so
		/// ShowMenus is reached only when act, text or clsid is missing.
		/// </summary>
		protected virtual void Page_Load(object sender, EventArgs e)
		{
			m_ClsId=Utility.GetInt32("aid");//获取aid参数的值
			m_SubId=Utility.GetInt32("bid");//获取bid参数的值
			m_Identifier=GetIdentifier();
			// For example, identifier "SA" gives the tables SAClsMgmtMenus and SASubMgmtMenus.
			m_ClsMgmtMenusTableName=m_Identifier+"ClsMgmtMenus";
			m_SubMgmtMenusTableName=m_Identifier+"SubMgmtMenus";
			m_ClsDataSet=AccDatabase.GetDataSet("SELECT aid,tit,pri FROM ["+m_ClsMgmtMenusTableName+"] ORDER BY pri DESC,aid ASC");
			m_SubDataSet=AccDatabase.GetDataSet("SELECT aid,bid,tit,url,pri FROM ["+m_SubMgmtMenusTableName+"] ORDER BY pri DESC,bid ASC");
			AjaxSubmitDatClick();
			ShowMenus();
		}
		protected virtual void ShowMenus()//输出管理菜单表格（菜单条由页面的脚本输出）
		{
			ClsBindGrid();
		}
		protected virtual string GetIdentifier()
		{
			// Index 15 is the file name in a path such as /_sa/mgmt/menu/SAClsMgmtMenu.aspx, which
			// yields "SA"; a path shorter than 17 characters makes Substring throw.
			return Request.Path.Substring(15,2);
		}
		/// <summary>
		/// Re-queries the table instead of using m_ClsDataSet, because it runs right after an edit.
		/// It writes the columns as three parallel JS arrays; rows (1,'A',5) and (2,'B',3) give var
		/// clsArrayList=[[1,2],['A','B'],[5,3]].
		/// </summary>
		public void RewriteClsJs()//重写js文件
		{
			string int_aids=null;
			string str_tits=null;
			string int_pris=null;
			DataRowCollection drc=AccDatabase.GetDataSet("SELECT aid,tit,pri FROM ["+m_ClsMgmtMenusTableName+"] ORDER BY pri DESC,aid ASC").Tables[0].Rows;
			for(int i=0;i<drc.Count;i++)
			{
				int_aids+=drc[i][0]+",";
				str_tits+="'"+drc[i][1]+"',"; 
				int_pris+=drc[i][2]+",";
			}
			// An empty table leaves int_aids null, so no file is written and the existing file
			// stays as it is.
			if(int_aids!=null && int_aids.IndexOf(",")>-1)
			{
				// Drops the trailing comma that the loop leaves on each list.
				int_aids=int_aids.Substring(0,int_aids.Length-1);
				str_tits=str_tits.Substring(0,str_tits.Length-1);
				int_pris=int_pris.Substring(0,int_pris.Length-1);
				FileUtil.CreateFile("var clsArrayList=[["+int_aids+"],["+str_tits+"],["+int_pris+"]]","/_sa/mgmt/js/"+m_Identifier+"_a.js",Encoding.UTF8);//覆盖本页面相对应的js文件
			}
		}
		/// <summary>
		/// Same scheme as RewriteClsJs with five parallel arrays (aid, bid, tit, url, pri), written
		/// to the _b.js file.
		/// </summary>
		public void RewriteSubJs()//重写js文件
		{
			string int_aids=null;
			string int_bids=null;
			string str_tits=null;
			string str_urls=null;
			string int_pris=null;
			DataRowCollection drc=AccDatabase.GetDataSet("SELECT aid,bid,tit,url,pri FROM ["+m_SubMgmtMenusTableName+"] ORDER BY pri DESC,bid ASC").Tables[0].Rows;
			for(int i=0;i<drc.Count;i++)
			{
				int_aids+=drc[i][0]+",";
				int_bids+=drc[i][1]+",";
				str_tits+="'"+drc[i][2]+"',";
				str_urls+="'"+drc[i][3]+"',";
				int_pris+=drc[i][4]+",";
			}
			if(int_aids!=null && int_aids.IndexOf(",")>-1)
			{
				int_aids=int_aids.Substring(0,int_aids.Length-1);
				int_bids=int_bids.Substring(0,int_bids.Length-1);
				str_tits=str_tits.Substring(0,str_tits.Length-1);
				str_urls=str_urls.Substring(0,str_urls.Length-1);
				int_pris=int_pris.Substring(0,int_pris.Length-1);
				FileUtil.CreateFile("var subArrayList=[["+int_aids+"],["+int_bids+"],["+str_tits+"],["+str_urls+"],["+int_pris+"]]","/_sa/mgmt/js/"+m_Identifier+"_b.js",Encoding.UTF8);//覆盖本页面相对应的js文件
			}
		}
		/// <summary>
		/// When the parent table is empty it writes nothing, and the sub grid is skipped as well.
		/// </summary>
		protected void ClsBindGrid()//管理菜单表格数据绑定
		{
			DataRowCollection drc=m_ClsDataSet.Tables[0].Rows;
			int rows=drc.Count;
			if(rows<1)
			{
				//当前数据库中还没有任何数据
			}
			else
			{
				string aid=null;
				string tit=null;
				string pri=null;
				//<table>部分
				Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"gridView1\" class=\"l gridView loose\">");
				//<tr>
				Response.Write("<tr class=\"caption\">");
				Response.Write("<th width=\"40\">AID</th>");
				Response.Write("<th width=\"200\">父管理菜单</th>");
				Response.Write("<th width=\"40\">优先级</th>");
				Response.Write("<th width=\"40\">编辑</th>");
				Response.Write("<th width=\"40\">删除</th>");
				Response.Write("</tr>");
				//动态数据
				for(int i=0;i<rows;i++)
				{
					aid=drc[i][0].ToString();
					tit=drc[i][1].ToString();
					pri=drc[i][2].ToString();
					// Compared as text; the selected parent is shown in bold and its title is kept
					// for the sub grid header.
					if(m_ClsId.ToString()==aid)
					{
						selectedClsText=tit;
						tit="<b>"+tit+"</b>";
					}
					Response.Write("<tr onmouseover=\"m(this)\">");
					Response.Write("<td>"+aid+"</td>");
					Response.Write("<td><a href=\"?aid="+aid+"\">"+tit+"</a></td>");
					Response.Write("<td>"+pri+"</td>");
					Response.Write("<td><span class=\"e\" onclick=\"a_e(this,"+aid+","+pri+")\"></span></td>");
					Response.Write("<td><span class=\"d\" onclick=\"cls_d(this,"+aid+","+pri+")\"></span></td>");
					Response.Write("</tr>");
				}
				Response.Write("</table>");
				// Called after the loop so that selectedClsText is already set.
				SubBindGrid();
			}
		}
		/// <summary>
		/// Writes nothing until a parent is chosen (aid of 1 or more).
		/// </summary>
		private void SubBindGrid()//子管理菜单表格数据绑定
		{
			if(m_ClsId<1)return;
			DataRowCollection drc=m_SubDataSet.Tables[0].Rows;
			int rows=drc.Count;
			// The empty-state prompt depends on the whole sub table being empty; otherwise a table
			// is written even when no row belongs to m_ClsId.
			if(rows<1)
			{
				Response.Write("<p style=\"text-align:center;\">");
				Response.Write("<a href=\"javascript:b_e(null,"+m_ClsId+",0);\"><img src=\"/ig/small/excalmatory_mark.gif\" style=\"margin-bottom:10px;\" /></a><br />");
				Response.Write("<a href=\"javascript:b_e(null,"+m_ClsId+",0);\" style=\"color:Orangered;font-size:14px;\">没有任何子分类，点击这里添加子分类</a>");
				Response.Write("</p>");
			}
			else
			{
				string bid=null;
				string tit=null;
				string url=null;
				string pri=null;
				//<table>部分
				Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" rules=\"all\" border=\"1\" id=\"gridView2\" class=\"l gridView loose\">");
				//<tr>
				Response.Write("<tr class=\"caption\">");
				Response.Write("<th>AID</th>");
				Response.Write("<th>BID</th>");
				Response.Write("<th>"+(selectedClsText!=null?selectedClsText+"&nbsp;&gt;&gt;&nbsp;":null)+"子管理菜单</th>");
				Response.Write("<th>管理地址</th>");
				Response.Write("<th width=\"40\">优先级</th>");
				Response.Write("<th width=\"40\">编辑</th>");
				Response.Write("<th width=\"40\">删除</th>");
				Response.Write("</tr>");
				//动态数据
				for(int i=0;i<rows;i++)
				{
					// The cast needs the aid column to come back as a 32-bit integer.
					if(m_ClsId==(int)drc[i][0])
					{
						bid=drc[i][1].ToString();
						tit=drc[i][2].ToString();
						url=drc[i][3].ToString();
						pri=drc[i][4].ToString();
						Response.Write("<tr onmouseover=\"m(this)\">");
						Response.Write("<td>"+m_ClsId+"</td>");
						Response.Write("<td>"+bid+"</td>");
						Response.Write("<td><a href=\"\" onclick=\"b_e(this,"+m_ClsId+","+bid+");return false;\">"+tit+"</a></td>");
						Response.Write("<td>"+url+"</td>");
						Response.Write("<td>"+pri+"</td>");
						Response.Write("<td><span class=\"e\" onclick=\"b_e(this,"+m_ClsId+","+bid+","+pri+")\"></span></td>");
						Response.Write("<td><span class=\"d\" onclick=\"sub_d(this,"+m_ClsId+","+bid+","+pri+")\"></span></td>");
						Response.Write("</tr>");
					}
				}
				Response.Write("</table>");
			}
		}
		/// <summary>
		/// Expects act, text and clsid, and returns without output if any is empty. Each handled
		/// request ends the response; an unknown act ends it with an empty body.
		/// </summary>
		private void AjaxSubmitDatClick()//ajax提交
		{
			string act=Utility.GetRequestString("act");
			if(String.IsNullOrEmpty(act))return;
			string text=Utility.GetRequestString("text");
			if(String.IsNullOrEmpty(text))return;
			// Quotes and angle brackets become HTML entities before storage and before being
			// echoed in the reply.
			text=text.Replace("'","&#39;").Replace("\"","&#34;").Replace("<","&lt;").Replace(">","&gt;");
			string clsid=Utility.GetRequestString("clsid");
			if(String.IsNullOrEmpty(clsid))return;//若这三项为空则返回
			try
			{
				switch(act)
				{
					case "CLS_UPDATE":
					case "CLS_INSERT":
					case "CLS_DELETE":
						if(act=="CLS_DELETE")
						{
							int delClsId;
							// Text that does not parse leaves 0, so the deletes then target aid=0.
							int.TryParse(clsid,out delClsId);
							AccDatabase.ExecuteNonQuery("DELETE * FROM ["+m_ClsMgmtMenusTableName+"] WHERE aid="+delClsId);//把该父管理菜单删除
							// Sub rows go together with their parent, so no sub menu keeps a
							// deleted aid.
							AccDatabase.ExecuteNonQuery("DELETE * FROM ["+m_SubMgmtMenusTableName+"] WHERE aid="+delClsId);//把该父管理菜单的子菜单全部删除
							// Both files are regenerated because both tables changed.
							RewriteClsJs();//生成js文件 
							RewriteSubJs();
							// Reply format act卍id卍text, the same format used by Cls_Update.
							Response.Write(act+"卍"+delClsId+"卍"+text);
						}
						else
						{
							Cls_Update(act,text,clsid,Utility.GetInt16("pri"));
						}
						break;
					case "SUB_UPDATE":
					case "SUB_INSERT":
					case "SUB_DELETE":
						string subid=Utility.GetRequestString("subid");
						string url=Utility.GetRequestString("link");
						if(url!="")url=url.Replace("'","&#39;").Replace("\"","&#34;").Replace("<","&lt;").Replace(">","&gt;");
						if(act=="SUB_DELETE")
						{
							int delSubId;
							int.TryParse(subid,out delSubId);
							int subClsId;
							int.TryParse(clsid,out subClsId);
							// Deletes by bid alone; the clsid value is parsed only to echo it
							// back.
							AccDatabase.ExecuteNonQuery("DELETE * FROM ["+m_SubMgmtMenusTableName+"] WHERE bid="+delSubId);
							RewriteSubJs();//生成js文件
							Response.Write(act+"卍"+subClsId+"卍"+text+"卍"+delSubId);
						}
						else
						{
							Sub_Update(act,text,url,clsid,subid,Utility.GetInt16("pri"));
						}
						break;
				}
			}
			catch(ThreadAbortException){}
			catch(Exception ex)
			{
				Response.Write(ex.ToString());
			}
			Response.End();
		}
		/// <summary>
		/// A clsid above 0 updates that row; 0 or less inserts one. For example, "0" inserts and
		/// "5" updates aid=5. The ? placeholders are filled in fieldList order, with tit limited to
		/// 20 characters. A non-numeric clsid makes int.Parse throw, and the exception text goes to
		/// Utility.Terminator.
		/// </summary>
		private void Cls_Update(string action,string text,string sClsId,byte pri)
		{
			try
			{
				int clsid=int.Parse(sClsId);
				string sql=(clsid>0?"UPDATE ["+m_ClsMgmtMenusTableName+"] SET tit=?,pri=? WHERE aid="+clsid:"INSERT INTO ["+m_ClsMgmtMenusTableName+"] (tit,pri) VALUES (?,?)");
				int primaryKey=clsid;
				string[] fieldList={"tit","pri"};
				int[] maxLengthList={20,1};//存储字段长度
				OleDbType[] oleDbTypeList={OleDbType.VarChar,OleDbType.TinyInt};
				object[] valueList={text,pri};
				int lastId=AccDatabase.InsertAndUpdate(sql,primaryKey,fieldList,maxLengthList,oleDbTypeList,valueList);
				RewriteClsJs();//生成js文件 
				Response.Write(action+"卍"+lastId+"卍"+text);
			}
			catch(Exception ex)
			{
				Utility.Terminator(ex.ToString());
			}
		}
		/// <summary>
		/// Rejects a parent id below 1 with a fixed 卍 reply. Otherwise a subid above 0 updates that
		/// bid and 0 or less inserts, which allows a sub menu to be moved to another parent through
		/// the aid field. Only SystemException is caught.
		/// </summary>
		private void Sub_Update(string action,string tit,string url,string sClsId,string sSubId,byte pri)
		{
			try
			{
				int clsid=int.Parse(sClsId);
				if(clsid<1)
				{
					Response.Write("clsid卍is卍null卍from server");
					return;
				}
				int subid=int.Parse(sSubId);
				string sql=(subid>0?"UPDATE ["+m_SubMgmtMenusTableName+"] SET aid=?,tit=?,url=?,pri=? WHERE bid="+subid:"INSERT INTO ["+m_SubMgmtMenusTableName+"] (aid,tit,url,pri) VALUES (?,?,?,?)");
				int primaryKey=subid;
				string[] fieldList={"aid","tit","url","pri"};
				int[] maxLengthList={4,20,200,1};//存储字段长度
				OleDbType[] oleDbTypeList={OleDbType.Integer,OleDbType.VarChar,OleDbType.VarChar,OleDbType.TinyInt};
				// The aid value is passed as the original string, while its parameter type is
				// Integer.
				object[] valueList={sClsId,tit,url,pri};
				int lastId=AccDatabase.InsertAndUpdate(sql,primaryKey,fieldList,maxLengthList,oleDbTypeList,valueList);
				RewriteSubJs();//生成js文件 
				Response.Write(action+"卍"+lastId+"卍"+tit);
			}
			catch(SystemException ex)
			{
				Utility.Terminator(ex.ToString());
			}
		}
		/// <summary>
		/// With an empty parent table it writes a fixed array of configuration links, with '菜单设置'
		/// as the last single-item entry. Otherwise it writes the sub menus of the parent whose aid
		/// equals clsid, and nothing if no parent matches.
		/// </summary>
		protected void ShowMenuStripJavaScriptArrayList(object clsid)
		{
			DataRowCollection drc=m_ClsDataSet.Tables[0].Rows;
			int rows=drc.Count;
			if(rows<1)
			{
				Response.Write("[");
				Response.Write("['/_sa/mgmt/menu/SAClsMgmtMenu.aspx','SA Menus Config'],");
				Response.Write("['javascript:a_e(null,window.clsid);','Add New SA Menu'],");
				Response.Write("['/_sa/mgmt/menu/SUClsMgmtMenu.aspx','SU Menus Config'],");
				Response.Write("['javascript:b_e(null,window.clsid,window.subid);','Add New SU Menu'],");
				Response.Write("['菜单设置']");
				Response.Write("]");
			}
			else
			{
				for(int i=0;i<rows;i++)
				{
					if(clsid.ToString()==drc[i][0].ToString())
					{
						SelectSubMgmtMenuBy(clsid.ToString(),drc[i][1].ToString());
						break;
					}
				}
			}
		}
		/// <summary>
		/// Output has the shape [['url','tit'],...,['parent title']], the same shape as the
		/// fallback array; two sub rows give [['a.aspx','X'],['b.aspx','Y'],['Parent']]. With no
		/// sub rows it writes nothing.
		/// </summary>
		protected void SelectSubMgmtMenuBy(string clsid,string clstit)
		{
			DataRowCollection drc=AccDatabase.GetDataSet("SELECT tit,url FROM ["+m_SubMgmtMenusTableName+"] WHERE aid="+clsid+" ORDER BY pri DESC,bid ASC").Tables[0].Rows;
			int rows=drc.Count;
			if(rows<1)
			{
				return;
			}
			else//开始输出
			{
				Response.Write("[");
				for(int i=0;i<rows;i++)
				{
					Response.Write("['"+drc[i][1]+"','"+drc[i][0]+"'],");
				}
				Response.Write("['"+clstit+"']");
				Response.Write("]");
			}
		}
	}
}
