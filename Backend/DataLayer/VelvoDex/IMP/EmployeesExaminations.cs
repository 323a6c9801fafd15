/*
 * Maps one row of EmployeesExaminations, an employee's examination, and links it to the
 * examination type, its status, the employee's audiogram and base audiogram. Rows come in through
 * the id constructor, a DataRow, or the static list and lookup queries, and each path hands the
 * row to FillObject. Examinations, ExaminationsStatuses, Audiograms and AudiogramsBase load on
 * first access and then stay cached in private fields. ExaminationDatePrevious and Chemical run
 * fresh queries on every read. Save writes this record first so that its id exists, then stores
 * the audiogram under that id and, when the base audiogram has no audiogram yet, points it at this
 * one.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
  public class EmployeesExaminations : BaseIMP, ITable
  {
    /// <summary>
    /// Primary key; BaseIMP.Insert finds the IdEmployeesExaminations property by the name "Id" plus
    /// the class name and writes the new id into it.
    /// </summary>
    private int _IdEmployeesExaminations;
    private int _IdEmployees;
    private int _IdExaminations;
    private int _IdExaminationsStatuses;
    private DateTime _ExaminationDate;
    /// <summary>
    /// Cached related objects: null until the matching property getter loads them, and kept
    /// afterwards even if the id fields change.
    /// </summary>
    private Examinations _Examinations;
    private Audiograms _Audiograms;
    private AudiogramsBase _AudiogramsBase;
    private ExaminationsStatuses _ExaminationsStatuses;
    private int _Systolic;
    private int _Diastolic;
    private bool _Smoking;
    private bool _UpperPressure;
    /// <summary>
    /// Ids of certificate rows A and B; GetEmployeesExaminations fills them through column aliases
    /// of the same names.
    /// </summary>
    private int _IdExaminationsCertificatesA;
    private int _IdExaminationsCertificatesB;
    private string _Recommendations;

    /// <summary>
    /// Pole zawierające zalecenia
    /// </summary>
    public string Recommendations
    {
        get { return _Recommendations; }
        set { _Recommendations = value; }
    }

    /// <summary>
    /// Pole zawierające ID submisji oświadczenia "A"
    /// </summary>
    public int IdExaminationsCertificatesA
    {
        get { return _IdExaminationsCertificatesA; }
        set { _IdExaminationsCertificatesA = value; }
    }


    /// <summary>
    /// Pole zawierające ID submisji oświadczenia "B"
    /// </summary>
    public int IdExaminationsCertificatesB
    {
        get { return _IdExaminationsCertificatesB; }
        set { _IdExaminationsCertificatesB = value; }
    }


    /// <summary>
    /// Pole określające czy pracownik pali papierosy
    /// </summary>
    public bool Smoking
    {
        get { return _Smoking; }
        set { _Smoking = value; }
    }

    /// <summary>
    /// Pole określające czy pracownik zostal zakwalifikowany, na podstawie badan,
    /// do grupy nadcisnieniowcow
    /// </summary>
    public bool UpperPressure
    {
        get { return _UpperPressure; }
        set { _UpperPressure = value; }
    }

    /// <summary>
    /// Forwards the row unchanged to the inherited FillObject.
    /// </summary>
    private void FillObject(DataRow DataRow)
    {
      base.FillObject(DataRow);
    }

    #region Public Properties

    public int Systolic
    {
      get { return _Systolic; }
      set { _Systolic = value; }
    }

    public int Diastolic
    {
      get { return _Diastolic; }
      set { _Diastolic = value; }
    }

    public DateTime ExaminationDate
    {
      get { return _ExaminationDate; }
      set { _ExaminationDate = value; }
    }

    /// <summary>
    /// Formats ExaminationDate as day-month-year with a two-digit day and month through GetDateStr,
    /// e.g. day 5 of month 3 gives "05-03-" followed by the year; an unset date (MinValue) gives an
    /// empty string.
    /// </summary>
    public string ExaminationDateStr
    {
      get { return GetDateStr(ExaminationDate); }
    }

    /// <summary>
    /// Zwraca datę poprzedniego badania. Jeżeli brak to minValue
    /// </summary>
    public DateTime ExaminationDatePrevious
    {
        // Runs a query on every read. "Previous" means the latest-dated examination of the same
        // employee whose id is smaller than this one, so ids, not dates, decide which examinations
        // count as earlier.
        get { return PreviousEmployeesExaminations(this.IdEmployees, this.IdEmployeesExaminations); }

    }

    public int IdEmployeesExaminations
    {
      get { return _IdEmployeesExaminations; }
      set { _IdEmployeesExaminations = value; }
    }

    public int IdExaminationsStatuses
    {
      get { return _IdExaminationsStatuses; }
      set { _IdExaminationsStatuses = value; }
    }

    public int IdEmployees
    {
      get { return _IdEmployees; }
      set { _IdEmployees = value; }
    }

    public int IdExaminations
    {
      get { return _IdExaminations; }
      set { _IdExaminations = value; }
    }

    /// <summary>
    /// Zwraca informację czy pracownik na ostatnim miejscu pracy ma składnik chemiczny
    /// </summary>
    public bool Chemical
    {
      // Recomputed with several queries on each read: loads the employee, takes the workplace
      // assignment valid at ExaminationDate, then that workplace's date period at the same date.
      // Returns true only when GetWorkPlacesParams("CHEMICZNY") on that period returns an object.
      get
      {
        bool Chemical = false;
        Employees Employee = new Employees(this.IdEmployees);
        EmployeesWorkPlaces LastWorkPlace  = Employee.GetEmployeesWorkPlaces(this.ExaminationDate);
        if (LastWorkPlace != null && LastWorkPlace.WorkPlaces != null)
        {
          if(LastWorkPlace.WorkPlaces.GetWorkPlacesDates(this.ExaminationDate).GetWorkPlacesParams("CHEMICZNY")!=null)
              Chemical = true;
        }
        
        return Chemical;
      }
    }

    
    public Examinations Examinations
    {
      get
      {
        // Loaded once from IdExaminations; setting IdExaminations afterwards does not refresh it.
        if (_Examinations == null) _Examinations = new Examinations(IdExaminations);

        return _Examinations;
      }
    }

    public ExaminationsStatuses ExaminationsStatuses
    {
      get
      {
        // Loaded once from IdExaminationsStatuses and not refreshed when that id changes later.
        if (_ExaminationsStatuses == null) _ExaminationsStatuses = new ExaminationsStatuses(IdExaminationsStatuses);

        return _ExaminationsStatuses;
      }
    }

    public Audiograms Audiograms
    {
      get
      {
        // Looked up by examination id on first read, so a read before the first Save uses id 0.
        // The setter lets a caller attach an audiogram that Save will then store.
        if (_Audiograms == null) _Audiograms = DataLayer.VelvoDex.IMP.Audiograms.GetItem(this.IdEmployeesExaminations);

        return _Audiograms;
      }

      set { _Audiograms = value; }
    }

    /// <summary>
    /// Zwraca ostatni audiogram bazowy pasujący do badania
    /// </summary>
    public AudiogramsBase AudiogramsBase
    {
      get
      {
        // Looked up by employee and ExaminationDate on first read, so changing either later does
        // not affect a cached value.
        if (_AudiogramsBase == null) _AudiogramsBase = DataLayer.VelvoDex.IMP.AudiogramsBase.GetAudiogramsBase(this.IdEmployees, this.ExaminationDate);

        return _AudiogramsBase;
      }

      set { _AudiogramsBase = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public EmployeesExaminations()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="IdEmployeesExaminations">Identyfikator badania</param>
    public EmployeesExaminations(int IdEmployeesExaminations)
    {
      // Query and QueryValues are inherited state that SQLDST executes; when no row matches, the
      // object keeps its default field values.
      Query = "SELECT EmployeesExaminations.* FROM EmployeesExaminations WHERE EmployeesExaminations.IdEmployeesExaminations=@IdEmployeesExaminations";
      QueryValues.Add("IdEmployeesExaminations", IdEmployeesExaminations);

      DataSet DS = SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        FillObject(DS.Tables[0].Rows[0]);
      }
    }

    /// <summary>
    /// Zwraca ostatnie badanie pracownika lub null w przypadku braku.
    /// </summary>
    /// <param name="IdEmployees">Identyfikator pracownika</param>
    public static EmployeesExaminations LastEmployeesExaminations(int IdEmployees)
    {
      // An empty result string from SQLRESULT means the employee has no examination, and null is
      // returned.
      string SID = "";
      DbSQL DBC = new DbSQL();
      // Picks the highest IdEmployeesExaminations, not the latest ExaminationDate; the found id is
      // then loaded again through the id constructor, a second query.
      DBC.Query = "SELECT TOP 1 IdEmployeesExaminations FROM EmployeesExaminations WHERE IdEmployees=@IdEmployees ORDER BY EmployeesExaminations.IDEmployeesExaminations DESC";
      DBC.QueryValuesAdd("IdEmployees", IdEmployees);
      SID = DBC.SQLRESULT("IdEmployeesExaminations");

      if (SID != "") return new EmployeesExaminations(int.Parse(SID)); else return null;
    }

    /// <summary>
    /// Zwraca date poprzedniego badania, o ile istnieje, minValue w przypadku braku
    /// </summary>
    /// <param name="IdEmployees"></param>
    /// <param name="IdEmployeesExaminations"></param>
    /// <returns></returns>
    public static DateTime PreviousEmployeesExaminations(int IdEmployees, int IdEmployeesExaminations)
    {
        string res = "";
        DbSQL DBC = new DbSQL();
        // The strict less-than on the id excludes the current examination and every later-inserted
        // one before the newest date among the rest is taken.
        DBC.Query = "SELECT TOP 1 ExaminationDate FROM EmployeesExaminations WHERE IdEmployees=@IdEmployees AND IdEmployeesExaminations<@IdEmployeesExaminations ORDER BY EmployeesExaminations.ExaminationDate DESC";
        DBC.QueryValuesAdd("IdEmployees", IdEmployees);
        DBC.QueryValuesAdd("IdEmployeesExaminations", IdEmployeesExaminations);
        res = DBC.SQLRESULT("ExaminationDate");

        // DateTime.Parse reads the returned string with the current culture.
        if (res != "") return DateTime.Parse(res); else return DateTime.MinValue;
    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="DataRow">DataRow z którego dopasowane zostaną dane do klasy</param>
    public EmployeesExaminations(DataRow DataRow)
    {
      FillObject(DataRow);
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Metoda statyczna zwraca kolekcję badań pracownika
    /// </summary>
    /// <param name="IdEmployees">Identyfikator pracownika</param>
    /// <returns></returns>
    public static List<EmployeesExaminations> GetEmployeesExaminations(int IdEmployees)
    {
      List<EmployeesExaminations> EmployeesExaminations = new List<EmployeesExaminations>();

      DbSQL DBC = new DbSQL();
      // Each examination is left-joined twice to ExaminationsCertificates, once per TableName
      // value, and the ids are aliased to the IdExaminationsCertificatesA and B names. With no
      // certificate the alias is NULL; with more than one matching certificate on a side, the
      // result holds one row, and so one object, per combination.
      DBC.Query = "SELECT EmployeesExaminations.*, ExaminationsCertificatesA.IdExaminationsCertificates IdExaminationsCertificatesA, ExaminationsCertificatesB.IdExaminationsCertificates IdExaminationsCertificatesB ";
      DBC.Query += " FROM EmployeesExaminations ";
      DBC.Query += " LEFT JOIN ExaminationsCertificates ExaminationsCertificatesA ON ExaminationsCertificatesA.IdParent=EmployeesExaminations.IdEmployeesExaminations AND ExaminationsCertificatesA.TableName='EmployeesExaminations' ";
      DBC.Query += " LEFT JOIN ExaminationsCertificates ExaminationsCertificatesB ON ExaminationsCertificatesB.IdParent=EmployeesExaminations.IdEmployeesExaminations AND ExaminationsCertificatesB.TableName='EmployeesExaminationsB' ";
      DBC.Query += " WHERE EmployeesExaminations.IdEmployees=@IdEmployees ";
      DBC.Query += " ORDER BY EmployeesExaminations.IdEmployeesExaminations ";
      DBC.QueryValuesAdd("IdEmployees", IdEmployees.ToString());
      DataSet DS = DBC.SQLDST();

      if (DS.Tables[0].Rows.Count > 0)
      {
        foreach (DataRow DR in DS.Tables[0].Rows)
          EmployeesExaminations.Add(new EmployeesExaminations(DR));
      }

      return EmployeesExaminations;
    }
    #endregion
    #region Public Methods

    /// <summary>
    /// Metoda zapisuję przypisane do klasy w zależności od stanu Id klasy
    /// </summary>
    /// <returns>Identyfikator utworzonego rekordu</returns>
    public int Save()
    {
      //Wykonanie operacji w zależności od stanu IsNew
      if (IsNew) IdEmployeesExaminations = Insert();
      else
        IdEmployeesExaminations = Update();

      // This Save hides BaseIMP.Save, so SaveCollection is not run, and the Insert or Update above
      // are the BaseIMP ones. The audiogram is handled only after the record is written, so it
      // receives a real examination id; the Audiograms getter loads the audiogram stored for this
      // id if none was attached.
      this.Audiograms.IdEmployeesExaminations = this.IdEmployeesExaminations;
      // An audiogram without its own date takes the examination date.
      if (this.Audiograms.Date == DateTime.MinValue) this.Audiograms.Date = this.ExaminationDate;
      this.Audiograms.Save();

      // A base audiogram with IdAudiograms 0 has no audiogram linked yet. It is then pointed at
      // this audiogram and given ExaminationDate as its start, and the audiogram is written once
      // more after the base is saved.
      if (this.AudiogramsBase.IdAudiograms == 0)
      {
        this.AudiogramsBase.IdAudiograms = this.Audiograms.IdAudiograms;
        this.AudiogramsBase.DateFrom = this.ExaminationDate;
        this.AudiogramsBase.Save();

        this.Audiograms.Update();
      }

      return IdEmployeesExaminations;
    }

    /// <summary>
    /// Metoda kasuje rekord
    /// </summary>
    /// <returns>Pusty string lub informację o błędzie</returns>
    public string Delete()
    {
      // Deletes the audiogram row first, then this record through the base DBDelete, whose message
      // string is returned; this method hides BaseIMP.Delete.
      this.Audiograms.Delete();
      return base.DBDelete();
    }

    #endregion
  }
}
