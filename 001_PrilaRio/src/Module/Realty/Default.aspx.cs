/*
 * Renders a filtered, paged classified-ads listing driven by letter-and-number path segments (a
 * trans type, b big category, c subcategory, d district, e source, f price band, g condition or
 * rooms) and the wd keyword. Initialize first answers an add-favorite form post, then parses the
 * request values, loads lookup tables from sp_PagingList and builds the middle toolbar. Each query
 * bar renders links that rewrite one segment of the current path, and for the selected option it
 * adds a clause to m_QueryWhere and a label to PageTitle, Keywords, Description and Navigate.
 * GetPageHead injects the toolbar, and GetPaging later reads the accumulated m_QueryWhere, so the
 * toolbar must be complete before the listing is paged.
 */
namespace PrilaRio.Module.Realty
{
      using System;

      /// <summary>
      /// Inherits the page lifecycle and shared state (AId, Trans, BId, the row collections,
      /// PageTitle and the other title fields) from its base classes; the virtual steps let another
      /// module page change the module number, request parsing, bars and paging.
      /// </summary>
      public class Default : WebPageBaseClass
      {
            #region

            /// <summary>
            /// Anchor for appending a trailing segment: replacements put the new segment in front
            /// of $1, so "/realty/a1.htm" with "g2$1" becomes "/realty/a1g2.htm". Segments
            /// therefore build up in a, b, c, d, e, f, g order ahead of the extension.
            /// </summary>
            protected const string ___FILE_EXTENSION__ = @"(\.htm)";
            /// <summary>
            /// Each pattern captures one segment (its letter plus digits) as group 1, so a
            /// replacement can drop it with an empty string, swap it for another value, or keep it
            /// through $1 and insert a segment after it. Only the letter tells the patterns apart,
            /// and they run against the lowercased path.
            /// </summary>
            protected readonly string ___trans_pattern___  = @"(a\d+)";
            protected readonly string ___b_pattern___      = @"(b\d+)";
            protected readonly string ___c_pattern___      = @"(c\d+)";
            protected readonly string ___area_pattern___   = @"(d\d+)";
            protected readonly string ___agent_pattern___  = @"(e\d+)";
            protected readonly string ___price_pattern___  = @"(f\d+)";
            protected readonly string ___newold_or_room_pattern___  = @"(g\d+)";

            /// <summary>
            /// Label of the "any" choice that opens every bar; it links to the path without that
            /// bar's segment and is bolded when the bar's request value is 0, or for the source bar
            /// when the value is neither 0 nor 1.
            /// </summary>
            protected const string ___Unconditional___    = "不限";

            /// <summary>
            /// 页面操作类型。
            /// </summary>
            protected const string ___TRANS_INITIAL___    = "a";
            /// <summary>
            /// 页面操作大分类。
            /// </summary>
            protected const string ___B_INITIAL___        = "b";
            /// <summary>
            /// 页面操作小分类。
            /// </summary>
            protected const string ___C_INITIAL___        = "c";
            /// <summary>
            /// 页面操作区域。
            /// </summary>
            protected const string ___AREA_INITIAL___     = "d";
            /// <summary>
            /// 页面操作来源。
            /// </summary>
            protected const string ___AGENT_INITIAL___    = "e";
            /// <summary>
            /// 页面操作价格。
            /// </summary>
            protected const string ___PRICE_INITIAL___    = "f";
            /// <summary>
            /// 页面操作新旧或房室查询。
            /// </summary>
            protected const string ___NEWOLD_OR_ROOM_INITIAL___    = "g";

            /// <summary>
            /// Selected condition or room number from the g value; 0 means no such filter. A
            /// positive value selects a bar option, and GetAgentUrl and Price_QueryBar then insert
            /// their segments in front of the g segment instead of before ".htm".
            /// </summary>
            private int m_Newold_Or_Room                   = 0;
            /// <summary>
            /// Number of options NewOld_Or_Room_QueryBar renders, numbered 1 up to this count;
            /// Requests_Load sets it per AId, and 0 (AId 4) leaves that bar with no options.
            /// </summary>
            private int m_Newold_Or_Room_Count             = 0;
            /// <summary>
            /// 存储where子句,该变量完全由浏览器查询字符串生成
            /// </summary>
            private string m_QueryWhere;
            /// <summary>
            /// Starts null and grows as ' AND (...)' fragments from SetMiddleToolBar and each query
            /// bar; GetPaging appends it after the city clause, and a null value concatenates as
            /// nothing, so an unfiltered page lists the whole city.
            /// </summary>
            protected string QueryWhere
            {
                  get => m_QueryWhere;
                set => m_QueryWhere = value;
            }
            /// <summary>
            /// Paging界面中间工具栏
            /// </summary>
            private string m_MiddleToolBar;
            protected string MiddleToolBar
            {
                  get => m_MiddleToolBar;
                set => m_MiddleToolBar = value;
            }
            /// <summary>
            /// 定义手动连接变量
            /// </summary>
            private string m_VarFields = "";
            protected string VarFields
            {
                  get => m_VarFields;
                set => m_VarFields = value;
            }
            /// <summary>
            /// 查询价格字段
            /// </summary>
            private string m_Price_ColumnName = "price";
            /// <summary>
            /// 价格查询栏标题
            /// </summary>
            private string m_Price_BarTitle = "价格";
            #region 中间工具栏参数,Used in SetMiddleToolBar()

            /// <summary>
            /// 新旧-成色查询栏的查询字段
            /// </summary>
            private string m_Newold_Or_Room_ColumnName = null;
            /// <summary>
            /// 新旧-成色查询栏的单位描述
            /// </summary>
            private string m_Newold_Or_Room_Description = null;
            /// <summary>
            /// 新旧-成色查询栏的标题
            /// </summary>
            private string m_Newold_Or_Room_BarTitle = null;
            #endregion

            #endregion

            #region 覆盖父类方法,事件

            #region Event

            /// <summary>
            /// Adds nothing beyond the base handler.
            /// </summary>
            protected override void Page_Load(
                  object sender,
                  System.EventArgs e)
            {
                  base.Page_Load(
                        sender,
                        e);
            }
            #endregion

            #region Method

            /// <summary>
            /// Chooses the module number before base initialization and request parsing run. AId is
            /// sent to sp_PagingList and every branch in Requests_Load, StoredProcedure_Load,
            /// SetMiddleToolBar, GetPageHead and the bars reads it, so an override must set it here
            /// rather than later.
            /// </summary>
            protected virtual void Reinitialize()
            {
                  AId = 1;
            }

            /// <summary>
            /// Finds a trans value's display name by scanning Trans_Rows, where column 1 holds the
            /// value as a byte and column 2 the name; returns null when the rows are missing, empty
            /// or have no match, which GetPaging renders as an empty label inside the parentheses.
            /// </summary>
            private string ParseTransTitle(byte trans)
            {
                  var rows = Trans_Rows;
                  if (rows != null && rows.Count > 0)
                  {
                  for (int i = 0; i < rows.Count; i++)
                  {
                        if ((byte)rows[i][1] == trans)
                        {
                              var title = rows[i][2].ToString();
                              return title;
                        }
                  }
                  }
                  
                  return null;
            }

            /// <summary>
            /// 初始化页面数据,一般用于构造函数或Loaded事件处理程序.
            /// </summary>
            internal override void Initialize()
            {
                  // Runs first so an add-favorite post is handled before any listing work; any
                  // other request returns from it at once and the page is built as usual.
                  AjaxSubmitCallBack();
                  Filename = "paging";
                  // AId must be known before base.Initialize and the loads below, which all branch
                  // on it.
                  Reinitialize();
                  base.Initialize();

                  #region 01a

            // Raw keyword from the query string: SetMiddleToolBar doubles its single quotes for
            // the LIKE clause and HTML-encodes it for the breadcrumb, and GetPaging highlights it
            // in titles.
            Word = Request.QueryString["wd"];
                  // Order matters: the request values must be parsed before StoredProcedure_Load,
                  // which sends BId and Trans to the procedure and then builds the toolbar and
                  // where clause from all of them.
                  Requests_Load();
                  StoredProcedure_Load();
                  #endregion
            }
            protected virtual void Requests_Load()
            {
                  #region Variables

                  /* 01b.客户端参数
                   * 类型(Trans) 页面请求沟通方式编号，a0表示不分类型
                   * 大类(BId) 页面请求大类编号，b5表示大类请求
                   * 小类(CId) 页面请求小类编号
                   * 区域(Area) 页面请求区域编号，d2表示区域2请求
                   * 来源(Agent) 页面请求来源编号，e0表示个人请求
                   * 价格(Price) 页面请求价格编号，f3表示价格3号请求
                   */
                  #endregion
                  Trans    = WebUti.Utility.GetInt16(___TRANS_INITIAL___);
                  // BId, CId and Area are read through the shared utility helpers; every bar
                  // treats 0 as "no filter" for its value.
                  BId      = WebUti.Utility.GetInt32(___B_INITIAL___);
                  CId      = WebUti.Utility.GetInt32(___C_INITIAL___);
                  Area     = WebUti.Utility.GetInt32(___AREA_INITIAL___);
                  // Source is parsed with ParseRequestInt32 because 0 is a real choice (personal);
                  // a missing or non-numeric e gives -1, which Agent_QueryBar treats as no filter.
                  Agent    = ParseRequestInt32(___AGENT_INITIAL___);
                  Price    = WebUti.Utility.GetInt16(___PRICE_INITIAL___);
                  // The g value is kept in a private field because only this page's condition or
                  // rooms bar and its URL helpers use it.
                  m_Newold_Or_Room= WebUti.Utility.GetInt16(___NEWOLD_OR_ROOM_INITIAL___);

                  // Per-module setup of the condition or rooms bar, and for AId 2 of the price bar
                  // too: AId 1 offers 1 to 6 rooms on the room column under the title 户型; AId 2
                  // offers 1 to 20 years on workyears and renames the price bar to 月薪 on salary;
                  // AId 4 turns the bar off; every other module offers 1 to 10 condition grades on
                  // newold under 新旧.
                  switch (AId)
                  {
                        //租房售房
                        case 1:
                              m_Newold_Or_Room_Count       = 6;
                              m_Newold_Or_Room_ColumnName  = "room";
                              m_Newold_Or_Room_Description = "居室";
                              m_Newold_Or_Room_BarTitle    = "户型";
                              break;
                              //经验限制20年
                        case 2:
                              m_Price_ColumnName           = "salary";
                              m_Price_BarTitle             = "月薪";
                              m_Newold_Or_Room_Count       = 20;
                              m_Newold_Or_Room_ColumnName  = "workyears";
                              m_Newold_Or_Room_Description = "年";
                              m_Newold_Or_Room_BarTitle    = "经验";
                              break;
                              //交友征婚
                        case 4:
                              m_Newold_Or_Room_Count       = 0;
                              m_Newold_Or_Room_ColumnName  = null;
                              m_Newold_Or_Room_Description = null;
                              m_Newold_Or_Room_BarTitle    = null;
                              break;
                        default:
                              m_Newold_Or_Room_Count       = 10;
                              m_Newold_Or_Room_ColumnName  = "newold";
                              m_Newold_Or_Room_Description = "成新";
                              m_Newold_Or_Room_BarTitle    = "新旧";
                              break;
                  }
            }
            /// <summary>
            /// Calls sp_PagingList with AId, BId, CityId and Trans, stores the returned lookup
            /// tables, builds the page title, keywords, description and Navigate, then builds the
            /// toolbar. Any exception is caught and its text replaces the toolbar instead of
            /// propagating, so the page still renders.
            /// </summary>
            protected virtual void StoredProcedure_Load()
            {
                  try
                  {
                        string strsp_Value = "sp_PagingList";
                        // Names, values, sizes and SQL types are parallel arrays and must keep the
                        // same length and order; Trans goes as a TinyInt of size 1, the rest as
                        // Int of size 4.
                        string[] strsp_Params = new string[]
                        {
                              "aid",
                              "bid",
                              "cityid",
                              "trans"
                        };
                        object[] objsp_Value = new object[]
                        {
                              AId,
                              BId,
                              CityId,
                              Trans
                        };
                        int[] intsp_Size = new int[]
                  {
                        4,
                        4,
                        4,
                        1
                  };
                  System.Data.SqlDbType[] sqltypes = new System.Data.SqlDbType[4];
                  sqltypes[0] = System.Data.SqlDbType.Int;
                  sqltypes[1] = System.Data.SqlDbType.Int;
                  sqltypes[2] = System.Data.SqlDbType.Int;
                  sqltypes[3] = System.Data.SqlDbType.TinyInt;
                  // The whole table collection is kept in DatTables; the number and meaning of its
                  // tables depend on AId, as handled next.
                  var tables = WebUti.SqlDatabase.GetDataSet(strsp_Value, strsp_Params, objsp_Value, intsp_Size,
                        sqltypes).Tables;
                  DatTables = tables;
                        // Modules above 16 get three tables (a title in the first cell of table 0,
                        // then big and small categories) and never get Trans_Rows or
                        // Area_District_Rows; the others get four (trans types, districts, big and
                        // small categories), so the indices shift between the branches.
                        if (AId > 16)
                        {
                              //除title数据
                              TransTitle = tables[0].Rows[0][0] as string;
                              //大分类数据
                              Categories_B_Rows = tables[1].Rows;
                              //小分类数据
                              Categories_C_Rows = tables[2].Rows;
                        }
                        else
                        {
                              //沟通方式数据
                              Trans_Rows = tables[0].Rows;
                              //区域数据
                              Area_District_Rows = tables[1].Rows;
                              //大分类数据
                              Categories_B_Rows = tables[2].Rows;
                              //小分类数据
                              Categories_C_Rows = tables[3].Rows;
                              TransTitle = GetTransSingleRow()[0].ToString();
                        }


                        // For a directory GetDefaultPageTitle does not know it returns null, and
                        // the concatenations below then carry only CityName.
                        string defTitle = GetDefaultPageTitle();
                        PageTitle = CityName + defTitle;
                        //另外添加相应的关键字
                        Keywords = CityName + "," + defTitle;
                        //内容
                        Description = "展示" + CityName + defTitle;

                        // Navigate starts with a link back to the current trans listing, e.g.
                        // Trans 2 in the realty directory gives href "/realty/a2.htm"; the bars
                        // append further crumbs after it.
                        Navigate  =
                              String.Concat(
                                    " &gt;&gt; <a href=\"/",
                                    CurrentDirectory,
                                    "/a",
                                    Trans,
                                    ".htm\">",
                                    CityName + defTitle,
                                    "</a>");
                        // Must run after the title fields above are set, since every selected
                        // filter prepends or appends to them, and before GetPaging, which reads
                        // the m_QueryWhere built here.
                        m_MiddleToolBar = SetMiddleToolBar();
                        //变量容器添加"*分页列表"
                        Description   = Description + @"分页列表";
                  }
                  catch (Exception ex)
                  {
                        // On failure the exception text becomes the toolbar, so it shows where
                        // GetPageHead places the toolbar; the title fields may be left partly
                        // built.
                        m_MiddleToolBar = @"StoredProcedure_Load() Exception:" + ex;
                  }
            }
            internal override string GetPageHead()
            {
                  //GetPageHead函数调用时机在Set...ToolBar()函数之后,表头放工具栏
                  string params_a = "?a=" + AId + "," + BId + "," + CId + ",0," + Trans;
                  HeadStyles = "/cs/module/uti.css";
                  HeadScripts = "/js/module/uti.js" + params_a;

                  // AId 2 adds the job stylesheet and script; AId above 18 adds only the
                  // integrated stylesheet and keeps the default script.
                  if (AId == 2)
                  {
                        HeadStyles = "/cs/module/uti.css|/cs/module/job.css";
                        HeadScripts = "/js/module/uti.js" + params_a + "|/js/module/job.js";
                  }
                  else if(AId > 18)
                  {
                        HeadStyles = "/cs/module/uti.css|/cs/module/integrated.css";
                  }
                  // A null toolbar, left by a failed SetMiddleToolBar, makes String.Replace remove
                  // the placeholder.
                  return base.GetPageHead().Replace("[@MiddleToolBar]", m_MiddleToolBar);
            }
            /// <summary>
            /// Takes the body template through GetCacheData under a key per directory, so pages of
            /// one directory share one cached copy, then fills in the breadcrumbs and the listing;
            /// GetPaging runs here, so the toolbar and m_QueryWhere must already be complete.
            /// </summary>
            internal override string GetPageBody()
            {
                  //共享实例化缓存
                  var body = GetCacheData(CurrentDirectory + "_body_tpl", WebUti.FileUtil.ReadFileToEnd(BodyTplsPath)) as string;
                  body = body.Replace("[@Navigate]", Navigate);
                  // Navigate is read here after every bar has added its crumbs.
                  body = body.Replace("[@Paging]", GetPaging());

                  return body;
            }

            /// <summary>
            /// Pages the v_{directory} view for the current city plus every accumulated filter,
            /// newest pubdate first and 20 rows per page, and renders each row as a dl block
            /// followed by the paging bar; with no matches it returns a message instead.
            /// </summary>
            protected virtual string GetPaging()
            {
                  string keyword = Word;
                  string className = CurrentDirectory;
                  // The rows are read below by position, so the Fields order (userid, trans, bid,
                  // id, title, agent, price, pubdate) must match indices 0 to 7 and the casts used
                  // there.
                  var pag = new WebUti.
                              SQLPagination
                  {
                        TbName     = "v_" + className,
                        Fields     = "userid,trans,bid,id,title,agent,price,pubdate",
                        Column     = "pubdate",
                        Ascending  = false,
                        Where      = "(cityid=" + CityId + ")" + m_QueryWhere,
                        PageSize   = 20,
                        PageNumber = 10
                  };


                  var dr = pag.GetDataRows();
                  // With no matches, Description already holds the city, module name and each
                  // selected filter label; stripping its "展示" prefix and the "分页列" text leaves a
                  // readable summary of the search that found nothing.
                  if (pag.RecordCount == 0)
                  {
                        var def = Description.Replace("展示", "").Replace("分页列", "");
                        return "<div style=\"padding:60px 30px 60px 30px;\">没有符合“" + def + "”的查询</div>";
                  }
                  var count = dr.Count;
                  var data = new String[count];

                  for (int i = 0; i < count; i++)
                  {
                        var item = dr[i];
                        // Unboxing casts require the view to return int for userid, bid and id and
                        // byte for trans; any other column type makes the cast throw.
                        var userid = (int) item[0];
                        var trans  = (byte) item[1];
                        var bid    = (int) item[2];
                        var id     = (int) item[3];
                        var title  = System.Web.HttpUtility.HtmlEncode(item[4].ToString());
                        var agent  = item[5].ToString();
                        var price  = item[6].ToString();
                        var pubdate  = item[7].ToString();

                        // An empty or zero price shows 面议 (negotiable). Otherwise a unit is added:
                        // in vehicle, bid 1 prices are in 万 (ten thousand yuan) and others in 元;
                        // elsewhere trans 4 or 5 mean 万. These are the same cases GetPriceQuery
                        // uses to choose its bands.
                        if (price == "" || price == "0")
                        {
                              price = "面议";
                        }
                        else
                        {
                        if ("vehicle" == CurrentDirectory)
                        {
                              if (bid == 1)
                              {
                                    price = price + "万";
                              }
                              else
                              {
                                    price = price + "元";
                              }
                        }
                        else
                        {
                              price = price + ((trans == 4
                                                || trans == 5) ? "万" : "元");
                        }
                        }

                        var formatDate = WebUti.DateTimeUtil.FormatToMonth(pubdate);
                        // Odd rows get the extra alt class for alternating row styles, e.g. row 0
                        // has class "lst" and row 1 "lst alt".
                        var bg = (i%2 == 0) ? "" : " alt";

                        // Detail link is the directory plus the item id, e.g. "/realty/123.htm",
                        // used by both the price and the title anchors.
                        var url = "/" + className + "/" + id + ".htm";
                        if (!String.IsNullOrEmpty(keyword))
                        {
                              // Both the title and the keyword are HTML-encoded, so a keyword with
                              // characters such as & still matches the encoded title;
                              // String.Replace is ordinal and case-sensitive, so text in a
                              // different case is not highlighted.
                              title = title.Replace(System.Web.HttpUtility.HtmlEncode(keyword), "<span class=\"wd\">" + System.Web.HttpUtility.HtmlEncode(keyword) + "</span>");
                        }
                        // The client addFavorite handler gets the clicked link plus the poster's
                        // userid and the item id; the title anchor carries id "t" plus the item
                        // id.
                        var caller = "return addFavorite(this," + userid + "," + id + ")";

                        var t      = "t" + id;
                        // Source shows 个人 (personal) for agent "0" and 商家 (business) for any other
                        // value, including empty.
                        data[i] = "<dl class=\"lst" + bg + "\">" +
                                  "<dd class=\"price\"><a href=\"" + url + "\">" + price + "</a></dd>" +
                                  "<dt><a href=\"" + url + "\" target=\"_blank\" id=\"" + t + "\">" + title +
                                  "</a> <span class=\"f12 foreGray\">(" + ParseTransTitle(trans) + ")</span></dt>" +
                                  "<dd class=\"agent\">" + ((agent == "0") ? "个人" : "商家") + "</dd>" +
                                  "<dd class=\"pub\">" + formatDate + "</dd>" +
                                  "<dd class=\"fav\"><a href=\"javascript:;\" onclick=\"" + caller + "\">收藏</a></dd>" +
                                  "</dl>";
                  }//End For
                  var linkText = String.Join("", data);

                  // The paging bar is built from RawUrl, so its page links keep the current filter
                  // segments.
                  linkText = linkText + pag.GetNormalPagingBar(RawUrl);

                  return linkText;
            }

             
            /// <summary>
            /// 创建价格查询项
            /// </summary>
            /// <param name="requestPriceValue"></param>
            /// <param name="queryType"></param>
            /// <returns></returns>
            protected string CreatePriceQuery(int requestPriceValue, string queryType)
            {
                  // Stays null for a query type not listed below, and GetPriceQuery then returns
                  // null for that level.
                  string query = null;
                  // 元 bands run in hundreds of yuan up to "over 5000", 万 bands in units of 万 up to
                  // "over 80"; any level not listed falls to the top open band. Short forms match
                  // only plain numeric prices, long forms also match range texts such as
                  // "900-1000".
                  switch (queryType)
                  {
                        case "元-长查询":
                              // In the long forms a range has '-' turned into '.', so SQL Server's
                              // ParseName gives the upper figure as part 1 and the lower as part
                              // 2, and IsNull falls back to the whole price when a part is
                              // missing. Example at level 5: "900-1000" gives part 2 = 900 > 800
                              // and part 1 = 1000 < 1001, so it matches, as does a plain 950.
                              switch (requestPriceValue)
                              {
                                    case 1:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])<100) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<100)";
                                          break;
                                    case 2:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>100 AND Ceiling([price])<201) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>100  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<201)";
                                          break;
                                    case 3:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>200 AND Ceiling([price])<501) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>200  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<501)";
                                          break;
                                    case 4:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>500 AND Ceiling([price])<801) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>500  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<801)";
                                          break;
                                    case 5:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>800 AND Ceiling([price])<1001) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>800  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<1001)";
                                          break;
                                    case 6:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1000 AND Ceiling([price])<1201) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>1000  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<1201)";
                                          break;
                                    case 7:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1200 AND Ceiling([price])<1501) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>1200  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<1501)";
                                          break;
                                    case 8:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1500 AND Ceiling([price])<2001) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>1500  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<2001)";
                                          break;
                                    case 9:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>2000 AND Ceiling([price])<3001) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>2000  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<3001)";
                                          break;
                                    case 10:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>3000 AND Ceiling([price])<5001) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>3000  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<5001)";
                                          break;
                                    default:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>5000) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))>5000)";
                                          break;
                              }
                              break;
                        case "元-短查询":
                              // Short forms test only rows where IsNumeric is 1, after rounding up
                              // with Ceiling: 150.5 becomes 151, which is over 100 and under 201,
                              // so it falls in level 2.
                              switch (requestPriceValue)
                              {
                                    case 1:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])<100)";
                                          break;
                                    case 2:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>100 AND Ceiling([price])<201)";
                                          break;
                                    case 3:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>200 AND Ceiling([price])<501)";
                                          break;
                                    case 4:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>500 AND Ceiling([price])<801)";
                                          break;
                                    case 5:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>800 AND Ceiling([price])<1001)";
                                          break;
                                    case 6:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1000 AND Ceiling([price])<1201)";
                                          break;
                                    case 7:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1200 AND Ceiling([price])<1501)";
                                          break;
                                    case 8:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1500 AND Ceiling([price])<2001)";
                                          break;
                                    case 9:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>2000 AND Ceiling([price])<3001)";
                                          break;
                                    case 10:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>3000 AND Ceiling([price])<5001)";
                                          break;
                                    default:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>5000)";
                                          break;
                              }
                              break;
                        case "万-长查询":
                              // 万 bands follow the 元 layout with smaller bounds; upper limits end
                              // in .1 so that Ceiling of a whole number still passes, e.g. 1.5
                              // rounds up to 2, which is over 1 and under 2.1, so it lands in
                              // level 2.
                              switch (requestPriceValue)
                              {
                                    case 1:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])<1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<1)";
                                          break;
                                    case 2:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1 AND Ceiling([price])<2.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>1  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<2.1)";
                                          break;
                                    case 3:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>2 AND Ceiling([price])<5.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>2  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<5.1)";
                                          break;
                                    case 4:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>5 AND Ceiling([price])<8.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>5  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<8.1)";
                                          break;
                                    case 5:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>8 AND Ceiling([price])<10.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>8  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<10.1)";
                                          break;
                                    case 6:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>10 AND Ceiling([price])<12.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>10 AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<12.1)";
                                          break;
                                    case 7:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>12 AND Ceiling([price])<15.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>12  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<15.1)";
                                          break;
                                    case 8:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>15 AND Ceiling([price])<20.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>15  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<20.1)";
                                          break;
                                    case 9:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>20 AND Ceiling([price])<30.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>20  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<30.1)";
                                          break;
                                    case 10:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>30 AND Ceiling([price])<50.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>30  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<50.1)";
                                          break;
                                    case 11:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>50 AND Ceiling([price])<80.1) OR (([price] LIKE '%-%') AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),2),[price]))>50  AND Ceiling(IsNull(ParseName(Replace([price],'-','.'),1),[price]))<80.1)";
                                          break;
                                    default:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>80.1)";
                                          break;
                              }
                              break;
                        case "万-短查询":
                              // Same 万 bands as the long form, without the range-text branch.
                              switch (requestPriceValue)
                              {
                                    case 1:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])<1)";
                                          break;
                                    case 2:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>1 AND Ceiling([price])<2.1)";
                                          break;
                                    case 3:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>2 AND Ceiling([price])<5.1)";
                                          break;
                                    case 4:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>5 AND Ceiling([price])<8.1)";
                                          break;
                                    case 5:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>8 AND Ceiling([price])<10.1)";
                                          break;
                                    case 6:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>10 AND Ceiling([price])<12.1)";
                                          break;
                                    case 7:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>12 AND Ceiling([price])<15.1)";
                                          break;
                                    case 8:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>15 AND Ceiling([price])<20.1)";
                                          break;
                                    case 9:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>20 AND Ceiling([price])<30.1)";
                                          break;
                                    case 10:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>30 AND Ceiling([price])<50.1)";
                                          break;
                                    case 11:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>50 AND Ceiling([price])<80.1)";
                                          break;
                                    default:
                                          query =
                                                @"(IsNumeric([price])=1 AND Ceiling([price])>80.1)";
                                          break;
                              }
                              break;
                  }
                  return query;
            }
            /// <summary>
            /// Returns null for a level of 0 or less. Otherwise the directory decides the band
            /// type: vehicle uses 万 when BId is 1 and 元 otherwise, realty uses the long forms with
            /// 万 for Trans 4 or 5, fleamarket and unknown directories use short 元, and recruit and
            /// hunting compare salary to the level number.
            /// </summary>
            protected virtual string GetPriceQuery(string priceColumnName, int requestPriceValue)
            {
                  if (requestPriceValue > 0)
                  {
                        string priceQuery = null;
                        switch (CurrentDirectory)
                        {
                              case "vehicle":
                                    if (BId == 1)
                                          priceQuery = CreatePriceQuery(requestPriceValue, "万-短查询");
                                    else
                                          priceQuery = CreatePriceQuery(requestPriceValue, "元-短查询");
                                    break;
                              case "fleamarket":
                                    priceQuery = CreatePriceQuery(requestPriceValue, "元-短查询");
                                    break;
                              case "realty":
                                    if (Trans == 4 || Trans == 5)
                                          priceQuery = CreatePriceQuery(requestPriceValue, "万-长查询");
                                    else
                                          priceQuery = CreatePriceQuery(requestPriceValue, "元-长查询");
                                    break;
                              case "recruit":
                                    // The level number itself is compared, e.g. level 3 yields
                                    // "([salary]=3)".
                                    priceQuery = "([salary]="+ requestPriceValue + ")";
                                    break;
                              case "hunting":
                                    priceQuery = "([salary]="+ requestPriceValue + ")";
                                    break;
                              default:
                                    priceQuery = CreatePriceQuery(requestPriceValue, "元-短查询");
                                    break;
                        }

                        return priceQuery;
                  }
                  return null;
            }

            /// <summary>
            /// 添加工具栏分类, 关键字,关键内容,用户请求条件.
            /// </summary>
            protected virtual string SetMiddleToolBar()
            {
                  #region Variables

                  // A positive uid limits the list to one user's posts. The assignment replaces
                  // rather than appends, so it must stay ahead of every bar that adds to
                  // m_QueryWhere.
                  int uid = WebUti.Utility.GetInt32("uid");
                  //分页搜索
                  if (uid > 0) m_QueryWhere = " AND (userid="+uid+")";
                  string rawUrl, searchedTitle, searchTitle;
                  #endregion

                  string result;
                  try
                  {
                        // The query string is dropped and the path lowercased so that the
                        // lowercase segment patterns match, and so the option links never carry
                        // query parameters.
                        rawUrl = RawUrl.Split('?')[0].Trim().ToLower();
                        // 静态列表页的地址不带 a（PageWriter.GetRewriteUrl）：查询栏的链接按 a\d+ 拼接，补上 a{Trans}
                        rawUrl = System.Text.RegularExpressions.Regex.Replace(rawUrl, @"^(/\w+/)(?=[b-g]\d)", "${1}a" + Trans);
                        #region 任何查询页面必须校验查询字符串<code>...</code></summary>
                        if (!string.IsNullOrEmpty(Word))
                        {
                              // The keyword goes into a LIKE clause with single quotes doubled,
                              // and into Navigate HTML-encoded.
                              m_QueryWhere += " AND (title LIKE '%" + Word.Replace("'", "''") + "%')";
                              searchedTitle = "搜索关键词“" + System.Web.HttpUtility.HtmlEncode(Word) + "”";
                              Navigate += " &gt;&gt; " + searchedTitle;
                        }
                        #endregion

                        searchTitle = null;
                        // Modules above 16 show only big and small category bars; AId 4 and 5 skip
                        // the condition or rooms bar, and AId 4 with Trans 0 also skips the big
                        // category bar. The call order fixes the order in which labels reach
                        // PageTitle, Navigate and m_QueryWhere.
                        if (AId > 16)
                        {
                              searchTitle = "大类：" + BIds_QueryBar(
                                          rawUrl) +
                                    "<br />" +
                                    CIds_QueryBar(rawUrl);
                        }
                        else
                        {
                              if (AId == 4 || AId == 5)
                              {
                                    searchTitle = Trans_QueryBar(rawUrl) +
                                                  Area_QueryBar(rawUrl) +
                                                  ((AId == 4 &&
                                                    Trans == 0) ? "" : BIds_QueryBar(rawUrl)) +
                                                  CIds_QueryBar(rawUrl) +
                                                  Price_QueryBar(rawUrl) +
                                                  Agent_QueryBar(rawUrl);


                              }
                              else
                              {
                              // Every bar receives the same normalised path, so each link changes
                              // only its own segment and keeps the others.
                              searchTitle = Trans_QueryBar(rawUrl) +
                                    Area_QueryBar(rawUrl) +
                                    BIds_QueryBar(rawUrl) +
                                    CIds_QueryBar(rawUrl) +
                                    Price_QueryBar(rawUrl) +
                                    NewOld_Or_Room_QueryBar(rawUrl) +
                                    Agent_QueryBar(rawUrl);
                              }
                        }
                        result = "<div class=\"uti\"><div id=\"middlebar\">" + searchTitle + "</div></div>";
                  }
                  catch (Exception ex)
                  {
                        // Terminator gets the exception text; result is set to null, and
                        // GetPageHead then removes the toolbar placeholder.
                        WebUti.MessageUtil.Terminator
                              ("SetMiddleToolBar(String head)<hr />" + ex);
                        result = null;
                  }
                  return result;
            }

            /// <summary>
            /// 构造分类并添加Navigate导航条（默认正确）
            /// </summary>
            /// <param name="rawUrl"></param>
            /// <returns></returns>
            protected virtual string Trans_QueryBar(string rawUrl)
            {
                  // The job module (AId 2) does not filter on trans; instead each option switches
                  // the directory, the first row to recruit and the others to hunting.
                  var isJob = AId == 2;
                  var transList = Trans_Rows;
                  // Needs Trans_Rows, which StoredProcedure_Load sets only for AId 16 or below;
                  // SetMiddleToolBar calls this bar only in that case, and a null value would
                  // throw here.
                  var count = transList.Count;
                  var data = new string[count];
                  string tit, url;

                  // The "any" link is the relative "a0.htm", which the browser resolves against
                  // the current directory.
                  const string noSefUrl = "a0.htm";
                  byte value = 0;

                  for (int i = 0; i < count; i++)
                  {
                        value = (byte)transList[i][1];
                        tit = transList[i][2].ToString();

                        // The selected type is prepended to PageTitle with the city, appended to
                        // Keywords and Description, added to Navigate as a link and, outside AId
                        // 2, filtered as trans.
                        if (value == Trans)
                        {
                              //添加<&'"特殊符号使toprank无效！
                              PageTitle = CityName + tit + "_" + PageTitle;
                              //另外添加相应的关键字，底下继续添加
                              Keywords += "," + tit;
                              Description += "、" + CityName + tit;
                              Navigate +=
                                    " &gt;&gt; <a href=\"/" + CurrentDirectory + "/a" + value + ".htm\">" + tit + "</a>";
                              if (!isJob)
                              {
                                    this.m_QueryWhere += " AND (trans=" + value + ")";
                              }
                              tit = "<b>" + tit + "</b>";
                        }

                        // Each option is the current path with its a segment set to that row's
                        // value, e.g. "/realty/a1b5.htm" becomes "/realty/a4b5.htm" for value 4,
                        // so the other filters stay.
                        url = System.Text.RegularExpressions.Regex.Replace(
                              rawUrl,
                              ___trans_pattern___,
                              string.Concat('a', value));
                        if (isJob)
                        {
                              if (i == 0)
                              {
                                    url = url.Replace("hunting", "recruit");
                              }
                              else
                              {
                                    url = url.Replace("recruit", "hunting");
                              }
                        }
                        data[i] = "<a href=\"" + url + "\">" + tit + "</a>";
                  }

                  // 查询类型为不限
                  if (Trans == 0)
                        tit = "<b>" + Default.___Unconditional___ + "</b>";
                  else
                        tit = Default.___Unconditional___;
                  // The "any" text is bold when Trans is 0.
                  return GetBar("类型", tit, noSefUrl, data);
            }
            /// <summary>
            /// Renders the district bar from Area_District_Rows (column 0 id, column 1 name). Each
            /// option adds a d segment after c when a subcategory is chosen, else after b, else
            /// after a; once a district is chosen the links start from the path without the old d.
            /// Example with BId 5, CId 0, Area 2: "/realty/a1b5d2.htm" becomes "/realty/a1b5d7.htm"
            /// for district 7. The selected district goes into the titles and filters on distid.
            /// </summary>
            protected virtual string Area_QueryBar(string rawUrl)
            {
                  var districts = Area_District_Rows;
                  int result;
                  int count = districts.Count;
                  var data = new string[count];
                  string replacement = null;
                  string title;
                  string rawReplace;
                  // Also the target of the "any" link: the current path with its d segment
                  // removed.
                  string noSefUrl = System.Text.RegularExpressions.Regex.Replace(rawUrl, ___area_pattern___, "");

                  for (int i = 0; i < count; i++)
                  {
                        result = (int)districts[i][0];
                        title = districts[i][1].ToString().Trim();
                        rawReplace = rawUrl;

                        if (Area > 0)
                        {
                              if (Area == result)
                              {
                                    PageTitle = title + "_" + PageTitle;
                                    Keywords += "," + title;
                                    Description += "、" + title;
                                    m_QueryWhere += " AND (distid=" + result + ")";
                                    title = "<b>" + title + "</b>";
                              }
                              // Once any district is chosen, every option starts from the path
                              // without d, so a link never carries two d segments.
                              rawReplace = noSefUrl;
                        }
                        // $1 keeps the matched segment and the d segment follows it, e.g. "b5"
                        // becomes "b5d7".
                        replacement = "$1d" + result;
                        if (CId > 0)
                        {
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___c_pattern___,
                                    replacement);
                        }
                        else if (BId > 0)
                        {
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___b_pattern___,
                                    replacement);
                        }
                        else
                        {
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___trans_pattern___,
                                    replacement);
                        }
                        data[i] = "<a href=\"" + rawReplace + "\">" + title + "</a>";
                  }// End For

                  // 查询类型为不限
                  if (Area > 0)
                  {
                        title = Default.___Unconditional___;
                  }
                  else
                  {
                        title = "<b>" + Default.___Unconditional___ + "</b>";
                        // With no district chosen, the [@area] head placeholder is cleared through
                        // SetPageHeadInfo.
                        SetPageHeadInfo("[@area]", "");
                  }
                  return GetBar("区域", title, noSefUrl, data);
            }
            /// <summary>
            /// Renders big categories from Categories_B_Rows (column 0 id, 1 name, 2 the trans type
            /// it belongs to). Once a category is chosen, the options and the "any" link start from
            /// the path with both b and c removed, so a subcategory never outlives its big
            /// category; the new b follows the a segment. Example: "/realty/a1b5c3.htm" with BId 5
            /// gives "/realty/a1b8.htm" for category 8.
            /// </summary>
            protected virtual string BIds_QueryBar(string rawUrl)
            {
                  var list = Categories_B_Rows;
                  int result;
                  int count = list.Count;
                  var data = new string[count];
                  string title, rawReplace;
                  string noSefUrl = System.Text.RegularExpressions.Regex.Replace(
                        rawUrl, ___b_pattern___ + "|" + ___c_pattern___, "");

                  for (int i = 0; i < count; i++)
                  {
                        //交友征婚只显示当前类型的大类
                        if (AId == 4)
                        {
                              // For AId 4 only categories of the current trans type are listed;
                              // skipped slots stay null and String.Join in GetBar renders them as
                              // empty.
                              if ((byte)list[i][2] != Trans) continue;
                        }
                              result = (int)list[i][0];
                              title = list[i][1].ToString().Trim();
                              rawReplace = rawUrl;

                              if (BId > 0)
                              {
                                    if (BId == result)
                                    {
                                          // The selected category goes into PageTitle with the
                                          // city, into Keywords and Description, into Navigate as
                                          // a plain crumb, and into the where clause as bid.
                                          PageTitle = CityName + title + "_" + PageTitle;
                                          Keywords += "," + title;
                                          Description += "、" + CityName + title;

                                          Navigate += " &gt;&gt; " + title;

                                          m_QueryWhere += " AND (bid=" + result + ")";

                                          title = "<b>" + title + "</b>";
                                    }
                                    rawReplace = noSefUrl;
                              }

                              // $1 keeps the a segment and the new b follows it, e.g. "a1" becomes
                              // "a1b8".
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___trans_pattern___,
                                    string.Concat("$1b", result));
                              data[i] = "<a href=\"" + rawReplace + "\">" + title + "</a>";
                        }//End For

                  // 查询大类为不限
                  if (BId == 0)
                        title = "<b>" + Default.___Unconditional___ + "</b>";
                  else
                        title = Default.___Unconditional___;
                  return this.GetBar("大类", title, noSefUrl, data);
            }
            /// <summary>
            /// Shows nothing until a big category is chosen, or when there are no subcategories.
            /// Otherwise each option puts a c segment right after b, starting from the path without
            /// the old c once CId is set. Example: "/realty/a1b5c3.htm" with CId 3 gives
            /// "/realty/a1b5c9.htm" for subcategory 9.
            /// </summary>
            protected virtual string CIds_QueryBar(string rawUrl)
            {
                  if (BId == 0 || Categories_C_Rows.Count == 0)
                  {
                        return "";
                  }
                  var list = Categories_C_Rows;
                  int result;
                  int count = list.Count;
                  var data = new string[count];
                  string replacement = null;
                  string title;
                  string rawReplace;

                  string noSefUrl = System.Text.RegularExpressions.Regex.Replace(rawUrl, ___c_pattern___, "");

                  for (int i = 0; i < count; i++)
                  {
                        result = (int)list[i][0];
                        title = list[i][1].ToString().Trim();
                        rawReplace = rawUrl;

                        if (CId > 0)
                        {
                              if (CId == result)
                              {
                                    PageTitle = title + "_" + PageTitle;
                                    Keywords += "," + title;
                                    Description += "、" + title;
                                    Navigate += " &gt;&gt; " + title;

                                    // Selection adds a cid filter and a crumb, and prefixes
                                    // PageTitle without the city name.
                                    m_QueryWhere += " AND (cid=" + result + ")";
                                    title = "<b>" + title + "</b>";
                              }
                              rawReplace = noSefUrl;
                        }
                        replacement = "$1c" + result;
                        if (BId > 0)
                        {
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___b_pattern___,
                                    replacement);
                        }
                        else
                        {
                              rawReplace = System.Text.RegularExpressions.Regex.Replace(
                                    rawReplace,
                                    ___trans_pattern___,
                                    replacement);
                        }
                        data[i] = "<a href=\"" + rawReplace + "\">" + title + "</a>";
                  }// End For

                  // 查询类型为不限
                  if (CId == 0)
                        title = "<b>" + Default.___Unconditional___ + "</b>";
                  else
                        title = Default.___Unconditional___;
                  return this.GetBar("小类", title, noSefUrl, data);
            }

            /// <summary>
            /// 来源查询栏(个人/商家)，人才求职不显示。
            /// </summary>
            /// <param name="rawUrl"></param>
            /// <returns></returns>
            protected virtual string Agent_QueryBar(string rawUrl)
            {
                  // AId 2 gets no source bar and so no agent filter.
                  if (AId == 2) return "";
                  string tit, noSefTit, personalLabel, businessLabel;
                  string noSefUrl = System.Text.RegularExpressions.Regex.Replace(rawUrl, ___agent_pattern___, "");
                  // Agent 0 and 1 filter on agent=0 or agent=1 and bold their label; any other
                  // value, including -1 for a missing or non-numeric e, leaves the filter off and
                  // bolds "any".
                  if (Agent == 0)
                  {
                        tit = "个人";
                        noSefTit = Default.___Unconditional___;
                        personalLabel = "<b>个人</b>";
                        businessLabel = "商家";

                        m_QueryWhere += " AND (agent=0)";
                  }
                  else if (Agent == 1)
                  {
                        tit = "商家";
                        noSefTit = Default.___Unconditional___;
                        personalLabel = "个人";
                        businessLabel = "<b>商家</b>";

                        m_QueryWhere += " AND (agent=1)";
                  }
                  else
                  {
                        tit = "";
                        noSefTit = "<b>" + Default.___Unconditional___ + "</b>";
                        personalLabel = "个人";
                        businessLabel = "商家";
                  }
                  // Only a real choice extends Keywords and Description, e.g. Agent 1 adds ",商家"
                  // and "、商家发布的信息".
                  if ("" != tit)
                  {
                        Keywords += "," + tit;
                        Description += "、" + tit + "发布的信息";
                  }
                  //本页面新添链接
                  var personalurl = GetAgentUrl(rawUrl, "0");
                  // Both links come from the current path; GetAgentUrl removes any e segment
                  // before inserting the new one.
                  var unitesurl = GetAgentUrl(rawUrl, "1");
                  return
                        GetBar(
                              "来源",
                              noSefTit,
                              noSefUrl,
                              "<a href=\"" + personalurl + "\">" + personalLabel + "</a>" +
                              "<a href=\"" + unitesurl + "\">" + businessLabel + "</a>");
            }

            /// <summary>
            /// Returns the path with source set to index: it removes an e segment when Agent is 0
            /// or more, then puts "e"+index in front of f if a price is set, else in front of g if
            /// that is set, else before ".htm", so e always stays ahead of f and g. Example:
            /// "/realty/a1b5e1f3.htm" with "0" gives "/realty/a1b5e0f3.htm"; "/realty/a1.htm" gives
            /// "/realty/a1e0.htm". An empty index returns the path unchanged.
            /// </summary>
            private string GetAgentUrl(String u, string index)
            {
                  if (string.IsNullOrEmpty(index)) return u;

                  if (Agent > -1)
                  {
                        //清除查询字符串查询全部或
                        u = System.Text.RegularExpressions.Regex.Replace(
                              u, ___agent_pattern___, "");
                  }
                  //替换查询字符串价格查询段
                  if (Price > 0)
                  {
                        // $1 keeps the f segment after the inserted source, e.g. "f3" becomes
                        // "e0f3".
                        u =
                              System.Text.RegularExpressions.Regex.Replace(
                                    u, ___price_pattern___, ___AGENT_INITIAL___ + index + "$1");
                  }
                  else
                  {
                        if (m_Newold_Or_Room > 0)
                        {

                              u = System.Text.RegularExpressions.Regex.Replace(
                                    u,
                                    ___newold_or_room_pattern___,
                                    ___AGENT_INITIAL___ + index + "$1");
                        }
                        //锚定查询字符结尾处
                        else
                        {
                              u = System.Text.RegularExpressions.Regex.Replace(u, ___FILE_EXTENSION__, ___AGENT_INITIAL___ + index + "$1");
                        }
                  }
                  return u;
            }
            /// <summary>
            /// Renders price bands whose labels come from PageWriter arrays; option i+1 writes an f
            /// segment in front of g when a condition or rooms value is set, else before ".htm",
            /// starting from the path without the old f once a price is chosen. Example:
            /// "/realty/a1f2.htm" with Price 2 gives "/realty/a1f5.htm" for option 5.
            /// </summary>
            protected virtual string Price_QueryBar(string rawUrl)
            {
                  string[] priceLevel;

                  // AId 1 with Trans 4 or 5, and AId 5 with BId 1, take the 万 labels; the rest
                  // take the 元 labels. Only the level number reaches GetPriceQuery, so each label
                  // array's order must match that method's bands.
                  switch (AId)
                  {
                        case 1:
                              priceLevel = (Trans == 4 || Trans == 5)
                                    ? PrilaRio.Components.PageWriter.PriceMillionMin1Max80
                                    : PrilaRio.Components.PageWriter.PriceMin100Max50000;
                              break;
                        case 5:
                              priceLevel = (BId == 1)
                                    ? PrilaRio.Components.PageWriter.PriceMillionMin1Max80
                                    : PrilaRio.Components.PageWriter.PriceMin100Max50000;
                              break;
                        default:
                              priceLevel = PrilaRio.Components.PageWriter.PriceMin100Max50000;
                              break;
                  }

                  string title;
                  var rawUrl1 =
                        System.Text.RegularExpressions.Regex.Replace(rawUrl, ___price_pattern___, "");

                  int arrayLevel;
                  int count   = priceLevel.Length;
                  var data    = new string[count];
                  for (int i = 0; i < count; i++)
                  {
                        // Levels are 1-based, matching the request value f and the band cases in
                        // CreatePriceQuery.
                        arrayLevel  = i + 1;
                        title        = priceLevel[i];
                        var replacement = string.Concat(___PRICE_INITIAL___, arrayLevel, "$1");
                        var result      = rawUrl;
                        if (Price > 0)
                        {
                              if (Price == arrayLevel)
                              {
                                    //添加类别<&'"toprank无效
                                    Keywords += "," + title;
                                    Description += "、" + title;
                                    // The chosen level becomes a SQL predicate wrapped in its own
                                    // parentheses, so the OR inside the long forms stays grouped
                                    // and cannot escape the other AND clauses.
                                    m_QueryWhere += " AND (" + GetPriceQuery(m_Price_ColumnName, arrayLevel) + ")";
                                    title = "<b>" + title + "</b>";
                              }
                              result = rawUrl1;
                        }

                        if (m_Newold_Or_Room > 0)
                        {
                              result = System.Text.RegularExpressions.Regex.Replace(
                                    result,
                                    ___newold_or_room_pattern___,
                                    replacement);
                        }
                        //锚定查询字符结尾处
                        else
                        {
                              result = System.Text.RegularExpressions.Regex.Replace(result, ___FILE_EXTENSION__, replacement);
                        }
                        data[i] = "<a href=\"" + result + "\">" + title + "</a>";
                  }// End For

                  // 查询类型为不限
                  if (Price == 0)
                        title = "<b>" + Default.___Unconditional___ + "</b>";
                  else
                        title = Default.___Unconditional___;
                  // The bar title is 价格, or 月薪 for AId 2 as set in Requests_Load; the "any" link
                  // is the path without its f segment.
                  return GetBar(m_Price_BarTitle, title, rawUrl1, data);
            }
            /// <summary>
            /// 添加查询栏"新旧-成色"或"房室"元素，使用m_Newold_Or_Room_Count,m_Newold_Or_Room_ColumnName,m_Newold_Or_Room_Description
            /// </summary>
            /// <param name="rawUrl"></param>
            /// <returns></returns>
            protected virtual string NewOld_Or_Room_QueryBar(string rawUrl)
            {
                  //无此模块返回null
                  if (AId == 7 && BId != 34)
                  {
                        // AId 7 shows this bar only under big category 34; a null return
                        // concatenates as nothing in SetMiddleToolBar.
                        return null;
                  }

                  // Options run from 1 to m_Newold_Or_Room_Count and are labelled with the number
                  // plus the unit from Requests_Load, e.g. "1居室" to "6居室" for AId 1; a count of 0
                  // gives an empty bar.
                  int count = m_Newold_Or_Room_Count;
                  int result;
                  string colName = m_Newold_Or_Room_ColumnName;
                  string desc = m_Newold_Or_Room_Description;
                  string title;
                  string rawReplace;
                  string noSefUrl =
                  System.Text.RegularExpressions.Regex.Replace(rawUrl,
                  ___newold_or_room_pattern___, "");

                  var data     = new string[count];
                  for (int r = 0; r < count; r++)
                  {
                        result = r + 1;
                        title = result + desc;
                        if (m_Newold_Or_Room > 0)
                        {
                              if (result == m_Newold_Or_Room)
                              {
                                    PageTitle = title + "_" + PageTitle;
                                    Keywords += "," + title;
                                    Description += "、" + title;
                                    // The filter compares the configured column with the selected
                                    // number, e.g. "room=3"; for AId 4 the column is null, but
                                    // with a count of 0 no option can be selected, so no clause is
                                    // added.
                                    m_QueryWhere += " AND (" + colName + "=" + this.m_Newold_Or_Room + ")";
                                    title = "<b>" + title + "</b>";
                              }
                              rawReplace = noSefUrl;
                        }
                        else
                        {
                              rawReplace = rawUrl;
                        }
                        // The g segment always goes just before ".htm", so it stays last; e.g.
                        // "/realty/a1g2.htm" with 2 selected gives "/realty/a1g4.htm" for option
                        // 4.
                        rawReplace = System.Text.RegularExpressions.Regex.Replace(
                              rawReplace,
                              ___FILE_EXTENSION__,
                              "g" + result + "$1");
                        data[r] =
                              "<a href=\"" + rawReplace + "\">" + title + "</a>";
                  }// End For

                  // 查询类型为不限
                  if (m_Newold_Or_Room == 0)
                        title = "<b>" + Default.___Unconditional___ + "</b>";
                  else
                        title = Default.___Unconditional___;

                  return this.GetBar(
                        m_Newold_Or_Room_BarTitle,
                        title,
                        noSefUrl,
                        data);
            }

            /// <summary>
            /// Reads a query-string value as a non-negative int, returning -1 when it is missing,
            /// empty or contains any non-digit, so "-3" and "3a" both give -1; a digit string
            /// beyond the Int32 range makes int.Parse throw OverflowException.
            /// </summary>
            protected int ParseRequestInt32(string name)
            { 
                  string text = Request.QueryString[name];
                  return (string.IsNullOrEmpty(text) || !System.Text.RegularExpressions.Regex.IsMatch(text, @"^\d+$"))
                              ? -1
                              : int.Parse(text);
            }
            /// <summary>
            /// Handles the add-favorite post: it needs a non-empty form, o.UserId of at least 1 and
            /// act equal to "addfavorite", otherwise it returns and the page renders normally. It
            /// stores title t and url u through sp_User_Favorite and hands the returned identity to
            /// Terminator.
            /// </summary>
            protected virtual void AjaxSubmitCallBack()
            {
                  if (Request.Form.Count < 1 || o.UserId < 1) return;

                  Action = Request.Form["act"];

                  if (string.IsNullOrEmpty(Action) || Action != "addfavorite")
                        return;
                  try
                  {
                        var tempTitle = Request.Form["t"].Trim();
                        var tempUrl   = Request.Form["u"].Trim();
                        // A missing t or u field throws on Trim and is reported by the general
                        // catch; a blank one goes to Terminator as "invalid request".
                        if (tempTitle == "" || tempUrl == "") WebUti.MessageUtil.Terminator("invalid request");
                        string strsp_Value = "sp_User_Favorite";
                        string strsp_Out = "identity";
                        // Parallel arrays again: the identity field is sent as 0 and read back
                        // through the "identity" output, the title goes as NVarChar of 50 and the
                        // url as NVarChar of 255.
                        string[] strsp_Params = new string[]
                      {
                            "userid",
                            "cityid",
                            "id",
                            "tit",
                            "url"
                      };
                        object[] objsp_Value = new object[]
                  {
                        o.UserId,//owner's userid
                        CityId,
                        0,//identity field set 0 by default.
                        tempTitle,
                        tempUrl
                  };
                  int[] intsp_Size = new int[]
                      {
                            4,
                            4,
                            4,
                            50,
                            255
                      };
                        System.Data.SqlDbType[] sqltypes = new System.Data.SqlDbType[5];
                        sqltypes[0] = System.Data.SqlDbType.Int;
                        sqltypes[1] = System.Data.SqlDbType.Int;
                        sqltypes[2] = System.Data.SqlDbType.Int;
                        sqltypes[3] = System.Data.SqlDbType.NVarChar;
                        sqltypes[4] = System.Data.SqlDbType.NVarChar;
                        int result = WebUti.SqlDatabase.UpdateReturnInteger(
                              strsp_Value,
                              strsp_Out,
                              strsp_Params,
                              objsp_Value,
                              intsp_Size,
                              sqltypes);
                        //return confirm identity success or failure true:false.
                        WebUti.MessageUtil.Terminator(result);
                  }//End Try
                  catch (System.Threading.ThreadAbortException)
                  {
                        //Response.End()终止请求时引发,忽略
                  }
                  catch (Exception ex)
                  {
                        // Other errors go back to the caller as text through Terminator.
                        WebUti.MessageUtil.Terminator("AjaxSubmitCallBack.Exception:\r\n" + ex);
                  }
            }

            #region Supporting Tools

            /// <summary>
            /// Joins the option links (null entries become empty) and delegates to the string
            /// overload.
            /// </summary>
            protected string GetBar(
                  string bar1,
                  string noSefTit,
                  string noSefUrl,
                  string[] dataPend)
            {
                  return GetBar(
                        bar1,
                        noSefTit,
                        noSefUrl,
                        string.Join("", dataPend));
            }
            /// <summary>
            /// Every bar has the same dl shape: the bar name with a full-width colon, the "any"
            /// link in dd.bar2 and the options in dd.bar3. Arguments are inserted as given, so
            /// callers pass ready-built HTML.
            /// </summary>
            protected string GetBar(
                  string bar1,
                  string noSefTit,
                  string noSefUrl,
                  string datalist)
            {
                  return
                        "<dl><dt>" + bar1 + "：</dt><dd class=\"bar2\"><a href=\"" + noSefUrl + "\">" + noSefTit +
                        "</a></dd><dd class=\"bar3\">" + datalist + "</dd></dl>";
            }


            /// <summary>
            /// 1级栏目对应的默认中文类名
            /// </summary>
            /// <returns></returns>
            protected string GetDefaultPageTitle()
            {
                  // Maps the module directory to the Chinese name used in the page title,
                  // keywords, description and Navigate; any other directory yields null.
                  switch (CurrentDirectory)
                  {
                        case "realty":
                              return "租房售房";
                        case "vehicle":
                              return "车辆买卖";
                        case "fleamarket":
                              return "跳骚市场";
                        case "edu":
                              return "家教培训";
                        case "pet":
                              return "宠物买卖";
                        case "recruit":
                              return "公司招聘";
                        case "hunting":
                              return "个人求职";
                        default:
                              return null;
                  }
            }
            #endregion
            #endregion
            #endregion
      }
}
