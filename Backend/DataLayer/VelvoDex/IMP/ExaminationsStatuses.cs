/*
 * Maps rows of ExaminationsStatuses, the statuses an examination can have, each with an id, a Name
 * and a Keys string. Objects come from an id lookup, from a row already read, or from
 * GetExaminationsStatuses, which lists all of them. EmployeesExaminations loads one of these
 * through its IdExaminationsStatuses. The class is marked Serializable, so instances can be
 * serialized along with their fields.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
  [Serializable]
  public class ExaminationsStatuses : BaseIMP, ITable
  {
    #region Private Properties

    private int _IdExaminationsStatuses;
    private string _Name;
    private string _Keys;

    #endregion

    #region Public Properties

    public int IdExaminationsStatuses
    {
      get { return _IdExaminationsStatuses; }
      set { _IdExaminationsStatuses = value; }
    }

    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    public string Keys
    {
      get { return _Keys; }
      set { _Keys = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public ExaminationsStatuses()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane</param>
    public ExaminationsStatuses(DataRow DataRow) { FillObject(DataRow); }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="IdExaminationsStatuses">Identyfikator pobieranego rekordu</param>
    public ExaminationsStatuses(int IdExaminationsStatuses)
    {
      // When no row matches, the fields keep their defaults: id 0 and null Name and Keys.
      Query = "SELECT * FROM ExaminationsStatuses WHERE IdExaminationsStatuses=@IdExaminationsStatuses";
      QueryValues.Add("IdExaminationsStatuses", IdExaminationsStatuses);

      DataSet DS = SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        FillObject(DS.Tables[0].Rows[0]);
      }
    }
    #endregion

    /// <summary>
    /// Metoda statyczna zwraca kolekcję statusów wykonania badań
    /// </summary>
    /// <returns></returns>
    public static List<ExaminationsStatuses> GetExaminationsStatuses()
    {
        List<ExaminationsStatuses> _ExaminationsStatuses = new List<ExaminationsStatuses>();
        DbSQL DBC = new DbSQL();
        // Reads every status on each call, ordered by Name, with no caching.
        DBC.Query = "SELECT * FROM ExaminationsStatuses ORDER BY Name";

        DataSet DS = DBC.SQLDST();
        foreach (DataRow DR in DS.Tables[0].Rows)
            _ExaminationsStatuses.Add(new ExaminationsStatuses(DR));
        return _ExaminationsStatuses;
    }
  }
}
