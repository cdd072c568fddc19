using System;
using System.Globalization;
using System.Threading;

namespace PrilaRio
{
    /// <summary>
    /// 应用程序: 全站日期格式为 yyyy-M-d (代码按 '-' 与 ' ' 拆分 DateTime.ToString())；
    /// Mono 上线程的第一次 Thread.Abort 在 catch (ThreadAbortException) 之后不会再次抛出 (出错页的重定向之后又是如此)，
    /// Response.End 因而不能结束请求：每个请求先中止一次并复位。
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
            try { Thread.CurrentThread.Abort(); }
            catch (ThreadAbortException) { Thread.ResetAbort(); }
        }
    }
}
