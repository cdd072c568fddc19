// 替身 (stand-in): System.Data.OleDb.OleDbType. Mono's System.Data.OleDb is not implemented (its types throw
// NotImplementedException); this one is compiled into Site.dll, where it takes the place of the framework
// type (warning CS0436). Only the members the site names, with the values OLE DB gives them (DBTYPE_*).
namespace System.Data.OleDb
{
    public enum OleDbType
    {
        SmallInt = 2,
        Integer = 3,
        Single = 4,
        Double = 5,
        Date = 7,
        Boolean = 11,
        Decimal = 14,
        TinyInt = 16,
        BigInt = 20,
        PropVariant = 138,
        VarChar = 200
    }
}
