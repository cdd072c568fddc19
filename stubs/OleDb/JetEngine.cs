// 替身 (stand-in): the COM class JRO.JetEngine (Microsoft Jet and Replication Objects),
// which exists only on Windows. Only the member the site calls: CompactDatabase.
namespace JRO
{
    public class JetEngine
    {
        public void CompactDatabase(string sourceConnection, string destConnection)
        {
            throw new System.NotSupportedException("CompactDatabase");
        }
    }
}
