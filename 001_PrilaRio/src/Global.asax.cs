using System;
using System.Globalization;
using System.Threading;

namespace PrilaRio
{
    /// <summary>
    /// 应用程序: 全站日期格式为 yyyy-M-d (代码按 '-' 与 ' ' 拆分 DateTime.ToString())；
    /// Mono 上每个线程的第一次 Thread.Abort 在 catch (ThreadAbortException) 之后不会再次抛出，
    /// Response.End 因而不能结束请求：处理程序运行前（会话状态等异步步骤之后可能换线程）每个请求先中止一次并复位（只在线程的第一个请求这样做不够：
    /// 线程上有过未处理的异常之后，下一次 Response.End 同样不再中止）。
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

        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = m_Culture;
            try { Thread.CurrentThread.Abort(); }
            catch (ThreadAbortException) { Thread.ResetAbort(); }
        }
    }
}
