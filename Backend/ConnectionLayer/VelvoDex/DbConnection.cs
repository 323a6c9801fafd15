/*
 * Creates a new, unopened SqlConnection, taking the local connection string from application state
 * when the request's server name is localhost and the public one otherwise.
 */
using System.Data.SqlClient;
using System.Web;

namespace ConnectionLayer.VelvoDex
{
    class DbConnection
    {
        public static SqlConnection GetConnection()
        {
			if (HttpContext.Current.Request.ServerVariables["SERVER_NAME"].ToString() == "localhost")
                return new SqlConnection(HttpContext.Current.Application["ConnectionStrLocal"].ToString());

            return new SqlConnection(HttpContext.Current.Application["ConnectionStrPublic"].ToString());
        }
    }
}
