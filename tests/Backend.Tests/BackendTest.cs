using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Joins the back end as the web application does: the database installed by USLClinet on the
    /// SQL Server stand-in, HttpContext.Current with Application set as Global.asax sets it and a Session, culture pl-PL.
    /// </summary>
    public abstract class BackendTest
    {
        /// <summary>
        /// Each setting can be overridden by an environment variable of that name.
        /// </summary>
        static readonly string Address = Setting("STANDIN_ADDRESS", "127.0.0.1");
        static readonly string Port = Setting("STANDIN_PORT", "14330");
        protected static readonly string Server = Address + "," + Port;
        protected const string Database = "VelvoDexTests", User = "velvodex", Pass = "VelvoDex1";
        // SqlClient leaves each connection a one-shot timer that fires at its Connect Timeout; one firing while xunit
        // unloads the test domain makes Mono's timer thread fail and the run hang, so the timeout lies beyond the run
        protected static readonly string ConnectionStr = "Server=" + Server + ";Database=" + Database + ";UID=" + User + ";PWD=" + Pass + ";Connect Timeout=300;";
        /// <summary>
        /// Lazy, so the database is installed once per run, on first use, and shared by every test
        /// class.
        /// </summary>
        static readonly Lazy<string> Installed = new Lazy<string>(() => Install(Database));

        static BackendTest()
        {
            // System.Web reads its configuration as in an application rooted at the test's folder
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appId", "Backend.Tests");
        }

        protected static string Setting(string name, string value) => Environment.GetEnvironmentVariable(name) ?? value;

        /// <summary>Runs USLClinet as the README does and returns what it printed.</summary>
        protected static string Install(string database)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Arguments are server, database, user, password, admin user, admin password and
            // script. The run starts in the test folder so the relative paths resolve.
            var start = new ProcessStartInfo("mono", "USLClinet.exe \"" + Server + "\" " + database + " " + User + " " + Pass + " " +
                Setting("ADMIN_USER", "sa") + " " + Setting("ADMIN_PASS", "StandInAdmin1") + " DbLayer/Db.sql")
            { WorkingDirectory = dir, RedirectStandardOutput = true, UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the
                // process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        protected static string InstallOutput => Installed.Value;

        protected BackendTest()
        {
            // Every test waits for the install; its printed output is not checked here.
            Assert.NotNull(Installed.Value);
            // Parsing and formatting follow pl-PL, e.g. a comma as the decimal separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            // Each test gets a fresh context and an empty session.
            HttpContext.Current = WithSession(new HttpContext(new HttpRequest("", "http://localhost/Default.aspx", ""), new HttpResponse(TextWriter.Null)),
                new SessionStateItemCollection());
            HttpContext.Current.Application["ConnectionStr"] = ConnectionStr;
            HttpContext.Current.Application["ConnectionStrLocal"] = ConnectionStr;
            HttpContext.Current.Application["ConnectionStrPublic"] = ConnectionStr;
            // Application state outlives each context, so these entries are removed to keep one
            // test's values from reaching the next.
            foreach (string cache in new[] { "FactorsQ", "FactorskHz", "FactorsPrf" })
                HttpContext.Current.Application.Remove(cache);
        }

        protected static HttpContext WithSession(HttpContext context, SessionStateItemCollection items)
        {
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", items,
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseUri, SessionStateMode.InProc, false));
            return context;
        }

        protected static DateTime D(int year, int month, int day) => new DateTime(year, month, day);
    }
}
