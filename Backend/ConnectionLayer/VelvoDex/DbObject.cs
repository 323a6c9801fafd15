/*
 * Maps a subclass to the table named like its runtime type, reading and writing public properties
 * named like the columns through reflection. Insert, update and delete fill QueryValues from the
 * column metadata loaded by DbSQL and run parameterized statements through the base class, with
 * update falling back to insert when no row matches. FillObject loads properties from a DataRow,
 * GetPropertyValueStr builds a literal search filter, and GetDictionary resolves a name to an Id
 * through a static per-table cache.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data;
using System.Globalization;

namespace ConnectionLayer.VelvoDex
{
    [Serializable]
    public class DbObject : DbSQL
    {
        public DbObject()
        {
        }

        protected int DbInsert()
        {
            string ColumnsStr = "";
            string ValuesStr = "";
            string key = "";

            // Clears values left by an earlier statement, which would otherwise be bound too and
            // make Hashtable.Add throw on a repeated key.
            QueryValues.Clear();

            foreach (DataRow row in QueryTypes.Tables[0].Rows)
            {
                key = row["COLUMN_NAME"].ToString();

                PropertyInfo pi = this.GetType().GetProperty(key);

                if ((pi != null) && (row["CONSTRAINT_TYPE"].ToString() != "PRIMARY KEY"))
                {
                    QueryValues.Add(key, pi.GetValue(this, null).ToString());

                    // A foreign key still at 0 becomes the text null, which FillCommand binds as
                    // DBNull, so the column is inserted as NULL.
                    if ((QueryValues[key].ToString() == "0") && (row["CONSTRAINT_TYPE"].ToString() == "FOREIGN KEY"))
                        QueryValues[key] = "null";

                    // An empty character set marks a non-text column; commas become dots so 2,5
                    // from a comma-decimal culture is sent as 2.5.
                    if (row["CHARACTER_SET_NAME"].ToString() == "")
                        QueryValues[key] = QueryValues[key].ToString().Replace(',', '.');

                    ColumnsStr += key + " ,";
                    ValuesStr += "@" + key + " ,";
                }
            }

            // Drops the final comma of "Name ,Price ,"; with no eligible column the length is 0
            // and Substring throws.
            ColumnsStr = ColumnsStr.Substring(0, ColumnsStr.Length - 1);
            ValuesStr = ValuesStr.Substring(0, ValuesStr.Length - 1);

            // E.g. class Item gives INSERT INTO Item(Name ,Price ) VALUES (@Name ,@Price ); SELECT
            // SCOPE_IDENTITY() IDENT.
            this.Query = "INSERT INTO " + this.GetType().Name + "(" + ColumnsStr + ") VALUES (" + ValuesStr + "); SELECT SCOPE_IDENTITY() IDENT";

            return Convert.ToInt32(SQLRESULT("IDENT"));
        }


        /// <summary>
        /// Updates the row matched by IdentifyColumn, compared case-insensitively, or by the
        /// primary key when it is empty, and inserts instead when no row matches. Key columns stay
        /// in QueryValues because the WHERE binds them.
        /// </summary>
        protected void DbUpdate(string IdentifyColumn)
        {
            string key = "";
            string ValuesStr = "";
            string WhereStr = "";
            string IdStr = "";
            string IdNumeric = "";

            QueryValues.Clear();

            foreach (DataRow row in QueryTypes.Tables[0].Rows)
            {
                key = row["COLUMN_NAME"].ToString();

                PropertyInfo pi = this.GetType().GetProperty(key);

                if (pi != null)
                {
                    QueryValues.Add(key, pi.GetValue(this, null));

                    if (row["CHARACTER_SET_NAME"].ToString() == "")
                        QueryValues[key] = QueryValues[key].ToString().Replace(',', '.');

                    if (IdentifyColumn.ToUpper() == key.ToUpper())
                        WhereStr += key + "=@" + key + " AND ";

                    // SET skips primary keys and foreign keys at 0: Id=7 (PK), Name, CategoryId=0
                    // (FK) gives SET Name=@Name WHERE Id=@Id.
                    if (row["CONSTRAINT_TYPE"].ToString() != "PRIMARY KEY")
                    {
                        if (((QueryValues[key].ToString() != "0") || (row["CONSTRAINT_TYPE"].ToString() != "FOREIGN KEY")))
                            ValuesStr += key + "=@" + key + " ,";
                    }
                    else
                    {
                        IdStr = key;

                        if (IdentifyColumn == "")
                            WhereStr += key + "=@" + key + " AND ";
                    }
                }
            }

            ValuesStr = ValuesStr.Substring(0, ValuesStr.Length - 1);
            // Cuts "AND " off the trailing " AND "; an empty WHERE or SET list makes Substring
            // throw.
            WhereStr = WhereStr.Substring(0, WhereStr.Length - 4);

            Query = "SELECT " + IdStr + " FROM " + this.GetType().Name + " WHERE " + WhereStr;
            IdNumeric = SQLRESULT(IdStr);

            // An empty result means no row matched; DbInsert then clears and rebuilds QueryValues
            // without key columns, and its returned identity is discarded.
            if (IdNumeric != "")
            {
                Query = "UPDATE " + this.GetType().Name + " SET " + ValuesStr + " WHERE " + WhereStr;
                SQLNON();
            }
            else
                DbInsert();
        }

        protected void DbUpdate()
        {
            DbUpdate("");
        }

        protected void DBDelete()
        {
            DBDelete("");
        }

        /// <summary>
        /// Deletes the row matched on IdentifyColumn, which defaults to the first primary key
        /// column met; here the name comparison is case-sensitive.
        /// </summary>
        protected void DBDelete(string IdentifyColumn)
        {
            Hashtable Hashtable = new Hashtable();

            string WhereStr = "";
            DataSet DataSetSystem;

            if (this.GetType().GetProperty("DataSetSystem") != null)
                DataSetSystem = (DataSet)this.GetType().GetProperty("DataSetSystem").GetValue(this, null);
            else
                DataSetSystem = SQLDST("SELECT C.DATA_TYPE, C.COLUMN_NAME, TC.CONSTRAINT_TYPE, C.TABLE_NAME FROM information_schema.columns C LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU ON KCU.Table_Name=C.Table_Name AND KCU.COLUMN_NAME=C.COLUMN_NAME LEFT JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC ON TC.Table_Name=C.Table_Name AND KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE C.Table_Name='" + this.GetType().Name + "'");
            
            foreach (DataRow DataRow in DataSetSystem.Tables[0].Rows)
            {
                PropertyInfo pi = this.GetType().GetProperty(DataRow["COLUMN_NAME"].ToString());

                if (pi != null)
                {
                    // All mapped values are bound but only the identifying column is in the WHERE;
                    // SQLNON types them from QueryTypes and sends empty or null text as DBNull.
                    Hashtable.Add(DataRow["COLUMN_NAME"].ToString(), pi.GetValue(this, null));

                    if ((IdentifyColumn == "") && (DataRow["CONSTRAINT_TYPE"].ToString() == "PRIMARY KEY"))
                        IdentifyColumn = DataRow["COLUMN_NAME"].ToString();

                    if (IdentifyColumn == DataRow["COLUMN_NAME"].ToString())
                        WhereStr += DataRow["COLUMN_NAME"].ToString() + "=@" + DataRow["COLUMN_NAME"].ToString() + " AND ";
                }
            }

            WhereStr = WhereStr.Substring(0, WhereStr.Length - 4);

            SQLNON("DELETE FROM " + this.GetType().Name + " WHERE " + WhereStr, Hashtable);
        }

        /// <summary>
        /// DBNull cells read as empty text, leaving non-string properties unchanged and setting
        /// string ones to empty.
        /// </summary>
        public void FillObject(DataRow DataRow)
        {
            QueryValues.Clear();

            foreach (DataColumn DataColumn in DataRow.Table.Columns)
                FillProperty(DataColumn.ToString(), DataRow[DataColumn].ToString());
        }

        /// <summary>
        /// Converts by the property type's name: String is set trimmed; Single is parsed in the
        /// current culture and left unchanged if empty or unparsable; every other type, OrderType
        /// included, gets Convert.ToInt32 of non-empty text, which throws on text like 2.5. Names
        /// without a property are ignored.
        /// </summary>
        public void FillProperty(string PropertyName, string PropertyValue)
        {
            PropertyValue = PropertyValue.Trim();
            
            if (this.GetType().GetProperty(PropertyName) != null)
            {
                if (this.GetType().GetProperty(PropertyName).PropertyType.Name == "String")
                    this.GetType().GetProperty(PropertyName).SetValue(this, PropertyValue, null);

                else if (this.GetType().GetProperty(PropertyName).PropertyType.Name == "Single")
                {
					double Number = 0;
					
                    if ((PropertyValue != "") && (double.TryParse(PropertyValue, out Number)))
                        this.GetType().GetProperty(PropertyName).SetValue(this, (float)Number, null);
                }

                else if (this.GetType().GetProperty(PropertyName).PropertyType.Name == "OrderType")
                {
                    if (PropertyValue != "")
                        this.GetType().GetProperty(PropertyName).SetValue(this, Convert.ToInt32(PropertyValue), null);
                }

                else
                    if (PropertyValue != "")
                        this.GetType().GetProperty(PropertyName).SetValue(this, Convert.ToInt32(PropertyValue), null);
            }
        }

        /// <summary>
        /// Returns the Id of the row in Obj's DbTable whose Name equals Name; when absent it sets
        /// Obj's Name, invokes its parameterless Update and reloads the cached table so the new row
        /// is found.
        /// </summary>
        protected int GetDictionary(object Obj, string Name)
        {
            string TableName = Obj.GetType().GetProperty("DbTable").GetValue(Obj, null).ToString();

            FillDictionary(TableName);

            // Doubling quotes keeps the Select filter valid: O'Neil becomes Name='O''Neil'.
            DataRow[] DataRow = ((DataSet)Dictionary[TableName]).Tables[0].Select("Name='" + Name.Replace("'", "''") + "'");

            if (DataRow.Length == 0)
            {
                Obj.GetType().GetProperty("Name").SetValue(Obj, Name, null);
                Obj.GetType().GetMethod("Update").Invoke(Obj, null);                
                UpdateDictionary(TableName);
                DataRow = ((DataSet)Dictionary[TableName]).Tables[0].Select("Name='" + Name.Replace("'", "''") + "'");
            }
            
            // If the row is still missing after the insert, the array is empty and indexing it
            // throws.
            return Convert.ToInt32(DataRow[0]["Id"].ToString());
        }

        /// <summary>
        /// Builds a literal WHERE fragment for searches: varchar columns match LIKE '%value%',
        /// others match by equality, and empty, -1 or key-at-0 values count as unset. E.g. Item
        /// with Id=0 (PK), Name=ab, Price=2.5 gives Item.Name LIKE '%ab%' AND Item.Price=2.5;
        /// nothing set gives an empty string.
        /// </summary>
        public string GetPropertyValueStr()
        {
            string WhereStr = "";
            string PropertyValue;
            DataSet DataSetSystem;

            if (this.GetType().GetProperty("DataSetSystem") != null)
                DataSetSystem = (DataSet)this.GetType().GetProperty("DataSetSystem").GetValue(this, null);
            else
                DataSetSystem = SQLDST("SELECT C.DATA_TYPE, C.COLUMN_NAME, TC.CONSTRAINT_TYPE, C.TABLE_NAME FROM information_schema.columns C LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU ON KCU.Table_Name=C.Table_Name AND KCU.COLUMN_NAME=C.COLUMN_NAME LEFT JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC ON TC.Table_Name=C.Table_Name AND KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE C.Table_Name='" + this.GetType().Name + "'");
            
            foreach (DataRow DataRow in DataSetSystem.Tables[0].Rows)
            {
                PropertyInfo pi = this.GetType().GetProperty(DataRow["COLUMN_NAME"].ToString());

                if (pi != null)
                {
                    PropertyValue = pi.GetValue(this, null).ToString();

                    if ((PropertyValue != "") && (PropertyValue != "-1"))
                    {
                        if (DataRow["DATA_TYPE"].ToString() != "varchar")
                        {
                            if (((DataRow["CONSTRAINT_TYPE"].ToString() == "PRIMARY KEY") || (DataRow["CONSTRAINT_TYPE"].ToString() == "FOREIGN KEY")) && (PropertyValue == "0"))
                                continue;

                            WhereStr += this.GetType().Name + "." + DataRow["COLUMN_NAME"].ToString() + "=" + Convert.ToDouble(PropertyValue).ToString(CultureInfo.InvariantCulture) + " AND ";
                        }
                        else
                            WhereStr += (this.GetType().Name + "." + DataRow["COLUMN_NAME"].ToString() + " LIKE '%" +

                                PropertyValue.Replace("'", "''") + "%'") + " AND ";
                    }
                }
            }

            if (WhereStr != "")
                WhereStr = WhereStr.Substring(0, WhereStr.Length - 4);

            return WhereStr;
        }

        /// <summary>
        /// Whole-table cache keyed by table name, shared by every DbObject in the process;
        /// FillDictionary loads a table once and only UpdateDictionary reloads it.
        /// </summary>
        private static Hashtable Dictionary = Hashtable.Synchronized(new Hashtable());
        
        private void FillDictionary(string TableName)
        {
            if(!Dictionary.ContainsKey(TableName))
                Dictionary[TableName] = SQLDST("SELECT * FROM " + TableName);
        }

        private void UpdateDictionary(string TableName)
        {
            Dictionary[TableName] = SQLDST("SELECT * FROM " + TableName);
        }
    }
}
