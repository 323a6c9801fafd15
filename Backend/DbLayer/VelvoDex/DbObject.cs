/*
 * Maps a subclass to the database table named after the class, pairing each public property with
 * the column of the same name. Before any write, DbTypesFill loads the table's columns, data types
 * and key constraints into QueryTypes. The insert, update and delete methods walk those rows,
 * convert property values into QueryValues keyed by column name, build SQL text with matching
 * "@Column" markers, and run it through the DbSQL helpers, which bind QueryValues as parameters.
 * FillObject and FillForm copy values between properties and same-ID web controls, and
 * FillProperty turns text back into typed property values.
 */
using System;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DbLayer.VelvoDex
{
    [Serializable()]
    public class DbObject : DbSQL
    {
      
        /// <summary>
        /// True until FillObject(DataRow) loads the object from a query row.
        /// </summary>
        protected bool IsNew = true;

        protected DbObject()
        {
        }
        protected int DbInsert()
        {
            DbTypesFill();
            string Columns = "", Params = "", Column="";
            // QueryValues is instance state that FillCommand binds in full, so values left by an
            // earlier call must be dropped first.
            QueryValues.Clear();
            foreach (DataRow dRow in QueryTypes.Tables[0].Rows)
            {
                Column = dRow["COLUMN_NAME"].ToString();
                PropertyInfo _PropertyInfo = this.GetType().GetProperty(Column);
                if (_PropertyInfo != null && dRow["CONSTRAINT_TYPE"].ToString() != "PRIMARY KEY")
                {
                    if (_PropertyInfo.GetValue(this,null) != null)
                    {
                        string value = _PropertyInfo.GetValue(this, null).ToString();
			// The two named enum types are stored as their integer values, parsed back from the
			// enum name that ToString produced.
			if (_PropertyInfo.PropertyType.FullName == "DataLayer.VelvoDex.IMP.Sex")
                        {
                            QueryValues.Add(Column, Convert.ToInt32(Enum.Parse(typeof(DataLayer.VelvoDex.IMP.Sex), value)));
                        }
                        else if (_PropertyInfo.PropertyType.FullName == "DataLayer.VelvoDex.IMP.EmploeeStatus")
                        {
                            QueryValues.Add(Column, Convert.ToInt32(Enum.Parse(typeof(DataLayer.VelvoDex.IMP.EmploeeStatus), value)));
                        }
                        else if (_PropertyInfo.PropertyType.FullName.IndexOf("System") == -1)
                        {
                            QueryValues.Add(Column, Convert.ToInt32(value));
                        }
                        else
                        {
                            // For date columns, text that fails to parse or the default
                            // DateTime.MinValue becomes the text "null", which FillCommand binds
                            // as DBNull, so an unset DateTime property inserts NULL.
                            if (dRow["DATA_TYPE"].ToString().IndexOf("date") >= 0)
                            {
                                DateTime DT;
                                DateTime.TryParse(value, out DT);
                                if (DT == DateTime.MinValue)
                                    QueryValues.Add(Column, "null");
                                else
                                    QueryValues.Add(Column, value);
                            }
                            else
                                QueryValues.Add(Column, value);
                        }

                        // A foreign key of 0 becomes null, bound as DBNull, so an unset reference
                        // inserts NULL rather than key 0.
                        if (dRow["CONSTRAINT_TYPE"].ToString() == "FOREIGN KEY")
                        {
                            if (QueryValues[Column].ToString() == "0")
                                QueryValues[Column] = null;
                        }
                        else
                        {
                            // An empty CHARACTER_SET_NAME marks a non-character column; decimal
                            // commas there become dots, e.g. "3,5" to "3.5", and FillCommand turns
                            // dots back into commas for float columns.
                            if (dRow["CHARACTER_SET_NAME"].ToString() == "" && QueryValues[Column]!=null)
                                QueryValues[Column] = QueryValues[Column].ToString().Replace(',', '.');
                        }
                        
                        Columns += Column + " ,";
                        Params += "@" + Column + " ,";
                    }
                }
            }

            // Drops the trailing comma, leaving "Name ,Age "; with no columns collected the length
            // is 0 and Substring throws ArgumentOutOfRangeException.
            Columns = Columns.Substring(0, Columns.Length - 1);
            Params = Params.Substring(0, Params.Length - 1);
            // The batch returns SCOPE_IDENTITY() as IDENT; SQLRESULT reads it from the first row,
            // and an empty result makes Convert.ToInt32 throw FormatException.
            this.Query = "INSERT INTO "+GetType().Name+"(" + Columns + ") VALUES (" + Params + "); SELECT SCOPE_IDENTITY() IDENT";
            return Convert.ToInt32(this.SQLRESULT("IDENT"));
        }
        /// <summary>
        /// With no identify column, the primary key forms the WHERE clause.
        /// </summary>
        protected void DbUpdate()
        {
            DbUpdate(""); 
        }

        /// <summary>
        /// Updates the row chosen by IdentifyColumn, matched case-insensitively against column
        /// names, or by the primary key when it is empty, and only if a SELECT with that WHERE
        /// finds a row. Null properties are skipped; unlike DbInsert, a foreign key of 0 is left
        /// out of the SET list rather than written as NULL.
        /// </summary>
        protected void DbUpdate(string IdentifyColumn)
        {

            DbTypesFill();

            string Columns = "", Where="", Column="", IdentCol="";
            QueryValues.Clear();
            foreach (DataRow dRow in QueryTypes.Tables[0].Rows)
            {
                Column = dRow["COLUMN_NAME"].ToString();
                PropertyInfo _PropertyInfo = this.GetType().GetProperty(Column);
                if (_PropertyInfo != null)
                {
                    if (_PropertyInfo.GetValue(this, null) != null)
                    {
                        string value = _PropertyInfo.GetValue(this, null).ToString();

			if (_PropertyInfo.PropertyType.FullName == "DataLayer.VelvoDex.IMP.Sex")
                        {
                            QueryValues.Add(Column, Convert.ToInt32(Enum.Parse(typeof(DataLayer.VelvoDex.IMP.Sex), value)));
                        }
                        else if (_PropertyInfo.PropertyType.FullName == "DataLayer.VelvoDex.IMP.EmploeeStatus")
                        {
                            QueryValues.Add(Column, Convert.ToInt32(Enum.Parse(typeof(DataLayer.VelvoDex.IMP.EmploeeStatus), value)));
                        }
                        else if (_PropertyInfo.PropertyType.FullName.IndexOf("System") == -1)
                        {
                            QueryValues.Add(Column, Convert.ToInt32(value));
                        }
                        else
                        {
                            if (dRow["DATA_TYPE"].ToString().IndexOf("date")>=0)
                            {
                                DateTime DT;
                                DateTime.TryParse(value, out DT);
                                if (DT == DateTime.MinValue)
                                    QueryValues.Add(Column, "null");
                                else
                                    QueryValues.Add(Column, value);
                            }
                            else
                                QueryValues.Add(Column, value);
                        }

                        // Every value added above is non-null, so this comma-to-dot rewrite
                        // applies to all non-character columns, including the one used in WHERE.
                        if (dRow["CHARACTER_SET_NAME"].ToString() == "")
                            QueryValues[Column] = QueryValues[Column].ToString().Replace(',', '.');

                        // A named identify column joins WHERE even when it is also in SET; both
                        // refer to the same single @Column parameter.
                        if (IdentifyColumn.ToUpper() == Column.ToUpper())
                            Where = Where + Column + "=@" + Column + " AND ";
                        // Primary-key columns never go into SET; the last one seen is kept as
                        // IdentCol for the existence check.
                        if (dRow["CONSTRAINT_TYPE"].ToString() != "PRIMARY KEY")
                        { 
                            if(!(QueryValues[Column].ToString() == "0" && dRow["CONSTRAINT_TYPE"].ToString() == "FOREIGN KEY"))
                            Columns = Columns + Column + "=@" + Column + " ,";
                        }
                        else
                        {
                            IdentCol = Column;
                            if (IdentifyColumn == "")
                                Where = Where + Column + "=@" + Column + " AND "; 
                        }
                    }
                }
               
            }
            // Cuts the trailing comma and the "AND " of the last " AND ", leaving e.g. "Id=@Id ";
            // an empty SET or WHERE list makes Substring throw.
            Columns = Columns.Substring(0, Columns.Length - 1);
            Where = Where.Substring(0, Where.Length - 4);
            // SQLRESULT returns "" when no row matches or the key value is NULL, and then no
            // UPDATE runs.
            this.Query = "SELECT "+ IdentCol + " FROM " + GetType().Name + " WHERE " + Where;
            string Identify =  this.SQLRESULT(IdentCol);
            if (Identify != "")
            {
                this.Query = "UPDATE " + GetType().Name + " SET " + Columns + " WHERE " + Where;
                this.SQLNON();
            }
        }
        
        /// <summary>
        /// Copies form input into properties: for each public property, a control with the same ID
        /// inside Obj is read according to its runtime type name and the text goes through
        /// FillProperty. A CheckBoxList gives its selected values joined by "#", e.g. "1" and "3"
        /// checked give "1#3"; the date user control is read through its Date property by
        /// reflection. Any other control type passes "", which sets string properties to "",
        /// Boolean ones to false, and leaves other types unchanged.
        /// </summary>
        public void FillObject(Control Obj)
        {
            
            PropertyInfo[] _PropertyInfoArr = GetType().GetProperties();
            for (int i = 0; i < _PropertyInfoArr.Length; i++)
            {
                PropertyInfo _PropertyInfo = _PropertyInfoArr[i];
                if (Obj.FindControl(_PropertyInfo.Name) != null)
                {
                    string Value = "";
                    switch (Obj.FindControl(_PropertyInfo.Name).GetType().Name)
                    {
                        case "TextBox":
                            Value = ((TextBox)Obj.FindControl(_PropertyInfo.Name)).Text;
                            break;
                        case "DropDownList":
                            Value = ((DropDownList)Obj.FindControl(_PropertyInfo.Name)).SelectedValue;
                            break;
                        case "RadioButtonList":
                            Value = ((RadioButtonList)Obj.FindControl(_PropertyInfo.Name)).SelectedValue;
                            break;
                        case "CheckBoxList":
                            foreach (ListItem li in ((CheckBoxList)Obj.FindControl(_PropertyInfo.Name)).Items)
                                if (li.Selected)
                                    Value = Value + li.Value + "#";
                            if (Value != "")
                                Value = Value.Substring(0, Value.Length - 1);
                            break;
                        case "controls_date_datecontrol_ascx":
                            Value = Obj.FindControl(_PropertyInfo.Name).GetType().GetProperty("Date").GetValue(Obj.FindControl(_PropertyInfo.Name),null).ToString();
                            break;
                        default:
                            break;
                    }
                    
                    FillProperty(_PropertyInfo.Name, Value);
                }
            }
        }
        /// <summary>
        /// Writes each non-null property value, as text, into the control with the same ID; null
        /// properties are skipped, so their controls keep what they held.
        /// </summary>
        public void FillForm(Control Control)
        {
           
            PropertyInfo[] _PropertyInfoArr = GetType().GetProperties();
            for (int i = 0; i < _PropertyInfoArr.Length; i++)
            {
                PropertyInfo _PropertyInfo = _PropertyInfoArr[i];
                if (Control.FindControl(_PropertyInfo.Name) != null)
                {
                    if (_PropertyInfo.GetValue(this, null) != null)
                    {
                        string Value = _PropertyInfo.GetValue(this, null).ToString();
                        switch (Control.FindControl(_PropertyInfo.Name).GetType().Name)
                        {
                            case "TextBox":
                                ((TextBox)Control.FindControl(_PropertyInfo.Name)).Text = Value;
                                break;
                            case "DropDownList":
                                ((DropDownList)Control.FindControl(_PropertyInfo.Name)).SelectedValue = Value;
                                break;
                            case "RadioButtonList":
                                ((RadioButtonList)Control.FindControl(_PropertyInfo.Name)).SelectedValue = Value;
                                break;
                            case "CheckBoxList":
                                // The "#"-joined text is split and each item whose value matches
                                // is checked; items already checked are not cleared.
                                string[] CheckBoxValues = Value.Split('#');
                                foreach (string ValueItem in CheckBoxValues)
                                    for (int Index = 0; Index < ((CheckBoxList)Control.FindControl(_PropertyInfo.Name)).Items.Count; Index++)
                                        if (((CheckBoxList)Control.FindControl(_PropertyInfo.Name)).Items[Index].Value == ValueItem)
                                            ((CheckBoxList)Control.FindControl(_PropertyInfo.Name)).Items[Index].Selected = true;
                                break;
                            case "controls_date_datecontrol_ascx":
                                PropertyInfo DateProperty = Control.FindControl(_PropertyInfo.Name).GetType().GetProperty("Date");
                                // DateTime.MinValue, the unset default, is not pushed into the
                                // date control.
                                if (Convert.ToDateTime(Value) != DateTime.MinValue)
                                        DateProperty.SetValue(Control.FindControl(_PropertyInfo.Name), Convert.ToDateTime(Value), null);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes by primary key and returns the error text from SQLNON, "" on success.
        /// </summary>
        protected string DBDelete()
        {
            return DBDelete("");
        }
        /// <summary>
        /// Deletes the row matched by IdentifyColumn, compared case-sensitively here, or by the
        /// first primary-key column found when it is empty, so a composite key filters on its first
        /// column only. Each mapped column still gets a QueryValues entry, except those whose type
        /// name contains "VelvoDex", though only the WHERE column is referenced.
        /// </summary>
        protected string DBDelete(string IdentifyColumn)
        {
             DbTypesFill();

            string Where = "", Column = "";
            QueryValues.Clear();
            foreach (DataRow dRow in QueryTypes.Tables[0].Rows)
            {
                Column = dRow["COLUMN_NAME"].ToString();
                PropertyInfo _PropertyInfo = this.GetType().GetProperty(Column);
                if (_PropertyInfo != null)
                {
                    // Convert.ToString turns a null property into "", whereas the insert and
                    // update paths skip null properties.
                    string value = Convert.ToString(_PropertyInfo.GetValue(this, null));

                    if (_PropertyInfo.PropertyType.FullName.IndexOf("VelvoDex") != -1)
                    { }
                    else if (_PropertyInfo.PropertyType.FullName.IndexOf("System") == -1)
                    {
                        QueryValues.Add(Column, Convert.ToInt32(value));
                    }
                    else
                    {
                        if (dRow["DATA_TYPE"].ToString().IndexOf("date") >= 0)
                        {
                            DateTime DT;
                            DateTime.TryParse(value, out DT);
                            if (DT == DateTime.MinValue)
                                QueryValues.Add(Column, "null");
                            else
                                QueryValues.Add(Column, value);
                        }
                        else
                            QueryValues.Add(Column, value);
                    }
    
                    if (IdentifyColumn == "" && dRow["CONSTRAINT_TYPE"].ToString() == "PRIMARY KEY")
                        IdentifyColumn = Column;
                    if (IdentifyColumn == Column)
                        Where = Where + Column + "=@" + Column + " AND ";
                    
                }

            }
            // Cuts the trailing "AND " as in DbUpdate; with no key column found, Where is empty
            // and Substring throws.
            Where = Where.Substring(0, Where.Length - 4);
            Query = "DELETE FROM " + GetType().Name + " WHERE " + Where;
            return SQLNON();
        }
        /// <summary>
        /// Loads this object from a query row: each column name goes to FillProperty with the
        /// cell's text, DBNull becoming "", and columns without a same-named property are ignored.
        /// QueryValues is cleared so that no earlier values get bound later.
        /// </summary>
        protected void FillObject(DataRow DataRow)
        {
            IsNew = false;
            QueryValues.Clear();
            foreach (DataColumn column in DataRow.Table.Columns)
            {
                FillProperty(column.ToString(), DataRow[column].ToString());
            }
        }
        /// <summary>
        /// Sets a property from trimmed text, choosing the conversion by the short name of the
        /// property type; unknown names are ignored. Empty text leaves non-string properties
        /// unchanged except Boolean, which becomes false. Single and the int fallback use TryParse,
        /// so bad text leaves them as they were, while DateTime.Parse and Convert.ToInt32 throw on
        /// it.
        /// </summary>
        protected void FillProperty(string PropertyName, string PropertyValue)
        {
            PropertyValue = PropertyValue.Trim();
            double tmpD;
            if (GetType().GetProperty(PropertyName) != null)
            {
                if (GetType().GetProperty(PropertyName).PropertyType.Name == "String")
                    GetType().GetProperty(PropertyName).SetValue(this, PropertyValue, null);
                else if (GetType().GetProperty(PropertyName).PropertyType.Name == "DateTime")
                {
                    if (PropertyValue!="")
                        GetType().GetProperty(PropertyName).SetValue(this, DateTime.Parse(PropertyValue), null);
                }
                else if (GetType().GetProperty(PropertyName).PropertyType.Name == "Boolean")
                {
                    // Empty, "false" in any letter case, or "0" give false; anything else, such as
                    // "1" or "yes", gives true.
                    if (PropertyValue == "" || PropertyValue.ToUpper() == "FALSE" || PropertyValue == "0")
                        GetType().GetProperty(PropertyName).SetValue(this, false, null);
                    else
                        GetType().GetProperty(PropertyName).SetValue(this, true, null);
                }
                else if (GetType().GetProperty(PropertyName).PropertyType.Name == "Single")
                {
                    // Parsed as a double and narrowed to float; text that double.TryParse rejects
                    // leaves the property as it was.
                    tmpD = 0.0;
                    if (PropertyValue != "" && double.TryParse(PropertyValue, out tmpD))
                        GetType().GetProperty(PropertyName).SetValue(this, (float)tmpD, null);
                }
                else if (GetType().GetProperty(PropertyName).PropertyType.Name == "Sex")
                {
                    // The text must be numeric, such as "1" from a data row; an enum name makes
                    // Convert.ToInt32 throw FormatException.
                    if (PropertyValue != "")
                        GetType().GetProperty(PropertyName).SetValue(this, Convert.ToInt32(PropertyValue), null);
                }
                else
                {
                    // Every other type is treated as int: "42" sets 42, while "" or "4.5" leaves
                    // the property unchanged.
                    int tmpI;
                    if (PropertyValue != "" && int.TryParse(PropertyValue, out tmpI))
                        GetType().GetProperty(PropertyName).SetValue(this, tmpI, null);
                }
            }

         

        }
    }

}
