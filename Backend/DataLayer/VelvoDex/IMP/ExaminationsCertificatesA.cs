/*
 * Holds certificate fields for one employee examination and moves them to and from storage through
 * an ExaminationsCertificates helper. The id constructor creates the helper with the name
 * "EmployeesExaminations" and has it fill this object's properties. Save later hands the object
 * back to the same helper to write.
 */
using System;
using DataLayer.VelvoDex.IMP;

namespace DataLayer.VelvoDex.IMP {
   public class ExaminationsCertificatesA : BaseIMP {
      #region Private members

      private string _NameAll;
      private DateTime _Date;
      private DateTime _BirthDate;
      private string _Address;
      private string _WorkPlaceAddress;
      private string _WorkPlace;
      private string _Result;
      private DateTime _NextDate;
      /// <summary>
      /// Set only by the id constructor; Save depends on it, so call Save only on instances built
      /// with an examination id.
      /// </summary>
      private ExaminationsCertificates _ExaminationsCertificates;
      #endregion

      #region Properties
      public string NameAll {
         get { return this._NameAll; }
         set { this._NameAll = value; }
      }
      public DateTime Date {
         get { return this._Date; }
         set { this._Date = value; }
      }
      public DateTime BirthDate {
         get { return this._BirthDate; }
         set { this._BirthDate = value; }
      }
      public DateTime NextDate {
         get { return this._NextDate; }
         set { this._NextDate = value; }
      }
      public string Address {
         get { return this._Address; }
         set { this._Address = value; }
      }
      public string WorkPlaceAddress {
         get { return this._WorkPlaceAddress; }
         set { this._WorkPlaceAddress = value; }
      }
      public string WorkPlace {
         get { return this._WorkPlace; }
         set { this._WorkPlace = value; }
      }
      public string Result {
         get { return this._Result; }
         set { this._Result = value; }
      }
      #endregion
      #region Constructors
      public ExaminationsCertificatesA() {

      }

      public ExaminationsCertificatesA(int IdEmployeesExaminations) {
         // For the same examination id, the second argument selects the A form; the B form passes
         // a different name.
         _ExaminationsCertificates = new ExaminationsCertificates(IdEmployeesExaminations, "EmployeesExaminations");
         _ExaminationsCertificates.DeSerialize(this);
      }

      #endregion
      #region Public menbers


      public void Save() {
         _ExaminationsCertificates.Serialize(this);
      }

      #endregion
   }
}
