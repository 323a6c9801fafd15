/*
 * Contract for table rows: insert, update and save return int; delete returns string.
 */
namespace DataLayer.VelvoDex.IMP {
   interface ITable {
      int Insert();
      int Save();
      string Delete();
      int Update();

   }
}
