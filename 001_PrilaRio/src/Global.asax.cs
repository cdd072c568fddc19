using System;
using System.Globalization;
using System.Threading;

namespace PrilaRio
{
    /// <summary>
    /// 应用程序: 全站日期格式为 yyyy-M-d (代码按 '-' 与 ' ' 拆分 DateTime.ToString())
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        private static readonly CultureInfo m_Culture = CreateCulture();

        private static CultureInfo CreateCulture()
        {
            CultureInfo culture = (CultureInfo)CultureInfo.GetCultureInfo("zh-CN").Clone();
            culture.DateTimeFormat.DateSeparator = "-";
            culture.DateTimeFormat.ShortDatePattern = "yyyy-M-d";
            return culture;
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = m_Culture;
        }
    }
}
