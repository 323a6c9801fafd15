/*
 * Tests workplaces, their dated factor periods and the parameters measured within a period.
 * Periods saved for one workplace are expected to chain: each period ends the day before the next
 * one starts, and the latest has no end date. Deleting a period re-links its neighbours.
 * Parameters are looked up by workplace, period and factor key.
 */
using System;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class WorkPlacesTests : BackendTest
    {
        /// <summary>
        /// Single throws unless exactly one factor has these keys, so the test depends on seeded
        /// factor data.
        /// </summary>
        internal static int FactorId(string Keys) => Factors.GetFactors().Single(f => f.Keys == Keys).IdFactors;

        static WorkPlacesDates NewPeriod(int IdWorkPlaces, DateTime From)
        {
            var Period = new WorkPlacesDates { IdWorkPlaces = IdWorkPlaces, CheckDateFrom = From };
            Period.Save();
            return Period;
        }

        [Fact]
        public void WorkPlacesAreListedAndFilteredByNameDescriptionAndDepartment()
        {
            new WorkPlaces { Name = "Prasa", Description = "Prasa krawedziowa hydrauliczna", Department = "Tloczenie" }.Save();
            new WorkPlaces { Name = "Frezarka", Description = "Obrobka skrawaniem", Department = "Narzedziownia" }.Save();

            // Each filter is a partial match, and FullName is expected as "Name (Department)".
            Assert.Equal("Prasa (Tloczenie)", WorkPlaces.GetWorkPlaces("Pras", "", "").Single().FullName);
            Assert.Equal("Prasa", WorkPlaces.GetWorkPlaces("", "krawedziowa", "").Single().Name);
            Assert.Equal("Frezarka", WorkPlaces.GetWorkPlaces("", "", "Narzedzi").Single().Name);
            Assert.True(WorkPlaces.GetWorkPlaces().Count >= 2);
        }

        [Fact]
        public void FactorPeriodsAreChainedOnSaveAndDeleteAndFoundByDate()
        {
            var Place = new WorkPlaces { Name = "Szlifiernia", Department = "W2" };
            Place.Save();
            // Periods are saved out of date order to show that the chaining depends on dates, not
            // on insertion order.
            var First = NewPeriod(Place.IdWorkPlaces, D(2018, 1, 1));
            var Third = NewPeriod(Place.IdWorkPlaces, D(2022, 1, 1));
            var Second = NewPeriod(Place.IdWorkPlaces, D(2020, 1, 1));

            // First ends on 2019-12-31, the day before Second's 2020-01-01 start, even though
            // Second was saved last.
            Assert.Equal(D(2019, 12, 31), new WorkPlacesDates(First.IdWorkPlacesDates).CheckDateTo);
            Assert.Equal(D(2021, 12, 31), new WorkPlacesDates(Second.IdWorkPlacesDates).CheckDateTo);
            // The newest period has no end, which reads back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, new WorkPlacesDates(Third.IdWorkPlacesDates).CheckDateTo);
            Assert.Equal(Second.IdWorkPlacesDates, WorkPlacesDates.GetWorkPlacesDates(Place.IdWorkPlaces, D(2021, 6, 1), Sort.ASC, 0).Single().IdWorkPlacesDates);
            // A last argument of 1 is expected to give only the newest period, while 0 at the end
            // of the test gives all remaining periods.
            Assert.Equal(Third.IdWorkPlacesDates, WorkPlacesDates.GetWorkPlacesDates(Place.IdWorkPlaces, Sort.DESC, 1).Single().IdWorkPlacesDates);
            Assert.Equal(Second.IdWorkPlacesDates, new WorkPlaces(Place.IdWorkPlaces).GetWorkPlacesDates(D(2020, 2, 1)).IdWorkPlacesDates);

            // With Second gone, First now runs up to the day before Third starts, 2021-12-31.
            new WorkPlacesDates(Second.IdWorkPlacesDates).Delete();
            Assert.Equal(D(2021, 12, 31), new WorkPlacesDates(First.IdWorkPlacesDates).CheckDateTo);
            Assert.Equal(2, WorkPlacesDates.GetWorkPlacesDates(Place.IdWorkPlaces, Sort.ASC, 0).Count);
        }

        [Fact]
        public void ParamsAreSavedAndListedByWorkPlaceAndFactorKey()
        {
            var Place = new WorkPlaces { Name = "Lakiernia", Department = "W3" };
            Place.Save();
            var Period = NewPeriod(Place.IdWorkPlaces, D(2019, 1, 1));
            var Noise = new WorkPlacesParams { IdWorkPlacesDates = Period.IdWorkPlacesDates, IdFactors = FactorId("FIZYCZNY-HAŁAS"), LEx8h = 87.5f, UseProtect = true, Name = "Hałas" };
            Noise.Save();
            Assert.True(Noise.IdWorkPlacesParams > 0);
            // Chemical is false right after the noise row is saved, yet the reloaded noise row
            // reports true once a chemical row exists in the same period.
            Assert.False(Noise.Chemical);
            new WorkPlacesParams { IdWorkPlacesDates = Period.IdWorkPlacesDates, IdFactors = FactorId("CHEMICZNY"), Name = "Toluen" }.Save();

            var Loaded = new WorkPlacesParams(Noise.IdWorkPlacesParams);
            Assert.Equal(87.5f, Loaded.LEx8h);
            Assert.True(Loaded.UseProtect);
            // No protection was set, so the id reads back as 0.
            Assert.Equal(0, Loaded.IdProtections);
            Assert.True(Loaded.Chemical);
            Assert.Equal("Toluen", WorkPlacesParams.GetWorkPlacesParamsFromPlaces(Place.IdWorkPlaces, "CHEMICZNY").Single().Name);
            // An empty factor key lists every parameter of the workplace, both rows here.
            Assert.Equal(2, WorkPlacesParams.GetWorkPlacesParamsFromPlaces(Place.IdWorkPlaces, "").Count);
            // Going through the period, the lookup is filtered by its factor key.
            Assert.Equal("Hałas", new WorkPlacesDates(Period.IdWorkPlacesDates).GetWorkPlacesParams("FIZYCZNY-HAŁAS").Single().Name);
        }
    }
}
