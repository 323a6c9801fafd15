/*
 * Maps EmployeesWorkPlaces rows, which assign an employee to a workplace for a period from
 * WorkDateFrom to WorkDateTo, and keeps each employee's periods back to back. Rows are read joined
 * with WorkPlaces, so one DataRow fills both this object and its WorkPlaces. Insert first closes
 * the employee's open-ended periods on the day before the new start. After every Save or Delete,
 * FillCheckDateTo recomputes all end dates for that employee from the start dates. These methods
 * reuse the inherited Query and QueryValues for each statement they run.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
  public class EmployeesWorkPlaces : BaseIMP, ITable
  {
    private int _IdEmployeesWorkPlaces;
    private int _IdEmployees;
    private int _IdWorkPlaces;
    private WorkPlaces _WorkPlaces;
    /// <summary>
    /// Both dates start as MinValue until the row or a caller sets them.
    /// </summary>
    private DateTime _WorkDateFrom = DateTime.MinValue;
    private DateTime _WorkDateTo = DateTime.MinValue;

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public EmployeesWorkPlaces()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="IdEmployeesWorkPlaces">Identyfikator stanowiska</param>
    public EmployeesWorkPlaces(int IdEmployeesWorkPlaces)
    {
      // Joined with WorkPlaces so the same row also builds the WorkPlaces object, which receives
      // this record's date range.
      Query = "SELECT * FROM EmployeesWorkPlaces INNER JOIN WorkPlaces ON WorkPlaces.IdWorkPlaces=EmployeesWorkPlaces.IdWorkPlaces ";
      Query += "WHERE EmployeesWorkPlaces.IdEmployeesWorkPlaces=@IdEmployeesWorkPlaces";

      QueryValues.Add("IdEmployeesWorkPlaces", IdEmployeesWorkPlaces);

      DataSet DS = SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        FillObject(DS.Tables[0].Rows[0]);
        WorkPlaces = new WorkPlaces(DS.Tables[0].Rows[0], WorkDateFrom, WorkDateTo);
      }
    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane</param>
    public EmployeesWorkPlaces(DataRow DataRow, DateTime DateStart, DateTime DateEnd)
    {
      FillObject(DataRow);

      // WorkPlaces is built from the same row and bounded by this record's WorkDateFrom and
      // WorkDateTo.
      WorkPlaces = new WorkPlaces(DataRow, _WorkDateFrom, _WorkDateTo);
    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane</param>
    public EmployeesWorkPlaces(DataRow DataRow) { FillObject(DataRow); WorkPlaces = new WorkPlaces(DataRow); }

    #endregion

    #region Public Properties

    public int IdEmployeesWorkPlaces
    {
      get { return _IdEmployeesWorkPlaces; }
      set { _IdEmployeesWorkPlaces = value; }
    }

    public int IdEmployees
    {
      get { return _IdEmployees; }
      set { _IdEmployees = value; }
    }

    public int IdWorkPlaces
    {
      get { return _IdWorkPlaces; }
      set { _IdWorkPlaces = value; }
    }

    public DateTime WorkDateFrom
    {
      get { return _WorkDateFrom; }
      set { _WorkDateFrom = value; }
    }

    public DateTime WorkDateTo
    {
      get { return _WorkDateTo; }
      set { _WorkDateTo = value; }
    }

    public WorkPlaces WorkPlaces
    {
      get { return _WorkPlaces; }
      set { _WorkPlaces = value; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Metoda wykonuje insert tabeli
    /// </summary>
    /// <returns>Identyfikator utworzonego rekordu</returns>
    public int Insert()
    {
      // Ends each still-open period of the employee that starts on or before the day before the
      // new start, at that day. Example: a new start on day 10 closes an open period from day 3 at
      // day 9, while an open period starting on day 12 is left for FillCheckDateTo.
      Query = "UPDATE EmployeesWorkPlaces SET WorkDateTo=@WorkDate WHERE IdEmployees=@IdEmployees AND WorkDateTo IS NULL AND WorkDateFrom<=@WorkDate";
      QueryValues.Add("WorkDate", this.WorkDateFrom.AddDays(-1));
      QueryValues.Add("IdEmployees", this.IdEmployees);
      SQLNON();

      //Wykonanie insertu rekordu
      IdEmployeesWorkPlaces = DbInsert();

      return IdEmployeesWorkPlaces;
    }

    /// <summary>
    /// Metoda zapisuję przypisane do klasy w zależności od stanu Id klasy
    /// </summary>
    /// <returns>Identyfikator utworzonego rekordu</returns>
    public int Save()
    {
      //Zapisuje odziedziczone obiekty
      SaveCollection();

      //Wykonanie operacji w zależności od stanu IsNew
      if (IsNew) IdEmployeesWorkPlaces = Insert();
      else Update();
      // Save first runs SaveCollection, storing by reflection any property whose type name
      // contains the IMP namespace. End dates are rebuilt after both insert and update, since a
      // changed WorkDateFrom can move the end dates of neighbouring periods.
      FillCheckDateTo();

      return IdEmployeesWorkPlaces;
    }

    /// <summary>
    /// Metoda kasuje rekord
    /// </summary>
    public void Delete()
    {
      //Wykonanie deleta na tabeli
      DBDelete();
      // Rebuilds the remaining periods, so the one before the deleted record extends to the next
      // start or becomes open-ended.
      FillCheckDateTo();
    }

    #endregion
    /// <summary>
    /// Metoda uzupelnia daty WorkPlaceDateTo - danego identyfikatora pracownika
    /// </summary>
    private void FillCheckDateTo()
    {
      // Holds the start date of the next newer period as text; empty means there is none, so the
      // current row is the newest and stays open-ended.
      string NextWorkDateFrom = "";
      QueryValues.Clear();
      Query = "SELECT * FROM EmployeesWorkPlaces WHERE IdEmployees=@IdEmployees ";
      // Newest first; for equal start dates the higher id counts as newer.
      Query += " ORDER BY WorkDateFrom DESC, IdEmployeesWorkPlaces DESC";
      QueryValues.Add("IdEmployees", this.IdEmployees);
      DataSet DS = SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        foreach (DataRow DR in DS.Tables[0].Rows)
        {
          // Sets WorkDateTo to the day before the next newer start, or to NULL for the newest. The
          // WorkDateFrom<=@WorkDateTo guard keeps the old end date when the new one would fall
          // before the start, as with two periods starting on the same day. Example: starts on
          // days 1 and 10 give end day 9 and NULL.
          Query = "UPDATE EmployeesWorkPlaces SET WorkDateTo=@WorkDateTo WHERE IdEmployeesWorkPlaces=@IdEmployeesWorkPlaces AND (WorkDateFrom<=@WorkDateTo OR @WorkDateTo IS NULL) ";
          QueryValues.Clear();
          if (NextWorkDateFrom == "") QueryValues.Add("WorkDateTo", DBNull.Value);
          else QueryValues.Add("WorkDateTo", Convert.ToDateTime(NextWorkDateFrom).AddDays(-1));
          QueryValues.Add("IdEmployeesWorkPlaces", DR["IdEmployeesWorkPlaces"].ToString());
          SQLNON();

          // A NULL WorkDateFrom converts to an empty string, so the next older row is treated as
          // the newest and gets NULL.
          NextWorkDateFrom = DR["WorkDateFrom"].ToString();
        }
      }
    }
    #region Static Methods

    /// <summary>
    /// Metoda statyczna zwraca listę miejsc pracy pracownika.
    /// </summary>
    /// <param name="IdEmployees">Identyfikator pracownika</param>
    /// <param name="DateStart">Data rozpoczecia zapytania</param>
    /// <param name="DateEnd">Data zakonczenia zapytania</param>
    /// <returns></returns>
    public static List<EmployeesWorkPlaces> GetEmployeesWorkPlaces(int IdEmployees, DateTime DateStart, DateTime DateEnd)
    {
      List<EmployeesWorkPlaces> EmployeesWorkPlaces = new List<EmployeesWorkPlaces>();

      //Aktualny przypisane miejsca pracy
      DbSQL DBC = new DbSQL();
      DBC.Query = " SELECT * FROM EmployeesWorkPlaces";
      DBC.Query += " INNER JOIN WorkPlaces ON WorkPlaces.IdWorkPlaces=EmployeesWorkPlaces.IdWorkPlaces ";
      DBC.Query += " WHERE EmployeesWorkPlaces.IdEmployees=@IdEmployees ";      

      // MinValue for either bound turns that filter off. With both set, the query keeps periods
      // that overlap DateStart to DateEnd, and open-ended periods count as still running.
      if (DateStart != DateTime.MinValue)
      {
        DBC.Query += " AND (EmployeesWorkPlaces.WorkDateTo>=@DateStart OR EmployeesWorkPlaces.WorkDateTo IS NULL) ";
        DBC.QueryValuesAdd("DateStart", DateStart);
      }

      if (DateEnd != DateTime.MinValue)
      {
        DBC.Query += " AND EmployeesWorkPlaces.WorkDateFrom<=@DateEnd ";
        DBC.QueryValuesAdd("DateEnd", DateEnd);
      }

      // Ordered by start date, so the list runs from oldest to newest.
      DBC.Query += " ORDER BY EmployeesWorkPlaces.WorkDateFrom";
      
      DBC.QueryValuesAdd("IdEmployees", IdEmployees);
      DataSet DS = DBC.SQLDST();

      foreach (DataRow DR in DS.Tables[0].Rows)
        EmployeesWorkPlaces.Add(new EmployeesWorkPlaces(DR, DateStart, DateEnd));

      return EmployeesWorkPlaces;

    }
    #endregion
  }
}
