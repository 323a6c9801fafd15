using System.Data;
using System.Linq;
using System.IO;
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
        public int Amount { get; set; } = -1;
        public string DbTable { get { return "Machines"; } }

        public Machines() { }
        public Machines(DataRow Row) { FillObject(Row); }

        public int Insert() { return DbInsert(); }
        public void Update() { DbUpdate(); }
        public void Delete() { DBDelete(); }
        public int Dictionary(string Name) { return GetDictionary(new Machines(), Name); }
        public DataSet Find()
        {
            string Where = GetPropertyValueStr();
            return SQLDST("SELECT * FROM Machines" + (Where != "" ? " WHERE " + Where : "") + " ORDER BY Id");
        }
    }

    public class ConnectionLayerTests : BackendTest
    {
        [Fact]
        public void CallersTableClassInsertsUpdatesDeletesFillsAndFilters()
        {
            new DbLayer.VelvoDex.DbSQL().SQLNON("CREATE TABLE Machines (Id int IDENTITY(1,1) PRIMARY KEY, Name varchar(100), Amount int)");
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Default.aspx", "", TextWriter.Null));

            int Press = new Machines { Name = "Prasa", Amount = 2 }.Insert();
            int Lathe = new Machines { Name = "Tokarka", Amount = 5 }.Insert();
            Assert.Equal(Press + 1, Lathe);

            var Loaded = new Machines(new Machines { Id = Lathe }.Find().Tables[0].Rows[0]);
            Assert.Equal("Tokarka", Loaded.Name);
            Loaded.Amount = 7;
            Loaded.Update();
            Assert.Equal(7, new Machines(new Machines { Name = "okar" }.Find().Tables[0].Rows[0]).Amount);
            Assert.Equal("Machines.Name LIKE '%o''k%' AND Machines.Amount=3 ", new Machines { Name = "o'k", Amount = 3 }.GetPropertyValueStr());

            Assert.Equal(Press, new Machines().Dictionary("Prasa"));
            int Drill = new Machines().Dictionary("Wiertarka");
            Assert.Equal(Lathe + 1, Drill);
            Assert.Equal(Drill, new Machines().Dictionary("Wiertarka"));

            new Machines { Id = Press }.Delete();
            Assert.Equal(new[] { Lathe, Drill }, new Machines().Find().Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["Id"]).ToArray());
        }
    }
}
