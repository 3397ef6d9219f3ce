/*
 * Builds Oracle connection strings for a TCP address and a SID; it only formats text and opens no
 * connection.
 */
namespace Torvavel.Database
{
    public static class OracleDb
    {
        public static string CreateConnectionString(string host, int port, string sid, string username, string password)
        {
            return string.Format("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SID={2})));User Id={3};Password={4};",
                host, port, sid, username, password);
        }
    }
}
