/*
 * Maps user accounts, joined with their permission name and type, and writes them back while
 * keeping login names unique. Logins are checked against an MD5 hash made by PassCrypt, which also
 * overwrites Pass. Insert and Update both run LoginExists first and return 0 instead of writing
 * when another user already has the login.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.Security;
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP {
   public class Users : BaseIMP, ITable {
      private string _Name;
      private string _SecondName;
      private string _Login = "";
      private string _Pass = "";
      private int _IdUsers;
      private int _IdPermissions;
      private string _PermissionsName;
      private string _PermissionsType;

      public int IdPermissions {
         get { return this._IdPermissions; }
         set { this._IdPermissions = value; }
      }
      public string PermissionsName {
         get { return this._PermissionsName; }
         set { this._PermissionsName = value; }
      }
      public string PermissionsType {
         get { return this._PermissionsType; }
         set { this._PermissionsType = value; }
      }

      public Users() { }

      /// <summary>
      /// Uses an INNER JOIN, so a user whose IdPermissions has no Permissions row is not loaded and
      /// the object keeps its defaults.
      /// </summary>
      public Users(int IdUsers) {
         Query  = "SELECT Users.*, Permissions.Name PermissionsName, Permissions.Type PermissionsType ";
         Query += "FROM Users INNER JOIN Permissions ON Permissions.IdPermissions=Users.IdPermissions WHERE Users.IdUsers=@IdUsers";
         QueryValues.Add("IdUsers", IdUsers);
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }
      /// <summary>
      /// Uses a LEFT JOIN here, so a user without a permissions row still matches, with null
      /// permission fields. PassCrypt hashes the plain password and also stores that hash in Pass
      /// before the query runs.
      /// </summary>
      public Users(string Login, string Pass) {
         Query = "SELECT Users.*, Permissions.Name PermissionsName, Permissions.Type PermissionsType FROM Users LEFT JOIN Permissions ON Permissions.IdPermissions=Users.IdPermissions WHERE Users.Login=@Login AND Users.Pass=@Pass";
         QueryValues.Add("Login", Login);
         QueryValues.Add("Pass", PassCrypt(Pass));
         DataSet DataSet = SQLDST();
         if (DataSet.Tables[0].Rows.Count > 0) FillObject(DataSet.Tables[0].Rows[0]);
      }
      
      public Users(DataRow DataRow) {
         FillObject(DataRow);
      }

      public int IdUsers {
         get { return this._IdUsers; }
         set { this._IdUsers = value; }
      }
      public string Name {
         get { return this._Name; }
         set { this._Name = value; }
      }

      /// <summary>
      /// Only GetUsers selects a Name_SecondName column (name, a space, then second name); objects
      /// from the other constructors keep the empty default.
      /// </summary>
      public string Name_SecondName {
         get { return this._Name_SecondName; }
         set { this._Name_SecondName = value; }
      }
      private string _Name_SecondName = "";
      public string Login {
         get { return this._Login; }
         set { this._Login = value; }
      }
      public string Pass {
         get { return this._Pass; }
         set { this._Pass = value;  }
      }
      public string PassCrypt(string value) {
         // Hashes with MD5 through FormsAuthentication, and as a side effect keeps the result in
         // Pass.
         Pass = FormsAuthentication.HashPasswordForStoringInConfigFile(value, "md5");
         return Pass;
      }
      public string SecondName {
         get { return this._SecondName; }
         set { this._SecondName = value; }
      }

      /// <summary>
      /// Returns the new IdUsers, or returns 0 without writing when the login is already taken.
      /// </summary>
      public int Insert() {
         if (!LoginExists()) {
            IdUsers = base.DbInsert();
            return IdUsers;
         }
         else return 0;
      }
      public int Save() {
         if (IsNew) return Insert();
         else return Update();
      }
      public int Update() {
         // A clash with another user's login returns 0 and leaves the row unchanged.
         if (!LoginExists()) return base.Update();
         else return 0;
      }
      /// <summary>
      /// Excludes the current IdUsers, so a user saved under its own login does not count as a
      /// clash.
      /// </summary>
      private bool LoginExists() {
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query = "SELECT IdUsers FROM Users WHERE login=@login AND IdUsers<>@IdUsers";
         DbSQL.QueryValuesAdd("login", Login);
         DbSQL.QueryValuesAdd("IdUsers", IdUsers);
         if (DbSQL.SQLRESULT("IdUsers") != "") return true;
         else return false;
      }
      public static List<Users> GetUsers(string Type) {
         List<Users> ResultList = new List<Users>();
         DbSQL DbSQL = new DbSQL();
         DbSQL.Query  = "SELECT Users.*, Users.Name+' '+SecondName Name_SecondName, Permissions.Name PermissionsName, Permissions.Type PermissionsType ";
         DbSQL.Query += "FROM Users INNER JOIN Permissions ON Permissions.IdPermissions=Users.IdPermissions";
         // An empty Type lists every user. Otherwise the type condition goes into the INNER JOIN's
         // ON clause, which drops users of other permission types just as a WHERE filter would.
         if (Type != "") {
            DbSQL.Query += " AND Permissions.Type=@Type ";
            DbSQL.QueryValuesAdd("Type", Type);
         }
         DbSQL.Query += " ORDER BY Users.Name+' '+SecondName ";
         DataSet DataSet = DbSQL.SQLDST();
         foreach (DataRow DataRow in DataSet.Tables[0].Rows) ResultList.Add(new Users(DataRow));
         return ResultList;
      }
   }
}
