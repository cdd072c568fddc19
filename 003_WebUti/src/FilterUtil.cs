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
                return Regex.Replace(
                    s,
                    @"'|\-|;|<|>|\(|\)|=|\*|\%|and|or|exec|insert|select|delete|update|count|chr|mid|master|truncate|char|declare",
                    "",
                    RegexOptions.IgnoreCase );
            }
            return s;
        }
    }
}
