/*
 * Writes a final message to the current HTTP response and then ends that response. Abort and
 * Warning read an .mht template through FileUtil and replace its bracketed placeholders. Warning
 * then passes the filled text to the string Terminator. Each Terminator overload writes a single
 * value and ends the response. Every member reaches the response through Context, so it needs a
 * live request.
 */
using System;
using System.Web;

namespace WebUti
{
    /// <summary>
    /// 信息提示
    /// </summary>
    public class MessageUtil
    {
        /// <summary>
        /// http请求上下文
        /// </summary>
        public static System.Web.HttpContext Context
        {
            get
            {
                // HttpContext.Current is tied to the request being served and is null when no
                // request is in progress, so every method here fails outside a request.
                return System.Web.HttpContext.Current;
            }
        }
        /// <summary>
        /// 中断操作并显示错误信息
        /// </summary>
        /// <param name="customErrorInfo">用户自定义错误信息</param>
        public static void Abort(string customErrorInfo)
        {
            string content = FileUtil.ReadFileToEnd("/tpls/customErrors/genericErrorPage.mht");
            // A null or empty message leaves the "[customErrorInfo]" placeholder in the page as it
            // stands.
            if(!string.IsNullOrEmpty(customErrorInfo))
                content = content.Replace("[customErrorInfo]", customErrorInfo);
            Context.Response.Write(content);
            // Response.End stops the request at this point, so code placed after a call to Abort
            // does not run.
            Context.Response.End();
        }
        /// <summary>
        /// 警告(跳转)页面输出
        /// </summary>
        /// <param name="title">当前页面标题</param>
        /// <param name="description">当前警告描述</param>
        /// <param name="targetURL">关联URL</param>
        /// <param name="refreshTimer">刷新时间</param>
        public static void Warning(string title, string description, string targetURL, int refreshTimer = 0)
        {
            // A null or empty title is swapped for a fixed default, so the page heading is never
            // blank.
            if (string.IsNullOrEmpty(title)) title = "温馨提示";
            string sheetTemplateTxt = FileUtil.ReadFileToEnd("/tpls/attachment/warning.mht");
            // With the default refreshTimer of 0, the template receives "0" for its refresh
            // placeholder.
            sheetTemplateTxt = sheetTemplateTxt.Replace("[@RefreshTimer]", refreshTimer.ToString());
            sheetTemplateTxt = sheetTemplateTxt.Replace("[@TargetURL]", HttpUtility.HtmlEncode(targetURL));
            sheetTemplateTxt = sheetTemplateTxt.Replace("[@Title]", HttpUtility.HtmlEncode(title));
            // Unlike the URL and the title, the description goes in without HTML encoding, so
            // markup in it is rendered as markup.
            sheetTemplateTxt = sheetTemplateTxt.Replace("[@Description]", description);
            MessageUtil.Terminator(sheetTemplateTxt);
        }
        /// <summary>
        /// 输出异常消息并结束响应
        /// </summary>
        /// <param name="e">异常</param>
        public static void Terminator(Exception e)
        {
            // The encoded text holds e.ToString(), which gives the type, message and stack trace,
            // then a line break, then the message a second time.
            Context.Response.Write(HttpUtility.HtmlEncode(e.ToString() + "\r\n" + e.Message.ToString()));
            Context.Response.End();
        }
        /// <summary>
        /// 输出消息并结束响应
        /// </summary>
        /// <param name="o">消息</param>
        public static void Terminator(object o)
        {
            Context.Response.Write(o.ToString());
            Context.Response.End();
        }
        /// <summary>
        /// 输出字符串并结束响应
        /// </summary>
        /// <param name="s">字符串</param>
        public static void Terminator(string s)
        {
            // A string argument binds to this overload rather than the object one, and it is
            // written raw, with no encoding.
            Context.Response.Write(s);
            Context.Response.End();
        }
        /// <summary>
        /// 输出编号并结束响应
        /// </summary>
        /// <param name="i">编号</param>
        public static void Terminator(int i)
        {
            Context.Response.Write(i.ToString());
            Context.Response.End();
        }
    }
}
