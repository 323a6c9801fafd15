/*
 * Checks the yearly workplace statistics against a fixture. Four employees are saved and assigned
 * to two workplaces. The counts for one workplace in 2020 are then compared with fixed numbers,
 * and the all-workplaces totals are checked against each other.
 */
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class StatisticsTests : BackendTest
    {
        [Fact]
        public void YearsStatisticsCountWomenMenAndYoungOfTheWorkPlace()
        {
            var Place = new WorkPlaces { Name = "Montaz", Department = "S1" };
            Place.Save();
            var Other = new WorkPlaces { Name = "Biuro", Department = "S2" };
            Other.Save();
            Assign(Place, "Ewa", Sex.Woman, D(1990, 1, 1), D(2010, 1, 1));
            Assign(Place, "Olek", Sex.Men, D(2002, 5, 1), D(2019, 1, 1));
            Assign(Place, "Piotr", Sex.Men, D(1985, 1, 1), D(2021, 1, 1));
            Assign(Other, "Iza", Sex.Woman, D(1980, 1, 1), D(2000, 1, 1));

            // For 2020, Piotr is left out because his assignment starts in 2021, which leaves Ewa
            // and Olek for 2 employees; Olek, born 2002, is expected to be the one young employee.
            var Statistics = new WorkPlacesStatistics(2020, Place.IdWorkPlaces);
            Assert.Equal(2, Statistics.AllEmployees);
            Assert.Equal(1, Statistics.WomenAmount);
            Assert.Equal(1, Statistics.MenAmount);
            Assert.Equal(1, Statistics.YoungAmount);

            // Passing workplace id 0 is expected to span every workplace, so Iza on the other
            // workplace counts too; at least 3, because other tests may have saved more rows.
            var All = new WorkPlacesStatistics(2020, 0);
            Assert.True(All.AllEmployees >= 3);
            Assert.Equal(All.AllEmployees, All.WomenAmount + All.MenAmount);
        }

        /// <summary>
        /// Saves an employee with the given sex and birth date, then links that employee to the
        /// workplace from the given start date.
        /// </summary>
        static void Assign(WorkPlaces Place, string Name, Sex Sex, System.DateTime BirthDate, System.DateTime From)
        {
            var Employee = new Employees { Name = Name, SecondName = "Statystyczny", BirthDate = BirthDate, Sex = Sex };
            Employee.Save(false);
            new EmployeesWorkPlaces { IdEmployees = Employee.IdEmployees, IdWorkPlaces = Place.IdWorkPlaces, WorkDateFrom = From }.Save();
        }
    }
}
