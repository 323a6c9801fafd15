/*
 * Hands out SQL Server connections: one per web session, cached in session state under
 * "connection" and built from the application-level "ConnectionStr", or a new one from explicit
 * server, database and login values.
 */
using System.Data.SqlClient;
using System.Web;

namespace DbLayer.VelvoDex
{
    public class DbConnection
    {
        public DbConnection()
        {

        }
        public static SqlConnection GetConnection()
        {
            if (HttpContext.Current.Session["connection"] == null)
                HttpContext.Current.Session["connection"] = new SqlConnection(HttpContext.Current.Application["ConnectionStr"].ToString());
            return (SqlConnection)HttpContext.Current.Session["connection"];

           }
        public static SqlConnection GetConnection(string Server, string Database, string User, string Pass)
        {
            return new SqlConnection("Server=" + Server + ";Database="+Database+";UID="+User+";PWD="+Pass+";");
        }
        /// <summary>
        /// Closes the cached connection but leaves it in session, so GetConnection returns the same
        /// object and callers reopen it when they find it closed.
        /// </summary>
        public static void CloseConnection()
        {
            if (HttpContext.Current.Session["connection"] != null)
                if (((SqlConnection)HttpContext.Current.Session["connection"]).State == System.Data.ConnectionState.Open)
                    ((SqlConnection)HttpContext.Current.Session["connection"]).Close();
        }
    }
}
