/*
 * Builds the detail page for an article from the first row of the first table in DatTables. Ids
 * and titles are read from fixed column positions into the page head and the breadcrumb. Every
 * `[@column]` token in the cached body is replaced with that row's value for the column.
 */
using System;
using System.Data;
using System.Web;
using PrilaRio.Module.Realty;
using WebUti;
namespace PrilaRio.Module.Article {
    public class Details : PrilaRio.Module.Realty.Details {
        /// <summary>
        /// Only column 5 is re-read here. The other ids and titles are set in SetPageHead.
        /// </summary>
        protected override void Reinitialize() {
            //由于输出独立页面详情后的文章页是存储和显示的两个独立时间，可能导致aid被-1，必须重新初始化
            this.AId=(Int32)DatTables[0].Rows[0][5];   //文章栏目aid
        }  
        internal override void Initialize() { base.Initialize(); }
        protected override void SetPageHead() {
            // Ids come from columns 5–7 and titles from columns 9, 0, 1 and 2, so the query that
            // fills DatTables must keep that column order.
            DataRow dr=DatTables[0].Rows[0];
            AId=(Int32)dr[5];    //文章栏目aid
            BId=(Int32)dr[6];     //文章栏目bid
            CId=(Int32)dr[7];    //文章栏目cid
            Title=dr[9].ToString();//栏目标题
            ATit=dr[0].ToString();
            TransTitle=ATit;
            BTit=dr[1].ToString();
            CTit=dr[2].ToString();
            //获取页面标题标签内容
            PageTitle=Title;
            //获取页面关键字标签内容
            Keywords=CityName+","+DistrictName+"," +BTit;

            //获取页面详情页描述标签内容
            Description=CityName+DistrictName+dr[16]+TransTitle+BTit;
        }
        //详情标签脚本
        protected override void Details_Replace() {
            // Only row 0 is used. A DBNull value becomes an empty string through ToString, so its
            // token is replaced with nothing.
            DataTable dt=DatTables[0];
            String columnName,data;
            Int32 columnCount=dt.Columns.Count;
            for(Int32 j=0;j<columnCount;j++) {
                columnName=dt.Columns[j].ColumnName;
                data=dt.Rows[0][j].ToString();
                // For example, a column named `title` holding "X" turns every `[@title]` in the
                // body into "X". Tokens for names that are not columns stay in the page.
                this.BodyCacheData=BodyCacheData.Replace("[@"+columnName+"]",data);
            }
        }
        //获取导航
        protected override void SetNavigate() {
            //当前目录
            String rootDirectory="/"+CurrentDirectory+"/a"+AId;
            
            String cTitle="<a href=\""+rootDirectory+"d"+Districtid+".htm\">"+CityName+ATit+"</a>";
            String bTitle="<a href=\""+rootDirectory+"b"+BId+".htm\">"+BTit+"</a>";
            Navigate=" &gt;&gt; "+cTitle+" &gt;&gt; "+bTitle;
            // The third breadcrumb level is added only when CId is positive. Its link carries both
            // ids, e.g. "/news/a3b4c5.htm".
            if(CId>0)Navigate+=" &gt;&gt; <a href=\""+rootDirectory+"b"+BId+"c"+CId+".htm\">"+CTit+"</a>";
        }
    }
}
