/*
 * Administers the province level of a province/city/district area hierarchy and regenerates the
 * client-side area data files after a save. On a first request Page_Load reads provinceid, cityid,
 * districtid and act, then runs Initialize, RemoveOrEdit_Load, BtnSubmit_Click and ShowPaging in
 * that order. Each step decides for itself, from act or the posted form, whether to act. Deletes
 * cascade down through the area tables. A save goes through the sp_Area_Province stored procedure,
 * after which RewriteJavaScript reads all three tables and writes XML and JavaScript files.
 * ShowPaging draws the paged province list only when act is empty.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Data.SqlClient;
using WebUti;


namespace PrilaRio._SA.MgmtProvinces
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Template for each generated XML file. {remark} becomes an XML comment naming what the
        /// single-letter elements hold, and {node} receives the concatenated &lt;b&gt; records
        /// inside the root &lt;a&gt; element.
        /// </summary>
        private const string XML_DOCUMENT = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><!--{remark}--><a>{node}</a>";

        private int m_ProvinceId;
        private int m_CityId;
        private int m_DistrictId;
        private string m_Action;

        private Kernel o = new Kernel();



        /// <summary>
        /// Exposes the parsed ids to derived classes. ProvinceId also changes after a save to the
        /// integer returned by the stored procedure.
        /// </summary>
        protected int ProvinceId
        {
            set { m_ProvinceId = value; }
            get { return m_ProvinceId; }
        }

        protected int CityId
        {
            set { m_CityId = value; }
            get { return m_CityId; }
        }

        protected int DistrictId
        {
            set { m_DistrictId = value; }
            get { return m_DistrictId; }
        }
        
        protected string Action
        {
            set { m_Action = value; }
            get { return m_Action; }
        }



        /// <summary>
        /// All work happens only on non-postback requests. A submitted form is still handled here,
        /// because BtnSubmit_Click checks Request.Form itself.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                m_ProvinceId = Utility.GetInt32("provinceid");
                m_CityId = Utility.GetInt32("cityid");
                m_DistrictId = Utility.GetInt32("districtid");
                m_Action = Utility.GetRequestString("act");

                Initialize();
                RemoveOrEdit_Load();
                BtnSubmit_Click();
                ShowPaging();
            }
        }

        /// <summary>
        /// Empty virtual hook, run first in Page_Load before any delete, save or listing step.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        protected virtual void RemoveOrEdit_Load()
        {
            // The prefix test below uses m_Action, while the choice of branch uses this raw query
            // value. Both come from the act parameter.
            string act = Request.QueryString["act"];

            // Every remove action, including city and district removal, needs a provinceid of at
            // least 1 to pass this check.
            if (m_Action != "" && m_Action.Split('_')[0] == "remove" && m_ProvinceId >= 1)
            {
                if (act == "remove_area_province")//删除【省份】
                {
                    // Province removal cascades. With cities 3 and 7 under the province, districts
                    // are deleted with cityid IN(3,7), then the cities, then the province row
                    // itself. With no cities, only the province row is deleted.
                    DataTable dt = SqlDatabase.GetDataSet("SELECT cityid FROM [Area_City] WHERE provinceid=" + m_ProvinceId).Tables[0];
                    int rowsCount = dt.Rows.Count;
                    if (rowsCount > 0)
                    {
                        string[] keyValuesToStr = new string[rowsCount];
                        for (int i = 0; i < rowsCount; i++) keyValuesToStr[i] = dt.Rows[i][0].ToString();
                        SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_District] WHERE cityid IN(" + string.Join(",", keyValuesToStr) + ")");
                        SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_City] WHERE provinceid=" + m_ProvinceId);
                    }
                    SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_Province] WHERE provinceid=" + m_ProvinceId);
                }
                else if (act == "remove_area_city")//删除【城市】
                {
                    // City removal deletes the city row and then its districts. District removal
                    // deletes a single row by districtid.
                    SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_City] WHERE cityid=" + m_CityId);
                    SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_District] WHERE cityid=" + m_CityId);
                }
                else if (act == "remove_area_distric")//删除【地区 || 区县】
                {
                    SqlDatabase.ExecuteNonQuery("DELETE FROM [Area_District] WHERE districtid=" + m_DistrictId);
                }
                else
                {
                    MessageUtil.Terminator("Invalid request for xx RemoveOrEdit_Load()");
                }

                // The confirmation starts with the t query value, which the list's delete link
                // fills with the province name, and returns to the referring page.
                // Request.UrlReferrer is null when no Referer header was sent, and ToString then
                // throws.
                MessageUtil.Warning(null, HttpUtility.HtmlEncode(Request.QueryString["t"]) + "删除完毕！", Request.UrlReferrer.ToString(), 0);

                return;
            }
        }

        protected void EditStatus_Load()
        {
            // Writes one e('column','value'); call per column of the selected row, for example
            // e('provinceid','5');e('provincename','A'); for script that fills an edit form.
            // JavaScriptStringEncode keeps quotes and line breaks in values from ending the string
            // literal.
            if (m_Action == "" || m_Action.Split('_')[0] != "update" || m_ProvinceId < 1) return;

            string sql = null;

            if (m_Action == "update_area_province")
            {
                sql = "SELECT * FROM [Area_Province] WHERE provinceid=" + m_ProvinceId;
            }
            else if (m_Action == "update_area_city")
            {
                // An invalid cityid or districtid is sent to MessageUtil.Terminator before the
                // query is built.
                if (m_CityId < 1) MessageUtil.Terminator("invalid cityid");
                sql = "SELECT * FROM [Area_City] WHERE cityid=" + m_CityId;
            }
            else if (m_Action == "update_area_distric")
            {
                if (m_DistrictId < 1) MessageUtil.Terminator("invalid districtid");
                sql = "SELECT * FROM [Area_District] WHERE districtid=" + m_DistrictId;
            }

            // An update_ action that matches none of the three names leaves sql null, and nothing
            // is written.
            if (sql == null) return;

            DataTable dt = SqlDatabase.GetDataSet(sql).Tables[0];

            // Only the first row is read. When the id matches no row, dt.Rows[0] throws.
            for (int i = 0, j = dt.Columns.Count; i < j; i++)
                Response.Write("e('" + HttpUtility.JavaScriptStringEncode(dt.Columns[i].ColumnName) + "','" + HttpUtility.JavaScriptStringEncode(dt.Rows[0][i].ToString()) + "');");
        }

        protected virtual void BtnSubmit_Click()
        {
            // Any posted field at all counts as a submit. On a plain GET the form is empty and the
            // method returns.
            if (Request.Form.Count < 1) return;

            // Trim throws on an absent field. int.Parse and byte.Parse throw on non-numeric or
            // out-of-range values, for example a pri of 300.
            m_ProvinceId = int.Parse(Request.Form["provinceid"].Trim());
            string provincename = Request.Form["provincename"].Trim();
            if (provincename == "") MessageUtil.Terminator("请输入省份名称");
            string alphabet = Request.Form["alphabet"].Trim();
            byte pri = byte.Parse(Request.Form["pri"].Trim());
            byte state = byte.Parse(Request.Form["state"].Trim());

            // A posted provinceid above 0 means an edit of that row, and 0 or less means a new
            // province. The label only changes the wording of the success message.
            string doWhat = null;
            if (m_ProvinceId > 0) {
                doWhat = "修改";
            } else {
                doWhat = "添加";
            }

            // The name, value, size and type arrays are parallel, one position per procedure
            // parameter, so adding a column means extending all four at the same index. The
            // returned integer replaces m_ProvinceId and is used from here on as the saved
            // province's id.
            m_ProvinceId = SqlDatabase.UpdateReturnInteger("sp_Area_Province", "identity"
                            , new string[] { "provinceid", "provincename", "alphabet", "pri", "state" }
                            , new object[] { m_ProvinceId, provincename, alphabet, pri, state }
                            , new int[] { 4, 10, 20, 1, 1 }
                            , new SqlDbType[] { SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.TinyInt, SqlDbType.TinyInt });

            // A result below 1 is treated as a failed save, before any files are rewritten.
            if(m_ProvinceId < 1) MessageUtil.Terminator("failed");

            RewriteJavaScript();

            // The ?provinceid= target carries the saved id. ShowPaging compares each row with
            // m_ProvinceId, so that province is highlighted when the page loads with it.
            MessageUtil.Warning("", doWhat + provincename + "成功！", "?provinceid=" + m_ProvinceId, 0);
        }

        /// <summary>
        /// 重写省市区数组脚本，生成【省、市、区】JS文件
        /// </summary>
        protected virtual void RewriteJavaScript()
        {
            // Builds /js/area.js from the three array declarations followed by the shared dropdown
            // helpers. Each Get method also writes its own XML and per-level JS files as a side
            // effect.
            StringBuilder SBResult = new StringBuilder();

            string areaProvinceCore = GetArea_Prov_JavaScript();
            SBResult.Append(areaProvinceCore);

            string areaCityCore = GetArea_City_JavaScript();
            SBResult.Append(areaCityCore);

            string areaDistrictCore = GetArea_Dist_JavaScript();
            SBResult.Append(areaDistrictCore);

            SBResult.Append("function removeDorpDonwList(o){for(var i=o.options.length-1;i>=0;i--)o.remove(i);}");
            SBResult.Append("function createOptions(value,text){var o=document.createElement('OPTION');o.setAttribute('value',value);o.appendChild(document.createTextNode(text));return o;}");
            // The loaders index the arrays by position: area_Province as [ids, names], area_City
            // as [provinceids, cityids, names, spells] with [3] unread, and area_District as
            // [cityids, districtids, names]. A matching id, or a name contained in s, marks the
            // option selected.
            SBResult.Append("function areaProvince_Load(o,pid,s){if(!o)return;removeDorpDonwList(o);var ids=[],tits=[],ids=area_Province[0];tits=area_Province[1];var ot,fg=document.createDocumentFragment();for(var i=0;i<ids.length;i++){ot=ot=createOptions(ids[i],tits[i]);if(pid==ids[i]||(s&&s.indexOf(tits[i])>-1))ot.selected=true;fg.appendChild(ot);}o.appendChild(fg);};");
            SBResult.Append("function areaCities_Load(o,pid,cid,s){if(!o)return;removeDorpDonwList(o);var pids=[0],ids=[],tits=[],pids=area_City[0];ids=area_City[1];tits=area_City[2];var ot,fg=document.createDocumentFragment();for(var i=0;i<ids.length;i++){if(pid!=pids[i])continue;ot=createOptions(ids[i],tits[i]);if(cid==ids[i]||(s&&s.indexOf(tits[i])>-1))ot.selected=true;fg.appendChild(ot);}o.appendChild(fg);};");
            // areaDistrict_Load clears the list only when x is omitted. Passing x appends another
            // city's districts to the options already present.
            SBResult.Append("function areaDistrict_Load(o,cid,did,s,x){if(!o)return;if(typeof x=='undefined'){removeDorpDonwList(o);}var cids=[0],ids=[],tits=[];cids=area_District[0];ids=area_District[1];tits=area_District[2];var ot,fg=document.createDocumentFragment();for(var i=0;i<ids.length;i++){if(cid!=cids[i])continue;ot=createOptions(ids[i],tits[i]);if(did==ids[i]||(s&&s.indexOf(tits[i])>-1))ot.selected=true;fg.appendChild(ot);}o.appendChild(fg);};");

            FileUtil.CreateFile(SBResult.ToString(), "/js/area.js", Encoding.UTF8);
        }

        private string GetArea_Prov_JavaScript()
        {
            StringBuilder SBF = new StringBuilder();
            string provinceid = null, provincename = null, pid = null, ptit = null;
            // Only provinces with state=1 are published, highest pri first, with ties ordered by
            // id.
            string sql = "SELECT provinceid,provincename FROM [Area_Province] WHERE state=1 ORDER BY pri DESC,provinceid ASC";
            DataSet ds = SqlDatabase.GetDataSet(sql);
            DataTable dt = ds.Tables[0];
            int count = dt.Rows.Count;

            for (int i = 0; i < count; i++)
            {
                pid = dt.Rows[i][0].ToString();
                ptit = FilterUtil.QuotationMarks(dt.Rows[i][1].ToString());
                SBF.Append("<b>");
                SBF.Append("<c>" + pid + "</c>");
                SBF.Append("<d>" + ptit + "</d>");
                SBF.Append("</b>");

                // The list starts as null, and C# concatenation treats null as empty, so it stays
                // null only when there are no rows.
                provinceid = provinceid + pid + ",";
                provincename = provincename + "'" + ptit + "',";
            }

            string xmlContent = XML_DOCUMENT.Replace("{remark}", "c=provinceid; d=provincename;").Replace("{node}", SBF.ToString());
            // The XML file is written even when there are no rows, leaving an empty <a></a> root.
            FileUtil.CreateFile(xmlContent, "/xml/area.province.xml", Encoding.UTF8);

            // Trims the trailing comma from each list. Rows (1,'A') and (2,'B') build 1,2, and
            // 'A','B', and give var area_Province=[[1,2],['A','B']];.
            if (provinceid != null && provinceid.IndexOf(",") > -1)
            {
                provinceid = provinceid.Substring(0, provinceid.Length - 1);
                provincename = provincename.Substring(0, provincename.Length - 1);

                string area_prov = "var area_prov=[["
                            + provinceid + "],["
                            + provincename
                            + "]];";

                // area_prov.js holds the same data as a standalone file, under the lowercase name
                // area_prov.
                FileUtil.CreateFile(area_prov, "/js/area_prov.js", Encoding.UTF8);

                return    "var area_Province=[["
                        + provinceid + "],["
                        + provincename
                        + "]];";
            }

            // With no rows the variable is declared without a value, so area.js still defines it.
            return "var area_Province;";
        }

        private string GetArea_City_JavaScript()
        {
            StringBuilder SBF = new StringBuilder(); 
            string provinceid = null, cityid = null, cityname = null, spell = null;
            string pid, cid, tit, sp;

            // Cities are filtered by state=1 and ordered only by pri, so cities with equal
            // priority come back in no order this query fixes.
            string sql = "SELECT provinceid,cityid,cityname,spell FROM [Area_City] WHERE state=1 ORDER BY pri DESC";
            DataSet ds = SqlDatabase.GetDataSet(sql);
            DataTable dt = ds.Tables[0];
            int count = dt.Rows.Count;

            for (int i = 0; i < count; i++)
            {
                pid = dt.Rows[i][0].ToString();
                cid = dt.Rows[i][1].ToString();
                tit = FilterUtil.QuotationMarks(dt.Rows[i][2].ToString());
                // The spell column is lower-cased before filtering. It is the only city field that
                // areaCities_Load does not read.
                sp = FilterUtil.QuotationMarks(dt.Rows[i][3].ToString().ToLower());

                SBF.Append("<b>");
                SBF.Append("<c>" + cid + "</c>");
                SBF.Append("<d>" + tit + "</d>");
                SBF.Append("<e>" + sp + "</e>");
                SBF.Append("</b>");

                provinceid = provinceid + pid + ",";
                cityid = cityid + cid + ",";
                cityname = cityname + "'" + tit + "',";
                spell = spell + "'" + sp + "',";
            }

            string xmlContent = XML_DOCUMENT.Replace("{remark}", "c=cityid; d=cityname; e=spell").Replace("{node}", SBF.ToString());
            FileUtil.CreateFile(xmlContent, "/xml/area.subdomains.xml", Encoding.UTF8);

            if (provinceid != null && provinceid.IndexOf(",") > -1)
            {
                provinceid = provinceid.Substring(0, provinceid.Length - 1);
                cityid = cityid.Substring(0, cityid.Length - 1);
                cityname = cityname.Substring(0, cityname.Length - 1);
                spell = spell.Substring(0, spell.Length - 1);

                string area_city =         "var area_city=[["
                                    + provinceid + "],["
                                    + cityid + "],["
                                    + cityname + "],["
                                    + spell
                                    + "]];";

                // subdomains.js drops the provinceid array, keeping cityid, name and spell at
                // positions 0 to 2.
                string subdomains =         "var subdomains=[["
                                        + cityid + "],["
                                        + cityname + "],["
                                        + spell + "]];";

                FileUtil.CreateFile(area_city, "/js/area_city.js", Encoding.UTF8);
                FileUtil.CreateFile(subdomains, "/js/subdomains.js", Encoding.UTF8);

                // The returned area_City keeps provinceid at index 0, because areaCities_Load
                // filters cities by it.
                return    "var area_City=[["
                        + provinceid + "],["
                        + cityid + "],["
                        + cityname + "],["
                        + spell
                        + "]];";
            }

            return "var area_City;";
        }

        private string GetArea_Dist_JavaScript()
        {
            string districtid = null, cityid = null, districtname = null;
            string cid, did, tit;

            StringBuilder SBF = new StringBuilder();
            // Districts are not filtered by state, so every row is published, highest pri first,
            // then by districtid.
            string sql = "SELECT cityid,districtid,districtname FROM [Area_District] ORDER BY pri DESC,districtid ASC";
            DataSet ds = SqlDatabase.GetDataSet(sql);
            DataTable dt = ds.Tables[0];
            int count = dt.Rows.Count;

            for (int i = 0; i < count; i++)
            {
                cid = dt.Rows[i][0].ToString();
                did = dt.Rows[i][1].ToString();
                tit = FilterUtil.QuotationMarks(dt.Rows[i][2].ToString());
                SBF.Append("<b>");
                SBF.Append("<c>" + cid + "</c>");
                SBF.Append("<d>" + did + "</d>");
                SBF.Append("<e>" + tit + "</e>");
                SBF.Append("</b>");


                cityid = cityid + cid + ",";
                districtid = districtid + did + ",";
                districtname = districtname + "'" + tit + "',";

            }

            string xmlContent = XML_DOCUMENT.Replace("{remark}", "c=cityid; d=districtid; e=districtname").Replace("{node}", SBF.ToString());
            FileUtil.CreateFile(xmlContent, "/xml/area.districts.xml", Encoding.UTF8);

            if (districtid != null && districtid.IndexOf(",") > -1)
            {
                cityid = cityid.Substring(0, cityid.Length - 1);
                districtid = districtid.Substring(0, districtid.Length - 1);
                districtname = districtname.Substring(0, districtname.Length - 1);

                string area_dist = "var area_dist=[["
                                + cityid + "],["
                                + districtid + "],["
                                + districtname + "]];";

                FileUtil.CreateFile(area_dist, "/js/area_dist.js", Encoding.UTF8);

                return    "var area_District=[["
                        + cityid + "],["
                        + districtid + "],["
                        + districtname
                        + "]];";
            }

            return "var area_District;";
        }

        protected virtual void ShowPaging()
        {
            // The list is drawn only when act is empty, so any remove_ or update_ request shows no
            // table.
            if (m_Action != "") return;

            SqlPaging sqlPaging = new WebUti.SqlPaging();
            sqlPaging.TbName = "Area_Province";
            // The sixth field is a correlated subquery counting each province's cities. It is read
            // below as column 5.
            sqlPaging.Fields = "provinceid,provincename,alphabet,pri,state,(SELECT COUNT(*) FROM [Area_City] WHERE provinceid=[Area_Province].provinceid)";
            sqlPaging.PrimaryKey = "provinceid";
            sqlPaging.Column = "pri DESC";
            sqlPaging.Where = null;
            sqlPaging.PageSize = 35;
            sqlPaging.PageNumber = 5;

            string rowAttributes;


            try
            {
                DataTable dt = sqlPaging.GetDataSet().Tables[0];

                Response.Write("<table cellspacing=\"0\" cellpadding=\"4\" align=\"Center\" rules=\"all\" border=\"1\" id=\"GridView1\" style=\"color:#333333;border-color:White;border-width:1px;border-style:Solid;width:100%;border-collapse:collapse;border-bottom:1px solid #D1DDF1;\">");

                Response.Write("<tr style=\"color:White;background-color:#799AE1;font-weight:bold;\">");
                Response.Write("<th>运行状态</th>");
                Response.Write("<th>省份名称</th>");
                Response.Write("<th>英文拼音</th>");
                Response.Write("<th>优先级别</th>");
                Response.Write("<th>城市数量</th>");
                Response.Write("<th>修改</th>");
                Response.Write("<th>删除</th>");
                Response.Write("<th>地图</th>");
                Response.Write("</tr>");

                string strProvinceName;
                string strAlphabet;
                string strdescPriority;
                string strCityCount;
                int intProvinceId;
                byte byRunStatus;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The casts unbox the raw column values, so provinceid must come back as int
                    // and state as tinyint (byte). Any other type throws InvalidCastException.
                    intProvinceId = (int)dt.Rows[i][0];
                    strProvinceName = dt.Rows[i][1].ToString();
                    strAlphabet = dt.Rows[i][2].ToString();
                    strdescPriority = dt.Rows[i][3].ToString();
                    byRunStatus = (byte)dt.Rows[i][4];
                    // Provinces with cities show the count in bold. Those without show a grey add
                    // label instead, and both link to cities.aspx.
                    strCityCount = ((int)dt.Rows[i][5] > 0) ? ("<b style=\"font-size:16px;\">" + dt.Rows[i][5] + "</b>") : "<span style=\"color:#666666;\">添加</a>";
                    // The row matching the provinceid from the query string gets a fixed highlight
                    // instead of the hover handler.
                    rowAttributes = (m_ProvinceId == intProvinceId) ? " style=\"background-color:scrollbar;\"" : "onmouseover=\"ms(this);\"";

                    Response.Write("<tr " + rowAttributes + ">");
                    Response.Write("<td>" + Getstate(byRunStatus, intProvinceId, 0, null) + "</td>");
                    Response.Write("<td><a href=\"cities.aspx?provinceid=" + intProvinceId + "\">" + HttpUtility.HtmlEncode(strProvinceName) + "</a></td>");
                    Response.Write("<td>" + HttpUtility.HtmlEncode(strAlphabet) + "</td>");
                    Response.Write("<td>" + HttpUtility.HtmlEncode(strdescPriority) + "</td>");
                    Response.Write("<td><a href=\"cities.aspx?provinceid=" + intProvinceId + "\">" + strCityCount + "</a></td>");
                    Response.Write("<td><a href=\"?act=update_area_province&provinceid=" + intProvinceId + "\">修改</a></td>");
                    // The province name is passed as t so RemoveOrEdit_Load can name it in the
                    // confirmation message.
                    Response.Write("<td><a href=\"?act=remove_area_province&provinceid=" + intProvinceId + "&t=" + HttpUtility.HtmlAttributeEncode(Server.UrlEncode(strProvinceName)) + "\" onclick=\"return del(this,0);\">删除</a></td>");
                    Response.Write("<td><a href=\"http://ditu.google.cn/maps?f=q&source=s_q&hl=zh-CN&q=" + Server.UrlEncode(strProvinceName) + "\" target=\"_blank\">Map</a></td>");
                    Response.Write("</tr>");
                }
                Response.Write("<tr style=\"text-align:center;background:#799AE1;color:white;\">");
                // colspan 8 matches the eight header columns above.
                Response.Write("<td colspan=\"8\">");
                sqlPaging.ShowPagingBar(null);
                Response.Write("共[" + sqlPaging.RecordCount + "]条数据，合计[" + sqlPaging.PageCount + "]页，每页显示[" + sqlPaging.PageSize + "]条，当前第[" + sqlPaging.CurrentPage + "]页");
                Response.Write("</td>");
                Response.Write("</tr>");
                Response.Write("</table>");

            }
            catch (NullReferenceException)
            {
                // Any NullReferenceException while building the table is reported as no matching
                // data. Rows already written stay in the response, and other exceptions propagate.
                Response.Write("<div id=\"noRecordsMathed\">没有搜索到相关数据！</div>");
            }
        }

        /// <summary>
        /// A state of 0 reads as not opened in the scrollbar color, and any other value as opened
        /// in green. A cityid above 0 links to districts.aspx for that city, otherwise to
        /// cities.aspx for the province. The province list here always passes cityid 0.
        /// </summary>
        protected string Getstate(byte state, int provinceid, int cityid, string citySpell)
        {
            string runStatusName, runStatusStyle;

            if (state == 0)
            {
                runStatusName = "未开通";
                runStatusStyle = "scrollbar";
            }
            else
            {
                runStatusName = "已开通";
                runStatusStyle = "green";
            }

            string runStatusUrl;

            if (cityid > 0)
            {
                runStatusUrl = "districts.aspx?provinceid=" + provinceid + "&cityid=" + cityid;
            }
            else
            {
                runStatusUrl = "cities.aspx?provinceid=" + provinceid;
            }

            return    "<a href=\"" + runStatusUrl + "\" style=\"text-decoration:none;\"><span style=\"color:"+ runStatusStyle + ";\">"
                    + runStatusName
                    + "</span></a>";
        }
    }
}
