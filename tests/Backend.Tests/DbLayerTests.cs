/*
 * Exercises the DbSQL helper and the Save and SQLNON members inherited from BaseIMP against a live
 * database. The first test round-trips a float property through a decimal column, by insert and by
 * a hand-written update with named parameters. The second runs two threads, each with its own
 * HttpContext and session, that insert rows at the same time and check that every Save returns the
 * id of the row that thread wrote.
 */
using System.Collections;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using DataLayer.VelvoDex.IMP;
using DbLayer.VelvoDex;
using Xunit;

namespace Backend.Tests
{
    /// <summary>A table class with a column type that DbLayer does not map.</summary>
    public class Meters : BaseIMP
    {
        public int IdMeters { get; set; }
        /// <summary>
        /// Held as float here but stored in a decimal(9,2) column, so the value passes through a
        /// type conversion on both write and read.
        /// </summary>
        public float Reading { get; set; }
    }

    public class DbLayerTests : BackendTest
    {
        [Fact]
        public void ColumnsOfUnmappedTypesAndKeysOutsideTheTableAreSent()
        {
            // The table is created by the test itself, so Meters can save and be read back.
            new DbSQL().SQLNON("CREATE TABLE Meters (IdMeters int IDENTITY(1,1) PRIMARY KEY, Reading decimal(9,2))");
            int Id = new Meters { Reading = 1.5f }.Save();
            string Query = "SELECT Reading FROM Meters WHERE IdMeters=@p1";
            // SQLRESULT binds Id as @p1 and returns the named column as text. 1.5 is exact in both
            // float and decimal, so parsing gives exactly 1.5.
            Assert.Equal(1.5, double.Parse(new DbSQL().SQLRESULT(Query, "Reading", Id.ToString())));

            // Hashtable keys are bound by name to @Reading and @Id. Reading is passed as the
            // string "2.25", which must still land as 2.25 in the decimal column.
            new Meters().SQLNON("UPDATE Meters SET Reading=@Reading WHERE IdMeters=@Id", new Hashtable { { "Reading", "2.25" }, { "Id", Id } });
            Assert.Equal(2.25, double.Parse(new DbSQL().SQLRESULT(Query, "Reading", Id.ToString())));
        }

        [Fact]
        public void InsertsOfTwoSessionsAtOnceReturnTheirOwnRowsIds()
        {
            // Shared by both threads, so it is only changed through Interlocked.
            int Wrong = 0;
            ThreadStart Insert = () =>
            {
                // Each thread gets its own request context and empty session before saving.
                HttpContext.Current = WithSession(new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null)), new SessionStateItemCollection());
                for (int i = 0; i < 100; i++)
                {
                    // Thread id plus loop index makes every name unique, so a wrong id shows up as
                    // a name mismatch.
                    string Name = "Równoległe " + Thread.CurrentThread.ManagedThreadId + "/" + i;
                    int Id = new WorkPlaces { Name = Name }.Save();
                    if (new WorkPlaces(Id).Name != Name) Interlocked.Increment(ref Wrong);
                }
            };
            var Threads = new[] { new Thread(Insert), new Thread(Insert) };
            foreach (var Worker in Threads) Worker.Start();
            foreach (var Worker in Threads) Worker.Join();
            Assert.Equal(0, Wrong);
        }
    }
}
