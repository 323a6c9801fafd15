/*
 * Maps rows of the Examinations table, each pairing an IdExaminations with a Name. An instance is
 * built either by loading one row by id or from a row already read. GetExaminations returns every
 * row as an object, ordered by Name.
 */
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
  public class Examinations : BaseIMP, ITable
  {
    #region Private Properties

    private int _IdExaminations;
    private string _Name;

    #endregion

    #region Public Properties

    public int IdExaminations
    {
      get { return _IdExaminations; }
      set { _IdExaminations = value; }
    }

    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="IdExaminations">Identyfikator badania</param>
    public Examinations(int IdExaminations)
    {
      // When no row matches, the object keeps IdExaminations 0 and a null Name.
      Query = "SELECT * FROM Examinations WHERE IdExaminations=@IdExaminations";
      QueryValues.Add("IdExaminations", IdExaminations);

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
    public Examinations(DataRow DataRow) { FillObject(DataRow); }
    #endregion


    #region Static methods

    /// <summary>
    /// Metoda pobiera kolekcję wszystkich badań.
    /// </summary>
    /// <returns>Obiekty badań</returns>
    public static List<Examinations> GetExaminations()
    {
      List<Examinations> ExaminationsCollection = new List<Examinations>();
      DbSQL DBC = new DbSQL();
      // No filter and no caching: each call reads the whole table again.
      DBC.Query = "SELECT * FROM Examinations ORDER BY Name";

      DataSet DS = DBC.SQLDST();
      foreach (DataRow DR in DS.Tables[0].Rows) ExaminationsCollection.Add(new Examinations(DR));

      return ExaminationsCollection;
    }
    #endregion
  }
}
