/*
 * Covers Employees end to end: saving with child examinations, reloading, searching with
 * GetEmployees, deleting, and the dates derived from work-place assignments. NewEmployee is the
 * shared setup. It saves an active employee with Save(false) and returns it, so later steps can
 * use its IdEmployees.
 */
using System;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class EmployeesTests : BackendTest
    {
        static Employees NewEmployee(string Name, string SecondName, DateTime BirthDate, Sex Sex)
        {
            var Employee = new Employees { Name = Name, SecondName = SecondName, BirthDate = BirthDate, Sex = Sex, EmploeeStatus = EmploeeStatus.Active };
            Employee.Save(false);
            return Employee;
        }

        [Fact]
        public void EmployeeIsSavedWithExaminationsLoadedFoundAndDeleted()
        {
            var Employee = new Employees { Name = "Zenon", SecondName = "Szukany", BirthDate = D(1970, 5, 1), Sex = Sex.Men };
            // The examination is only added to the collection; it is saved together with the
            // employee by the next Save.
            Employee.EmployeesExaminations.Add(new EmployeesExaminations { ExaminationDate = D(2020, 3, 2), IdExaminationsStatuses = (int)ExaminationsStatusesKeys.ACTIVE });
            int Id = Employee.Save(false);

            var Loaded = new Employees(Id);
            Assert.Equal("Szukany", Loaded.SecondName);
            Assert.Equal(Sex.Men, Loaded.Sex);
            Assert.Equal(D(2020, 3, 2), Loaded.EmployeesExaminations.Single().ExaminationDate);

            Loaded.Name = "Zenobiusz";
            Loaded.Save(false);
            // The partial texts "Zenob" and "Szuk" must find "Zenobiusz Szukany", and only that
            // employee, once the birth date, examination date, status name and active status
            // filters are applied.
            var Found = Employees.GetEmployees("Zenob", "Szuk", D(1970, 5, 1), D(2020, 3, 2), "Aktywne", EmploeeStatus.Active, 30, "");
            Assert.Equal(Id, Found.Single().IdEmployees);
            // The last examination (2020-03-02) is years old, so its day offset is well above 30.
            Assert.True(Found[0].LastExaminationDaysOffset > 30);
            Assert.Equal("Aktywne", Found[0].LastExaminationStatusName);

            // Delete returns an empty string when it succeeds.
            Assert.Equal("", new Employees(Id).Delete());
            // Loading a deleted id gives an object with IdEmployees 0 rather than an exception.
            Assert.Equal(0, new Employees(Id).IdEmployees);
            // The employee's examinations are removed with it.
            Assert.Null(EmployeesExaminations.LastEmployeesExaminations(Id));
        }

        [Fact]
        public void GetEmployeesFiltersByStatusAndOrdersSafely()
        {
            NewEmployee("Bogdan", "Porzadkowy", D(1980, 1, 1), Sex.Men);
            NewEmployee("Adam", "Porzadkowy", D(1981, 1, 1), Sex.Men);
            var Archived = new Employees(NewEmployee("Cezary", "Porzadkowy", D(1982, 1, 1), Sex.Men).IdEmployees);
            Archived.EmploeeStatus = EmploeeStatus.Archive;
            Archived.Save(false);

            // MinValue dates, empty strings and -1 are passed where no filter is wanted. With an
            // empty order the names come back ascending, as the first assertion shows.
            Func<EmploeeStatus, string, string[]> Names = (Status, Order) =>
                Employees.GetEmployees("", "Porzadkowy", DateTime.MinValue, DateTime.MinValue, "", Status, -1, Order).Select(e => e.Name).ToArray();
            Assert.Equal(new[] { "Adam", "Bogdan" }, Names(EmploeeStatus.Active, ""));
            Assert.Equal(new[] { "Cezary" }, Names(EmploeeStatus.Archive, ""));
            // A plain column and direction is applied as given.
            Assert.Equal(new[] { "Cezary", "Bogdan", "Adam" }, Names(EmploeeStatus.All, "Name DESC"));
            // Order text that is not a plain column and direction must not reach the query. The
            // result falls back to ascending by name.
            Assert.Equal(new[] { "Adam", "Bogdan", "Cezary" }, Names(EmploeeStatus.All, "Name; DROP TABLE Employees"));
        }

        [Fact]
        public void AgePractiseAndWorkTimeComeFromTheAssignments()
        {
            var Employee = NewEmployee("Stefan", "Stazowy", D(1960, 1, 1), Sex.Men);
            var Place = new WorkPlaces { Name = "Tokarnia", Department = "W1" };
            Place.Save();
            // Two assignments to the same place. The second one closes the first on 2009-12-31,
            // the day before it starts.
            new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = D(2000, 1, 1) }.Save();
            new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = D(2010, 1, 1) }.Save();

            var Loaded = new Employees(Employee.IdEmployees);
            // Born 1960-01-01, so 40 years on 2000-01-01. The comparison allows a precision of 1
            // digit.
            Assert.Equal(40f, Loaded.Age(D(2000, 1, 1)), 1);
            Assert.Equal(D(2000, 1, 1), Loaded.WorkTimeStart);
            // From WorkTimeStart 2000-01-01 to 2010-06-01 is about 10.4 years. Exactly 10 is
            // expected, so Practise counts whole years.
            Assert.Equal(10f, Loaded.Practise(D(2010, 6, 1)));
            double Years = (DateTime.Now - D(2000, 1, 1)).TotalDays / 365.25;
            // WorkTime runs to now, so the expected whole years are bounded by the floor of the
            // elapsed years and one less.
            Assert.InRange(Loaded.WorkTime, Math.Floor(Years) - 1, Math.Floor(Years));
            Assert.Equal(D(2009, 12, 31), Loaded.GetEmployeesWorkPlaces(D(2005, 1, 1)).WorkDateTo);
            Assert.Equal("Tokarnia", Loaded.GetEmployeesWorkPlaces(D(2011, 1, 1)).WorkPlaces.Name);
            Assert.Equal("Tokarnia", Loaded.LastWorkPlacesName);
            // Before any assignment the result is not null, but its WorkPlaces has no name.
            Assert.Null(Loaded.GetEmployeesWorkPlaces(D(1999, 1, 1)).WorkPlaces.Name);
        }
    }
}
