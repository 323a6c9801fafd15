/*
 * Gives read-only access to the Factors table. It loads one row by key, or all rows sorted by
 * Name, and maps each row through FillObject.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   [Serializable]
   public class Factors : DbObject {
      #region Private members

      private int _IdFactors;
      private string _Name;
      private string _Keys;

      #endregion

      #region Properties

      public int IdFactors {
         get { return this._IdFactors; }
         set { this._IdFactors = value; }
      }
      public string Name {
         get { return this._Name; }
         set { this._Name = value; }
      }
      public string Keys {
         get { return this._Keys; }
         set { this._Keys = value; }
      }

      #endregion

      #region Constructors

      public Factors() {
      }
      public Factors(DataRow DataRow) {
         FillObject(DataRow);
      }
      /// <summary>
      /// When no row has this key the object keeps its default values, so IdFactors stays 0.
      /// </summary>
      public Factors(int IdFactors) {
         Query = "SELECT * FROM Factors WHERE IdFactors=@IdFactors";
         QueryValues.Add("IdFactors", IdFactors);
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }

      #endregion

      #region Static members

      /// <summary>
      /// Queries the database on every call, with no caching, and returns an empty list when the
      /// table is empty.
      /// </summary>
      public static List<Factors> GetFactors() {
         List<Factors> ResultList = new List<Factors>();
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query = "SELECT * FROM Factors ORDER BY Name";
         DataSet DataSet = DbSQL.SQLDST();
         foreach (DataRow DataRow in DataSet.Tables[0].Rows) ResultList.Add(new Factors(DataRow));
         return ResultList;
      }

      #endregion
   }
}
