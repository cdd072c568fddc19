/*
 * Base admin page that runs only on a request that is not a postback. It asks GetDataCache for
 * content, loads the list.mht template, fills its [@PageTitle], [@LMenuLink], [@RMenuLink] and
 * [@DataCache] placeholders and writes the result through MessageUtil.Terminator. GetDataCache
 * returns null here, so each step stops early and the base page writes nothing. Subclasses supply
 * content by overriding GetDataCache and may change the title and menu links before PageStartup
 * runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace PrilaRio._SA.Mgmt {
	/// <summary>
	/// Default 的摘要说明。
	/// </summary>
	public class Default : System.Web.UI.Page {
		#region <<基 本 扩 展 命 名 空 间>>
		protected WebUti.Kernel o;
		#endregion
		#region <<变 量 命 名 空 间>>
		private string m_PageTitle = "";
		private string m_LMenuLink = @"添加父分类,";
		private string m_RMenuLink = @"添加子分类,";

		private string m_TplsPath;//模板地址
		private string m_TplsData;//模板数据			
		private string m_DataCache;//缓存数据
		#endregion
		//==============================================
		#region <<属 性 命 名 空 间>>

		protected string TplsPath {
			get { return m_TplsPath; }
			set { m_TplsPath = value; }
		}

		protected string TplsData {
			get { return m_TplsData; }
			set { m_TplsData = value; }
		}

		protected string PageTitle {
			get { return m_PageTitle; }
			set { m_PageTitle = value; }
		}


		protected string LMenuLink {
			get { return m_LMenuLink; }
			set { m_LMenuLink = value; }
		}

		protected string RMenuLink {
			get { return m_RMenuLink; }
			set { m_RMenuLink = value; }
		}

		protected string DataCache {
			get { return m_DataCache; }
			set { m_DataCache = value; }
		}
		#endregion
		//==============================================
		#region <<公 共 部 分>>
		/// <summary> 
		/// 载入页面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void Page_Load(object sender, System.EventArgs e) {
			// A new Kernel is created on every load, postbacks included, before the first-request
			// steps.
			o = new WebUti.Kernel();
			if (!this.Page.IsPostBack) {
				// The three steps must run in this order: Initialized loads the template that
				// PageStartup fills and DataShowing writes.
				Initialized();
				//替换模板数据
				PageStartup();
				DataShowing();
			}
		}
		//===============================================
		/// <summary>
		/// 用于初始化成员和数据
		/// </summary>
		protected virtual void Initialized() {
			//获取数据缓存
			m_DataCache = GetDataCache();
			//检测数据缓存无效结果
			if (string.IsNullOrEmpty(m_DataCache)) { return; }
			//加载模板数据
			m_TplsPath = Server.MapPath("/_sa/tpls/list.mht");
			// The template is read only when the cache is non-empty. PageStartup and DataShowing
			// repeat that same test, so they never touch an unloaded template.
			m_TplsData = WebUti.FileUtil.ReadFileToEnd(m_TplsPath);
		}

		/// <summary>
		/// 替换模板中的指定数据
		/// </summary>
		protected virtual void PageStartup() {
			//检测数据缓存无效结果,中断当前操作；
			if (string.IsNullOrEmpty(m_DataCache)) { return; }
			//替换来的模板中的指定数据
			m_TplsData = m_TplsData.Replace("[@PageTitle]", m_PageTitle);
			m_TplsData = m_TplsData.Replace("[@LMenuLink]", m_LMenuLink);
			m_TplsData = m_TplsData.Replace("[@RMenuLink]", m_RMenuLink);
			m_TplsData = m_TplsData.Replace("[@DataCache]", m_DataCache);
		}

		virtual protected void DataShowing() {
			//检测数据缓存无效结果,中断当前操作；
			if (string.IsNullOrEmpty(m_DataCache)) { return; }
			WebUti.MessageUtil.Terminator(m_TplsData);
		}
		#endregion
		//_Public Methods [Virtualize]
		virtual protected string GetDataCache() {
			// Returning null or an empty string suppresses the whole page.
			return null;
		}
	}
}
