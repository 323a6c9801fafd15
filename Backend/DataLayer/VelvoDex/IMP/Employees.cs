/*
 * Represents an employee row and the lists attached to it: work-place periods and examinations,
 * both loaded lazily on first access. A single record comes from the id constructor, whose query
 * adds the name of the most recent work place, or from a DataRow produced by the GetEmployees
 * search, which also computes the last examination date, its status and the days since it. Age,
 * working years and the work place valid on a date are derived in memory from BirthDate and the
 * work-place periods through DateTools.Years. Insert, Update and Delete cascade to the
 * examinations list. The instance-level Query and QueryValues are reused by every instance query.
 */
using DbLayer.VelvoDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Tools.VelvoDex.IMP;

namespace DataLayer.VelvoDex.IMP
{
    public class Employees : BaseIMP, ITable
    {
        private string _Name;
        private string _SecondName;
        private Int32 _IdEmployees;
        private DateTime _BirthDate;
        /// <summary>
        /// Filled by the queries' subselect: the name of the WorkPlaces row linked through the
        /// EmployeesWorkPlaces entry with the highest id.
        /// </summary>
        private string _LastWorkPlacesName;
        private DateTime _LastExaminationDate;
        /// <summary>
        /// Only the GetEmployees query fills this: whole days from the last examination date to the
        /// database server's current date.
        /// </summary>
        private Int32 _LastExaminationDaysOffset;
        /// <summary>
        /// Lazy list; null until EmployeesWorkPlaces, WorkTime or WorkTimeStart first reads it.
        /// </summary>
        private List<EmployeesWorkPlaces> _EmployeesWorkPlaces;
        /// <summary>
        /// Lazy list of examinations, loaded by IdEmployees on first access and reused by Insert,
        /// Update and Delete.
        /// </summary>
        private List<EmployeesExaminations> _EmployeesExaminations;
        private string _LastExaminationStatusName;
        private Sex _Sex;
        private EmploeeStatus _EmploeeStatus;
        private bool _WorkTime;

        public Employees() { }

        public Employees(Int32 IdEmployees)
        {
            // The subselect orders by the EmployeesWorkPlaces id, so "last" means the most
            // recently added link, not the latest work date.
            this.Query = "SELECT Employees.*, (select top 1 Name from WorkPlaces INNER JOIN EmployeesWorkPlaces ON WorkPlaces.IdWorkPlaces=EmployeesWorkPlaces.IdWorkPlaces AND EmployeesWorkPlaces.IdEmployees = Employees.IdEmployees order by EmployeesWorkPlaces.IdEmployeesWorkPlaces DESC) LastWorkPlacesName FROM Employees WHERE Employees.IdEmployees=@IdEmployees";
            this.QueryValues.Add("IdEmployees", IdEmployees);
            DataSet ds = base.SQLDST();
            // With no match the fields keep their defaults and IdEmployees stays zero.
            if (ds.Tables[0].Rows.Count > 0)
                base.FillObject(ds.Tables[0].Rows[0]);
        }

        public Employees(DataRow DataRow)
        {
            base.FillObject(DataRow);
        }

        /// <summary>
        /// Płeć na dany dzień
        /// </summary>
        public Sex Sex
        {
            get { return _Sex; }
            set { _Sex = value; }
        }

        /// <summary>
        /// Status pracownika na dany dzień
        /// </summary>
        public EmploeeStatus EmploeeStatus
        {
            get { return _EmploeeStatus; }
            set { _EmploeeStatus = value; }
        }

        /// <summary>
        /// Id
        /// </summary>
        public Int32 IdEmployees
        {
            get { return _IdEmployees; }
            set { _IdEmployees = value; }
        }
        /// <summary>
        /// Imię
        /// </summary>
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Nazwisko
        /// </summary>
        public String SecondName
        {
            get { return _SecondName; }
            set { _SecondName = value; }
        }
        /// <summary>
        /// Status ostatniego badania pracownika
        /// </summary>
        public String LastExaminationStatusName
        {
            get { return _LastExaminationStatusName; }
            set { _LastExaminationStatusName = value; }
        }
        /// <summary>
        /// Data urodzenia
        /// </summary>
        public DateTime BirthDate
        {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }
        /// <summary>
        /// Wyliczany wiek
        /// </summary>
        public float Age(DateTime Date)
        {
            // MinValue stands for today; for example, Age(DateTime.MinValue) measures up to the
            // current time.
            if (Date == DateTime.MinValue) Date = DateTime.Now;
            // An unset birth date yields 0 rather than a huge age counted from year 1.
            if (BirthDate != DateTime.MinValue)
                return DateTools.Years(BirthDate, Date);
            else
                return 0;
        }

        /// <summary>
        /// Working years up to Date, truncated by the int cast, so 7.9 years becomes 7. With no
        /// work-place periods WorkTimeStart returns the current time, so the MinValue branch is not
        /// taken and the span is measured from now.
        /// </summary>
        public float Practise(DateTime Date)
        {
            DateTime _WorkTimeStart = this.WorkTimeStart;
            DateTime _Date = Date;
            if (_Date == DateTime.MinValue) _Date = DateTime.Now;
            if (_WorkTimeStart != DateTime.MinValue)
                return (int)DateTools.Years(_WorkTimeStart, _Date);
            else
                return 0;
        }


        /// <summary>
        /// Zakład
        /// </summary>
        public String LastWorkPlacesName
        {
            get { return _LastWorkPlacesName; }
            set { _LastWorkPlacesName = value; }
        }
        /// <summary>
        /// Data ostatniego badania
        /// </summary>
        public DateTime LastExaminationDate
        {
            get { return _LastExaminationDate; }
            set { _LastExaminationDate = value; }
        }
        /// <summary>
        /// Dni po badaniu
        /// </summary>
        public Int32 LastExaminationDaysOffset
        {
            get { return _LastExaminationDaysOffset; }
            set { _LastExaminationDaysOffset = value; }
        }

        /// <summary>
        /// Wydział pracy kolejno rozpoczątych
        /// </summary>
        public List<EmployeesWorkPlaces> EmployeesWorkPlaces
        {
            // The list is created before filling because SetEmployeesWorkPlaces appends to the
            // field directly.
            get 
            { 
                if (_EmployeesWorkPlaces == null) 
                {
                    _EmployeesWorkPlaces = new List<EmployeesWorkPlaces>();
                    SetEmployeesWorkPlaces();
                }
                return _EmployeesWorkPlaces; 
            }
        }

        /// <summary>
        /// Zacłąd pracy dnia Date
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public EmployeesWorkPlaces GetEmployeesWorkPlaces(DateTime Date)
        {
            // Fallback with a blank WorkPlaces object, so callers can read Result.WorkPlaces
            // without a null check when no period covers Date.
            EmployeesWorkPlaces Result = new EmployeesWorkPlaces();
            Result.WorkPlaces = new WorkPlaces();
            // Periods arrive ordered by id and each match overwrites Result, so when periods
            // overlap the most recently added one wins; a WorkDateTo of MinValue counts as still
            // open. Example: with periods from day 1 to day 20 and from day 15 with no end, Date =
            // day 18 returns the second.
            foreach (EmployeesWorkPlaces row in this.EmployeesWorkPlaces)
                if (row.WorkDateFrom <= Date && (row.WorkDateTo >= Date || row.WorkDateTo == DateTime.MinValue))
                    Result = row;
            return Result;
        }

        /// <summary>
        /// Czas pracy w wydziale
        /// </summary>
        public Single WorkTime
        {
            get
            {
                // Sums the length of every period, counting an open period up to now. The total is
                // truncated before return even though the type is Single: 2.6 + 1.7 = 4.3 gives 4.
                Single wt = 0;
                // Reading the property runs the lazy load, which has already set the field before
                // the assignment stores it again.
                if (this._EmployeesWorkPlaces == null)
                    this._EmployeesWorkPlaces = this.EmployeesWorkPlaces;
                foreach (EmployeesWorkPlaces row in this._EmployeesWorkPlaces)
                    wt += DateTools.Years(row.WorkDateFrom, row.WorkDateTo==DateTime.MinValue?DateTime.Now:row.WorkDateTo);
                return ((int)wt);
            }
        }

        /// <summary>
        /// Data rozpoczęcia pracy
        /// </summary>
        public DateTime WorkTimeStart
        {
            get
            {
                // Starts at now so the earliest WorkDateFrom wins; an employee with no periods
                // gets the current time.
                DateTime ws = DateTime.Now;
                if (this._EmployeesWorkPlaces == null)
                    this._EmployeesWorkPlaces = this.EmployeesWorkPlaces;
                foreach (EmployeesWorkPlaces row in this._EmployeesWorkPlaces)
                    if (row.WorkDateFrom<ws)
                        ws = row.WorkDateFrom;
                        
                return ws;
            }
        }
        
        /// <summary>
        /// Badania
        /// </summary>
        public List<EmployeesExaminations> EmployeesExaminations
        {
            get
            {
                // Loaded once, using the IdEmployees value at first access.
                if (_EmployeesExaminations == null)
                    _EmployeesExaminations = DataLayer.VelvoDex.IMP.EmployeesExaminations.GetEmployeesExaminations(this.IdEmployees);
                return _EmployeesExaminations;
            }
        }
        
        /// <summary>
        /// Dodaje pracownika i kolekcje danych
        /// </summary>
        /// <returns></returns>
        public Int32 Insert()
        {
            // DbInsert's return value becomes the key, and each examination is stamped with it
            // before its own Save.
            this.IdEmployees = this.DbInsert();
            foreach (EmployeesExaminations row in this.EmployeesExaminations)
            {
                row.IdEmployees = IdEmployees;
                row.Save();
            }

            return IdEmployees;
        }
        /// <summary>
        /// Uaktualnia pracownika i kolekcje danych
        /// </summary>
        /// <returns></returns>
        public Int32 Update()
        {
            // Every examination in the list is stamped with IdEmployees and saved again on each
            // update.
            this.DbUpdate();

            foreach (EmployeesExaminations row in this.EmployeesExaminations)
            {
                row.IdEmployees = IdEmployees;
                row.Save();
            }

            return IdEmployees;
        }
        /// <summary>
        /// Usuwa pracownika i kolekcje danych
        /// </summary>
        /// <returns></returns>
        public String Delete()
        {
            // The examinations are deleted first, then the employee row; DBDelete's string result
            // goes back to the caller.
            foreach (EmployeesExaminations row in this.EmployeesExaminations)
                row.Delete();

            return this.DBDelete();
        }
        /// <summary>
        /// Zapisuje pracownika i opcjonalnie kolekcje danych
        /// </summary>
        /// <param name="SaveCollection">true=kolekcja dodana/usunieta/zmodyfikowana w GUI</param>
        /// <returns></returns>
        public Int32 Save(bool SaveCollection)
        {
            // SaveCollection runs before Insert or Update, which then save the examinations
            // themselves.
            if (SaveCollection)
                this.SaveCollection();
            if (IsNew)
                this.Insert();
            else
                this.Update();
            // Returns IdEmployees, which Insert has set for a new employee.
            return IdEmployees;
        }

        /// <summary>
        /// Zakłady których pracował
        /// </summary>
        private void SetEmployeesWorkPlaces()
        {
            // Rows come ordered by IdEmployeesWorkPlaces ascending, which GetEmployeesWorkPlaces
            // relies on for its "later row wins" choice.
            this.Query = "SELECT EmployeesWorkPlaces.*, WorkPlaces.* FROM EmployeesWorkPlaces INNER JOIN WorkPlaces ON WorkPlaces.IdWorkPlaces=EmployeesWorkPlaces.IdWorkPlaces WHERE EmployeesWorkPlaces.IdEmployees=@IdEmployees ORDER BY EmployeesWorkPlaces.IdEmployeesWorkPlaces ";
            // Clears parameters left by the id constructor or an earlier query, since all instance
            // queries share Query and QueryValues.
            this.QueryValues.Clear();
            this.QueryValues.Add("IdEmployees", IdEmployees.ToString());
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Each joined row is handed whole to the EmployeesWorkPlaces constructor.
                foreach (DataRow dr in ds.Tables[0].Rows)
                    this._EmployeesWorkPlaces.Add(new EmployeesWorkPlaces(dr));
            }
        }

        /// <summary>
        /// Accepts only letters, digits, underscore, dot, comma and space, so a value like "Name,
        /// SecondName DESC" passes. Anything with quotes, dashes, brackets or semicolons is
        /// rejected. An empty string passes here, but the caller screens it out first.
        /// </summary>
        private static bool IsSafeOrder(String Order)
        {
            foreach (char c in Order)
                if (!Char.IsLetterOrDigit(c) && c != '_' && c != '.' && c != ',' && c != ' ')
                    return false;
            return true;
        }

        /// <summary>
        /// Wyszukuje pracowników wg kryteriów
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="SecondName"></param>
        /// <param name="BirthDate"></param>
        /// <param name="ExaminationDate"></param>
        /// <param name="ExaminationsStatuses"></param>
        /// <param name="WorkPlaces"></param>
        /// <returns></returns>
        public static List<Employees> GetEmployees(String Name, String SecondName, DateTime BirthDate, DateTime ExaminationDate, String ExaminationsStatuses, EmploeeStatus EmploeeStatus, Int32 LastExaminationDaysOffset, String Order)
        {
            // Builds a two-level query. The inner select computes the latest work place,
            // examination date and status for each employee and filters on base columns. The outer
            // select over derived table X filters on those computed columns, which the inner WHERE
            // could not reference by alias.
            List<Employees> _Employees = new List<Employees>();
            DbLayer.VelvoDex.DbSQL db = new DbLayer.VelvoDex.DbSQL();
            db.Query = "";
            // Days since the last examination are computed in the outer select from the inner
            // LastExaminationDate, so they are NULL for employees with no examinations.
            db.Query += " SELECT *, datediff(DAY, LastExaminationDate, GETDATE()) LastExaminationDaysOffset FROM (";
            db.Query += " SELECT ";
            db.Query += " Employees.IdEmployees ";
            db.Query += ", Employees.Name ";
            db.Query += ", Employees.SecondName ";
            db.Query += ", Employees.EmploeeStatus ";
            // BirthDate comes back as text in SQL Server style 102 (yyyy.mm.dd).
            db.Query += ", convert(varchar, birthDate, 102) BirthDate ";
            db.Query += ", Employees.Sex ";
            db.Query += ", (select top 1 Name from WorkPlaces INNER JOIN EmployeesWorkPlaces ON WorkPlaces.IdWorkPlaces=EmployeesWorkPlaces.IdWorkPlaces AND EmployeesWorkPlaces.IdEmployees = Employees.IdEmployees order by EmployeesWorkPlaces.IdEmployeesWorkPlaces DESC) LastWorkPlacesName";
            db.Query += ", (select top 1 ExaminationDate from EmployeesExaminations WHERE EmployeesExaminations.IdEmployees = Employees.IdEmployees order by EmployeesExaminations.IdEmployeesExaminations DESC) LastExaminationDate ";
            db.Query += ", (select top 1 ExaminationsStatuses.Name FROM ExaminationsStatuses INNER JOIN EmployeesExaminations ON EmployeesExaminations.IdExaminationsStatuses = ExaminationsStatuses.IdExaminationsStatuses AND EmployeesExaminations.IdEmployees = Employees.IdEmployees order by EmployeesExaminations.IdEmployeesExaminations DESC) LastExaminationStatusName ";
            db.Query += " FROM Employees";
            db.Query += " WHERE IdEmployees>0";
            // EmploeeStatus.All skips this filter; any other value is inlined as its integer.
            if (EmploeeStatus != EmploeeStatus.All)
                db.Query += " AND EmploeeStatus=" + ((int)EmploeeStatus).ToString(); 
            // An empty string skips the filter; a non-empty one becomes a contains-match, so Name
            // "ann" matches "Joanna".
            if (Name != "")
            {
                db.Query += " AND Name LIKE '%'+@Name+'%'";
                db.QueryValuesAdd("Name", Name);
            }
            if (SecondName != "")
            {
                db.Query += " AND SecondName LIKE '%'+@SecondName+'%'";
                db.QueryValuesAdd("SecondName", SecondName);
            }
            // IdEmployees>0 repeats the inner condition so every later clause can start with AND.
            db.Query += " ) X WHERE IdEmployees>0 ";
            // MinValue means no filter, here and for BirthDate.
            if (ExaminationDate != DateTime.MinValue)
            {
                db.Query += " AND LastExaminationDate=@LastExaminationDate";
                db.QueryValuesAdd("LastExaminationDate", ExaminationDate);
            }
            if (BirthDate != DateTime.MinValue)
            {
                db.Query += " AND BirthDate=@BirthDate";
                db.QueryValuesAdd("BirthDate", BirthDate);
            }
            if (ExaminationsStatuses != "")
            {
                db.Query += " AND LastExaminationStatusName=@ExaminationsStatuses";
                db.QueryValuesAdd("ExaminationsStatuses", ExaminationsStatuses);
            }
            // A negative offset disables this filter. A value of 365 keeps only employees whose
            // last examination is at least 365 days old and drops those with no examination,
            // because their datediff is NULL.
            if (LastExaminationDaysOffset > -1)
            {
                db.Query += " AND datediff(DAY, LastExaminationDate, GETDATE())>=@LastExaminationDaysOffset";
                db.QueryValuesAdd("LastExaminationDaysOffset", LastExaminationDaysOffset);
            }
            // Order is concatenated rather than passed as a parameter, so it is used only if
            // IsSafeOrder accepts it. Otherwise, or when it is empty, sorting falls back to name.
            if (!String.IsNullOrEmpty(Order) && IsSafeOrder(Order))
                db.Query += " ORDER BY " + Order;
            else
                db.Query += " ORDER BY Name, SecondName ";
            DataSet ds = db.SQLDST();
            // Each row goes through the DataRow constructor, so no extra query runs per employee.
            foreach (DataRow row in ds.Tables[0].Rows)
                _Employees.Add(new Employees(row));
            return _Employees;
        }
    }
}
