/*
 * Runs SQL Server statements over a fresh connection per call, in two styles. The parameterless
 * SQLNON, SQL, SQLDST and SQLRESULT run the Query field with QueryValues bound through
 * FillCommand, typing each parameter from the column metadata the constructor loads into
 * QueryTypes for the table named like the runtime type. The overloads taking a query bind
 * positional strings to @p1, @p2 and so on, matching the placeholders DbCommand numbers, or bind
 * Hashtable entries by name.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace ConnectionLayer.VelvoDex
{
    public class DbSQL
    {
        /// <summary>
        /// Every construction runs the metadata query, so an instance needs a working connection
        /// from DbConnection; DBTypes is built by the first instance and then shared.
        /// </summary>
        public DbSQL()
        {
            if (DBTypes == null)
            {
                Hashtable Types = new Hashtable();

                Types.Add("int", SqlDbType.Int);
                Types.Add("varchar", SqlDbType.VarChar);
                Types.Add("datetime", SqlDbType.DateTime);
                DBTypes = Types;
            }

            QueryTypes = SQLDST("SELECT C.DATA_TYPE, C.COLUMN_NAME, TC.CONSTRAINT_TYPE, C.TABLE_NAME, C.CHARACTER_SET_NAME FROM information_schema.columns C LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU ON KCU.Table_Name=C.Table_Name AND KCU.COLUMN_NAME=C.COLUMN_NAME LEFT JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC ON TC.Table_Name=C.Table_Name AND KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE C.Table_Name='" + this.GetType().Name + "'");
        }

        /// <summary>
        /// Set Query and QueryValues first; the connection is opened before binding and closed even
        /// when execution throws.
        /// </summary>
        public void SQLNON()
        {
            SqlConnection Conn = DbConnection.GetConnection();
            SqlCommand Cmd = DbCommand.GetCommand(Query, Conn);

            Conn.Open();
            try
            {
                FillCommand(Cmd);
                Cmd.ExecuteNonQuery();
            }
            finally { Conn.Close(); }
        }

        /// <summary>
        /// The reader owns the open connection through CommandBehavior.CloseConnection, so the
        /// caller must close the reader to release it.
        /// </summary>
        public SqlDataReader SQL()
        {
            SqlConnection Conn = DbConnection.GetConnection();
            SqlCommand Cmd = DbCommand.GetCommand(Query, Conn);

            FillCommand(Cmd);

			if (Conn.State == ConnectionState.Closed) Conn.Open();
			return Cmd.ExecuteReader(CommandBehavior.CloseConnection);

           
        }

        /// <summary>
        /// Reads only the first row; no row gives an empty string, as does a DBNull value.
        /// </summary>
        public string SQLRESULT(string columnName)
        {
            string Result = "";

            SqlDataReader Rdr = SQL();

            if (Rdr.Read())
                Result = Rdr[columnName].ToString();
            
            Rdr.Close();

            return Result;
        }

        /// <summary>
        /// Each QueryValues key must be a COLUMN_NAME in QueryTypes, or Select returns no rows and
        /// indexing it throws. Empty or "null" text binds DBNull; int, varchar and datetime columns
        /// get their SqlDbType so the provider converts the text, and other types keep what the
        /// provider infers from a string.
        /// </summary>
        private void FillCommand(SqlCommand cmd)
        {
            foreach (string key in QueryValues.Keys)
            {
                SqlParameter DbParameter = new SqlParameter();

                if ((QueryValues[key].ToString() == "") || (QueryValues[key].ToString() == "null"))
                {
                    cmd.Parameters.Add(key, DBNull.Value);
                    continue;
                }

                DbParameter.ParameterName = key;
                DataRow DataRow = QueryTypes.Tables[0].Select("COLUMN_NAME='" + key + "'")[0];
                
                DbParameter.Value = QueryValues[key].ToString();
                if (DBTypes[DataRow["DATA_TYPE"].ToString()] != null)
                    DbParameter.SqlDbType = (SqlDbType)DBTypes[DataRow["DATA_TYPE"].ToString()];

                cmd.Parameters.Add(DbParameter);
            }
        }

        /// <summary>
        /// Fills a single table named "0", which callers reach as Tables[0].
        /// </summary>
        public DataSet SQLDST()
        {
            SqlConnection Conn = DbConnection.GetConnection();

            Conn.Open();
            try
            {
                SqlCommand Cmd = DbCommand.GetCommand(Query, Conn);

                FillCommand(Cmd);

                SqlDataAdapter Adapter = new SqlDataAdapter(Cmd);

                DataSet DataSet = new DataSet();
                Adapter.Fill(DataSet, "0");
                return DataSet;
            }
            finally { Conn.Close(); }
        }

        public SqlDataReader SQL(string query, params string[] param)
        {
            SqlConnection Conn = DbConnection.GetConnection();
            SqlCommand Cmd = DbCommand.GetCommand(query, Conn);

            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    Cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    Cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }

			if (Conn.State == ConnectionState.Closed) Conn.Open();
           	return Cmd.ExecuteReader(CommandBehavior.CloseConnection);           
        }

        /// <summary>
        /// Unlike the SQLNON overload, values bind as their ToString text with no DBNull mapping
        /// and no column typing.
        /// </summary>
        public SqlDataReader SQL(string query, Hashtable Hashtable)
        {
            SqlConnection Conn = DbConnection.GetConnection();
            SqlCommand Cmd = DbCommand.GetCommand(query, Conn);

            foreach (string key in Hashtable.Keys)
                Cmd.Parameters.Add(key, Hashtable[key].ToString());

            if (Conn.State == ConnectionState.Closed) Conn.Open();
            return Cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Same positional binding as SQL(query, param), but the rows come back detached in table
        /// "0".
        /// </summary>
        public DataSet SQLDST(string query, params string[] param)
        {
            SqlConnection Conn = DbConnection.GetConnection();

            Conn.Open();
            SqlCommand Cmd = DbCommand.GetCommand(query, Conn);

            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    Cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    Cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }


            SqlDataAdapter Adapter = new SqlDataAdapter(Cmd);

            DataSet DataSet = new DataSet();
            try { Adapter.Fill(DataSet, "0"); }
            finally { Conn.Close(); }

            return DataSet;
        }

        public void SQLNON(string query, params string[] param)
        {
            SqlConnection Conn = DbConnection.GetConnection();
            Conn.Open();
            SqlCommand Cmd = DbCommand.GetCommand(query, Conn);

            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ToLower() == "null")
                    Cmd.Parameters.Add("@p" + (i + 1), DBNull.Value);
                else
                    Cmd.Parameters.Add("@p" + (i + 1), param[i]);
            }

            try { Cmd.ExecuteNonQuery(); }
            finally { Conn.Close(); }
        }

        /// <summary>
        /// Same empty or "null" and typing rules as FillCommand, so every key must also be a column
        /// of this type's table in QueryTypes.
        /// </summary>
        public void SQLNON(string query, Hashtable Hashtable)
        {
            SqlConnection Conn = DbConnection.GetConnection();
            Conn.Open();
            try
            {
                SqlCommand Cmd = DbCommand.GetCommand(query, Conn);

                foreach (string key in Hashtable.Keys)
                {
                    SqlParameter DbParameter = new SqlParameter();

                    if ((Hashtable[key].ToString() == "") || (Hashtable[key].ToString() == "null"))
                        Cmd.Parameters.Add(key, DBNull.Value);
                    else
                    {
                        DbParameter.ParameterName = key;
                        DbParameter.Value = Hashtable[key].ToString();
                        DataRow DataRow = QueryTypes.Tables[0].Select("COLUMN_NAME='" + key + "'")[0];
                        if (DBTypes[DataRow["DATA_TYPE"].ToString()] != null)
                            DbParameter.SqlDbType = (SqlDbType)DBTypes[DataRow["DATA_TYPE"].ToString()];

                        Cmd.Parameters.Add(DbParameter);
                    }
                }

                Cmd.ExecuteNonQuery();
            }
            finally { Conn.Close(); }
        }

        /// <summary>
        /// Closing the reader also closes its connection, after the first row's column is taken.
        /// </summary>
        public string SQLRESULT(string query, string columnName, params string[] param)
        {
            string Result = "";

            SqlDataReader Rdr = SQL(query, param);

            if (Rdr.Read())
                Result = Rdr[columnName].ToString();

            Rdr.Close();

            return Result;
        }

        public string SQLRESULT(string query, string columnName, Hashtable Hashtable)
        {
            string Result = "";

            SqlDataReader Rdr = SQL(query, Hashtable);

            if (Rdr.Read())
                Result = Rdr[columnName].ToString();

            Rdr.Close();

            return Result;
        }

        /// <summary>
        /// Shared by all instances once built; maps only int, varchar and datetime.
        /// </summary>
        private static Hashtable DBTypes;
        protected string Query;
        /// <summary>
        /// Column metadata for the table named like the runtime type; DbObject reads COLUMN_NAME,
        /// CONSTRAINT_TYPE and CHARACTER_SET_NAME from it.
        /// </summary>
        protected DataSet QueryTypes;
        /// <summary>
        /// Parameter values keyed by column name, consumed by FillCommand in the parameterless
        /// calls.
        /// </summary>
        protected Hashtable QueryValues = new Hashtable();
    }
}
