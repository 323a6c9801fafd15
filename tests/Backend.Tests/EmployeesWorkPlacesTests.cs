/*
 * Checks how EmployeesWorkPlaces keeps one employee's assignments as a chain of back-to-back
 * periods. Each insert ends the assignment before it on the day before the new start and takes its
 * own end from the next assignment. Each delete reconnects the neighbours. An end date of
 * DateTime.MinValue marks the open, latest assignment. Assign saves one assignment for the same
 * employee and place from a given start date.
 */
using System;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class EmployeesWorkPlacesTests : BackendTest
    {
        [Fact]
        public void InsertClosesTheOpenAssignmentAndDeleteClosesTheGap()
        {
            var Employee = new Employees { Name = "Roman", SecondName = "Rotacyjny", BirthDate = D(1975, 1, 1), Sex = Sex.Men };
            Employee.Save(false);
            var Place = new WorkPlaces { Name = "Magazyn", Department = "L1" };
            Place.Save();
            Func<DateTime, EmployeesWorkPlaces> Assign = From =>
            {
                var Assignment = new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = From };
                Assignment.Save();
                return Assignment;
            };
            var First = Assign(D(2015, 1, 1));
            // A lone assignment stays open.
            Assert.Equal(DateTime.MinValue, new EmployeesWorkPlaces(First.IdEmployeesWorkPlaces).WorkDateTo);
            var Third = Assign(D(2021, 1, 1));
            // Third starts on 2021-01-01, so First now ends on 2020-12-31.
            Assert.Equal(D(2020, 12, 31), new EmployeesWorkPlaces(First.IdEmployeesWorkPlaces).WorkDateTo);
            var Second = Assign(D(2018, 1, 1));
            // Second is inserted between them: First ends on 2017-12-31, the day before Second
            // starts, and Second ends on the day before Third starts.
            Assert.Equal(D(2017, 12, 31), new EmployeesWorkPlaces(First.IdEmployeesWorkPlaces).WorkDateTo);
            Assert.Equal(D(2020, 12, 31), new EmployeesWorkPlaces(Second.IdEmployeesWorkPlaces).WorkDateTo);
            Assert.Equal("Magazyn", new EmployeesWorkPlaces(Second.IdEmployeesWorkPlaces).WorkPlaces.Name);

            var InPeriod = EmployeesWorkPlaces.GetEmployeesWorkPlaces(Employee.IdEmployees, D(2016, 1, 1), D(2019, 1, 1));
            // The 2016–2019 window overlaps First and Second only, and they come back in
            // start-date order.
            Assert.Equal(new[] { First.IdEmployeesWorkPlaces, Second.IdEmployeesWorkPlaces }, InPeriod.Select(e => e.IdEmployeesWorkPlaces).ToArray());

            new EmployeesWorkPlaces(Second.IdEmployeesWorkPlaces).Delete();
            // With Second gone, First again runs up to the day before Third.
            Assert.Equal(D(2020, 12, 31), new EmployeesWorkPlaces(First.IdEmployeesWorkPlaces).WorkDateTo);
            Assert.Equal(DateTime.MinValue, new EmployeesWorkPlaces(Third.IdEmployeesWorkPlaces).WorkDateTo);
            // MinValue for both dates lists every remaining assignment.
            Assert.Equal(2, EmployeesWorkPlaces.GetEmployeesWorkPlaces(Employee.IdEmployees, DateTime.MinValue, DateTime.MinValue).Count);
            new EmployeesWorkPlaces(Third.IdEmployeesWorkPlaces).Delete();
            // Deleting the last assignment reopens First.
            Assert.Equal(DateTime.MinValue, new EmployeesWorkPlaces(First.IdEmployeesWorkPlaces).WorkDateTo);
        }
    }
}
