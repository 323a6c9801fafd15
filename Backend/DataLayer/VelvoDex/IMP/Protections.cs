/*
 * Maps rows of the Protections table to objects with a name, a type, numeric ratings and a date,
 * and writes them back. Save stamps the current time into Date when it was never set, then inserts
 * or updates through the base class depending on IsNew. GetProtections lists every row sorted by
 * Name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   [Serializable]
   public class Protections : BaseIMP, ITable {
      #region Private members

      private int _IdProtections;
      private string _Name;
      private string _Type;
      private float _SNR;
      private float _H;
      private float _M;
      private float _L;
      /// <summary>
      /// DateTime.MinValue means not yet set; Save replaces it with the local time.
      /// </summary>
      private DateTime _Date;

      #endregion

      #region Properties

      public int IdProtections {
         get { return this._IdProtections; }
         set { this._IdProtections = value; }
      }
      public string Name {
         get { return this._Name; }
         set { this._Name = value; }
      }
      public string Type {
         get { return this._Type; }
         set { this._Type = value; }
      }
      public float SNR {
         get { return this._SNR; }
         set { this._SNR = value; }
      }
      public float H {
         get { return this._H; }
         set { this._H = value; }
      }
      public float M {
         get { return this._M; }
         set { this._M = value; }
      }
      public float L {
         get { return this._L; }
         set { this._L = value; }
      }
      public DateTime Date {
         get { return this._Date; }
         set { this._Date = value; }
      }
      #endregion

      #region Constructors

      /// <summary>
      /// Loads one row by key; with no match the fields stay at their defaults. There is no
      /// parameterless constructor, so objects start either here or from a DataRow.
      /// </summary>
      public Protections(int IdProtections) {
         Query = "SELECT * FROM Protections WHERE IdProtections=@IdProtections";
         QueryValues.Add("IdProtections", IdProtections);
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }
      public Protections(DataRow DataRow) {
         FillObject(DataRow);
      }

      #endregion

      #region Public members

      public int Save() {
         // An existing Date is kept, so saving again does not move it.
         if (Date == DateTime.MinValue) Date = DateTime.Now;
         // IsNew from the base class decides between inserting and updating; the returned int
         // comes from those methods.
         if (IsNew) return Insert();
         else return Update();
      }

      public static List<Protections> GetProtections() {
         List<Protections> ResultList = new List<Protections>();
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query = "SELECT * FROM Protections ORDER BY Name";
         DataSet DataSet = DbSQL.SQLDST();
         foreach (DataRow DataRow in DataSet.Tables[0].Rows) ResultList.Add(new Protections(DataRow));
         return ResultList;
      }
      #endregion
   }
}
