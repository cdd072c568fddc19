/*
 * Administers top-level categories and regenerates the files derived from all three category
 * levels. Page_Load reads the ids from the query string, stores a posted add form, picks the grid
 * query from the requested page name and then runs the base page lifecycle; Startup binds the grid
 * only when no act parameter is given. The grid handlers rebind after each change, and adding or
 * updating a row ends by rewriting the root JavaScript list, three XML files and abc.js.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PrilaRio._SA.MgmtArticle;
using WebUti;

namespace PrilaRio._SA.MgmtCategories
{
	public class Categories_A : WebPageBaseClass
	{
		protected HtmlForm form1;
		protected DataGrid dataGrid1;
		/// <summary>
		/// Grid SQL chosen in Page_Load from m_FileName; BindGrid1 runs it.
		/// </summary>
		private string m_Query;
		/// <summary>
		/// Requested page name without extension, lowercased: ".../Categories_B.aspx?aid=3" gives
		/// "categories_b".
		/// </summary>
		private string m_FileName;

		protected string Query
		{
			get{return m_Query;}
		}

		#region
		protected override void Page_Load(object sender, EventArgs e)
		{
			// bid is read only when aid is positive and cid only when bid is, so a lower level
			// never carries an id without its parent.
			AId = Utility.GetInt32("aid");
			if(AId>0)
			{
				BId = Utility.GetInt32("bid");
				if(BId>0){
					CId=Utility.GetInt32("cid");
				}
			}

			string[] tmp=Request.Url.ToString().Split('/');
			m_FileName = tmp[tmp.Length-1].Split('.')[0].Trim().ToLower();


			// Runs before the query is chosen, so an add posted from this page is stored before
			// the grid is built.
			BtnSubmit_Click();

			// One class serves several pages: categories_c and nodelist list third-level rows of
			// one bid, categories_b lists second-level rows of one aid with a child count, and any
			// other name lists all top-level rows with counts for both lower levels.
			if(m_FileName == "categories_c" || m_FileName == "nodelist"){
				m_Query="SELECT * FROM [Categories_C] WHERE bid="+BId+" ORDER BY pri DESC,cid ASC";
			}
			else if(m_FileName == "categories_b")
			{
				m_Query="SELECT *,(select count(*) from [Categories_C] where bid=[Categories_B].bid) AS cCount FROM [Categories_B] WHERE aid="+AId+" ORDER BY pri DESC,bid ASC";
			}
			else
			{
				m_Query="SELECT *,\r\n(select count(*) from [Categories_B] where aid=[Categories_A].aid) AS bCount,\r\n"+
					"(select count(*) from [Categories_C] where aid=[Categories_A].aid) AS cCount\r\n" +
					"FROM [Categories_A] ORDER BY pri DESC,aid ASC";
			}

			base.Page_Load(sender,e);
		}
		#endregion

		#region

		internal override void Initialize()
		{
			base.Initialize();
		}

		internal override void Startup()
		{
			// With any act value the grid is left unbound.
			Action=Request.QueryString["act"];
			if(string.IsNullOrEmpty(Action))
			{
				BindGrid1();
			}
		}

		protected virtual void BindGrid1()
		{
			DataSet ds=SqlDatabase.GetDataSet(m_Query);
			dataGrid1.DataSource	= ds;
			dataGrid1.DataBind();
		}

		protected virtual void OnEditCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			dataGrid1.EditItemIndex			=	e.Item.ItemIndex;
			BindGrid1();
		}

		protected virtual void OnCancelCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			dataGrid1.EditItemIndex			=	-1;
			BindGrid1();
		}

		protected virtual void OnUpdateCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			// Cell positions are fixed: cell 0 holds the aid as text, and cells 1, 4, 5, 6 and 7
			// hold edit TextBoxes at Controls[1]. pri and state go through byte.Parse, so
			// non-numeric text or values outside 0 to 255 throw.
			int aid				=int.Parse(e.Item.Cells[0].Text.Trim());
			string tit			=((TextBox)e.Item.Cells[1].Controls[1]).Text.Trim();
			string dir			=((TextBox)e.Item.Cells[4].Controls[1]).Text.Trim();
			byte  pri			=byte.Parse(((TextBox)e.Item.Cells[5].Controls[1]).Text.Trim());
			string spell		=((TextBox)e.Item.Cells[6].Controls[1]).Text.Trim();
			byte  state			=byte.Parse(((TextBox)e.Item.Cells[7].Controls[1]).Text.Trim());

			AId=Update(aid,tit,dir,pri,spell,state);
			// Update returns the identity output value; anything below 1 counts as failure.
			if(AId<1)MessageUtil.Terminator("update failed");

			RootList.RewriteJavaScript();
			RewriteXml_Categories();

			dataGrid1.EditItemIndex			=	-1;
			BindGrid1();
		}

		protected virtual void OnDeleteCommand_Event(object sender, DataGridCommandEventArgs e)
		{
			// No row is deleted here; the handler only reports through MessageUtil.Terminator.
			MessageUtil.Terminator("权限不够！");

			dataGrid1.EditItemIndex			=	-1;
			BindGrid1();
		}

		protected virtual void OnItemCreated_Event(object sender, DataGridItemEventArgs e)
		{
			// Header and footer items have ItemIndex -1, so only data rows get the hover script.
			if(e.Item.ItemIndex>=0)
			{
				e.Item.Attributes.Add("onmouseover","ms(this);");
			}
		}

		private int Update(int aid,string tit,string dir,byte pri,string spell,byte state)
		{
			// The arrays are parallel, entry k of each describing one stored-procedure parameter;
			// tit, dir and spell are sized 20. aid 0 is passed for a new category and an existing
			// aid for an update.
			string procName="sp_Categories_A";
			string retValue="identity";
			string[] paramName				={ "aid","tit","dir","pri","spell","state"};
			object[] paramValue				={ aid,tit,dir,pri,spell,state};
			int[] paramSize					={ 4,20,20,1,20,1};
			SqlDbType[] paramType			={ SqlDbType.Int,SqlDbType.NVarChar,SqlDbType.VarChar,SqlDbType.TinyInt,SqlDbType.VarChar,SqlDbType.TinyInt};

			return SqlDatabase.UpdateReturnInteger(procName,retValue,paramName,paramValue,paramSize,paramType);
		}

		protected virtual void BtnSubmit_Click()
		{
			// Acts only when the add form posted a non-empty atit; dir, pri, spell and state must
			// then be present as well.
			if(string.IsNullOrEmpty(Request.Form["atit"]))return;

			string tit	=Request.Form["atit"].Trim();
			string dir	=Request.Form["dir"].Trim();
			byte pri	=byte.Parse(Request.Form["pri"].Trim());
			string spell=Request.Form["spell"].Trim();
			byte state	=byte.Parse(Request.Form["state"].Trim());

			AId=Update(0,tit,dir,pri,spell,state);
			if(AId<1)MessageUtil.Terminator("update failed");

			RootList.RewriteJavaScript();
			RewriteXml_Categories();

			MessageUtil.Warning("",tit+"添加成功！","?aid="+AId,0);
		}
		#endregion

		#region 生成Xml和Js文件
		protected string Getstate(int aid, byte state)
		{
			string text,color;
			// State 0 shows the not-opened label in the scrollbar colour and any other value the
			// opened label in green; both link to the second-level page of that aid.
			if(state==0)
			{
				text	="未开通";
				color	="scrollbar";
			}
			else
			{
				text	="已开通";
				color	="green";
			}
			return"<a href=\"categories_b.aspx?aid="+aid+"\" style=\"text-decoration:none;\"><span style=\"color:"+color+";\">"+text+"</span></a>";
		}

		/// <summary>
		/// Makes three passes, one per level, each writing an XML file and adding one JavaScript
		/// array to builder; /js/abc.js is written once at the end. The list strings start null and
		/// are reset between passes, and concatenation treats null as empty.
		/// </summary>
		protected virtual void RewriteXml_Categories()
		{
			StringBuilder nodes			=new StringBuilder();
			StringBuilder builder		=new StringBuilder();

			string firstList			=null;
			string secondList			=null;
			string thirdList			=null;
			string fourthList			=null;
			string fifthList			=null;

			string aString,bString,cString,titString,spellString,transString;

			string query				="SELECT aid,tit FROM [Categories_A] WHERE state=1 ORDER BY pri DESC";
			DataTable dt				=SqlDatabase.GetDataSet(query).Tables[0];

			int length					=dt.Rows.Count;
			for(int i=0;i<length;i++)
			{
				aString					=dt.Rows[i][0].ToString();
				titString				=FilterUtil.QuotationMarks(dt.Rows[i][1].ToString());

				nodes.Append("<b>");
				nodes.Append("<c>"+aString+"</c>");
				nodes.Append("<d>"+titString+"</d>");
				nodes.Append("</b>");

				firstList				=firstList+aString+",";
				secondList				=secondList+"'"+titString+"',";
			}

			string xmlContent			="<?xml version=\"1.0\" encoding=\"utf-8\" ?><!--{remark}--><a>{node}</a>"
				.Replace("{remark}","c=aid; d=tit")
				.Replace("{node}",nodes.ToString());

			// Written even when no rows were read, giving an empty <a></a> root.
			FileUtil.CreateFile(xmlContent,"/xml/categories.a.xml",Encoding.UTF8);

			// Trailing commas are cut and the array emitted only when at least one row was read:
			// rows (1,'Jobs') and (2,'Homes') give var A=[[1,2],['Jobs','Homes']];
			if(firstList!=null && firstList.IndexOf(",")>-1)
			{
				firstList				=firstList.Substring(0,firstList.Length-1);
				secondList				=secondList.Substring(0,secondList.Length-1);

				builder.Append("var A=[["+firstList+"],["+secondList+"]];");
			}

			firstList					=null;
			secondList					=null;
			thirdList					=null;
			fourthList					=null;
			fifthList					=null;

			// Only second-level rows whose top-level parent has state 1 are taken, ordered by the
			// parent's pri. trans is added without quotes, so the array receives it as raw text.
			query="SELECT B.aid,B.bid,B.tit,B.spell,B.trans FROM ([Categories_A] AS A INNER JOIN [Categories_B] AS B ON A.aid=B.aid) WHERE A.aid IN (SELECT aid FROM [Categories_A] WHERE state=1) ORDER BY A.pri DESC";
			dt							=SqlDatabase.GetDataSet(query).Tables[0];
			length						=dt.Rows.Count;

			nodes						=new StringBuilder();

			for(int i=0;i<length;i++)
			{
				aString					=dt.Rows[i][0].ToString();
				bString					=dt.Rows[i][1].ToString();	
				titString				=FilterUtil.QuotationMarks(dt.Rows[i][2].ToString());
				spellString				=FilterUtil.QuotationMarks(dt.Rows[i][3].ToString());
				transString				=dt.Rows[i][4].ToString();

				nodes.Append("<b>");
				nodes.Append("<c>"+aString+"</c>");
				nodes.Append("<d>"+bString+"</d>");
				nodes.Append("<e>"+titString+"</e>");
				nodes.Append("<f>"+spellString+"</f>");
				nodes.Append("<g>"+transString+"</g>");
				nodes.Append("</b>");

				firstList				=firstList+aString+",";
				secondList				=secondList+bString+",";
				thirdList				=thirdList+"'"+titString+"',";
				fourthList				=fourthList+"'"+spellString+"',";
				fifthList				=fifthList+transString+",";
			}

			xmlContent					="<?xml version=\"1.0\" encoding=\"utf-8\" ?><!--{remark}--><a>{node}</a>"
				.Replace("{remark}","c=aid; d=bid; e=tit; f=spell; g=trans")
				.Replace("{node}",nodes.ToString());

			FileUtil.CreateFile(xmlContent,"/xml/categories.b.xml",Encoding.UTF8);

			if(firstList!=null && firstList.IndexOf(",")>-1)
			{
				firstList				=firstList.Substring(0,firstList.Length-1);
				secondList				=secondList.Substring(0,secondList.Length-1);
				thirdList				=thirdList.Substring(0,thirdList.Length-1);
				fourthList				=fourthList.Substring(0,fourthList.Length-1);
				fifthList				=fifthList.Substring(0,fifthList.Length-1);

				// var B holds five parallel arrays: aid, bid, quoted title, quoted spell and
				// trans.
				builder.Append("var B=[["+firstList+"],["+secondList+"],["+thirdList+"],["+fourthList+"],["+fifthList+"]];");
			}

			firstList					=null;
			secondList					=null;
			thirdList					=null;
			fourthList					=null;
			fifthList					=null;

			query="SELECT C.bid,C.cid,C.tit,C.spell FROM ([Categories_A] AS A INNER JOIN [Categories_C] AS C ON A.aid=C.aid) WHERE A.aid IN (SELECT aid FROM [Categories_A] WHERE state=1) ORDER BY A.pri DESC";
			dt							=SqlDatabase.GetDataSet(query).Tables[0];
			length						=dt.Rows.Count;

			nodes						=new StringBuilder();

			for(int i=0;i<length;i++)
			{
				bString					=dt.Rows[i][0].ToString();
				cString					=dt.Rows[i][1].ToString();	
				titString				=FilterUtil.QuotationMarks(dt.Rows[i][2].ToString());
				spellString				=FilterUtil.QuotationMarks(dt.Rows[i][3].ToString());

				nodes.Append("<b>");
				nodes.Append("<c>"+bString+"</c>");
				nodes.Append("<d>"+cString+"</d>");
				nodes.Append("<e>"+titString+"</e>");
				nodes.Append("<f>"+spellString+"</f>");
				nodes.Append("</b>");

				firstList				=firstList+bString+",";
				secondList				=secondList+cString+",";
				thirdList				=thirdList+"'"+titString+"',";
				fourthList				=fourthList+"'"+spellString+"',";
			}

			xmlContent					="<?xml version=\"1.0\" encoding=\"utf-8\" ?><!--{remark}--><a>{node}</a>"
				.Replace("{remark}","c=bid; d=cid; e=spell")
				.Replace("{node}",nodes.ToString());

			FileUtil.CreateFile(xmlContent,"/xml/categories.c.xml",Encoding.UTF8);

			if(firstList!=null && firstList.IndexOf(",")>-1)
			{
				firstList				=firstList.Substring(0,firstList.Length-1);
				secondList				=secondList.Substring(0,secondList.Length-1);
				thirdList				=thirdList.Substring(0,thirdList.Length-1);
				fourthList				=fourthList.Substring(0,fourthList.Length-1);

				// var C holds bid, cid, quoted title and quoted spell as parallel arrays.
				builder.Append("var C=[["+firstList+"],["+secondList+"],["+thirdList+"],["+fourthList+"]];");
			}

			// If no level had rows, abc.js is written empty.
			FileUtil.CreateFile(builder.ToString(),"/js/abc.js",Encoding.UTF8);

		}
		#endregion
	}
}
