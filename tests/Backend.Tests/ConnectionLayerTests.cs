/*
 * Tests the older record layer through a caller-defined table class. Machines maps its properties
 * onto a Machines table and hands insert, update, delete, dictionary lookup and filtered search to
 * DbObject. The single test runs it through inserts, round-trips, filter text, dictionary reuse
 * and two threads inserting at once.
 */
using System.Data;
using System.Linq;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Backend.Tests
{
    /// <summary>A caller's own table class on the older record layer.</summary>
    public class Machines : ConnectionLayer.VelvoDex.DbObject
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// From the filter strings asserted below, -1 here and in Weight, an empty Name and a zero
        /// Id are left out of GetPropertyValueStr, so a fresh Machines matches every row.
        /// </summary>
        public int Amount { get; set; } = -1;
        public float Weight { get; set; } = -1;
        public string DbTable { get { return "Machines"; } }

        public Machines() { }
        public Machines(DataRow Row) { FillObject(Row); }

        public int Insert() { return DbInsert(); }
        public void Update() { DbUpdate(); }
        public void Delete() { DBDelete(); }
        public int Dictionary(string Name) { return GetDictionary(new Machines(), Name); }
        public DataSet Find()
        {
            // An empty filter drops the WHERE clause. ORDER BY Id keeps the row order that the
            // assertions compare against.
            string Where = GetPropertyValueStr();
            return SQLDST("SELECT * FROM Machines" + (Where != "" ? " WHERE " + Where : "") + " ORDER BY Id");
        }
    }

    public class ConnectionLayerTests : BackendTest
    {
        [Fact]
        public void CallersTableClassInsertsUpdatesDeletesFillsAndFilters()
        {
            new DbLayer.VelvoDex.DbSQL().SQLNON("CREATE TABLE Machines (Id int IDENTITY(1,1) PRIMARY KEY, Name varchar(100), Amount int, Weight float)");
            // Replaces the session-bearing context set by the base constructor with a bare
            // SimpleWorkerRequest context, so the layer runs without a session.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Default.aspx", "", TextWriter.Null));

            int Press = new Machines { Name = "Prasa", Amount = 2 }.Insert();
            int Lathe = new Machines { Name = "Tokarka", Amount = 5 }.Insert();
            Assert.Equal(Press + 1, Lathe);

            var Loaded = new Machines(new Machines { Id = Lathe }.Find().Tables[0].Rows[0]);
            Assert.Equal("Tokarka", Loaded.Name);
            Loaded.Amount = 7;
            Loaded.Update();
            // Name filters use LIKE '%…%', so "okar" finds "Tokarka"; the next line shows that a
            // quote inside the value is doubled.
            Assert.Equal(7, new Machines(new Machines { Name = "okar" }.Find().Tables[0].Rows[0]).Amount);
            Assert.Equal("Machines.Name LIKE '%o''k%' AND Machines.Amount=3 ", new Machines { Name = "o'k", Amount = 3 }.GetPropertyValueStr());

            // Dictionary returns the Id of an existing name, inserts an unknown name as the next
            // row, and returns that same Id on a repeat call.
            Assert.Equal(Press, new Machines().Dictionary("Prasa"));
            int Drill = new Machines().Dictionary("Wiertarka");
            Assert.Equal(Lathe + 1, Drill);
            Assert.Equal(Drill, new Machines().Dictionary("Wiertarka"));

            int Scale = new Machines { Name = "Waga", Weight = 2.5f }.Insert();
            // Under the pl-PL culture set by the base class, 2.5 would print as 2,5, but the
            // filter writes it with a dot.
            Assert.Equal("Machines.Weight=2.5 ", new Machines { Weight = 2.5f }.GetPropertyValueStr());
            Assert.Equal(Scale, (int)new Machines { Weight = 2.5f }.Find().Tables[0].Rows[0]["Id"]);
            new Machines { Id = Scale }.Delete();

            new Machines { Id = Press }.Delete();
            Assert.Equal(new[] { Lathe, Drill }, new Machines().Find().Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["Id"]).ToArray());

            int Wrong = 0;
            // Each of the two workers inserts 100 rows and reads each one back by its Id. Any of
            // the 200 rows returning another thread's name is counted in Wrong.
            ThreadStart Insert = () =>
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Default.aspx", "", TextWriter.Null));
                for (int i = 0; i < 100; i++)
                {
                    string Name = "Równoległa " + Thread.CurrentThread.ManagedThreadId + "/" + i;
                    int Id = new Machines { Name = Name }.Insert();
                    if (new Machines { Id = Id }.Find().Tables[0].Rows[0]["Name"].ToString() != Name) Interlocked.Increment(ref Wrong);
                }
            };
            var Threads = new[] { new Thread(Insert), new Thread(Insert) };
            foreach (var Worker in Threads) Worker.Start();
            foreach (var Worker in Threads) Worker.Join();
            Assert.Equal(0, Wrong);
        }
    }
}
