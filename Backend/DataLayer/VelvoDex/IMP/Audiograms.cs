/*
 * Loads and saves one audiogram record: per-ear integer values for each frequency, two STS values
 * and two averages per ear, tied to one employee examination. A record is loaded either by id,
 * through a query that also pulls the date range of the newest linked AudiogramsBase row, or from
 * a ready DataRow handed to FillObject. Child AudiogramsBase rows load lazily on first access.
 * Save writes the parent first, then stamps its id on every child and saves the collection. The
 * static lookups resolve an id with a small query and return an empty Audiograms when none is
 * found.
 */
using DbLayer.VelvoDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Xml.Serialization;

namespace DataLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa audiogramu
    /// </summary>
    [Serializable]
    public class Audiograms : BaseIMP, ITable
    {
        /// <summary>
        /// Key of the record; stays zero on an object made by the parameterless constructor or when
        /// the id lookup finds no row.
        /// </summary>
        private int _IdAudiograms;
        private int _IdEmployeesExaminations;
        private DateTime _Date;
        /// <summary>
        /// Left-ear values, one int per frequency named in the field; they and the right-ear fields
        /// below are set only from the loaded row or by callers.
        /// </summary>
        private int _L1kHz;
        private int _L2kHz;
        private int _L3kHz;
        private int _L4kHz;
        private int _L5kHz;
        private int _L6kHz;
        private int _L8kHz;

        private int _R1kHz;
        private int _R2kHz;
        private int _R3kHz;
        private int _R4kHz;
        private int _R5kHz;
        private int _R6kHz;
        private int _R8kHz;
        /// <summary>
        /// LSTS, RSTS and the two averages are plain stored values; nothing in this class computes
        /// them from the frequency fields.
        /// </summary>
        private float _LSTS;
        private float _RSTS;
        private float _LAverage;
        private float _RAverage;
        /// <summary>
        /// Lazy cache of child rows; null until the AudiogramsBase getter first loads it.
        /// </summary>
        private List<AudiogramsBase> _AudiogramsBase;
        /// <summary>
        /// The id constructor's subqueries fill this pair from the AudiogramsBase row with the
        /// highest IdAudiogramsBase; otherwise it stays DateTime.MinValue.
        /// </summary>
        private DateTime _LastAudiogramsDateFrom;
        private DateTime _LastAudiogramsDateTo;

        /// <summary>
        /// Empty object; the static lookups return one of these when no audiogram matches.
        /// </summary>
        public Audiograms() { }

        public Audiograms(int IdAudiograms)
        {
            // Both subqueries pick the newest child by highest IdAudiogramsBase, not by date, so
            // LastAudiogramsDateFrom and LastAudiogramsDateTo come from the same AudiogramsBase
            // row; with no children they come back NULL.
            this.Query = "SELECT *, (SELECT TOP 1 DateFrom FROM AudiogramsBase WHERE AudiogramsBase.IdAudiograms=Audiograms.IdAudiograms ORDER BY AudiogramsBase.IdAudiogramsBase DESC) LastAudiogramsDateFrom, (SELECT TOP 1 DateTo FROM AudiogramsBase WHERE AudiogramsBase.IdAudiograms=Audiograms.IdAudiograms ORDER BY AudiogramsBase.IdAudiogramsBase DESC) LastAudiogramsDateTo FROM Audiograms WHERE IdAudiograms=@IdAudiograms";
            this.QueryValues.Add("IdAudiograms", IdAudiograms);
            DataSet ds = base.SQLDST();
            // If no row matches, the object keeps default field values instead of throwing.
            if (ds.Tables[0].Rows.Count > 0)
                base.FillObject(ds.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Used when a list query has already returned the row, so no second query runs.
        /// </summary>
        public Audiograms(DataRow DataRow) 
        {
            base.FillObject(DataRow);
        }

        #region Properties

        /// <summary>
        /// Pierwsza data badań
        /// </summary>
        public DateTime LastAudiogramsDateFrom
        {
            get { return _LastAudiogramsDateFrom; }
            set { _LastAudiogramsDateFrom = value; }
        }

        /// <summary>
        /// Ostatnia data badań
        /// </summary>
        public DateTime LastAudiogramsDateTo
        {
            get { return _LastAudiogramsDateTo; }
            set { _LastAudiogramsDateTo = value; }
        }
        
        /// <summary>
        /// Id
        /// </summary>
        public int IdAudiograms
        {
            get { return _IdAudiograms; }
            set { _IdAudiograms = value; }
        }

        /// <summary>
        /// Badanie
        /// </summary>
        public int IdEmployeesExaminations
        {
            get { return _IdEmployeesExaminations; }
            set { _IdEmployeesExaminations = value; }
        }

        /// <summary>
        /// Data badań
        /// </summary>
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        /// <summary>
        /// ucho lewe 1
        /// </summary>
        public int L1kHz
        {
            get { return _L1kHz; }
            set { _L1kHz = value; }
        }
        /// <summary>
        /// ucho lewe 2
        /// </summary>
        public int L2kHz
        {
            get { return _L2kHz; }
            set { _L2kHz = value; }
        }
        /// <summary>
        /// ucho lewe 3
        /// </summary>
        public int L3kHz
        {
            get { return _L3kHz; }
            set { _L3kHz = value; }
        }
        /// <summary>
        /// ucho lewe 4
        /// </summary>
        public int L4kHz
        {
            get { return _L4kHz; }
            set { _L4kHz = value; }
        }
        /// <summary>
        /// ucho lewe 5
        /// </summary>
        public int L5kHz
        {
            get { return _L5kHz; }
            set { _L5kHz = value; }
        }
        /// <summary>
        /// ucho lewe 6
        /// </summary>
        public int L6kHz
        {
            get { return _L6kHz; }
            set { _L6kHz = value; }
        }
        /// <summary>
        /// ucho lewe 8
        /// </summary>
        public int L8kHz
        {
            get { return _L8kHz; }
            set { _L8kHz = value; }
        }

        /// <summary>
        /// ucho prawe 1
        /// </summary>
        public int R1kHz
        {
            get { return _R1kHz; }
            set { _R1kHz = value; }
        }
        /// <summary>
        /// ucho prawe 2
        /// </summary>
        public int R2kHz
        {
            get { return _R2kHz; }
            set { _R2kHz = value; }
        }
        /// <summary>
        /// ucho prawe 3
        /// </summary>
        public int R3kHz
        {
            get { return _R3kHz; }
            set { _R3kHz = value; }
        }
        /// <summary>
        /// ucho prawe 4
        /// </summary>
        public int R4kHz
        {
            get { return _R4kHz; }
            set { _R4kHz = value; }
        }
        /// <summary>
        /// ucho prawe 5
        /// </summary>
        public int R5kHz
        {
            get { return _R5kHz; }
            set { _R5kHz = value; }
        }
        /// <summary>
        /// ucho prawe 6
        /// </summary>
        public int R6kHz
        {
            get { return _R6kHz; }
            set { _R6kHz = value; }
        }
        /// <summary>
        /// ucho prawe 8
        /// </summary>
        public int R8kHz
        {
            get { return _R8kHz; }
            set { _R8kHz = value; }
        }
        /// <summary>
        /// STS ucho lewe
        /// </summary>
        public float LSTS
        {
            get { return _LSTS; }
            set { _LSTS = value; }
        }
        /// <summary>
        /// STS ucho prawe
        /// </summary>
        public float RSTS
        {
            get { return _RSTS; }
            set { _RSTS = value; }
        }
        /// <summary>
        /// średnia ucho lewe
        /// </summary>
        public float LAverage
        {
            get { return _LAverage; }
            set { _LAverage = value; }
        }
        /// <summary>
        /// średnia ucho prawe
        /// </summary>
        public float RAverage
        {
            get { return _RAverage; }
            set { _RAverage = value; }
        }

        /// <summary>
        /// Obsługa bazowych audiogramów
        /// </summary>
        /// <returns></returns>
        public Int32 Save()
        {
            Int32 Ret;
            // The parent row is written first so the children are stamped with IdAudiograms as it
            // stands after Insert or Update.
            if (this.IsNew)
                Ret = this.Insert();
            else
                Ret = this.Update();
            // Reading AudiogramsBase here runs the lazy load if the list was never opened, so the
            // loop also covers stored children the caller never touched.
            foreach (AudiogramsBase row in this.AudiogramsBase)
                row.IdAudiograms = IdAudiograms;
            // Runs only after every child carries the parent id.
            this.SaveCollection();

            // Returns whatever Insert or Update returned.
            return Ret;
        }

        /// <summary>
        /// Bazowe audiogramy
        /// </summary>
        public List<AudiogramsBase> AudiogramsBase
        {
            get {
                // Loaded once per instance using IdAudiograms at that moment; later changes to
                // IdAudiograms do not reload it.
                if (_AudiogramsBase == null)
                    _AudiogramsBase = DataLayer.VelvoDex.IMP.AudiogramsBase.GetAudiogramsBase(this.IdAudiograms);
                return _AudiogramsBase;
            }
        }
        #endregion

        /// <summary>
        /// Ostatni audiogram pracownika
        /// </summary>
        /// <param name="IdEmployees"></param>
        /// <returns></returns>
        public static Audiograms LastAudiogram(Int32 IdEmployees)
        {
            DbSQL db = new DbSQL();
            // The inner query picks the employee's examination with the highest
            // IdEmployeesExaminations, and the audiogram returned is the one attached to it. If
            // that examination has no audiogram, the result is empty even when older examinations
            // have one.
            db.Query = "SELECT IdAudiograms FROM Audiograms WHERE IdEmployeesExaminations=(SELECT TOP 1 IdEmployeesExaminations FROM EmployeesExaminations WHERE IdEmployees=@IdEmployees ORDER BY EmployeesExaminations.IDEmployeesExaminations DESC)";
            db.QueryValuesAdd("IdEmployees", IdEmployees);
            Int32 IdAudiograms = 0;
            // A result that does not parse as an integer gives an empty Audiograms rather than
            // null.
            if (!Int32.TryParse(db.SQLRESULT("IdAudiograms"), out IdAudiograms))
                return new Audiograms();
            return new Audiograms(IdAudiograms);
        }

        /// <summary>
        /// Audiogram badania
        /// </summary>
        /// <param name="IdEmployeesExaminations"></param>
        /// <returns></returns>
        public static Audiograms GetItem(Int32 IdEmployeesExaminations)
        {
            // Starts as an empty object so callers get a non-null Audiograms when the examination
            // has none.
            Audiograms _Audiograms = new Audiograms();
            Int32 IdAudiograms = 0;
            DbSQL db = new DbSQL();
            db.Query = "SELECT IdAudiograms FROM Audiograms WHERE IdEmployeesExaminations=@IdEmployeesExaminations";
            db.QueryValuesAdd("IdEmployeesExaminations", IdEmployeesExaminations);
            if (Int32.TryParse(db.SQLRESULT("IdAudiograms"), out IdAudiograms))
                _Audiograms = new Audiograms(IdAudiograms);
            return _Audiograms;
        }
    }
}
