using System;
using System.Data;
using System.Data.SqlClient;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Reflection;
using System.Web;

namespace DataLayer.VelvoDex.IMP
{
  /// <summary>
  /// Klasa bazowa.
  /// </summary>
  [Serializable]
  public class BaseIMP : DbObject
  {
    #region Protected methods

    /// <summary>
    /// Returns the date as dd-MM-yyyy with the day and month zero-padded, e.g. 5 March 2021 gives
    /// "05-03-2021". DateTime.MinValue means no date and gives an empty string.
    /// </summary>
    protected string GetDateStr(DateTime Date)
    {
      if (Date == DateTime.MinValue) return "";

      return (Date.Day.ToString().Length < 2 ? "0" + Date.Day.ToString() : Date.Day.ToString()) + "-" +
        (Date.Month.ToString().Length < 2 ? "0" + Date.Month.ToString() : Date.Month.ToString()) + "-" + Date.Year;
    }

    protected string GetBoolStr(bool Value)
    {
      return (Value ? "Tak" : "Nie");
    }

    protected void SaveCollection() { SaveCollection(this); }

    /// <summary>
    /// Saves the IMP objects this object holds, one level deep. A property whose type name contains
    /// "Generic" is treated as an indexed collection. Any other property whose type is in the
    /// DataLayer.VelvoDex.IMP namespace has its own Save called.
    /// </summary>
    protected void SaveCollection(object Obj)
    {
      foreach (PropertyInfo PI in Obj.GetType().GetProperties())
      {
        if (PI.GetValue(Obj, null) != null)
        {
          //Jeżeli jest to kolekcja to zapisz elementy kolekcji
          if (PI.PropertyType.FullName.IndexOf("Generic") != -1)
          {
            object Collection = PI.GetValue(Obj, null);
            Type CollectionType = Collection.GetType();

            //Tylko jeżeli kolekcja na indexerze
            if (CollectionType.GetProperty("Item") != null)
            {
              PropertyInfo ItemPI = CollectionType.GetProperty("Item");
              // Count stays -1 when there is no int Count property, so that collection is skipped.
              int Count = -1;
              if (CollectionType.GetProperty("Count") != null && (CollectionType.GetProperty("Count").PropertyType == typeof(int)))
                Count = (int)CollectionType.GetProperty("Count").GetValue(Collection, null);

              if (Count > 0)
              {
                object[] arr = new object[Count];

                for (int i = 0; i < Count; i++)
                {
                  object Item = ItemPI.GetValue(Collection, new object[] { i });

                  //Jeżeli element jest klasą IMP to go zapisz
                  if (Item.GetType().FullName.IndexOf("DataLayer.VelvoDex.IMP") != -1)
                  {
                    MethodInfo ItemSave = Item.GetType().GetMethod("Save");
                    ItemSave.Invoke(Item, null);
                  }
                }
              }
            }
          }
          //Jeżeli obiekt jest klasy IMP to wywołanie zapisu dla niego
          else if ((PI.PropertyType.FullName.IndexOf("DataLayer.VelvoDex.IMP") != -1))
          {
            MethodInfo Save = PI.GetValue(Obj, null).GetType().GetMethod("Save");

            if (Save != null) Save.Invoke(PI.GetValue(Obj, null), null);
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Wykonuje zapis zależnie od tego czy jest to nowy obiekt czy nie.
    /// </summary>
    /// <returns>Identyfikator utworzonego rekordu</returns>
    public int Save()
    {
      //Zapisuje odziedziczone obiekty
      SaveCollection();

      // Held objects are saved before this one, so their ids exist before this record is written.
      if (IsNew) return Insert();
      else return Update();
    }

    /// <summary>
    /// Wykonuje update na obiekcie.
    /// </summary>
    /// <returns>Identyfikator aktualizowanego rekordu</returns>
    public int Update()
    {
      base.DbUpdate();

      // The id property is found by name, "Id" plus the class name, e.g. IdExaminations on
      // Examinations. With no such property this returns 0.
      PropertyInfo ID = this.GetType().GetProperty("Id" + this.GetType().Name);
      if (ID != null) return int.Parse(ID.GetValue(this, null).ToString());
      else return 0;
    }

    /// <summary>
    /// Wykonuje delete na obiekcie.
    /// </summary>
    /// <returns>Pusty string lub informację o błędzie</returns>
    public string Delete()
    {
      return base.DBDelete();
    }

    /// <summary>
    /// Wykonuje insert na obiekcie.
    /// </summary>
    /// <returns>Identyfikator utworzonego rekordu</returns>
    public int Insert()
    {
      int Id = 0;

      // Without an "Id" + class name property no insert is run. IsNew is still cleared and 0 is
      // returned.
      PropertyInfo ID = this.GetType().GetProperty("Id" + this.GetType().Name);
      if (ID != null)
      {
        //Insert na rekordzie i pobranie nowoutworzonego identyfikatora
        Id = base.DbInsert();

        //Przypisanie utworzonego identyfikatora do propercji obiektu
        ID.SetValue(this, Id, null);
      }

      IsNew = false;

      return Id;
    }
  }
}
