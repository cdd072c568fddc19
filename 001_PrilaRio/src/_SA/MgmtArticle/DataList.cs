using System;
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
	public class DataList:RootList {
		internal override void Initialize() {
			base.Initialize();
		}
		protected override string GetUpdateStatus() {
			return "var act='"+Action+"',aid="+AId+",bid="+BId+",cid="+CId+",id="+PrimaryKey+";";
		}
		protected override string GetPaging() {
			string Filter=null;
			if(BId>0) {
				Filter=" AND bid="+BId;
				if(CId>0) {
					Filter+="AND cid="+CId;
				}
			}
            SqlPaging sqlPaging=new SqlPaging();
			sqlPaging.TbName="Article";
            sqlPaging.Fields="bid,cid,id,tit,hits,pri,pubdate,alphabet,foreColor,backColor,fontBold,cssText";
			sqlPaging.PrimaryKey="id";
			sqlPaging.Where="cityid="+CityId+" AND aid="+AId+Filter;
			sqlPaging.Column="pubdate DESC";
			sqlPaging.Ascending=false;
			sqlPaging.PageSize=50;
			sqlPaging.PageNumber=5;

            try
            {
                DataTable Ret = sqlPaging.GetDataSet().Tables[0];
                int Count = Ret.Rows.Count;
                String[] Rows = new String[Count];

                for (int i = 0; i < Count; i++)
                {
                    int bid = (int)Ret.Rows[i][0];
                    int cid = (int)Ret.Rows[i][1];
                    int id = (int)Ret.Rows[i][2];
                    string tit = HttpUtility.HtmlEncode(Ret.Rows[i][3].ToString());
                    string hits = Ret.Rows[i][4].ToString();
                    byte pri = (byte)Ret.Rows[i][5];
                    string pubdate = Ret.Rows[i][6].ToString();
                    string ForegroundStaticUrl = PageWriter.GetRewriteUrl(AId, bid, cid, id);
                    Rows[i] = "<tr align=\"center\" onmouseover=\"ms(this);\" style=\"color:#215DC6;background-color:White;\">" +
                        "<td>" + id + "</td>" +
                        "<td><a style=\"float:left\" href=\"" + ForegroundStaticUrl + "\" target=\"_blank\">" + tit + "</a></td>" +
                        "<td>" + hits + "</td>" +
                        "<td>" + Utility.GetPrioritiesDropDownList(id, pri, "id") + "</a></td>" +
                        "<td>" + pubdate + "</td>" +
                        "<td><a href=\"datapost.aspx?aid=" + AId + "&bid=" + bid + "&cid=" + cid + "&id=" + id + "\" style=\"color:#215DC6;\" title=\"编辑" + tit + "\">编辑</a></td>" +
                        "<td><a onclick=\"return del(this,1);\" href=\"\" style=\"color:#215DC6;\" title=\"删除" + tit + "\">删除</a></td>" +
                        "</tr>";
                }
                return string.Join("", Rows) + "<tr style=\"text-align:center;background:#799AE1;color:white;\">" + "<td colspan=\"7\">" + sqlPaging.GetPagingBar(null) + "</td>" + "</tr>";
            }catch(NullReferenceException)
            {
                return "<tr style=\"text-align:center;background:#799AE1;color:white;\"><td colspan=\"7\"><a href=\"datapost.aspx?aid=" + this.AId + "&bid=" + this.BId + "&cid=" + this.CId + "\" style=\"color:white;font-size:14px;\">没有任何数据，立即添加" + this.PageTitle + "</a></td></tr>";
            }

		}
		protected override void BtnSubmit_Click() {
		}
	}
}
