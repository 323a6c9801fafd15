/*
 * Builds a SQL Server database for one application user: it recreates the database, creates a
 * login and a matching user, gives that user db_owner, then runs a script file. Each method sets
 * the inherited Query text and runs it with SQLNON over an admin connection, to master or to the
 * target database. The order that works is CreateDb, CreateLogin, CreateUser, CreateRole, FillDb.
 */
using System;

namespace DbLayer.VelvoDex
{
    public class Db:DbSQL
    {
        string _Server;
        string _Database;
        string _User;
        string _Pass;
        string _UserAdmin;
        string _PassAdmin;
        public Db(string Server, string Database, string User, string Pass, string UserAdmin, string PassAdmin)
        {
			_Server = Server;
			_Database = Database;
			_User = User;
			_Pass = Pass;
			_UserAdmin = UserAdmin;
			_PassAdmin = PassAdmin;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside N'...', e.g. O'Brien becomes O''Brien;
		/// null passes through.
		/// </summary>
		private static string Literal(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles closing brackets for use inside [ ], e.g. a]b becomes a]]b.
		/// </summary>
		private static string Identifier(string value)
		{
			return value == null ? null : value.Replace("]", "]]");
		}

        public string CreateDb()
        {
			// Any existing database of this name is dropped with all its data; this runs on master
			// because the target may not exist yet.
			Query = "IF  EXISTS (SELECT name FROM sys.databases WHERE name = N'" + Literal(_Database) + "') DROP DATABASE [" + Identifier(_Database) + "]";
			SQLNON(DbConnection.GetConnection(_Server, "master", _UserAdmin, _PassAdmin));
			Query = "CREATE DATABASE [" + Identifier(_Database) + "]";
			return SQLNON(DbConnection.GetConnection(_Server, "master", _UserAdmin, _PassAdmin));
		}

		public string CreateLogin()
		{
			Query = "CREATE LOGIN [" + Identifier(_User) + "] WITH PASSWORD='" + Literal(_Pass) + "', DEFAULT_DATABASE=[" + Identifier(_Database) + "], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF";
			return SQLNON(DbConnection.GetConnection(_Server, "master", _UserAdmin, _PassAdmin));
		}

		public string CreateUser()
		{
			// Removes a user left from an earlier run so CREATE USER does not fail on a duplicate
			// name.
			Query = "IF  EXISTS (SELECT * FROM sys.database_principals WHERE name = N'" + Literal(_User) + "') DROP USER [" + Identifier(_User) + "]";
			SQLNON(DbConnection.GetConnection(_Server, _Database, _UserAdmin, _PassAdmin));
			Query = "CREATE USER [" + Identifier(_User) + "] FOR LOGIN [" + Identifier(_User) + "]";
			return SQLNON(DbConnection.GetConnection(_Server, _Database, _UserAdmin, _PassAdmin));
		}

		public string CreateRole()
		{
			Query = "EXEC sp_addrolemember N'db_owner', N'" + Literal(_User) + "'";
			return SQLNON(DbConnection.GetConnection(_Server, _Database, _UserAdmin, _PassAdmin));
		}

        public string FillDb(string ScriptPath)
		{
			// The whole file becomes one query text.
			System.IO.StreamReader sr = System.IO.File.OpenText(ScriptPath);
			Query = sr.ReadToEnd();
			sr.Close();
            return SQLNON(DbConnection.GetConnection(_Server, _Database, _UserAdmin, _PassAdmin));
		}

	}
}
