/*
 * Builds SQL Server commands with a 180-second timeout, first renaming each bare "@" in the text
 * to @p1, @p2 and so on, in order of appearance.
 */
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace DbLayer.VelvoDex
{
    internal class DbCommand
    {
        public static SqlCommand GetCommand(string Query, SqlConnection Conn)
        {
            SqlCommand cmd = new SqlCommand(DbCommand.CreateSQL(Query), Conn);
            cmd.CommandTimeout = 180;
            return cmd;
        }

        public static string CreateSQL(string query)
        {
            int paramIndex = 1;
            Match match = null;
            // "a=@ AND b=@" becomes "a=@p1 AND b=@p2"; a named marker such as "@Name" never
            // matches and stays as written.
            while (!string.IsNullOrEmpty((match = Regex.Match(query, "(@[^a-zA-Z0-9_@])|(@$)")).Value))
            {
                query = query.Substring(0, match.Index + 1) + "p" + paramIndex++ + query.Substring(match.Index + 1);
            }
            return query;
        }
    }
}
