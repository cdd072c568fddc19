// 替身 (stand-in): System.Data.OleDb.OleDbParameter and OleDbParameterCollection (Mono's OleDb is not
// implemented). Compiled into Site.dll, where they take the place of the framework types (warning CS0436).
// Only the members the site calls. As in OLE DB, names play no part in binding: the parameters fill the
// placeholders of the command in the order they were added.
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public sealed class OleDbParameter
    {
        internal OleDbParameter(OleDbType oleDbType)
        {
            OleDbType = oleDbType;
        }

        public object Value { get; set; }

        internal OleDbType OleDbType { get; private set; }
    }

    public sealed class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> m_List = new List<OleDbParameter>();

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            OleDbParameter p = new OleDbParameter(oleDbType);
            m_List.Add(p);
            return p;
        }

        public OleDbParameter this[int index]
        {
            get { return m_List[index]; }
        }

        internal int Count
        {
            get { return m_List.Count; }
        }
    }
}
