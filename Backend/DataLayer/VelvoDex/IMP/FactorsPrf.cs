/*
 * Holds xf and prf value pairs from the FactorsPrf table and finds the pair whose xf lies closest
 * to a given value. The class derives straight from DbObject, so it has no BaseIMP Save. The table
 * is read once per web application and then kept in the application state.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;
using System.Web;

namespace DataLayer.VelvoDex.IMP
{
  public class FactorsPrf : DbObject
  {
    #region Private Properties

    private float _xf = 0F;
    private float _prf = 0F;

    #endregion

    #region Public Properties

    public float xf
    {
      get { return _xf; }
      set { _xf = value; }
    }

    public float prf
    {
      get { return _prf; }
      set { _prf = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public FactorsPrf()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane</param>
    public FactorsPrf(DataRow DataRow)
    {
      FillObject(DataRow);
    }

    #endregion
    #region Static methods

    /// <summary>
    /// Metoda pobiera kolekcję współczynników prf.
    /// </summary>
    /// <returns>Kolekcja współczynników prf</returns>
    public static List<FactorsPrf> GetFactorsPrf()
    {
      // Needs a current HttpContext. The list is built on the first call and stored under
      // "FactorsPrf", so later calls return the same shared list until the application state is
      // cleared.
      if (HttpContext.Current.Application["FactorsPrf"] == null)
      {
        List<FactorsPrf> FactorsPrf = new List<FactorsPrf>();
        DbSQL DBC = new DbSQL();
        DBC.Query = "SELECT * FROM FactorsPrf";

        DataSet DS = DBC.SQLDST();
        foreach (DataRow DR in DS.Tables[0].Rows) FactorsPrf.Add(new FactorsPrf(DR));

        HttpContext.Current.Application["FactorsPrf"] = FactorsPrf;
      }

      return (List<FactorsPrf>)HttpContext.Current.Application["FactorsPrf"];
    }

    /// <summary>
    /// Metoda szuka najblizszego prf'a
    /// </summary>
    /// <param name="xf"></param>
    /// <returns></returns>
    public static FactorsPrf Find(float xf)
    {
      // Linear scan for the smallest distance. The strict less-than keeps the earlier index on
      // ties, and with an empty table fs[0] throws. Example: xf values 1, 2, 3 searched with 2.4
      // give distances 1.4, 0.4, 0.6, so index 1 is returned.
      int Curr = 0;
      List<FactorsPrf> fs = FactorsPrf.GetFactorsPrf();
      for (int i = 0; i < fs.Count; i++)
        if (System.Math.Abs(fs[i]._xf - xf) < System.Math.Abs(fs[Curr]._xf - xf) || i == 0) Curr = i;

      return fs[Curr];
    }
    #endregion
  }
}
