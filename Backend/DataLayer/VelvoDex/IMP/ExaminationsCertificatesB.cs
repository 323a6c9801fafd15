/*
 * Holds the B certificate fields for one employee examination, with MoveText and Description in
 * place of the A form's NextDate. The id constructor builds an ExaminationsCertificates helper
 * named "EmployeesExaminationsB" and has it fill this object. Save passes the object back to that
 * same helper.
 */
using System;
using DataLayer.VelvoDex.IMP;

namespace DataLayer.VelvoDex.IMP {
   public class ExaminationsCertificatesB : BaseIMP {
      #region Private members

      private string _NameAll;
      private DateTime _Date;
      private DateTime _BirthDate;
      private string _Address;
      private string _WorkPlaceAddress;
      private string _WorkPlace;
      private string _Result;
      private string _MoveText;
      private string _Description;
      /// <summary>
      /// Created only by the id constructor, so Save works only on instances built with an
      /// examination id.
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
      public string MoveText {
         get { return this._MoveText; }
         set { this._MoveText = value; }
      }
      public string Description {
         get { return this._Description; }
         set { this._Description = value; }
      }
      #endregion
      #region Constructors

      public ExaminationsCertificatesB() {

      }

      public ExaminationsCertificatesB(int IdEmployeesExaminations) {
         // Uses a different name than the A form's "EmployeesExaminations", so the two certificate
         // forms are handled separately for the same examination id.
         _ExaminationsCertificates = new ExaminationsCertificates(IdEmployeesExaminations, "EmployeesExaminationsB");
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
