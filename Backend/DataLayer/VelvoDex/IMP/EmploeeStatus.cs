/*
 * Employee filter states: active only, archived only, or all.
 */
namespace DataLayer.VelvoDex.IMP {
   public enum EmploeeStatus {
      Active = 0,
      Archive = 1,
      All = 2
   }
}
