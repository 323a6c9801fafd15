/*
 * Sex codes: Woman is 0, Men is 1.
 */
namespace DataLayer.VelvoDex.IMP {
   public enum Sex {
      Woman = 0,
      Men = 1
   }
}
