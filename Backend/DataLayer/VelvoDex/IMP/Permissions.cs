/*
 * Maps rows of the Permissions table, each with an id, a Name and a Type. An instance comes either
 * from an id lookup or from a row already read. GetPermissions returns all rows as objects,
 * ordered by Name, and reads the table on every call.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
  public class Permissions : BaseIMP, ITable
  {
    #region Private Properties

    private int _IdPermissions;
    private string _Name;
    private string _Type;

    #endregion

    #region Public Properties

    public int IdPermissions
    {
      get { return _IdPermissions; }
      set { _IdPermissions = value; }
    }

    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    public string Type
    {
      get { return _Type; }
      set { _Type = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public Permissions()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="IdPermissions">Identyfikator uprawnienia</param>
    public Permissions(int IdPermissions)
    {
      // When no row matches, the object keeps id 0 and null Name and Type.
      Query = "SELECT * FROM Permissions WHERE IdPermissions=@IdPermissions";
      QueryValues.Add("IdPermissions", IdPermissions);

      DataSet DS = SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        FillObject(DS.Tables[0].Rows[0]);
      }
    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane</param>
    public Permissions(DataRow DataRow) { FillObject(DataRow); }
    #endregion


    #region Static methods

    /// <summary>
    /// Metoda pobiera kolekcję wszystkich uprawnień.
    /// </summary>
    /// <returns>Uprawnienia</returns>
    public static List<Permissions> GetPermissions()
    {
      List<Permissions> Permissions = new List<Permissions>();
      DbSQL DBC = new DbSQL();
      // No filter: every permission is returned, whatever its Type.
      DBC.Query = "SELECT * FROM Permissions ORDER BY Name";

      DataSet DS = DBC.SQLDST();
      foreach (DataRow DR in DS.Tables[0].Rows) Permissions.Add(new Permissions(DR));

      return Permissions;
    }
    #endregion
  }
}
