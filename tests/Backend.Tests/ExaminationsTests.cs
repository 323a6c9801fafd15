/*
 * Covers EmployeesExaminations together with the records hung on an examination: its audiogram,
 * the base audiogram periods, the Chemical flag and the certificates. Examine saves an active
 * examination with an audiogram attached; R4kHz is always 5 above L4kHz and LAverage is fixed at
 * 12.5. The first test follows one employee through two examinations, a change of base audiogram
 * and the deletion of the later examination. It also checks what the "last" lookups return each
 * time. Each test builds its own employee through NewEmployee.
 */
using System;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class ExaminationsTests : BackendTest
    {
        static Employees NewEmployee()
        {
            var Employee = new Employees { Name = "Edward", SecondName = "Badany", BirthDate = D(1965, 4, 1), Sex = Sex.Men };
            Employee.Save(false);
            return Employee;
        }

        static EmployeesExaminations Examine(int IdEmployees, DateTime Date, int L4kHz)
        {
            var Examination = new EmployeesExaminations { IdEmployees = IdEmployees, ExaminationDate = Date, IdExaminationsStatuses = (int)ExaminationsStatusesKeys.ACTIVE, Smoking = true };
            // The audiogram is saved by the examination's Save and takes its date from the
            // examination.
            Examination.Audiograms = new Audiograms { L4kHz = L4kHz, R4kHz = L4kHz + 5, LAverage = 12.5f };
            Examination.Save();
            return Examination;
        }

        [Fact]
        public void ExaminationIsSavedWithItsAudiogramAndBaseAndDeleted()
        {
            var Employee = NewEmployee();
            var First = Examine(Employee.IdEmployees, D(2019, 5, 1), 20);
            var Second = Examine(Employee.IdEmployees, D(2021, 5, 1), 35);

            var Last = EmployeesExaminations.LastEmployeesExaminations(Employee.IdEmployees);
            // "Last" means the latest examination date, not the latest saved.
            Assert.Equal(Second.IdEmployeesExaminations, Last.IdEmployeesExaminations);
            Assert.True(Last.Smoking);
            // ExaminationDatePrevious is the date of the examination before the last one.
            Assert.Equal(D(2019, 5, 1), Last.ExaminationDatePrevious);
            // The text form is day-month-year with dashes.
            Assert.Equal("01-05-2021", Last.ExaminationDateStr);
            // Audiograms are found by examination id, not by audiogram id.
            var Audiogram = Audiograms.GetItem(Second.IdEmployeesExaminations);
            Assert.Equal(35, Audiogram.L4kHz);
            Assert.Equal(12.5f, Audiogram.LAverage);
            Assert.Equal(D(2021, 5, 1), Audiogram.Date);
            int IdFirstAudiogram = Audiograms.GetItem(First.IdEmployeesExaminations).IdAudiograms;
            Assert.Equal(D(2019, 5, 1), new Audiograms(IdFirstAudiogram).LastAudiogramsDateFrom);
            // With no base saved by hand, the first audiogram serves as the base for a date after
            // both examinations.
            Assert.Equal(IdFirstAudiogram, AudiogramsBase.GetAudiogramsBase(Employee.IdEmployees, D(2022, 1, 1)).IdAudiograms);

            // Makes the second audiogram the base from 2021-06-01.
            new AudiogramsBase(D(2021, 6, 1)) { IdAudiograms = Audiogram.IdAudiograms }.Save();
            // The earlier base period is closed with today's date as its end, not with the new
            // DateFrom.
            Assert.Equal(DateTime.Today, AudiogramsBase.GetAudiogramsBase(IdFirstAudiogram).Single().DateTo.Date);
            Assert.Equal(Audiogram.IdAudiograms, AudiogramsBase.GetAudiogramsBase(Employee.IdEmployees, D(2021, 7, 1)).Audiogram.IdAudiograms);
            // A date before the change still resolves to the first audiogram.
            Assert.Equal(IdFirstAudiogram, AudiogramsBase.GetAudiogramsBase(Employee.IdEmployees, D(2020, 1, 1)).IdAudiograms);
            var Open = AudiogramsBase.GetAudiogramsBase(Audiogram.IdAudiograms).Single();
            Open.DateFrom = D(2021, 7, 1);
            // Saving an existing base updates it in place: a single row remains with the new
            // DateFrom.
            Open.Save();
            Assert.Equal(D(2021, 7, 1), AudiogramsBase.GetAudiogramsBase(Audiogram.IdAudiograms).Single().DateFrom);

            // Empty string means the delete succeeded. Its audiogram is removed too, and the last
            // examination falls back to First.
            Assert.Equal("", new EmployeesExaminations(Second.IdEmployeesExaminations).Delete());
            Assert.Equal(0, Audiograms.GetItem(Second.IdEmployeesExaminations).IdAudiograms);
            Assert.Equal(First.IdEmployeesExaminations, EmployeesExaminations.LastEmployeesExaminations(Employee.IdEmployees).IdEmployeesExaminations);
        }

        [Fact]
        public void LastAudiogramIsTheLastExaminationsAudiogram()
        {
            var Employee = NewEmployee();
            // With no examinations, the result is an empty audiogram with id 0, not null.
            Assert.Equal(0, Audiograms.LastAudiogram(Employee.IdEmployees).IdAudiograms);
            Examine(Employee.IdEmployees, D(2018, 5, 1), 15);
            Examine(Employee.IdEmployees, D(2022, 5, 1), 40);
            // The 2022 examination is the later one, so its L4kHz of 40 is returned.
            Assert.Equal(40, Audiograms.LastAudiogram(Employee.IdEmployees).L4kHz);
        }

        [Fact]
        public void ChemicalFollowsTheWorkPlaceFactorsOnTheExaminationDate()
        {
            var Employee = NewEmployee();
            var Place = new WorkPlaces { Name = "Galwanizernia", Department = "C1" };
            Place.Save();
            var Period = new WorkPlacesDates { IdWorkPlaces = Place.IdWorkPlaces, CheckDateFrom = D(2020, 1, 1) };
            Period.Save();
            new WorkPlacesParams { IdWorkPlacesDates = Period.IdWorkPlacesDates, IdFactors = WorkPlacesTests.FactorId("CHEMICZNY") }.Save();
            new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = D(2020, 6, 1) }.Save();

            // Chemical is worked out from IdEmployees and ExaminationDate alone, so an unsaved
            // examination is enough.
            Assert.True(new EmployeesExaminations { IdEmployees = Employee.IdEmployees, ExaminationDate = D(2021, 1, 1) }.Chemical);
            // The place's factor period starts on 2020-01-01, but the employee is only assigned
            // from 2020-06-01. On 2020-03-01 the flag is therefore false.
            Assert.False(new EmployeesExaminations { IdEmployees = Employee.IdEmployees, ExaminationDate = D(2020, 3, 1) }.Chemical);
        }

        [Fact]
        public void CertificatesAAndBAreSavedAsXmlAndReadBack()
        {
            var Examination = Examine(NewEmployee().IdEmployees, D(2023, 2, 1), 10);
            // Certificates are keyed by examination id, and the same constructor reads them back.
            var A = new ExaminationsCertificatesA(Examination.IdEmployeesExaminations) { NameAll = "Edward Badany", Result = "Zdolny", NextDate = D(2025, 2, 1) };
            A.Save();
            var B = new ExaminationsCertificatesB(Examination.IdEmployeesExaminations) { NameAll = "Edward Badany", MoveText = "Przeniesienie", Description = "Ubytek słuchu" };
            B.Save();

            var ReadA = new ExaminationsCertificatesA(Examination.IdEmployeesExaminations);
            Assert.Equal("Zdolny", ReadA.Result);
            Assert.Equal(D(2025, 2, 1), ReadA.NextDate);
            Assert.Equal("Ubytek słuchu", new ExaminationsCertificatesB(Examination.IdEmployeesExaminations).Description);
            var Listed = EmployeesExaminations.GetEmployeesExaminations(Examination.IdEmployees).Single();
            // The listed examination carries both certificate ids. B was saved after A, so its id
            // is the larger.
            Assert.True(Listed.IdExaminationsCertificatesA > 0 && Listed.IdExaminationsCertificatesB > Listed.IdExaminationsCertificatesA);
        }
    }
}
