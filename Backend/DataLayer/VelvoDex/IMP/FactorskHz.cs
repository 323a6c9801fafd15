/*
 * Loads per-frequency coefficient rows from the FactorskHz table and keeps them in ASP.NET
 * application state, so every request shares one list. GetFactorskHz reads the database only when
 * the "FactorskHz" entry is missing, and Find searches that cached list by kHz. Each row carries a
 * frequency key plus groups of float coefficients and integer bounds, filled by FillObject from a
 * DataRow; nothing in this class computes with them.
 */
using System.Collections.Generic;
using System.Web;
using System.Data;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   /// <summary>
   /// Has no constructor that loads by key; instances come from the cached list or from Find's
   /// blank fallback.
   /// </summary>
   public class FactorskHz : DbObject {
      #region Private members

      /// <summary>
      /// The lookup key for Find; rows are sorted by it when the list is loaded.
      /// </summary>
      private int _kHz;
      private float _u;
      private float _v;
      
      private float _L0;
      private float _Xu;
      private float _Yu;
      private float _Xl;
      private float _Yl;

      /// <summary>
      /// Coefficients kept in Men and Woman pairs; the class stores both and never chooses between
      /// them.
      /// </summary>
      private float _aMen;
      private float _aWoman;
      private float _buMen;
      private float _buWoman;
      private float _blMen;
      private float _blWoman;

      /// <summary>
      /// Integer bounds kept as min/max pairs and only stored here.
      /// </summary>
      private int _LimMin;
      private int _LimMax;
      private int _qMin;
      private int _qMax;
      
      /// <summary>
      /// Three parallel coefficient sets, each a constant plus terms A to E, for the Chemical,
      /// Smoking and UpperPressure groups.
      /// </summary>
      private float _ChemicalConst;
      private float _ChemicalA;
      private float _ChemicalB;
      private float _ChemicalC;
      private float _ChemicalD;
      private float _ChemicalE;

      private float _SmokingConst;
      private float _SmokingA;
      private float _SmokingB;
      private float _SmokingC;
      private float _SmokingD;
      private float _SmokingE;

      private float _UpperPressureConst;
      private float _UpperPressureA;
      private float _UpperPressureB;
      private float _UpperPressureC;
      private float _UpperPressureD;
      private float _UpperPressureE;


      #endregion

      #region Properties

      public int kHz {
         get { return this._kHz; }
         set { this._kHz = value; }
      }
      public float u {
         get { return this._u; }
         set { this._u = value; }
      }
      public float v {
         get { return this._v; }
         set { this._v = value; }
      }

      public float L0 {
         get { return this._L0; }
         set { this._L0 = value; }
      }
      public float Xu {
         get { return this._Xu; }
         set { this._Xu = value; }
      }
      public float Yu {
         get { return this._Yu; }
         set { this._Yu = value; }
      }
      public float Xl {
         get { return this._Xl; }
         set { this._Xl = value; }
      }
      public float Yl {
         get { return this._Yl; }
         set { this._Yl = value; }
      }

      public float aMen {
         get { return this._aMen; }
         set { this._aMen = value; }
      }
      public float aWoman {
         get { return this._aWoman; }
         set { this._aWoman = value; }
      }
      public float buMen {
         get { return this._buMen; }
         set { this._buMen = value; }
      }
      public float buWoman {
         get { return this._buWoman; }
         set { this._buWoman = value; }
      }
      public float blMen {
         get { return this._blMen; }
         set { this._blMen = value; }
      }
      public float blWoman {
         get { return this._blWoman; }
         set { this._blWoman = value; }
      }

      public int LimMin {
         get { return this._LimMin; }
         set { this._LimMin = value; }
      }
      public int LimMax {
         get { return this._LimMax; }
         set { this._LimMax = value; }
      }
      public int qMin {
         get { return this._qMin; }
         set { this._qMin = value; }
      }
      public int qMax {
         get { return this._qMax; }
         set { this._qMax = value; }
      }

      public float ChemicalConst {
         get { return this._ChemicalConst; }
         set { this._ChemicalConst = value; }
      }
      public float ChemicalA {
         get { return this._ChemicalA; }
         set { this._ChemicalA = value; }
      }
      public float ChemicalB {
         get { return this._ChemicalB; }
         set { this._ChemicalB = value; }
      }
      public float ChemicalC {
         get { return this._ChemicalC; }
         set { this._ChemicalC = value; }
      }
      public float ChemicalD {
         get { return this._ChemicalD; }
         set { this._ChemicalD = value; }
      }

      public float ChemicalE {
         get { return this._ChemicalE; }
         set { this._ChemicalE = value; }
      }

      public float SmokingConst {
         get { return this._SmokingConst; }
         set { this._SmokingConst = value; }
      }
      public float SmokingA {
         get { return this._SmokingA; }
         set { this._SmokingA = value; }
      }
      public float SmokingB {
         get { return this._SmokingB; }
         set { this._SmokingB = value; }
      }
      public float SmokingC {
         get { return this._SmokingC; }
         set { this._SmokingC = value; }
      }
      public float SmokingD {
         get { return this._SmokingD; }
         set { this._SmokingD = value; }
      }

      public float SmokingE {
         get { return this._SmokingE; }
         set { this._SmokingE = value; }
      }

      public float UpperPressureConst {
         get { return this._UpperPressureConst; }
         set { this._UpperPressureConst = value; }
      }
      public float UpperPressureA {
         get { return this._UpperPressureA; }
         set { this._UpperPressureA = value; }
      }
      public float UpperPressureB {
         get { return this._UpperPressureB; }
         set { this._UpperPressureB = value; }
      }
      public float UpperPressureC {
         get { return this._UpperPressureC; }
         set { this._UpperPressureC = value; }
      }
      public float UpperPressureD {
         get { return this._UpperPressureD; }
         set { this._UpperPressureD = value; }
      }
      public float UpperPressureE {
         get { return this._UpperPressureE; }
         set { this._UpperPressureE = value; }
      }


      #endregion

      #region Constructors

      public FactorskHz() {
      }
      public FactorskHz(DataRow DataRow) {
         FillObject(DataRow);
      }

      #endregion

      #region Static members

      public static List<FactorskHz> GetFactorskHz() {
         // Needs a non-null HttpContext.Current, so it works only inside a web request. The first
         // caller loads all rows ordered by kHz. Later callers get the stored list until something
         // removes the Application entry, so database edits are not seen before then.
         if (HttpContext.Current.Application["FactorskHz"] == null) {
            List<FactorskHz> ResultList = new List<FactorskHz>();
            DbSQL DbSQL = new DbSQL();
            DbSQL.Query = "SELECT * FROM FactorskHz ORDER BY kHz";
            DataSet DataSet = DbSQL.SQLDST();
            foreach (DataRow DataRow in DataSet.Tables[0].Rows) ResultList.Add(new FactorskHz(DataRow));
            HttpContext.Current.Application["FactorskHz"] = ResultList;
         }
         // Every caller receives the same list object, so adding, removing or editing its items
         // changes what all later requests see.
         return (List<FactorskHz>)HttpContext.Current.Application["FactorskHz"];
      }

      /// <summary>
      /// Returns the first cached row whose kHz equals the argument. If none matches, a new
      /// FactorskHz with every value at zero is returned instead of null; for example, Find(12345)
      /// with no such row yields kHz 0 and all factors 0.
      /// </summary>
      public static FactorskHz Find(int kHz) {
         FactorskHz FactorskHz = GetFactorskHz().Find(delegate(FactorskHz match) { return match.kHz == kHz; });
         if (FactorskHz != null) return FactorskHz;
         else return new FactorskHz();
      }

      #endregion
   }
}
