/*
 * Code-behind for a bank branch lookup page. On load it first answers a posted "provincequery"
 * form with the caller's region through MessageUtil.Terminator. Otherwise it reads city, bank type
 * and district from the query string and runs an AccPaging query against bank.mdb in the page's
 * folder. It then writes the matching branches as an HTML list followed by the paging bar.
 * ThreadAbortException, which ASP.NET raises when a response is ended, is ignored rather than
 * passed to MessageUtil.Terminator.
 */
using System;
using System.Data;
using WebUti;

namespace NorlaVia.Tools.BankQuery
{
    public class Default : System.Web.UI.Page
    {
        private string m_ProvinceId;
        private string m_CityId;
        private string m_BankTypeId;
        private int m_Districtid;
        /// <summary>
        /// Page Load
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //获取当前的provinceid
                AjaxSubmit_CurrentProvinceId();

                //查询字符串
                m_ProvinceId = (Request.QueryString["pov"] ?? "").Trim();
                m_CityId = (Request.QueryString["cty"] ?? "").Trim();
                m_BankTypeId = (Request.QueryString["bnk"] ?? "").Trim();
                // TryParse leaves 0 for a missing or non-numeric value.
                int.TryParse(Request.QueryString["dst"], out m_Districtid); //缺少或无效时为 0（不限区域）
                ShowPaging();
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator(ex.ToString());                
            }            
        }

        /// <summary>
        /// 获取银行数据信息
        /// </summary>
        /// <param name="p">分页对象</param>
        /// <returns>分页数据集</returns>
        private DataSet GetPagingDataSet(out AccPaging p)
        {
            string EXWHERE = null;

            // The district condition is added only for a positive id. District 0 adds no district
            // filter.
            if (m_Districtid > 0)
            {
                EXWHERE = " AND districtid=" + m_Districtid;
            }

            int cityId, bankTypeId;
            // A missing or non-numeric city or bank type parses to 0, so the filter then compares
            // with 0.
            int.TryParse(m_CityId, out cityId);
            int.TryParse(m_BankTypeId, out bankTypeId);

            //分页数据集
            p = new AccPaging(Server.MapPath("bank.mdb"));
            p.TbName = "Banks";
            p.Fields = "netkName,address,tel";
            p.PrimaryKey = "id";
            // For example, city 5, district 12 and bank type 3 give "cityid=5 AND districtid=12
            // AND bankiypeid=3".
            p.Where = "cityid=" + cityId + EXWHERE + " AND bankiypeid=" + bankTypeId;

            p.Ascending = false;
            p.PageSize = 10;
            // 5 is also the smallest value the PageNumber setter allows.
            p.PageNumber = 5;

            return p.GetDataSet();
        }

        /// <summary>
        /// 显示分页情况
        /// </summary>
        protected void ShowPaging()
        {
            AccPaging p;
            DataSet dataSet = GetPagingDataSet(out p);

            // A null data set means the count query found no rows.
            if (dataSet == null || dataSet.Tables[0].Rows.Count == 0)
            {
                Response.Write("Sorry, No Records Matched.");
            }
            else //有数据记录，输出记录
            {
                DataTable dt = p.GetDataSet().Tables[0];
                Response.Write("<ul>");

                string netkName, address, tel;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The column positions follow the order given in Fields: name, address, then
                    // phone.
                    netkName = dt.Rows[i][0].ToString();
                    address = dt.Rows[i][1].ToString();
                    tel = dt.Rows[i][2].ToString();
                    // The phone label is added only when a phone value exists, so branches without
                    // one show just the address.
                    if (String.Empty != tel) tel = " 电话：" + tel;

                    // Address and phone appear only in the link's title tooltip, and the visible
                    // text is the branch name.
                    Response.Write("<li><a title=\"" + address + tel + "\" onmouseover=\"ms(this);\">" + netkName + "</a></li>");
                }

                Response.Write("</ul>");
                // RawUrl keeps the path and the other query values, so the page links preserve the
                // current search.
                Response.Write(p.GetPagingBar(Request.RawUrl));
            }
        }

        /// <summary>
        /// 获取当前的ProvinceId
        /// </summary>
        private void AjaxSubmit_CurrentProvinceId()
        {
            // Only a form post whose "act" field equals "provincequery" is handled here. Any other
            // request returns and the normal listing runs.
            if (Request.Form.Count < 1 || "provincequery" != Request.Form["act"])
                return;

            try
            {
                MessageUtil.Terminator(IPQuery.GetIPRegionAddress());
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageUtil.Terminator(ex.ToString());
            }
        }
    }
}
