/*
 * Persists date ranges attached to an audiogram in the AudiogramsBase table, loading rows by key
 * or by audiogram and choosing the one in force for an employee on a date. Save closes the other
 * open ranges of the same employee before writing, and skips the write if its own audiogram
 * already has another open range. In the database an open range has a NULL DateTo; on the object,
 * the one-date constructor marks it with DateTime.MinValue.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   [Serializable]
   public class AudiogramsBase : BaseIMP, ITable {
      #region Private members

      private int _IdAudiogramsBase;
      private int _IdAudiograms;
      private DateTime _DateFrom;
      private DateTime _DateTo;
      /// <summary>
      /// Filled by the Audiogram getter and kept afterwards; it is not cleared when IdAudiograms
      /// changes.
      /// </summary>
      private Audiograms _Audiogram;

      #endregion

      #region Properties

      public AudiogramsBase() {
      }

      /// <summary>
      /// Builds an open-ended range: DateTo stays at DateTime.MinValue, which Save reads as the
      /// signal to close the employee's other open ranges.
      /// </summary>
      public AudiogramsBase(DateTime DateFrom) {
         this.DateFrom = DateFrom;
         DateTo = DateTime.MinValue;
      }

      public AudiogramsBase(DateTime DateFrom, DateTime DateTo) {
         this.DateFrom = DateFrom;
         this.DateTo = DateTo;
      }

      public int IdAudiogramsBase {
         get { return this._IdAudiogramsBase; }
         set { this._IdAudiogramsBase = value; }
      }
      public int IdAudiograms {
         get { return this._IdAudiograms; }
         set { this._IdAudiograms = value; }
      }
      public DateTime DateFrom {
         get { return this._DateFrom; }
         set { this._DateFrom = value; }
      }
      public DateTime DateTo {
         get { return this._DateTo; }
         set { this._DateTo = value; }
      }
      public Audiograms Audiogram {
         get {
            // Loads the audiogram on first read using the current IdAudiograms, then returns that
            // same instance on later reads.
            if (_Audiogram == null) _Audiogram = new Audiograms(IdAudiograms);
            return _Audiogram;
         }
         set { this._Audiogram = value; }
      }
      #endregion

      #region Constructors

      /// <summary>
      /// Loads one row by key; when no row matches, the object keeps its default values.
      /// </summary>
      public AudiogramsBase(int IdAudiogramsBase) {
         Query = "SELECT * FROM AudiogramsBase WHERE IdAudiogramsBase=@IdAudiogramsBase";
         QueryValues.Add("IdAudiogramsBase", IdAudiogramsBase);
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }
      public AudiogramsBase(DataRow DataRow) {
         FillObject(DataRow);
      }

      #endregion

      #region Public members

      public int Save() {
         // Runs only for an open range with a start date. The nested subqueries climb from this
         // audiogram to its employee, then back down to every audiogram of that employee, and set
         // DateTo to the server time on their open ranges, leaving this audiogram's own ranges
         // untouched.
         if (DateFrom != DateTime.MinValue && DateTo == DateTime.MinValue) {
            DbSQL DbSQL = new DbSQL();
            DbSQL.Query  = "UPDATE AudiogramsBase SET DateTo=GetDate() WHERE IdAudiograms IN (select IdAudiograms from Audiograms WHERE IdEmployeesExaminations IN (select IdEmployeesExaminations from EmployeesExaminations WHERE IdEmployees IN (select IdEmployees from EmployeesExaminations WHERE IdEmployeesExaminations IN (select IdEmployeesExaminations from Audiograms WHERE IdAudiograms=@IdAudiograms)))) ";
            DbSQL.Query += "AND DateTo IS NULL AND IdAudiograms<>@IdAudiograms";
            DbSQL.QueryValuesAdd("IdAudiograms", IdAudiograms.ToString());
            DbSQL.SQLNON();
         }

         // Looks for another open range on this same audiogram. This check comes after the closing
         // step, so the closing happens even when the write below is skipped.
         DbSQL DbSQLOpenBase = new DbSQL();
         DbSQLOpenBase.Query = "SELECT IdAudiogramsBase FROM AudiogramsBase WHERE IdAudiograms=@IdAudiograms AND DateTo IS NULL AND IdAudiogramsBase<>@IdAudiogramsBase";
         DbSQLOpenBase.QueryValuesAdd("IdAudiograms", IdAudiograms.ToString());
         DbSQLOpenBase.QueryValuesAdd("IdAudiogramsBase", IdAudiogramsBase);
         // With no other open range, the inherited Insert or Update runs and its result is
         // returned; otherwise nothing is written and the current IdAudiogramsBase comes back
         // unchanged.
         if (DbSQLOpenBase.SQLRESULT("IdAudiogramsBase") == "") {
            if (IsNew) return Insert();
            else return Update();
         }
         else return IdAudiogramsBase;
      }

      /// <summary>
      /// Returns every range of one audiogram in key order, or an empty list when it has none.
      /// </summary>
      public static List<AudiogramsBase> GetAudiogramsBase(int IdAudiograms) {
         List<AudiogramsBase> ResultList = new List<AudiogramsBase>();
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query  = "SELECT * FROM AudiogramsBase WHERE IdAudiograms=@IdAudiograms";
         DbSQL.Query += " ORDER BY AudiogramsBase.IdAudiogramsBase";
         DbSQL.QueryValuesAdd("IdAudiograms", IdAudiograms);
         DataSet DataSet = DbSQL.SQLDST();
         foreach (DataRow DataRow in DataSet.Tables[0].Rows) ResultList.Add(new AudiogramsBase(DataRow));
         return ResultList;
      }

      /// <summary>
      /// Picks one range among all of the employee's audiograms. With DateTime.MinValue no date
      /// filter applies, and the newest by DateFrom, then by key, wins. Otherwise only ranges whose
      /// days include Date qualify: for DateFrom 1 March, DateTo 10 March and Date 10 March, both
      /// datediff checks give 0 and pass, and an open range always passes its upper end.
      /// </summary>
      public static AudiogramsBase GetAudiogramsBase(int IdEmployees, DateTime Date) {
         string result = "";
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query  = "SELECT IdAudiogramsBase FROM AudiogramsBase WHERE IdAudiograms in (SELECT IdAudiograms FROM Audiograms WHERE IdEmployeesExaminations IN (SELECT IdEmployeesExaminations FROM EmployeesExaminations WHERE IdEmployees=@IdEmployees)) ";
         if (Date != DateTime.MinValue) {
            DbSQL.Query += " AND datediff(day, DateFrom, @Date)>=0 AND (datediff(day, DateTo, @Date)<=0 OR DateTo IS NULL) ";
            DbSQL.QueryValuesAdd("Date", Date);
         }
         DbSQL.Query += " ORDER BY DateFrom DESC, IdAudiogramsBase DESC ";
         DbSQL.QueryValuesAdd("IdEmployees", IdEmployees);
         result = DbSQL.SQLRESULT("IdAudiogramsBase");
         // An empty result means no range matched, and a blank AudiogramsBase is returned rather
         // than null; otherwise the found key is reloaded through the key constructor.
         if (result != "") return new AudiogramsBase(Int32.Parse(result));
         else return new AudiogramsBase();

      }

      #endregion
   }

}
