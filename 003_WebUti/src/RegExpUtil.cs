/*
 * Holds ready-made .NET regex pattern constants for web addresses, IP addresses, host suffixes,
 * meta refresh targets, links and HTML tags, plus static helpers that run a pattern over an input
 * string. Every helper builds a new Regex on each call and caches nothing, so the pattern is
 * parsed again every time. The MatchSingle overloads return only the first match, or one group of
 * it, trimmed. The MatchMultiline overloads concatenate every match, each followed by a separator.
 * CaptureBadWords takes its pattern from a file read on every call.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace WebUti
{
	/// <summary>
	/// 正则表达式静态类，提供快速正则表达访问
	/// </summary>
	/// <remarks>
	/// 正则表达式简介：
	/// 
	/// 元字符
	/// 　　正则表达式的主要功能是从字符串中获取我们想要的特定部分，这些特定的部分是通过由一些特殊字符组成的表达式来描述的。
	/// 　　下面将要介绍这些特殊字符，我们这里称它们为原子。
	/// 　　原子的含义是单位匹配规则
	/// 　　$ 匹配输入字符串的结尾位置。
	/// 　　( ) 标记一个子表达式的开始和结束位置。
	/// 　　* 匹配前面的子表达式零次或多次。
	/// 　　+ 匹配前面的子表达式一次或多次。
	/// 　　. 匹配除换行符 "\n" 之外的任何单个字符。要匹配包括 "\n" 在内的任何字符，请使用象"[.\n]"的模式。
	/// 　　[ ] 标记一个中括号表达式的开始和结束位置。例如和： "[aeiou]"，"[^aeiou]"，"[0-9]"和"[a-z]"。
	/// 　　? 匹配前面的子表达式零次或一次，或指明一个非贪婪限定符。
	/// 　　\ 将下一个字符标记为或特殊字符、或原义字符、或向后引用、或八进制转义符。
	/// 
	/// 　　[0-9]或者[\d] 匹配数字
	/// 　　{n,}或者{n,m}
	/// 
	/// 反义
	/// [^0-9] 匹配不是数字
	/// 
	/// 前瞻
	/// /aaa(?=bbb)/igs	
	///	aaabbb
	///	     key
	///	     lapse
	///	     monkey
	///	[a-z]+(?=k) 等价于\b[a-z]+(?=k)由于没限定首尾所以值不全。 
	///	/(?<=\bThom)pson\b/gi   前面必须是Thom 否则不符合
	///	   kk Thompson 
	/// 
	/// 例如:
	/// 　　zo* : 一个后跟0个多个o的z
	/// 　　o+ : 一个或多个o
	/// 　　o? : 一个o 或者0个o
	/// 　　o{1,3} : 至少1个至多3个
	/// 　　x|y : x或者y
	/// 　　o{2,} : 2个以上
	/// 　　 ^the 匹配以the开始的字符串。正则表达式是大小写敏感的。
	///      some(?!thing)  匹配后面不是thing的some
	/// </remarks>
	public class RegExpUtil
	{
		#region 通用相关正则表达式
		
		/// <SUMMARY>
		/// 验证网站地址。网站地址必须以http://开头。
		/// </SUMMARY>
		public const string HTTP = @"^http:\/\/";
		
		/// <SUMMARY>
		/// 验证IP地址是否合法
		/// </SUMMARY>
		public const string IP = @"^((1??\d{1,2}|2[0-4]\d|25[0-5])\.){3}(1??\d{1,2}|2[0-4]\d|25[0-5])$";
		
		/// <SUMMARY>
		/// 获取host地址
		/// </SUMMARY>
		public const string HOST = @"(\.(com|net|cn|org|gov|cc|info|biz|mobi|asia|me|hk|tv|name|中国|公司|网络)$)|"
			+ @"(^((1??\d{1,2}|2[0-4]\d|25[0-5])\.){3}(1??\d{1,2}|2[0-4]\d|25[0-5])$)";
		
		/// <SUMMARY>
		/// 获取主机后缀
		/// </SUMMARY>
		public const string HOST_SUFFIX = @"([\w-]+\.(com|net|org|gov|cc|info|biz|mobi|asia|me|hk|tv|name|中国|公司|网络)(\.cn)?)";
		
		/// <SUMMARY>
		/// 抓取地址跳转页面URL
		/// (?<=Refresh)指的是提取值前面的元素名称
		///  \d 数字
		///  ; 为非必须元素
		/// </SUMMARY>
		public const string REFRESH_URL = @"(?<=Refresh)("
			+ @"(""|')?\s*"
			+ @"Content\s*=\s*"
			+ @"(""|')?\s*"
			+ @"\d+\s*"
			+ @";?"
			+ @"\s*"
			+ @"URL\s*=\s*"
			+ @"([\.\/\-\?\=\|\w~#%,&:]+)"
			+ @"\s*"
			+ @"(""|')?\s*"
			+ @"\/?\s*>)";
		
		/// <SUMMARY>
		/// (超链接)
		/// </SUMMARY>
		public const string HYPERLINK = @"<a (.+?)>(.+?)<\/a>";
		
		/// <SUMMARY>
		/// (超链接符)
		/// </SUMMARY>
		public const string HREF = @"href\s*=\s*(?:(?:\""(?<url>[^\""]*)\"")|(?:'(?<url>[^']*)')|(?<url>[^\+\s>]+))";
		
		/// <summary>
		/// Matches a run of characters in the range U+4E00 to U+9FA5 (group 2) or a run of word
		/// characters (group 3), tried in that order. Because .NET's \w also matches those
		/// ideographs, a run that starts with a Latin letter or digit carries on through any
		/// ideographs that follow, so "abc中文" is one group 3 match.
		/// </summary>
		public const string CHARACTERS = @"(([\u4e00-\u9fa5]+)|([\w]+))";
		
		/// <SUMMARY>
		/// 去除HTML脚本
		/// </SUMMARY>
		public const string HTML = "(<[^>]+>)";
		
		/// <SUMMARY>
		/// 捕获禁用词
		/// </SUMMARY>
		public static string CaptureBadWords(string input, string separator)
		{
			// Removes the leading "window.badwords='" and the trailing "';" from the file text.
			// Whatever remains is inserted into the pattern unescaped, so its content is read as
			// regex syntax, for example alternatives separated by |.
			string bad = FileUtil.ReadFileToEnd("/js/badWords.js").Trim().Replace("window.badwords='", "").Replace("';", "");
			// Wrapping the text in a group keeps any alternatives inside it together. IgnoreCase
			// lets differently cased input still match.
			Regex regx = new Regex(@"(" + bad + ")", RegexOptions.IgnoreCase);
			MatchCollection matches = regx.Matches(input);
			
			int count = matches.Count;
			// Returns null rather than an empty string when nothing matches, so callers can test
			// for null.
			if ( count == 0 ) return null;
			string[] store = new string[matches.Count];
			
			for ( int i = 0; i < count; i++ )
				store[i] = matches[i].Value;
			// Keeps every occurrence, duplicates included, in input order. For example, if "a"
			// matches case-insensitively in "A x a", a separator of "," gives "A,a".
			return string.Join(separator, store);
		}
		
		
		/// <SUMMARY>
		/// 返回匹配的单值
		/// </SUMMARY>
		public static string MatchSingle(string input, string pattern)
		{
			Regex r = new Regex(pattern);
			MatchCollection matches = r.Matches(input);
			// A MatchCollection is filled lazily, so returning inside the first iteration stops
			// the scan after the first match. An empty string is returned when there is no match.
			foreach ( Match match in matches )
				return match.Value.Trim();
			return "";
		}
		
		/// <SUMMARY>
		/// 返回匹配的单值
		/// </SUMMARY>
		public static string MatchSingle(string input, string pattern, RegexOptions options)
		{
			Regex r = new Regex(pattern, options);
			MatchCollection matches = r.Matches(input);
			foreach ( Match match in matches )
				return match.Value.Trim();
			return "";
		}
		
		/// <SUMMARY>
		/// 返回匹配的单值
		/// </SUMMARY>
		public static string MatchSingle(string input, string pattern, int groupnum, RegexOptions options)
		{
			Regex r = new Regex(pattern, options);
			MatchCollection matches = r.Matches(input);
			// A group number that the pattern does not define gives an unsuccessful group whose
			// Value is empty, so this yields "" instead of throwing.
			foreach ( Match match in matches )
				return match.Groups[groupnum].Value.Trim();
			return "";
		}
		
		
		/// <SUMMARY>
		/// 返回匹配分割后的多值
		/// </SUMMARY>
		public static string MatchMultiline(string input, string pattern, RegexOptions options)
		{
			StringBuilder sb = new StringBuilder();
			Regex r = new Regex(pattern, options);
			MatchCollection matches = r.Matches(input);
			foreach ( Match match in matches )
				sb.Append(match.Value.Trim() + "$");
			return sb.ToString();
		}
		
		/// <SUMMARY>
		/// 返回匹配分割后的多值
		/// </SUMMARY>
		public static string MatchMultiline(string input, string pattern, string symbol, RegexOptions options)
		{
			StringBuilder sb = new StringBuilder();
			Regex r = new Regex(pattern, options);
			MatchCollection matches = r.Matches(input);
			foreach ( Match match in matches )
				sb.Append(match.Value.Trim() + symbol);
			return sb.ToString();
		}
		
		/// <SUMMARY>
		/// 返回匹配分割后的多值
		/// </SUMMARY>
		public static string MatchMultiline(string input, string pattern, int groupnum, string symbol, RegexOptions options)
		{
			StringBuilder sb = new StringBuilder();
			Regex r = new Regex(pattern, options);
			MatchCollection matches = r.Matches(input);
			// Matches are joined the same way, but only the chosen group of each match is kept. A
			// match whose group did not take part adds an empty value followed by the symbol.
			foreach ( Match match in matches )
				sb.Append(match.Groups[groupnum].Value.Trim() + symbol);
			return sb.ToString();
		}
		#endregion
	}
}
