/*
 * Exercises the hearing-risk algorithms: LEx8h exposure from the work-place noise data, the age
 * term HTLA, the noise term NIPTS, PTS, FactorsPrf and Risk. It also covers Calculations, which
 * combines them per centile and frequency. ExposedEmployee sets up the database side. Each call
 * saves a new employee, a place and a noise period from 2000-01-01 with the given level,
 * protection flag, 4 h protection time and PNR 20. The remaining tests check formulas with fixed
 * inputs and expected values.
 */
using System;
using System.Collections;
using AlgorithmsLayer.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class RiskTests : BackendTest
    {
        static int ExposedEmployee(float LEx8h, bool UseProtect)
        {
            var Employee = new Employees { Name = "Henryk", SecondName = "Narażony", BirthDate = D(1975, 1, 1), Sex = Sex.Men };
            Employee.Save(false);
            var Place = new WorkPlaces { Name = "Kuźnia", Department = "K1" };
            Place.Save();
            var Period = new WorkPlacesDates { IdWorkPlaces = Place.IdWorkPlaces, CheckDateFrom = D(2000, 1, 1) };
            Period.Save();
            new WorkPlacesParams { IdWorkPlacesDates = Period.IdWorkPlacesDates, IdFactors = WorkPlacesTests.FactorId("FIZYCZNY-HAŁAS"), LEx8h = LEx8h, UseProtect = UseProtect, ProtectTime = 4, PNR = 20 }.Save();
            new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = D(2000, 1, 1) }.Save();
            return Employee.IdEmployees;
        }

        [Fact]
        public void CalculationsGiveTheRiskPerFrequencyFromTheExposure()
        {
            // Exposure of 95 dB with no protection, starting in 2000.
            int IdEmployees = ExposedEmployee(95, false);
            var kHz = new ArrayList { 1, 2, 3, 4, 6 };
            var Result = new Calculations(new ArrayList { 0.1f, 0.5f, 0.9f }, kHz, IdEmployees, DateTime.MinValue, D(2020, 1, 1), D(2010, 1, 1),
                Sex.Men, 45, 20, false, false, false);

            Assert.Equal(95f, Result.LEx8h.LEx8hValue, 3);
            Assert.Equal(20f, Result.LEx8h.T, 1);
            Assert.Equal(10f, Result.LEx8hPrevious.T, 1);
            Assert.Equal(5, Result.RiskCollection.Count);
            // Same 4 kHz median value as NIPTS(95, 20, …) in NiptsFollowsWorkTimeAndCentyl.
            Assert.Equal(23.01f, Result.CentylsCollection[0.5f].NIPTSCollection[4].NIPTSValue, 2);
            Assert.InRange(Result.ProbabilityCollection[4].RiskValue, 1, 100);
            // At 95 dB the 4 kHz probability is expected to be above the 1 kHz one.
            Assert.True(Result.ProbabilityCollection[4].RiskValue > Result.ProbabilityCollection[1].RiskValue);
            // The risk at a frequency equals the exposure probability minus a Risk built from the
            // HTLA values alone at the 0.9, 0.5 and 0.1 centiles, with 35.
            Assert.Equal(Result.ProbabilityCollection[4].RiskValue - new Risk(
                Result.CentylsCollection[0.9f].HTLACollection[4].HTLAValue, Result.CentylsCollection[0.5f].HTLACollection[4].HTLAValue,
                Result.CentylsCollection[0.1f].HTLACollection[4].HTLAValue, 35).RiskValue, Result.RiskCollection[4].RiskValue);
        }

        [Fact]
        public void LEx8hIsObjectifiedForHearingProtectionOnly()
        {
            var Protected = new LEx8h(ExposedEmployee(95, true), DateTime.MinValue, D(2020, 1, 1), false);
            // 0.505 is what you get from half of an 8 h shift unprotected plus half reduced by 20
            // dB: 0.5 + 0.5 × 0.01.
            Assert.Equal(95 + 10 * Math.Log10(0.505), Protected.LEx8hValue, 2);
            // With the last flag set, the protection is ignored and 95 is returned.
            Assert.Equal(95f, new LEx8h(ExposedEmployee(95, true), DateTime.MinValue, D(2020, 1, 1), true).LEx8hValue, 3);
            Assert.Equal(95f, new LEx8h(ExposedEmployee(95, false), DateTime.MinValue, D(2020, 1, 1), false).LEx8hValue, 3);
            // The 1990–1999 window lies before the assignment, so the level is 0.
            Assert.Equal(0f, new LEx8h(ExposedEmployee(95, false), D(1990, 1, 1), D(1999, 1, 1), false).LEx8hValue);

            int IdEmployees = ExposedEmployee(95, false);
            var Later = new WorkPlacesDates { IdWorkPlaces = new Employees(IdEmployees).GetEmployeesWorkPlaces(D(2001, 1, 1)).IdWorkPlaces, CheckDateFrom = D(2010, 4, 1) };
            Later.Save();
            new WorkPlacesParams { IdWorkPlacesDates = Later.IdWorkPlacesDates, IdFactors = WorkPlacesTests.FactorId("FIZYCZNY-HAŁAS"), LEx8h = 85 }.Save();
            // A newer period from 2010-04-01 at 85 dB covers the window starting 2010-06-01, so 85
            // is used.
            Assert.Equal(85f, new LEx8h(IdEmployees, D(2010, 6, 1), D(2020, 1, 1), true).LEx8hValue, 3);
        }

        [Fact]
        public void FactorsPrfFindTakesTheNearest()
        {
            // 0.004 is nearest the entry with xf 0 and prf 0.5.
            Assert.Equal(0f, FactorsPrf.Find(0.004f).xf, 3);
            Assert.Equal(0.5f, FactorsPrf.Find(0.004f).prf, 3);
            Assert.Equal(1.28f, FactorsPrf.Find(1.2849f).xf, 3);
            // For -9 the nearest entry is xf -3.5.
            Assert.Equal(-3.5f, FactorsPrf.Find(-9f).xf, 3);
            // Risk(30, 20, 10, 35) comes out as 3.
            Assert.Equal(3, new Risk(30, 20, 10, 35).RiskValue);
        }

        [Fact]
        public void HtlaIsZeroUpToEighteenAndSpreadsAroundTheMedian()
        {
            var f = FactorskHz.Find(4);
            // Ages 18 and under give 0 for any centile and sex.
            Assert.Equal(0f, new HTLA(0.9f, f, Sex.Men, 18).HTLAValue);
            Assert.Equal(0f, new HTLA(0.1f, f, Sex.Woman, 17).HTLAValue);
            Assert.Equal(16.384f, new HTLA(0.5f, f, Sex.Men, 50).HTLAValue, 3);
            // At 50, the 0.9 centile lies above the 16.384 median and the 0.1 centile below it.
            Assert.Equal(36.42f, new HTLA(0.9f, f, Sex.Men, 50).HTLAValue, 2);
            Assert.Equal(0.3555f, new HTLA(0.1f, f, Sex.Men, 50).HTLAValue, 3);
            Assert.Equal(9.216f, new HTLA(0.5f, f, Sex.Woman, 50).HTLAValue, 3);
        }

        [Fact]
        public void NiptsFollowsWorkTimeAndCentyl()
        {
            var f = FactorskHz.Find(4);
            Assert.Equal(23.01f, new NIPTS(95, 20, f, 0.5f).NIPTSValue, 2);
            Assert.Equal(14.94f, new NIPTS(95, 5, f, 0.5f).NIPTSValue, 2);
            Assert.Equal(20.31f, new NIPTS(95, 5, f, 0.9f).NIPTSValue, 2);
            Assert.Equal(31.58f, new NIPTS(95, 20, f, 0.9f).NIPTSValue, 2);
            Assert.Equal(16.14f, new NIPTS(95, 20, f, 0.1f).NIPTSValue, 2);
            // 70 dB gives no noise term at all, and neither do 0 years.
            Assert.Equal(0f, new NIPTS(70, 20, f, 0.9f).NIPTSValue);
            Assert.Equal(0f, new NIPTS(95, 0, f, 0.9f).NIPTSValue);
        }

        [Fact]
        public void PtsAddsTheChemicalSmokingAndPressureTermsWithinTheBounds()
        {
            // Factors set by hand so each PTS term can be checked on its own.
            var f = new FactorskHz { kHz = 4, LimMin = 0, LimMax = 1000, qMin = 0, qMax = 100, ChemicalConst = 2, SmokingA = 0.01f, UpperPressureB = 0.1f };
            // With the first flag set, the result equals the all-false value, 28.333.
            Assert.Equal(28.333f, new PTS(10, 20, 90, 10, f, 0.9f, true, true, true, true).PTSValue, 3);
            Assert.Equal(28.333f, new PTS(10, 20, 90, 10, f, 0.9f, false, false, false, false).PTSValue, 3);
            // The other three flags add 20 under these limits.
            Assert.Equal(48.333f, new PTS(10, 20, 90, 10, f, 0.9f, false, true, true, true).PTSValue, 3);
            f.LimMax = 500;
            f.qMin = 20;
            // After LimMax falls to 500 and qMin rises to 20, the last two flags add 5 and 8.
            Assert.Equal(28.333f + 5 + 8, new PTS(10, 20, 90, 10, f, 0.9f, false, false, true, true).PTSValue, 3);
        }
    }
}
