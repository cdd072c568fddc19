/*
 * Treats a flat XML file as a small table: the document element holds "node" elements, each with
 * one child element per field, and one field serves as the identity. A path whose second and third
 * characters are ":\" is used as given; any other path is first passed through ParseUtil.Path or
 * Server.MapPath. Insert numbers new records with NextUnusedIdentity. Update and GetSingleValue
 * find a record through an XPath built with XPathLiteral, and Delete matches on trimmed text.
 * Every write loads the whole file, changes it in memory and saves it back. The RSS methods build
 * an RSS 2.0 string and can write it to a file.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;

namespace WebUti 
{
    /// <summary>提供XML文档处理函数。</summary>
    public class XmlUtil 
	{
		/// <summary>
		/// Recursive search for the first free integer id from recordCount upward. If any child of
		/// the "root" element already holds that value in its identity field, it tries recordCount
		/// + 1. With ids 1, 2 and 4 and a start of 4, it returns 5. A child without that field, or
		/// with non-numeric text, throws.
		/// </summary>
		public static int NextUnusedIdentity(XmlDocument doc,string identity,int recordCount) 
		{
			foreach (XmlNode node in doc.SelectSingleNode("root").ChildNodes) {
				if (recordCount == Int32.Parse(node.SelectSingleNode(identity).InnerText.Trim())) {
					return XmlUtil.NextUnusedIdentity(doc,identity,recordCount + 1);
				}
			}
			return recordCount;
		}

		public static DataSet GetDataSet(String filename) 
		{
			// A drive-letter path such as "C:\data\a.xml" is kept as it is; any other path goes
			// through ParseUtil.Path.
			if (!filename.Substring(1,2).Equals(":\\")) filename = ParseUtil.Path(filename);
			DataSet ds = new DataSet();
			ds.ReadXml(ParseUtil.Path(filename));
			return ds;
		}

		public static void Delete(String path,String fieldTagName,String compareField) 
		{
			if (!path.Substring(1,2).Equals(":\\")) path = ParseUtil.Path(path);
			// A missing file makes the call a silent no-op.
			if (!File.Exists(path)) return;
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlNode node in doc.SelectSingleNode("root").ChildNodes) {
				// Compares the trimmed text exactly and case-sensitively. Every child must contain
				// fieldTagName, or this line throws.
				if (node.SelectSingleNode(fieldTagName).InnerText.Trim().Equals(compareField)) {
					doc.SelectSingleNode("root").RemoveChild(node);
					doc.Save(path);
					// Only the first match is removed. The loop stops at once, so it does not go
					// on enumerating the child list it has just changed.
					break;
				}
			}
		}

        /// <summary>更新XML数据</summary>
        /// <param name="path">文件的虚拟路径。</param>
        /// <param name="identityTagName">标识列的标签名。</param>
        /// <param name="identityValue">标识列的值。比对依据。</param>
        /// <param name="fieldsTagName">字段标签名(数组)。</param>
        /// <param name="fieldsValue">字段值(数组)。</param>
        public static void Update(String path , string identityTagName , string identityValue , string[] fieldsTagName , Object[] fieldsValue)
        {
            if (!path.Substring(1, 2).Equals(":\\"))
                path = ParseUtil.Path(path);
            if (!File.Exists(path))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(path);

            XmlNode root = doc.DocumentElement;
            // Selects the first "node" element anywhere below the root whose identityTagName child
            // equals identityValue. identityTagName itself goes into the XPath unquoted, so it
            // must be a valid element name.
            XmlNode node = root.SelectSingleNode("descendant::node[" + identityTagName + "=" + XPathLiteral(identityValue) + "]");
            String tagName, fieldValue;
            // Tag names and values are paired by index, so fieldsValue must be at least as long as
            // fieldsTagName.
            for (int i = 0; i < fieldsTagName.Length; i++)
            {
                tagName = fieldsTagName[i];
                fieldValue = fieldsValue[i].ToString();
                try
                {
                    // Clearing InnerText first removes any old text or CDATA child before the new
                    // value is added.
                    node[tagName].InnerText = "";
                    try
                    {
                        // Values made only of digits and dots, such as "0571" or "3.14", are
                        // stored as plain text. Anything else, including "a<b" and the empty
                        // string, goes into a CDATA section.
                        if (Regex.IsMatch(fieldValue, @"^[\d\.]+$"))
                        {
                            node[tagName].InnerText = fieldValue; //原样保存 (邮编、电话等的前导 0 不丢)
                        }
                        else
                        {
                            //将数据加载到<![CDATA[的内存区中]]>
                            node[tagName].AppendChild(doc.CreateCDataSection(fieldValue));
                        }
                    }
                    catch
                    {
                        // If setting the plain text throws, the value is stored as CDATA instead.
                        node[tagName].AppendChild(doc.CreateCDataSection(fieldValue));
                    }

                }
                catch (NullReferenceException err)
                {
                    // Reached when no record matched or the record has no tagName child; the
                    // exception text is handed to MessageUtil.Terminator.
                    MessageUtil.Terminator("node[" + tagName + "].InnerText<hr />" + err.ToString());
                }
            }
            // The file is saved once, after all fields have been set.
            doc.Save(path);
        }

        /// <summary>插入XML数据</summary>
        /// <param name="path">相对路径。</param>
        /// <param name="identityTagName">标识列名称。</param>
        /// <param name="fieldsTagName">数据名称(数组)。</param>
        /// <param name="fieldsValue">数据值(数组)。</param>
        /// <param name="identity">out返回标识。</param>
        public static void Insert(String path, string identityTagName, string[] fieldsTagName, Object[] fieldsValue, out string identity)
        {
            // identity stays null when the file does not exist.
            identity = null;
            if (!path.Substring(1, 2).Equals(":\\"))
                path = HttpContext.Current.Server.MapPath(path);
            if (!File.Exists(path))
                return;

            XmlTextWriter writer = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                // Counts "node" elements at any depth and adds one, so with 3 records the first
                // candidate id is 4.
                int recordCount = doc.DocumentElement.GetElementsByTagName("node").Count;
                recordCount++;
                try
                {
                    recordCount = XmlUtil.NextUnusedIdentity(doc, identityTagName, recordCount);
                }
                catch
                {
                    // If the identity scan throws, the new record gets 1 without any check for a
                    // clash.
                    recordCount = 1;
                }
                XmlElement xnode = doc.CreateElement("node");
                // The identity field is the record's first child; its number is also returned
                // through identity.
                xnode.AppendChild(doc.CreateElement(identityTagName)).InnerText = identity = recordCount.ToString();
                String tagName = null, fieldValue = null;
                for (int i = 0; i < fieldsTagName.Length; i++)
                {
                    tagName = fieldsTagName[i];
                    fieldValue = fieldsValue[i].ToString();
                    XmlElement xm = doc.CreateElement(tagName);
                    // Unlike Update, Insert stores every field as CDATA, digits included.
                    xnode.AppendChild(xm).AppendChild(doc.CreateCDataSection(fieldValue));
                }
                doc.DocumentElement.AppendChild(xnode);

                //Write Xml Doc
                writer = new XmlTextWriter(path,Encoding.UTF8);
                // The file is rewritten as indented UTF-8. WriteContentTo writes the document's
                // children, including any XML declaration loaded from the file.
                writer.Formatting = Formatting.Indented;

                doc.WriteContentTo(writer);
                writer.Close();
            }
            finally 
            {                
                // Closes the writer when an exception is thrown before the explicit Close.
                if (writer != null) {
                    writer.Close();
                    writer = null;
                }
            }
		}

		public static String GetSingleValue(String path,String identityTagName,String identityValue,String resultTagName) 
		{
            try
            {
                // Unlike Update, relative paths here are mapped with Server.MapPath.
                if (!path.Substring(1, 2).Equals(":\\"))
                    path = HttpContext.Current.Server.MapPath(path);
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlElement root = doc.DocumentElement;
                XmlNode node = root.SelectSingleNode("descendant::node[" + identityTagName + "=" + XPathLiteral(identityValue) + "]");
                return node[resultTagName].InnerText;
            }
            catch (NullReferenceException)
            {
                // A missing record or missing result field yields null; a missing file or a bad
                // XPath still throws.
                return null;
            }
		}

		/// <summary>
		/// Quotes a value as an XPath 1.0 string literal, which has no escape sequences. It uses
		/// single quotes if the value has none, else double quotes if it has none, else a concat()
		/// of pieces. For example, It's "x" becomes concat('It',"'",'s "x"'). null is treated as an
		/// empty string.
		/// </summary>
		private static String XPathLiteral(String value)
		{
			value = value ?? String.Empty;
			if (value.IndexOf('\'') < 0) return "'" + value + "'";
			if (value.IndexOf('"') < 0) return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

        /// <summary>生成符合RSS规范的XML</summary>
        /// <param name="siteName">网站名称</param>
        /// <param name="pageTitle">通道标题</param>
        /// <param name="pageLink">通道链接</param>
        /// <param name="titles">文章标题</param>
        /// <param name="links">文章链接</param>
        /// <param name="pubdates">发布时间</param>
        /// <param name="descriptions">文章描述</param>
        /// <returns>符合RSS规范的XML文档。</returns>
        public static String GetReallySimpleSyndication(String siteName,String pageTitle,String pageLink,String[] titles,String[] links,String[] pubdates,String[] sources,String[] authors,String[] descriptions) 
		{
            // NetUtil.SERVER_NAME supplies the host used for the logo, the site link, the default
            // item link and the generator.
            String serverName = NetUtil.SERVER_NAME;
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<rss version=\"2.0\">");
            sb.Append("<channel>");

            //通道标题
            sb.Append("<title>" + HttpUtility.HtmlEncode(pageTitle) + "</title>");
            //网站标志
            sb.Append("<image>");
            // Channel and image text is entity-encoded, while the item fields below go raw into
            // CDATA sections.
            sb.Append("<title>" + HttpUtility.HtmlEncode(siteName) + "</title>");
            sb.Append("<link>http://" + serverName + "</link>");
            sb.Append("<url>http://" + serverName + "/ig/logo.gif</url>");
            sb.Append("</image>");

            sb.Append("<description></description>");
            //通道链接
            sb.Append("<link>" + HttpUtility.HtmlEncode(pageLink) + "</link>");
            sb.Append("<language>zh-cn</language>");
            sb.Append("<docs></docs>");
            sb.Append("<generator>" + serverName + "</generator>");
            // A ttl of 60 tells feed readers to cache the channel for 60 minutes.
            sb.Append("<ttl>60</ttl>");

            // descriptions.Length sets the item count, so titles, links, pubdates, sources and
            // authors must be at least that long.
            for (int i = 0; i < descriptions.Length; i++)
            {
                // Empty strings are replaced inside the caller's own arrays. null entries are left
                // alone and end up as empty CDATA.
                if (titles[i] == "") titles[i] = pageTitle + " - " + siteName;
                if (links[i] == "") links[i] = "http://" + serverName;
                // The 'r' format gives the RFC 1123 pattern that RSS 2.0 uses for pubDate.
                if (pubdates[i] == "") pubdates[i] = DateTime.Now.GetDateTimeFormats('r')[0].ToString();
                if (sources[i] == "") sources[i] = siteName;
                if (authors[i] == "") authors[i] = siteName;
                sb.Append("<item>");
                //标题，链接，发布时间，来源，作者，描述
                sb.Append("<title><![CDATA[" + titles[i] + "]]></title>");
                sb.Append("<link><![CDATA[" + links[i] + "]]></link>");
                sb.Append("<pubDate><![CDATA[" + pubdates[i]  + "]]></pubDate>");
                sb.Append("<source><![CDATA[" + sources[i] + "]]></source>");
                sb.Append("<author><![CDATA[" + authors[i] + "]]></author>");
                sb.Append("<description><![CDATA[" + descriptions[i] + "]]></description>");
                sb.Append("</item>");
            }
            sb.Append("</channel>");
            sb.Append("</rss>");
            return sb.ToString();
        }

        /// <summary>生成符合RSS规范的XML文件</summary>
        /// <param name="path">文件存储路径</param>
        /// <param name="siteName">网站名称</param>
        /// <param name="pageTitle">通道标题</param>
        /// <param name="pageLink">通道链接</param>
        /// <param name="titles">文章标题</param>
        /// <param name="links">文章链接</param>
        /// <param name="pubdates">发布时间</param>
        /// <param name="descriptions">文章描述</param>
        public static void BuildReallySimpleSyndication(String path
            , String siteName
            , String pageTitle
            , String pageLink
            , String[] titles
            , String[] links
            , String[] pubdates
            , String[] sources
            , String[] authors
            , String[] descriptions) 
		{
            // Builds the same feed string and writes it to path as UTF-8 through
            // FileUtil.CreateFile.
            String result = GetReallySimpleSyndication(siteName,pageTitle,pageLink,titles,links,pubdates,sources,authors,descriptions);
			FileUtil.CreateFile(result,path,Encoding.UTF8);
		}
	}
}
