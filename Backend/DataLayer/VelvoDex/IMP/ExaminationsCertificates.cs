using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   /// <summary>
   /// One stored XML document per (IdParent, TableName) pair. TableName lets several certificate
   /// kinds share an IdParent without clashing.
   /// </summary>
   [Serializable]
   public class ExaminationsCertificates : BaseIMP {
      #region Private members

      private int _IdExaminationsCertificates;
      private int _IdParent;
      private string _TableName;
      private string _XML;

      #endregion

      #region Properties

      public int IdExaminationsCertificates {
         get { return this._IdExaminationsCertificates; }
         set { this._IdExaminationsCertificates = value; }
      }
      public int IdParent {
         get { return this._IdParent; }
         set { this._IdParent = value; }
      }
      public string TableName {
         get { return this._TableName; }
         set { this._TableName = value; }
      }
      public string XML {
         get { return this._XML; }
         set { this._XML = value; }
      }

      #endregion

      #region Constructors

      public ExaminationsCertificates() {
      }
      public ExaminationsCertificates(DataRow DataRow) {
         FillObject(DataRow);
      }
      /// <summary>
      /// IdParent and TableName are set before the lookup so the keys stay on the object when no
      /// row exists. Only the first matching row is loaded.
      /// </summary>
      public ExaminationsCertificates(int IdParent, string TableName) {
         this.IdParent = IdParent;
         this.TableName = TableName;
         Query = "SELECT * FROM ExaminationsCertificates WHERE IdParent=@IdParent AND TableName=@TableName";
         QueryValues.Add("IdParent", IdParent);
         QueryValues.Add("TableName", TableName);
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }

      #endregion

      #region Public members

      /// <summary>
      /// XmlSerializer writes only public members of Source. Save runs after XML is assigned so the
      /// stored row holds the new text.
      /// </summary>
      public void Serialize(object Source) {
         XmlSerializer XmlSerializer = null;

         StringWriter StringWriter = new StringWriter();
         XmlSerializer = new XmlSerializer(Source.GetType());
         XmlSerializer.Serialize(StringWriter, Source);
         StringWriter.Close();
         XML = StringWriter.ToString();
         Save();
      }

      /// <summary>
      /// When XML is null, Source is left as it is. Otherwise a fresh instance is read and its
      /// public properties are copied onto Source by name.
      /// </summary>
      public void DeSerialize(object Source) {
         XmlSerializer XmlSerializer = null;
         if (XML != null) {
            StringReader StringReader = new StringReader(XML);
            XmlSerializer = new XmlSerializer(Source.GetType());
            XmlReaderSettings XmlReaderSettings = new XmlReaderSettings();
            // A DTD in the stored text makes Deserialize throw, and no external resources are
            // resolved.
            XmlReaderSettings.DtdProcessing = DtdProcessing.Prohibit;
            XmlReaderSettings.XmlResolver = null;
            Object objResult = XmlSerializer.Deserialize(XmlReader.Create(StringReader, XmlReaderSettings));
            if (StringReader != null) StringReader.Close();
            foreach (PropertyInfo PropertyInfo in objResult.GetType().GetProperties()) {
               if (Source.GetType().GetProperty(PropertyInfo.Name) != null) Source.GetType().GetProperty(PropertyInfo.Name).SetValue(Source, PropertyInfo.GetValue(objResult, null), null);
            }
         }
      }
      #endregion
   }
}
