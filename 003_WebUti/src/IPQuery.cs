/*
 * Finds a region text for an IPv4 address by binary search over the index of a binary data file.
 * Initialized opens the file and reads the index's start and end offsets from the header.
 * GetRegionFromIPAddress then narrows a range of 7-byte entries, read by IndexInfoAtPosition, and
 * decodes the matching record's two strings with ReadAddressInfoAtOffset. That decoder follows
 * one-byte tags that redirect to other offsets. All readers share m_FileStream's position, so each
 * relies on the seek made before it.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WebUti
{

    /// <summary>
    /// One index entry: its start address, the end address read from the record it points to, and
    /// that record's offset.
    /// </summary>
    public class IPAddressIndexInfo
    {
        public uint IpSet;
        public uint IpEnd;
        public uint Offset;
        public IPAddressIndexInfo()
        {
            IpSet = 0;
            IpEnd = 0;
            Offset = 0;
        }
    }

    /// <summary>
    /// Disposable so that a using block closes the data file even if a lookup is not run.
    /// </summary>
    public class IPQuery : IDisposable
    {
        private string m_IPAddress;
        private string m_QQWryDotDatPath;
        private FileStream m_FileStream = null;

        private uint m_Index_Set;
        private uint m_Index_End;
        private uint m_Index_Count;
        private uint m_Search_Index_Set;
        private uint m_Search_Index_End;
        private IPAddressIndexInfo m_Search_Set;
        private IPAddressIndexInfo m_Search_Mid;
        private IPAddressIndexInfo m_Search_End;


        public FileStream FileStreamObject
        {
            get { return m_FileStream; }
            set { m_FileStream = value; }
        }

        #region 应用程序上下文
        /// <summary>获取当前的 System.Web.HttpContext 对象。</summary>
        /// <returns>传进方法的 System.Web.HttpContext 创建的对象。</returns>
        public static HttpContext Context
        {
            get
            {
                return HttpContext.Current;
            }
        }
        #endregion AppContext

        /// <summary>
        /// The parameterless constructor leaves path and address empty, so Initialized uses the
        /// default file and the visitor's address. All whitespace and a fixed list of words are
        /// stripped from the result.
        /// </summary>
        public static string GetIPRegionAddress()
        {
            string RegionAddress;
            using (IPQuery ipq = new IPQuery())
            {
                RegionAddress = ipq.GetRegionFromIPAddress();
                if (RegionAddress != "")
                {
                    RegionAddress = Regex.Replace(RegionAddress, @"\s+|CZ88\.NET|网通|电信|网吧", "", RegexOptions.IgnoreCase);
                }
            }
            return RegionAddress.Trim();
        }

        /// <summary>
        /// 访问者的 IP 地址：经过代理时取转发列表中的第一个 (客户端) 地址，代理未给出时取连接的地址
        /// </summary>
        public static string ClientIPAddress()
        {
            string forwardedFor = Context.Request.ServerVariables["HTTP_X_Forwarded_For"];
            return Context.Request.ServerVariables["HTTP_VIA"] != null && !string.IsNullOrEmpty(forwardedFor) ? forwardedFor.Split(',')[0].Trim() : Context.Request.UserHostAddress;
        }

        public IPQuery()
        {
        }

        public IPQuery(string ipAddress)
        {
            m_IPAddress = ipAddress;
        }
        public IPQuery(string qqWryDotDatPath, string ipAddress)
        {
            m_QQWryDotDatPath = qqWryDotDatPath;
            m_IPAddress = ipAddress;
        }

        /// <summary>
        /// Fills the default path and address, opens the file, and reads the header. The first two
        /// 4-byte values give the offsets of the first and last index entries.
        /// </summary>
        private void Initialized()
        {
            if (string.IsNullOrEmpty(m_QQWryDotDatPath))
            {
                m_QQWryDotDatPath = Context.Server.MapPath("/App_Data/QQWry.Dat");
            }
            if (string.IsNullOrEmpty(m_IPAddress))
            {
                m_IPAddress = ClientIPAddress();
            }
            m_FileStream = new FileStream(m_QQWryDotDatPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_FileStream.Seek(0, SeekOrigin.Begin);
            m_Index_Set = GetUInt32();
            m_Index_End = GetUInt32();
            // Entries are 7 bytes and the end offset points at the last one, hence +1; offsets 100
            // and 121 give 4 entries.
            m_Index_Count = (m_Index_End - m_Index_Set) / 7 + 1;
        }

        /// <summary>
        /// Reopens the file on every call and closes it in finally, so the same instance can look
        /// up again.
        /// </summary>
        public string GetRegionFromIPAddress()
        {
            Initialized();
            m_Search_Index_Set = 0;
            // Both bounds are inclusive entry numbers.
            m_Search_Index_End = m_Index_Count - 1;

            uint iIPs = IPToUInt32(m_IPAddress);

            string location;
            try
            {
                // Each round tests both bounds and the midpoint, then moves one bound onto the
                // midpoint rather than past it; a hit at a bound ends the loop on a later round.
                while (true)
                {
                    m_Search_Set = IndexInfoAtPosition(m_Search_Index_Set);
                    m_Search_End = IndexInfoAtPosition(m_Search_Index_End);

                    if (iIPs >= m_Search_Set.IpSet && iIPs <= m_Search_Set.IpEnd) //找到记录
                    {
                        location = ReadAddressInfoAtOffset(m_Search_Set.Offset);
                        break;
                    }
                    if (iIPs >= m_Search_End.IpSet && iIPs <= m_Search_End.IpEnd) //找到记录
                    {
                        location = ReadAddressInfoAtOffset(m_Search_End.Offset);
                        break;
                    }
                    //未找到
                    m_Search_Mid = IndexInfoAtPosition((m_Search_Index_End + m_Search_Index_Set) / 2);
                    if (iIPs >= m_Search_Mid.IpSet && iIPs <= m_Search_Mid.IpEnd) //找到记录
                    {
                        location = ReadAddressInfoAtOffset(m_Search_Mid.Offset);
                        break;
                    }
                    //继续搜索
                    if (iIPs < m_Search_Mid.IpSet)
                        m_Search_Index_End = (m_Search_Index_End + m_Search_Index_Set) / 2; //搜索前半部分
                    else
                        m_Search_Index_Set = (m_Search_Index_End + m_Search_Index_Set) / 2; //搜索后半部分
                }
            }
            finally
            {
                 // Runs even when a read throws, so the file handle is released.
                 m_FileStream.Close();
                 m_FileStream.Dispose();
            }
            return location;
        }


        /// <summary>
        /// A record starts with its 4-byte end address, which is skipped. The result joins the
        /// first string and the area string with a space.
        /// </summary>
        private string ReadAddressInfoAtOffset(uint Offset)
        {
            string ipStr = "";
            string ipLocation = "";

            uint uTmpPos = 0;
            byte bTag = 0;
            m_FileStream.Seek(Offset + 4, SeekOrigin.Begin);    //越过该IP范围
            bTag = GetTag();

            // Tag 0x01 jumps to a 3-byte offset and reads a second tag there. With 0x02, the area
            // follows the pointer, and the first string is read at the saved offset afterward.
            if (bTag == 0x01) //完全重定位模式
            {
                m_FileStream.Seek(GetOffset(), SeekOrigin.Begin);  //从新跳转到上面指定的IP地址段中的某个地址
                bTag = GetTag();  //取关键标志  仅当在范围地址段不够的情况下，可以去IP段信息另存位置（0x02）而如果够的话应该是（02）
                if (bTag == 0x02)	//02模式
                {
                    uTmpPos = GetOffset(); //文件中绝对位置上保存的对应IP信息
                    ipLocation = ReadArea();  //读取国家
                    m_FileStream.Seek(uTmpPos, SeekOrigin.Begin);  //到绝对地址上去取
                    ipStr = ReadString();  //读国家的地区名缩写
                }
                else
                {
                    m_FileStream.Seek(-1, SeekOrigin.Current); //读取到了 1个字节的 偏移偏移取地址，因此要后移																   
                    ipStr = ReadString();
                    ipLocation = ReadArea();
                }
            }
            else if (bTag == 2)
            {
                uTmpPos = GetOffset();
                ipLocation = ReadArea();
                m_FileStream.Seek(uTmpPos, SeekOrigin.Begin);
                ipStr = ReadString();
            }
            else
            {
                // Any other byte is the first character of the string, so the position steps back
                // onto it.
                m_FileStream.Seek(-1, SeekOrigin.Current);
                ipStr = ReadString();
                ipLocation = ReadArea();
            }

            string location = ipStr + " " + ipLocation;

            return location;
        }

        /// <summary>
        /// Reads three bytes as a little-endian offset with a zero high byte; bytes 10 20 00 (hex)
        /// give 0x2010.
        /// </summary>
        private uint GetOffset()
        {
            byte[] bOff = new byte[4];
            bOff[0] = (byte)m_FileStream.ReadByte();
            bOff[1] = (byte)m_FileStream.ReadByte();
            bOff[2] = (byte)m_FileStream.ReadByte();
            bOff[3] = 0;
            return (BitConverter.ToUInt32(bOff, 0));
        }

        /// <summary>
        /// Tag 0x01 or 0x02 means the area string lies at the following 3-byte offset. Otherwise
        /// the byte just read begins the string.
        /// </summary>
        private string ReadArea()
        {
            byte Tag = GetTag();
            if (Tag == 0x01 || Tag == 0x02)
            {
                long Offset = GetOffset();
                m_FileStream.Seek(Offset, SeekOrigin.Begin);
                return ReadString();
            }
            else
            {
                m_FileStream.Seek(-1, SeekOrigin.Current);
                return ReadString();
            }

        }
        /// <summary>
        /// Reads bytes up to a zero byte into a 256-byte buffer, decodes them with
        /// Encoding.Default, and trims the trailing zero characters.
        /// </summary>
        private string ReadString()
        {
            uint i = 0;
            byte[] info = new byte[256];
            info[i] = (byte)m_FileStream.ReadByte();

            while (info[i] != 0) //一直取至00停止
            {
                i++;
                info[i] = (byte)m_FileStream.ReadByte();
            }

            string location = Encoding.Default.GetString(info);
            return location.TrimEnd(new char[] { '\0' });
        }

        private byte GetTag() //返回一个字节  就是说每个表示国家信息字段的开头的那个字节的值
        {
            return ((byte)m_FileStream.ReadByte());
        }

        /// <summary>
        /// Entry n starts at m_Index_Set + 7n, so entry 3 is 21 bytes in. The end address is taken
        /// from the first 4 bytes of the record the entry points to.
        /// </summary>
        private IPAddressIndexInfo IndexInfoAtPosition(UInt32 Index_Pos)
        {
            IPAddressIndexInfo Index_Info = new IPAddressIndexInfo();
            m_FileStream.Seek(m_Index_Set + 7 * Index_Pos, SeekOrigin.Begin);
            Index_Info.IpSet = GetUInt32();
            Index_Info.Offset = GetOffset();
            m_FileStream.Seek(Index_Info.Offset, SeekOrigin.Begin);
            Index_Info.IpEnd = GetUInt32();

            return Index_Info;
        }

        private uint IPToUInt32(String IpValue)
        {
            String[] vClientIP = IpValue.Split('.');
            int vInt = vClientIP.GetUpperBound(0);
            // "10.1" is padded to 10.1.0.0. A part that is not numeric stays 0, and only the low 8
            // bits of a part are kept, so 256 becomes 0.
            if (vInt != 3)
            {
                Array.Resize(ref vClientIP, 4); // 保留已有的各段 (多于四段时取前四段)，不足四段的补 0
                for (int i = 1; i <= (3 - vInt); i++)
                    vClientIP[vInt + i] = "0";
            }
            byte[] vByteArray = new byte[4];
            for (int i = 0; i <= 3; i++)
            {
                if (IsNumeric(vClientIP[i]))
                    vByteArray[3 - i] = (byte)(Convert.ToInt32(vClientIP[i]) & 0xff);
            }
            return (BitConverter.ToUInt32(vByteArray, 0));
        }

        private bool IsNumeric(string str)
        {
            if (str == null)
                return false;

            // Accepts an optional minus sign followed by digits.
            Regex integerPattern = new Regex("^-?\\d+$");
            if (integerPattern.IsMatch(str))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Four bytes in host byte order via BitConverter.
        /// </summary>
        private uint GetUInt32()  //取得 4个字节的 值（uint)
        {
            byte[] b = new byte[4];
            m_FileStream.Read(b, 0, 4);
            return (BitConverter.ToUInt32(b, 0));
        }

        /// <summary>
        /// Setting the field to null makes any further call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Close();
                m_FileStream.Dispose();
            }
            m_FileStream = null;
        }

    }
}
