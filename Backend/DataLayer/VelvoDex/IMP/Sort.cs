/*
 * Sort direction: ascending is 0, descending is 1.
 */
namespace DataLayer.VelvoDex.IMP {
   public enum Sort {
      ASC = 0,
      DESC = 1
   }
}
