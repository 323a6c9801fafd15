/*
 * Runs SQL Server queries over the session connection from DbConnection, with three ways of
 * supplying parameters. Instance calls use the Query field and bind every QueryValues entry in
 * FillCommand, typing each from the schema rows that DbTypesFill loads into QueryTypes. The
 * positional overloads bind @p1, @p2 and so on to the bare "@" markers that DbCommand.CreateSQL
 * renumbers, and the Hashtable overloads bind keys as given. Readers use
 * CommandBehavior.CloseConnection, so closing one closes the shared connection, and each method
 * opens it only when its State is Closed.
 */
using System;
using System.Collections;
using System.Data;

using System.Data.SqlClient;
using System.Web;


namespace DbLayer.VelvoDex {
    [Serializable()]
    public class DbSQL {
        /// <summary>
        /// When false, the non-reader methods leave the session connection open after running.
        /// </summary>
        private bool IsClose = false;
        /// <summary>
        /// SQL text for the parameterless SQL, SQLDST and SQLNON calls and for
        /// SQLRESULT(columnName); set it before calling them.
        /// </summary>
        public string Query;

        #region QueryValues
        /// <summary>
        /// One parameter is bound per key; Hashtable.Add throws on a repeated key, so callers clear
        /// it between commands.
        /// </summary>
        protected Hashtable QueryValues = new Hashtable();   // Custom Query Values  
        /// <summary>
        /// Stays null for a plain DbSQL; a subclass loads it once per instance.
        /// </summary>
        protected DataSet QueryTypes;   // Custom Query Types

        /// <summary>
        /// Static, so it is built on first use and shared by all instances.
        /// </summary>
        private static Hashtable DBTypes;
       
        #endregion
        public DbSQL()
        {
        
        }
        public void QueryValuesAdd(string Key,string Value)
        {
            QueryValues.Add(Key,Value);
        }
        public void QueryValuesAdd(string Key, int Value)
        {
            QueryValues.Add(Key, Value);
        }
        public void QueryValuesAdd(string Key, DateTime Value)
        {
            QueryValues.Add(Key, Value);
        }

        /// <summary>
        /// Ensures the type map exists and, for subclasses, the schema rows. The LEFT JOINs give
        /// each row the column's data type, name, constraint type (NULL when it has none) and
        /// character set for the table named like the class, and a column in several constraints
        /// yields several rows.
        /// </summary>
        protected void DbTypesFill()
        {
            if (DBTypes == null)
            {
                Hashtable Types = new Hashtable();
                Types.Add("int", SqlDbType.Int);
                Types.Add("tinyint", SqlDbType.TinyInt);
                Types.Add("float", SqlDbType.Float);
                Types.Add("varchar", SqlDbType.VarChar);
                Types.Add("nvarchar", SqlDbType.NVarChar);
                Types.Add("date", SqlDbType.Date);
                Types.Add("datetime", SqlDbType.DateTime);
                Types.Add("smalldatetime", SqlDbType.SmallDateTime);
                Types.Add("bit", SqlDbType.Bit);
                DBTypes = Types;
            }
            // This goes through SQLDST(query, params), which binds @p1 positionally and never
            // calls FillCommand, so it cannot loop back here.
            if (QueryTypes == null && this.GetType().Name != "DbSQL")
                QueryTypes = SQLDST("SELECT C.DATA_TYPE, C.COLUMN_NAME, TC.CONSTRAINT_TYPE, C.TABLE_NAME, C.CHARACTER_SET_NAME" +
                " FROM information_schema.columns C LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU ON KCU.Table_Name=C.Table_Name AND KCU.COLUMN_NAME=C.COLUMN_NAME" +
                " LEFT JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC ON TC.Table_Name=C.Table_Name AND KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME" +
                " WHERE C.Table_Name=@p1", this.GetType().Name);
        }

        /// <summary>
        /// Wykonuje zapytanie SQL
        /// </summary>
        /// <returns>string</returns>
        public string SQLNON()
        {
            // Uses the session connection and binds QueryValues.
            return SQLNON(DbConnection.GetConnection());
        }
        public string SQLNON(SqlConnection conn)
        {
            return SQLNON(conn, true);
        }
        /// <summary>
        /// Runs Query as a non-query and reports failures as text instead of throwing: messages
        /// from parameter binding and from execution are concatenated, and "" means success.
        /// Opening the connection is outside both try blocks, so a failed Open still throws.
        /// FillParams false sends the command with no parameters.
        /// </summary>
        public string SQLNON(SqlConnection conn,bool FillParams)
        {
            string sError = "";

            SqlCommand cmd = DbCommand.GetCommand(Query, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            try
            {
                if (FillParams)
                    FillCommand(cmd);
            }
            catch (Exception ex) { sError += ex.Message; }
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) { sError += ex.Message; }
            if (IsClose) conn.Close();
            return sError;
        }

        /// <summary>
        /// Zwaraca SQLDataReader z wynikiem zapytania SQL
        /// </summary>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader SQL()
        {
            SqlConnection conn = DbConnection.GetConnection();
            SqlCommand cmd = DbCommand.GetCommand(Query, conn);
            // On its first call FillCommand may run the schema query on the shared connection,
            // opening it; the state check below then skips a second Open.
            FillCommand(cmd);
            if (conn.State == ConnectionState.Closed) conn.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        /// <summary>
        /// Zwraca ciąg znaków z podanej kolumny pierwszego wiersza zapytania
        /// </summary>
        /// <param name="columnName">string</param>
        /// <returns>string</returns>
        public string SQLRESULT(string columnName)
        {
            // Returns the named column of the first row as text, "" when there is no row or the
            // value is NULL; closing the reader also closes the session connection.
            string result = "";
            SqlDataReader dr = SQL();
            if (dr.Read())
                result = dr[columnName].ToString();
            dr.Close();
            return result;
        }
        /// <summary>
        /// Null and the text "null" both bind DBNull. Otherwise the SqlDbType comes from the first
        /// schema row whose COLUMN_NAME equals the key, when its DATA_TYPE is in the type map, and
        /// is left to inference from the value when not.
        /// </summary>
        private void FillCommand(SqlCommand cmd)
        {
            DbTypesFill();
            foreach (string Key in QueryValues.Keys)
            {
                SqlParameter _param = new SqlParameter();
                if (QueryValues[Key] == null)
                    cmd.Parameters.Add(Key, DBNull.Value);
                else
                {
                    _param.ParameterName = Key;
                    if (QueryValues[Key].ToString() == "null")
                        _param.Value = DBNull.Value;
                    else
                        _param.Value = QueryValues[Key];
                    if (QueryTypes != null)
                        if (QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'").Length > 0)
                            if (DBTypes[QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'")[0]["DATA_TYPE"].ToString()] != null)
                                _param.SqlDbType = (System.Data.SqlDbType)DBTypes[QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'")[0]["DATA_TYPE"].ToString()];
                    // Float values are sent as text with dots turned into commas, e.g. "3.5"
                    // becomes "3,5", reversing the rewrite DbObject applies to non-character
                    // columns.
                    if (_param.SqlDbType == SqlDbType.Float)
                        _param.Value = _param.Value.ToString().Replace('.', ',');
                    cmd.Parameters.Add(_param);
                }
            }
        }
        /// <summary>
        /// Zwraca DataSet na podstawie Query
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet SQLDST()
        {
            SqlConnection conn = DbConnection.GetConnection();
            if (conn.State == ConnectionState.Closed) conn.Open();
            SqlCommand cmd = DbCommand.GetCommand(Query, conn);
            FillCommand(cmd);
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataSet dst = new DataSet();
            // The first result table is named "0"; the adapter leaves the already open connection
            // open.
            da.Fill(dst, "0");
            if (IsClose) conn.Close();
            return dst;
        }
        /// <summary>
        /// Zwaraca SQLDataReader z wynikiem zapytania SQL
        /// na podstawie przekazanego zapytania SQL oraz
        /// wartościami parametrów.
        /// </summary>
        /// <param name="query">Zapytanie SQL</param>
        /// <param name="param">Ciąg znaków albo liczb oddzielonych przecinkami</param>
        /// <returns></returns>
        public SqlDataReader SQL(string query, params string[] param)
        {
            // Binds the i-th value to @p(i+1), the names CreateSQL gives bare "@" markers: "Id=@
            // AND Name=@" with "5" and "x" binds @p1 to "5" and @p2 to "x". A value equal to
            // "null" in any letter case binds DBNull.
            SqlConnection conn = DbConnection.GetConnection();
            SqlCommand cmd = DbCommand.GetCommand(query, conn);

            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }

            if (conn.State == ConnectionState.Closed) conn.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        public SqlDataReader SQL(string query, Hashtable Hashtable)
        {
            SqlConnection conn = DbConnection.GetConnection();
            SqlCommand cmd = DbCommand.GetCommand(query, conn);

            // Keys become parameter names exactly as given and values are bound as their ToString
            // text, with no type from the schema.
            foreach (string Key in Hashtable.Keys)
            {
                cmd.Parameters.Add(Key, Hashtable[Key].ToString());
            }
            if (conn.State == ConnectionState.Closed) conn.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        /// <summary>
        /// Zwraca DataSet na podstawie przekazanego zapytania SQL
        /// oraz wartościami parametrów.
        /// </summary>
        /// <param name="query">Zapytanie SQL</param>
        /// <param name="param">Ciąg znaków albo liczb oddzielonych przecinkami</param>
        /// <returns></returns>
        public DataSet SQLDST(string query, params string[] param)
        {
            // Same positional binding as SQL(query, params); DbTypesFill uses this overload for
            // the schema query.
            SqlConnection conn = DbConnection.GetConnection();
            if (conn.State == ConnectionState.Closed) conn.Open();
            SqlCommand cmd = DbCommand.GetCommand(query, conn);
 
            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataSet dst = new DataSet();
            da.Fill(dst, "0");
            if (IsClose) conn.Close();
            return dst;
        }
        /// <summary>
        /// Wykonuje nie kwerendę na podstawie przekazanego zapytania SQL
        /// oraz wartościami parametrów.
        /// </summary>
        /// <param name="query">Zapytanie SQL</param>
        /// <param name="param">Ciąg znaków albo liczb oddzielonych przecinkami</param>
        public void SQLNON(string query, params string[] param)
        {
            // Positional non-query; unlike the parameterless SQLNON, errors propagate as
            // exceptions.
            SqlConnection conn = DbConnection.GetConnection();
            if (conn.State == ConnectionState.Closed) conn.Open();
            SqlCommand cmd = DbCommand.GetCommand(query, conn);
            
            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }
            cmd.ExecuteNonQuery();
            if (IsClose) conn.Close();
        }
        /// <summary>
        /// Wykonuje nie kwerendę na podstawie przekazanego zapytania SQL
        /// oraz wartościami z tablicy Hashtable dla parametrów.
        /// </summary>
        /// <param name="query">Zapytanie SQL</param>
        /// <param name="Hashtable">Tablica parametrów i ich wartości</param>
        public void SQLNON(string query, Hashtable Hashtable)
        {
            // Loads the schema first so that keys naming a column get its SqlDbType, as in
            // FillCommand.
            DbTypesFill();

            SqlConnection conn = DbConnection.GetConnection();
            if (conn.State == ConnectionState.Closed) conn.Open();
            SqlCommand cmd = DbCommand.GetCommand(query, conn);
 
            foreach (string Key in Hashtable.Keys)
            {
                SqlParameter _param = new SqlParameter();
                // Null, empty text and "null" all bind DBNull, so this overload never stores an
                // empty string.
                if (Hashtable[Key] == null || Hashtable[Key].ToString() == "" || Hashtable[Key].ToString() == "null")
                    cmd.Parameters.Add(Key, DBNull.Value);
                else
                {
                    _param.ParameterName = Key;
                    _param.Value = Hashtable[Key].ToString();
                    if (QueryTypes != null)
                        if (QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'").Length > 0)
                            if (DBTypes[QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'")[0]["DATA_TYPE"].ToString()] != null)
                                _param.SqlDbType = (System.Data.SqlDbType)DBTypes[QueryTypes.Tables[0].Select("COLUMN_NAME='" + Key + "'")[0]["DATA_TYPE"].ToString()];
                    cmd.Parameters.Add(_param);
                }
            }
            cmd.ExecuteNonQuery();
            if (IsClose) conn.Close();
        }
        /// <summary>
        /// Zwraca ciąg znaków z określonej kolumny zapytania SQL
        /// na podstawie przekazanego zapytania SQL oraz wartościami parametrów.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="columnName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public string SQLRESULT(string query, string columnName, params string[] param)
        {
            // Returns the column of the first row as text, "" when there is none; closing the
            // reader closes the session connection.
            string result = "";
            SqlDataReader dr = SQL(query, param);
            if (dr.Read())
                result = dr[columnName].ToString();
            dr.Close();
            return result;
        }
        public string SQLRESULT(string query, string columnName, Hashtable Hashtable)
        {
            // Same as the overload above, with parameters bound by SQL(query, Hashtable).
            string result = "";
            SqlDataReader dr = SQL(query, Hashtable);
            if (dr.Read())
                result = dr[columnName].ToString();
            dr.Close();
            return result;
        }
    }
}
