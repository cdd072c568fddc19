using System;
using System.Globalization;
using System.Threading;

namespace PrilaRio
{
    /// <summary>
    /// 应用程序: 全站日期格式为 yyyy-M-d (代码按 '-' 与 ' ' 拆分 DateTime.ToString())；
    /// Mono 上每个线程的第一次 Thread.Abort 在 catch (ThreadAbortException) 之后不会再次抛出，
    /// Response.End 因而不能结束请求：处理程序运行前每个线程先中止一次并复位
    /// (会话状态等异步步骤之后处理程序可能换线程，故不在 BeginRequest 中做)。
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        private static readonly CultureInfo m_Culture = CreateCulture();
        [ThreadStatic] private static bool m_AbortPrimed;

        private static CultureInfo CreateCulture()
        {
            CultureInfo culture = (CultureInfo)CultureInfo.GetCultureInfo("zh-CN").Clone();
            culture.DateTimeFormat.DateSeparator = "-";
            culture.DateTimeFormat.ShortDatePattern = "yyyy-M-d";
            return culture;
        }

        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = m_Culture;
            if (m_AbortPrimed) return;
            m_AbortPrimed = true;
            try { Thread.CurrentThread.Abort(); }
            catch (ThreadAbortException) { Thread.ResetAbort(); }
        }
    }
}
