/*
 * Declares interop types for the Windows shell file-information call: a struct the call fills in,
 * the file attribute bits it can report, and the SHGFI request flags that choose what it returns.
 * The flags are bit values meant to be combined with bitwise OR and passed together in one
 * argument. The struct's fixed-size string fields let the marshaller copy it directly to and from
 * native memory.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.Runtime.InteropServices;


namespace WebUti
{
    /// <summary>
    /// Field order and types mirror the native record, so reordering or retyping any field breaks
    /// marshalling.
    /// </summary>
    public struct FileInformation
    {
        public IntPtr hIcon;
        public int iIcon;
        public int dwAttributes;
        /// <summary>
        /// ByValTStr makes this field occupy a fixed 260-character buffer inline in the struct
        /// instead of holding a pointer; the type name below works the same way with 80 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// Each member is a single bit, so one attributes value can carry several at once; for example,
    /// 0x21 is archive plus read-only.
    /// </summary>
    public enum FileAttributeFlags : int
    {
        FILE_ATTRIBUTE_READONLY = 0x00000001,     //只读文件
        FILE_ATTRIBUTE_HIDDEN = 0x00000002,        //隐藏文件
        FILE_ATTRIBUTE_SYSTEM = 0x00000004,        //系统文件
        FILE_ATTRIBUTE_DIRECTORY = 0x00000010,    //文件夹
        FILE_ATTRIBUTE_ARCHIVE = 0x00000020,      //存档文件
        FILE_ATTRIBUTE_DEVICE = 0x00000040,
        FILE_ATTRIBUTE_NORMAL = 0x00000080,
        FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
        FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200,
        FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400,
        FILE_ATTRIBUTE_COMPRESSED = 0x00000800,    //使用压缩算法进行压缩
        FILE_ATTRIBUTE_OFFLINE = 0x00001000,        //存储在后台存储器的数据. 系统不应将文件数据自动带到本地存储器.
        FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000,
        FILE_ATTRIBUTE_ENCRYPTED = 0x00004000        //使用加密系统加密文件/目录
    }

    public enum GetFileInfoFlags : int
    {
        SHGFI_ICON = 0x000000100,     // get icon
        SHGFI_DISPLAYNAME = 0x000000200,     // get display name
        SHGFI_TYPENAME = 0x000000400,     // get type name
        SHGFI_ATTRIBUTES = 0x000000800,     // get attributes

        SHGFI_ICONLOCATION = 0x000001000,     // get icon location
        SHGFI_EXETYPE = 0x000002000,     // return exe type
        SHGFI_SYSICONINDEX = 0x000004000,     // get system icon index
        SHGFI_LINKOVERLAY = 0x000008000,     // put a link overlay on icon
        SHGFI_SELECTED = 0x000010000,     // show icon in selected state
        SHGFI_ATTR_SPECIFIED = 0x000020000,     // get only specified attributes

        /// <summary>
        /// Large icon is zero, so it is what you get when no size flag is ORed in, and it cannot be
        /// detected with a bitwise AND.
        /// </summary>
        SHGFI_LARGEICON = 0x000000000,     // get large icon
        SHGFI_SMALLICON = 0x000000001,     // get small icon
        SHGFI_OPENICON = 0x000000002,     // get open icon
        SHGFI_SHELLICONSIZE = 0x000000004,     // get shell size icon

        SHGFI_PIDL = 0x000000008,     // pszPath is a pidl
        /// <summary>
        /// With this flag the call works from the attributes passed in rather than reading the file
        /// itself, so the path need not exist.
        /// </summary>
        SHGFI_USEFILEATTRIBUTES = 0x000000010,     // use passed dwFileAttribute

        SHGFI_ADDOVERLAYS       = 0x000000020,     // apply the appropriate overlays
        SHGFI_OVERLAYINDEX      = 0x000000040,     // Get the index of the overlay
    }

}
