/*
 * Provides two string filters for values placed into HTML or SQL text. One replaces quote
 * characters with numeric character references. The other strips punctuation and whole-word
 * keywords from SQL query values, repeating until the text stops changing. Both return null or
 * empty input as given and keep no state.
 */
using System;
using System.Text.RegularExpressions;

namespace WebUti
{
    /// <summary>
    /// 字符串过滤
    /// </summary>
    public class FilterUtil
    {

        /// <summary>
        /// 将单引号和双引号替换为HTML字符实体
        /// </summary>
        /// <param name="s"></param>
        public static string QuotationMarks( string s )
        {
            if (!string.IsNullOrEmpty( s ))
            {
                if (s.IndexOf( "'" ) > -1)
                {
                    // Single quotes become &#39; and double quotes become &#34;. Other characters,
                    // including &, < and >, pass through unchanged.
                    s = s.Replace( "'", "&#39;" );
                }
                if (s.IndexOf( "\"" ) > -1)
                {
                    s = s.Replace( "\"", "&#34;" );
                }
            }

            return s;
        }
        /// <summary>
        /// 过滤Sql查询值中的危险字符和关键字
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string SqlQueryValue( string s )
        {
            if (!string.IsNullOrEmpty( s ))
            {
                // 关键字按整词去掉，普通词中的同样字母不动；连字符只去注释符 --；去掉后拼出的新字符或关键字再去一遍，直到不再变化
                string r = Regex.Replace(
                    s,
                    @"'|\-\-|;|<|>|\(|\)|=|\*|\%|\b(and|or|exec|insert|select|delete|update|count|chr|mid|master|truncate|char|declare)\b",
                    "",
                    RegexOptions.IgnoreCase );
                // Each deeper call works on a strictly shorter string, so the recursion ends. For
                // example, "sel;ect" loses ';' on the first pass, the rebuilt word select goes on
                // the second, and the empty result is returned at once.
                return r == s ? r : SqlQueryValue( r );
            }
            return s;
        }
    }
}
