/*
 * Represents one dated variant of a work place's factors, with its WorkPlacesParams children. Save
 * writes the row, stamps every child with its id and saves the collection. It then rewrites
 * CheckDateTo on every variant of the same work place so the periods follow on from one another.
 * Delete removes the children and the row and reruns the same pass. Children and the creating user
 * load lazily. The static GetWorkPlacesDates lists variants, optionally limited to one work place,
 * to those valid on a date, and to a top count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace DataLayer.VelvoDex.IMP
{
    public class WorkPlacesDates : BaseIMP, ITable
    {
        private int _IdWorkPlacesDates;
        private int _IdWorkPlaces;
        private System.DateTime _CheckDateFrom;
        private System.DateTime _CheckDateTo;
        private int _IdUsers;
        private List<WorkPlacesParams> _WorkPlacesParams;
        /// <summary>
        /// Cache of the creating user, loaded on first read of Users.
        /// </summary>
        private Users _Users;

        /// <summary>
        /// Id
        /// </summary>
        public int IdWorkPlacesDates
        {
            get { return _IdWorkPlacesDates; }
            set { _IdWorkPlacesDates = value; }
        }

        /// <summary>
        /// Id
        /// </summary>
        public int IdWorkPlaces
        {
            get { return _IdWorkPlaces; }
            set { _IdWorkPlaces = value; }
        }

        /// <summary>
        /// Czynniki zdrowotne stanowiska poprawne od daty
        /// </summary>
        public System.DateTime CheckDateFrom
        {
            get { return _CheckDateFrom; }
            set { _CheckDateFrom = value; }
        }

        /// <summary>
        /// Czynniki zdrowotne stanowiska poprawne do daty
        /// </summary>
        public System.DateTime CheckDateTo
        {
            get { return _CheckDateTo; }
            set { _CheckDateTo = value; }
        }

        /// <summary>
        /// Użytkownik utwrozenia
        /// </summary>
        public int IdUsers
        {
            get { return _IdUsers; }
            set { _IdUsers = value; }
        }

        /// <summary>
        /// Użytkownik utwrozenia
        /// </summary>
        public Users Users
        {
            get {
                // Looks up the user once by IdUsers; changing IdUsers afterwards keeps the old
                // object.
                if (_Users == null)
                    _Users = new Users(this.IdUsers);
                return _Users;
            }
        }
        
        public WorkPlacesDates() { }

        public WorkPlacesDates(DataRow DataRow)
        {
            base.FillObject(DataRow);
        }

        public WorkPlacesDates(int IdWorkPlacesDates)
        {
            this.Query = "SELECT * FROM WorkPlacesDates WHERE IdWorkPlacesDates=@IdWorkPlacesDates";
            this.QueryValues.Add("IdWorkPlacesDates", IdWorkPlacesDates);
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
                base.FillObject(ds.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Parametry czynnik zdrowotnych
        /// </summary>
        public List<WorkPlacesParams> WorkPlacesParams
        {
            get {
                if (_WorkPlacesParams == null)
                {
                    // Created before filling, since FillWorkPlacesParams appends to the field.
                    _WorkPlacesParams = new List<WorkPlacesParams>();
                    FillWorkPlacesParams();
                }
                return _WorkPlacesParams;
            }
            // The setter replaces the list wholesale; Save then stamps and saves whatever list was
            // assigned.
            set { _WorkPlacesParams = value; }
        }

        /// <summary>
        /// Parametry czynników zdrwotnych o konkretnym kluczu
        /// </summary>
        /// <param name="FactorsKey"></param>
        /// <returns></returns>
        public List<WorkPlacesParams> GetWorkPlacesParams(string FactorsKey)
        {
            List<WorkPlacesParams> ResultList = new List<WorkPlacesParams>();
            foreach (WorkPlacesParams row in this.WorkPlacesParams)
            {
                // Only parameters whose Factors.Keys equals FactorsKey are kept.
                if (row.Factors.Keys== FactorsKey)
                    ResultList.Add(row);
            }
            // Returns null rather than an empty list when nothing matches, so callers need a null
            // check.
            if (ResultList.Count>0)
                return ResultList;
            else
                return null;
        }

        public int Save()
        {
            // Both branches stamp the children after writing the row, so they carry
            // IdWorkPlacesDates as it stands after Insert or Update.
            if (this.IsNew)
            {
                this.Insert();
                foreach (WorkPlacesParams row in this.WorkPlacesParams)
                    row.IdWorkPlacesDates = this.IdWorkPlacesDates;
            }
            else
            {
                this.Update();
                foreach (WorkPlacesParams row in this.WorkPlacesParams)
                    row.IdWorkPlacesDates = this.IdWorkPlacesDates;
            }
            // The children are saved after stamping, and the end-date pass runs last so it sees
            // this row's saved CheckDateFrom.
            this.SaveCollection();
            this.FillCheckDateTo();
            return (this.IdWorkPlacesDates);
        }

        public void Delete()
        {
            foreach (WorkPlacesParams row in this.WorkPlacesParams)
                row.Delete();
            // The end-date pass runs after deletion so the previous variant's end moves to fill
            // the gap.
            base.DBDelete();
            this.FillCheckDateTo();
        }

        /// <summary>
        /// Recomputes CheckDateTo for every variant of the work place. Walking from the latest
        /// CheckDateFrom down, the first row gets NULL and each later row ends the day before the
        /// previously visited row starts. For example, starts on day 1, day 10 and day 30 leave the
        /// day-30 row with no end, the day-10 row ending on day 29 and the day-1 row ending on day
        /// 9.
        /// </summary>
        private void FillCheckDateTo()
        {
            string CheckDateFrom = "";
            this.QueryValues.Clear();
            this.Query = "SELECT * FROM WorkPlacesDates WHERE IdWorkPlaces=@IdWorkPlaces ";
            // Ties on CheckDateFrom are broken by higher id first, so of two variants starting the
            // same day the older one ends the day before that start.
            this.Query += " ORDER BY CheckDateFrom DESC, IdWorkPlacesDates DESC";
            // Uses IdWorkPlaces from this object, so it has to be loaded before Save or Delete
            // reaches here.
            this.QueryValues.Add("IdWorkPlaces", this.IdWorkPlaces);
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Query and QueryValues are reset for each UPDATE, since they are shared with
                    // the SELECT that produced ds.
                    this.Query = "UPDATE WorkPlacesDates SET CheckDateTo=@CheckDateTo WHERE IdWorkPlacesDates=@IdWorkPlacesDates";
                    this.QueryValues.Clear();
                    if (CheckDateFrom == "")
                        this.QueryValues.Add("CheckDateTo", System.DBNull.Value);
                    else
                        this.QueryValues.Add("CheckDateTo", Convert.ToDateTime(CheckDateFrom).AddDays(-1));
                    this.QueryValues.Add("IdWorkPlacesDates", dr["IdWorkPlacesDates"].ToString());
                    base.SQLNON();
                    // Stored as text and converted back on the next row; the empty starting value
                    // marks the first row.
                    CheckDateFrom = dr["CheckDateFrom"].ToString();
                }
            }
        }

        private void FillWorkPlacesParams()
        {
            this.QueryValues.Clear();
            this.Query = "SELECT WorkPlacesParams.* FROM WorkPlacesParams WHERE WorkPlacesParams.IdWorkPlacesDates=@IdWorkPlacesDates ";
            this.Query += " ORDER BY WorkPlacesParams.IdWorkPlacesParams ";
            this.QueryValues.Add("IdWorkPlacesDates", this.IdWorkPlacesDates.ToString());
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                    this._WorkPlacesParams.Add(new WorkPlacesParams(dr));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="IdWorkPlaces"></param>
        /// <param name="SortType"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        public static List<WorkPlacesDates> GetWorkPlacesDates(Int32 IdWorkPlaces, Sort SortType, Int32 Count)
        {
            // MinValue is passed on as "no date filter".
            return GetWorkPlacesDates(IdWorkPlaces, DateTime.MinValue, SortType, Count);
        }
        /// <summary>
        /// Lista wariantów czynników zdrowotnych stanowiska
        /// </summary>
        /// <returns></returns>
        public static List<WorkPlacesDates> GetWorkPlacesDates(Int32 IdWorkPlaces, DateTime Date, Sort SortType, Int32 Count)
        {
            List<WorkPlacesDates> _WorkPlacesDates = new List<WorkPlacesDates>();
            DbLayer.VelvoDex.DbSQL db = new DbLayer.VelvoDex.DbSQL();
            db.Query = "SELECT ";
            // Count 0 means no TOP limit; Count 1 with Sort.DESC gives the variant with the latest
            // start.
            if (Count != 0)
                db.Query += " TOP " + Count.ToString();
            db.Query += " * FROM WorkPlacesDates WHERE IdWorkPlacesDates>0 ";
            // IdWorkPlaces 0 lists the variants of all work places.
            if (IdWorkPlaces != 0)
            {
                db.Query += " AND IdWorkPlaces=@IdWorkPlaces";
                db.QueryValuesAdd("IdWorkPlaces", IdWorkPlaces);
            }
            if (Date != DateTime.MinValue)
            {
                // Keeps variants valid on Date, inclusive at both ends, treating a NULL
                // CheckDateTo as open.
                db.Query += " AND datediff(day, CheckDateFrom, @Date)>=0 ";
                db.Query += " AND (datediff(day, CheckDateTo, @Date)<=0 OR CheckDateTo IS NULL) ";
                db.QueryValuesAdd("Date", Date);
            }
            db.Query += " ORDER BY WorkPlacesDates.CheckDateFrom ";
            // Any SortType other than DESC sorts by earliest start first.
            if (SortType == Sort.DESC)
                db.Query += " DESC ";
            DataSet ds = db.SQLDST();
            foreach (DataRow row in ds.Tables[0].Rows)
                _WorkPlacesDates.Add(new WorkPlacesDates(row));
            return _WorkPlacesDates;
        }
    }
}
