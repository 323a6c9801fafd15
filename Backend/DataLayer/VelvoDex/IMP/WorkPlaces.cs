/*
 * Represents a work place (name, description, department) and its dated variants held in
 * WorkPlacesDates. A record is built by id, from a DataRow, or from a DataRow plus a date window.
 * The window is kept in _CheckDateFrom and _CheckDateTo and narrows the lazily loaded
 * WorkPlacesDates list to variants that overlap it. GetWorkPlacesDates then picks from that list
 * the variant valid on a given day. The static GetWorkPlaces search returns rows with a computed
 * FullName.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
    public class WorkPlaces : BaseIMP, ITable
    {
        private int _IdWorkPlaces;
        private string _Name;
        private string _Description;
        private string _Department;
        /// <summary>
        /// Only the GetWorkPlaces search computes this; the id constructor's query does not.
        /// </summary>
        private string _FullName;
        /// <summary>
        /// Lazy list; null until the WorkPlacesDates getter loads it, applying the date window if
        /// one was given.
        /// </summary>
        private List<WorkPlacesDates> _WorkPlacesDates;

        /// <summary>
        /// Id
        /// </summary>
        public int IdWorkPlaces
        {
            get { return _IdWorkPlaces; }
            set { _IdWorkPlaces = value; }
        }
        /// <summary>
        /// Nazwa stanowiska
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Pełna nazwa stanowiska
        /// </summary>
        public string FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }
        /// <summary>
        /// Opis
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// Dział
        /// </summary>
        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        /// <summary>
        /// Czynniki zdrowotne
        /// </summary>
        public List<WorkPlacesDates> WorkPlacesDates
        {
            get 
            { 
                // The list is created before filling because FillWorkPlacesDates appends to the
                // field.
                if (_WorkPlacesDates == null) 
                {
                    _WorkPlacesDates = new List<WorkPlacesDates>();
                    FillWorkPlacesDates(); 
                }
                return _WorkPlacesDates; 
            }
        }

        /// <summary>
        /// Czynniki zdrowotne z roku Date
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public WorkPlacesDates GetWorkPlacesDates(DateTime Date)
        {
            // With no covering variant the caller gets a blank WorkPlacesDates, not null.
            WorkPlacesDates Result = new WorkPlacesDates();
            // Rows are ordered by id and each match overwrites Result, so the most recently added
            // covering variant wins; a CheckDateTo of MinValue means open-ended.
            foreach (WorkPlacesDates row in this.WorkPlacesDates)
                if (row.CheckDateFrom <= Date && (row.CheckDateTo >= Date || row.CheckDateTo == DateTime.MinValue))
                    Result = row;
            return Result;
        }
        
        /// <summary>
        /// Date window used only by FillWorkPlacesDates; MinValue on either side leaves that side
        /// unbounded.
        /// </summary>
        private DateTime _CheckDateFrom = DateTime.MinValue;
        private DateTime _CheckDateTo = DateTime.MinValue;

        public WorkPlaces() { }

        public WorkPlaces(int IdWorkPlaces)
        {
            this.Query = "SELECT * FROM WorkPlaces WHERE IdWorkPlaces=@IdWorkPlaces";
            this.QueryValues.Add("IdWorkPlaces", IdWorkPlaces);
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
                base.FillObject(ds.Tables[0].Rows[0]);
        }

        /// <summary>
        /// The window is set before FillObject and before any access to WorkPlacesDates, so the
        /// lazy load sees it.
        /// </summary>
        public WorkPlaces(DataRow DataRow, DateTime CheckDateFrom, DateTime CheckDateTo)
        {
            this._CheckDateFrom = CheckDateFrom;
            this._CheckDateTo = CheckDateTo;
            base.FillObject(DataRow);
        }

        public WorkPlaces(DataRow DataRow) 
        {
            base.FillObject(DataRow);
        }

        private void FillWorkPlacesDates()
        {
            // Clears parameters left by the id constructor, since all instance queries share Query
            // and QueryValues.
            this.QueryValues.Clear();
            Query = "SELECT ";
            Query += " WorkPlacesDates.* FROM WorkPlacesDates WHERE WorkPlacesDates.IdWorkPlaces=@IdWorkPlaces ";
            // Keeps variants that start on or before the end of the window.
            if (this._CheckDateTo != DateTime.MinValue)
            {
                Query += " AND datediff(day, WorkPlacesDates.CheckDateFrom, @CheckDateTo)>=0 ";
                this.QueryValues.Add("CheckDateTo", this._CheckDateTo);
            }
            // Keeps variants that end on or after the start of the window, or have no end;
            // together with the previous clause this is an overlap test. For a window from day 10
            // to day 20, it keeps a variant running from day 15 to day 40 and one from day 5 with
            // no end, but not one ending on day 9.
            if (this._CheckDateFrom != DateTime.MinValue)
            {
                Query += " AND (datediff(day, WorkPlacesDates.CheckDateTo, @CheckDateFrom)<=0 OR WorkPlacesDates.CheckDateTo IS NULL) ";
                this.QueryValues.Add("CheckDateFrom", this._CheckDateFrom);
            }
            Query += " ORDER BY WorkPlacesDates.IdWorkPlacesDates ";
            this.QueryValues.Add("IdWorkPlaces", IdWorkPlaces.ToString());
            DataSet ds = base.SQLDST();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                    this._WorkPlacesDates.Add(new WorkPlacesDates(dr));
            }
        }

        /// <summary>
        /// Lista zakładów/stanowisk
        /// </summary>
        /// <returns></returns>
        public static List<WorkPlaces> GetWorkPlaces()
        {
            return GetWorkPlaces("", "", "");
        }

        /// <summary>
        /// Lista zakładów/stanowisk
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Descriptions"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public static List<WorkPlaces> GetWorkPlaces(String Name, String Descriptions, String Department)
        {
            List<WorkPlaces> _WorkPlaces = new List<WorkPlaces>();
            DbLayer.VelvoDex.DbSQL db = new DbLayer.VelvoDex.DbSQL();
            // FullName is Name followed by the department in parentheses, such as "Press (A)";
            // under SQL Server's default null handling a NULL Department makes FullName NULL.
            db.Query = "SELECT *, Name+' ('+Department+')' FullName FROM WorkPlaces WHERE IdWorkPlaces>0 ";
            // An empty string skips the filter; a non-empty one becomes a contains-match.
            if (Name != "")
            {
                db.Query += " AND Name LIKE '%'+@Name+'%'";
                db.QueryValuesAdd("Name", Name);
            }
            if (Descriptions != "")
            {
                db.Query += " AND Description LIKE '%'+@Descriptions+'%'";
                db.QueryValuesAdd("Descriptions", Descriptions);
            }
            if (Department != "")
            {
                db.Query += " AND Department LIKE '%'+@Department+'%'";
                db.QueryValuesAdd("Department", Department);
            }
            db.Query += " ORDER BY WorkPlaces.Name ";
            DataSet ds = db.SQLDST();
            foreach (DataRow row in ds.Tables[0].Rows)
                _WorkPlaces.Add(new WorkPlaces(row));
            return _WorkPlaces;
        }
    }
}
