/*
 * Installs the database from the command line with seven arguments. It first builds a stand-alone
 * HttpContext whose Application holds a connection string and whose Session is in-process, because
 * the web-oriented Db class needs both. It then creates the database, login, user and role, fills
 * the database from the script path, and prints each step's result in that order.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace DbLayer.VelvoDex
{
    class Program
    {
        /// <summary>
        /// Instaluje bazę: USLClinet Server Database User Pass UserAdmin PassAdmin ScriptPath
        /// </summary>
        static int Main(string[] args)
        {
            // A wrong argument count prints the usage to standard error and exits with code 2; a
            // completed run returns 0.
            if (args.Length != 7)
            {
                Console.Error.WriteLine("USLClinet Server Database User Pass UserAdmin PassAdmin ScriptPath");
                return 2;
            }
            // Db czyta typy kolumn przez połączenie sesji (DbSQL.DbTypesFill), jak w aplikacji web
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            // This connection string uses the admin credentials (args 4 and 5) against master, not
            // against the database that CreateDb creates below.
            HttpContext.Current.Application["ConnectionStr"] = DbConnection.GetConnection(args[0], "master", args[4], args[5]).ConnectionString;
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("USLClinet", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseUri, SessionStateMode.InProc, false));
            Db Db = new Db(args[0], args[1], args[2], args[3], args[4], args[5]);
            Console.WriteLine("CreateDb: " + Db.CreateDb());
            Console.WriteLine("CreateLogin: " + Db.CreateLogin());
            Console.WriteLine("CreateUser: " + Db.CreateUser());
            Console.WriteLine("CreateRole: " + Db.CreateRole());
            Console.WriteLine("FillDb: " + Db.FillDb(args[6]));
            return 0;
        }
    }
}
