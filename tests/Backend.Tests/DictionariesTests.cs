/*
 * Saves and reads back the dictionary tables: protections, examinations, examination statuses and
 * factors. It also writes an error row through Err and reads its message back with a raw query.
 */
using System;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using DbLayer.VelvoDex;
using Xunit;

namespace Backend.Tests
{
    public class DictionariesTests : BackendTest
    {
        [Fact]
        public void DictionariesAreSavedAndListedAndErrorsLogged()
        {
            // Built with id 0 as a new row. Save returns the id it was given.
            var Protection = new Protections(0) { Name = "Nauszniki", Type = "Nauszne", SNR = 27.5f, H = 31, M = 24, L = 16 };
            int IdProtections = Protection.Save();
            // Date is not set here, yet it is expected to be today once saved and reloaded.
            Assert.Equal(DateTime.Today, new Protections(IdProtections).Date.Date);
            Assert.Equal(27.5f, Protections.GetProtections().Single(p => p.IdProtections == IdProtections).SNR);

            var Examination = new Examinations(0) { Name = "Audiometria tonalna" };
            int IdExaminations = Examination.Save();
            Assert.Equal("Audiometria tonalna", new Examinations(IdExaminations).Name);
            Assert.Contains(Examinations.GetExaminations(), e => e.IdExaminations == IdExaminations);

            // Exactly two statuses are expected, in this order.
            Assert.Equal(new[] { "Aktywne", "Zamknięte" }, ExaminationsStatuses.GetExaminationsStatuses().Select(s => s.Name).ToArray());
            // Looks the factor up by its key in the list, then reloads it by id to check the name.
            Assert.Equal("Hałas", new Factors(Factors.GetFactors().Single(f => f.Keys == "FIZYCZNY-HAŁAS").IdFactors).Name);

            int IdErr = new Err("Błąd zapisu").Save();
            var Row = new DbSQL().SQLDST("SELECT Message FROM Err WHERE IdErr=@p1", IdErr.ToString());
            // SQLDST returns a DataSet. The single row's Message must match the text passed to
            // Err.
            Assert.Equal("Błąd zapisu", Row.Tables[0].Rows[0]["Message"]);
        }
    }
}
