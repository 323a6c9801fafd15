/*
 * Holds an error message and its IdErr as a BaseIMP record; the string constructor only sets
 * Message, leaving IdErr at 0, and nothing is read from the database.
 */
using Tools.VelvoDex;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP
{
  public class Err : BaseIMP, ITable
  {
    #region Private Properties

    private string _Message;
	  private int _IdErr;

    #endregion

    #region Public Properties

    public string Message
    {
      get { return _Message; }
      set { _Message = value; }
    }
    
	  public int IdErr
	  {
		  get { return _IdErr;}
		  set { _IdErr = value;}
	  }

    #endregion

    #region Constructors

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    public Err()
    {

    }

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    /// <param name="Message">Wiadomość błędu</param>
    public Err(string Message)
    {
      this.Message = Message;
    }

    #endregion
  }
}
