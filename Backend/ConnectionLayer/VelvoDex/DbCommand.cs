/*
 * Builds SqlCommand objects with a 180-second timeout after numbering each bare @ placeholder as
 * @p1, @p2 and so on.
 */
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace ConnectionLayer.VelvoDex
{
    class DbCommand
    {
        public static SqlCommand GetCommand(string Query, SqlConnection Conn)
        {
            SqlCommand Cmd = new SqlCommand(CreateSQL(Query), Conn);
            Cmd.CommandTimeout = 180;
            return Cmd;
        }

        public static string CreateSQL(string query)
        {
            int i = 1;

            Match m = null;

            // An @ before a letter, digit, _ or @ is kept: "a=@ AND b=@Id" becomes "a=@p1 AND
            // b=@Id".
            while (!string.IsNullOrEmpty((m = Regex.Match(query, @"(@[^a-zA-Z0-9_@])|(@$)")).Value))
            {
                query = query.Substring(0, m.Index + 1) + "p" + i++ + query.Substring(m.Index + 1);
            }

            return query;
        }
    }
}
