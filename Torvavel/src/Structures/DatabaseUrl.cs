/*
 * Parses aliases of the form username@host:port/sid into their four parts and formats them back
 * with ToString. Once a password is supplied, it turns them into a connection string through
 * OracleDb.
 */
using System;
using System.Text.RegularExpressions;
using Torvavel.Database;

namespace Torvavel.Structures
{
    public class DatabaseUrl
    {
        public readonly string Username;
        public readonly string Host;
        public readonly int Port;
        public readonly string Sid;

        public DatabaseUrl(string username, string host, int port, string sid)
        {
            Username = username;
            Host = host;
            Port = port;
            Sid = sid;
        }

        public static DatabaseUrl Parse(string url)
        {
            // Groups are greedy and may be empty; for "app@dbhost:1521/svc" username is "app",
            // host "dbhost", port 1521 and sid "svc".
            var regex = new Regex(@"(?<username>.*)@(?<host>.*):(?<port>\d+)/(?<sid>.*)");
            var match = regex.Match(url);
            if (!match.Success) throw new FormatException("alias format error. (aliase=username@host:port/sid)");
            var host = match.Groups["host"].Value;
            // Only digits reach here, but a value too large for an int throws OverflowException.
            var port = int.Parse(match.Groups["port"].Value);
            var sid = match.Groups["sid"].Value;
            var username = match.Groups["username"].Value;
            return new DatabaseUrl(username, host, port, sid);
        }

        public string CreateConnectionString(string password)
        {
            // The password is passed through and not kept on the instance.
            return OracleDb.CreateConnectionString(Host, Port, Sid, Username, password);
        }

        public override string ToString()
        {
            return string.Format("{0}@{1}:{2}/{3}", Username, Host, Port, Sid);
        }
    }
}
