/*
 * Examination status keys, numbered from 1: active and closed.
 */
namespace DataLayer.VelvoDex.IMP {
   public enum ExaminationsStatusesKeys {
      ACTIVE = 1,
      CLOSE = 2
   }
}
