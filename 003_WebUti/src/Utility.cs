using System;
using System.Text;
using System.Web;

namespace WebUti
{
    /// <summary>
    /// 常用请求、字符串与下拉框工具
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// http请求上下文
        /// </summary>
        public static HttpContext Context
        {
            get
            {
                return MessageUtil.Context;
            }
        }
        /// <summary>
        /// 取得请求值(先查询字符串，后表单)，不存在时返回空字符串
        /// </summary>
        /// <param name="name">参数名</param>
        public static string GetRequestString(string name)
        {
            string value = Context.Request.QueryString[name] ?? Context.Request.Form[name];
            return value == null ? "" : value;
        }
        /// <summary>
        /// 取得整数请求值，缺少或无效时返回 0
        /// </summary>
        /// <param name="name">参数名</param>
        public static int GetInt32(string name)
        {
            int value;
            return int.TryParse(GetRequestString(name).Trim(), out value) ? value : 0;
        }
        /// <summary>
        /// 取得 0-255 的小整数请求值，缺少或无效时返回 0
        /// </summary>
        /// <param name="name">参数名</param>
        public static byte GetInt16(string name)
        {
            byte value;
            return byte.TryParse(GetRequestString(name).Trim(), out value) ? value : (byte)0;
        }
        /// <summary>
        /// 输出字符串并结束响应
        /// </summary>
        /// <param name="s">字符串</param>
        public static void Terminator(string s)
        {
            MessageUtil.Terminator(s);
        }
        /// <summary>
        /// 截取字符串，超出长度时加后缀
        /// </summary>
        /// <param name="s">字符串</param>
        /// <param name="length">保留长度</param>
        /// <param name="suffix">后缀</param>
        public static string Truncate(string s, int length, string suffix)
        {
            if (string.IsNullOrEmpty(s) || s.Length <= length) return s;
            return s.Substring(0, length) + suffix;
        }
        /// <summary>
        /// 反转字符串
        /// </summary>
        /// <param name="s">字符串</param>
        public static string ReverseString(string s)
        {
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
        /// <summary>
        /// 优先级下拉框，key 为表名(a/b/c)时改变即以 act=ajaxpost 提交该列的新值
        /// </summary>
        /// <param name="id">记录编号</param>
        /// <param name="pri">当前优先级</param>
        /// <param name="key">表名(a/b/c)或主键列名(bid/id)</param>
        public static string GetPrioritiesDropDownList(int id, byte pri, string key)
        {
            string[] texts = new string[10];
            for (int i = 0; i < texts.Length; i++) texts[i] = i.ToString();
            return GetDropDownList(id, pri, key, "pri", texts);
        }
        /// <summary>
        /// 显示状态下拉框，key 为表名(a/b/c)时改变即以 act=ajaxpost 提交该列的新值
        /// </summary>
        /// <param name="id">记录编号</param>
        /// <param name="state">当前状态</param>
        /// <param name="key">表名(a/b/c)或主键列名(bid/id)</param>
        public static string GetShowStateDropDownList(int id, byte state, string key)
        {
            return GetDropDownList(id, state, key, "state", new string[] { "隐藏", "显示" });
        }
        private static string GetDropDownList(int id, byte value, string key, string columnName, string[] texts)
        {
            // 单字母为表名，主键列名为 表名+id；否则 key 即主键列名
            string tb = key.Length == 1 ? key : "";
            string identityName = key.Length == 1 ? key + "id" : key;
            string data = "tb=" + tb + "&identityName=" + identityName + "&identityValue=" + id + "&updateColumnName=" + columnName + "&updateColumnValue=";
            StringBuilder sb = new StringBuilder();
            // 只有 Access 表(a/b/c)的页面处理 act=ajaxpost，其他列表的下拉框只显示
            sb.Append(tb == "" ? "<select>" : "<select onchange=\"var x=new XMLHttpRequest();x.open('POST','?act=ajaxpost',false);x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');x.send('" + data + "'+this.value);\">");
            for (int i = 0; i < texts.Length; i++)
                sb.Append("<option value=\"" + i + "\"" + (i == value ? " selected" : null) + ">" + texts[i] + "</option>");
            return sb.Append("</select>").ToString();
        }
    }
}
