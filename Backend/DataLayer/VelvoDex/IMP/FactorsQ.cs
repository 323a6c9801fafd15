/*
 * Keeps the FactorsQ table, ordered by Q, in the application-wide HttpContext cache after the
 * first request, and looks up a row by exact Q.
 */
using DbLayer.VelvoDex;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace DataLayer.VelvoDex.IMP
{
    public class FactorsQ : DbObject
    {
        private float _Q = 0;
        public float Q
        {
            get { return _Q; }
            set { _Q = value; }
        }
        private float _k = 0;
        public float k
        {
            get { return _k; }
            set { _k = value; }
        }

        public FactorsQ() { }
        public FactorsQ(DataRow DataRow)
        {
            base.FillObject(DataRow);
        }

        public static List<FactorsQ> GetFactorsQ()
        {
            // Loaded once per application; later changes to the table are not seen until the
            // Application entry is cleared.
            if (HttpContext.Current.Application["FactorsQ"] == null)
            {
                List<FactorsQ> _FactorsQ = new List<FactorsQ>();
                DbSQL db = new DbSQL();
                db.Query = "SELECT * FROM FactorsQ ORDER BY Q";
                DataSet ds = db.SQLDST();
                foreach (DataRow row in ds.Tables[0].Rows)
                    _FactorsQ.Add(new FactorsQ(row));
                HttpContext.Current.Application["FactorsQ"] = _FactorsQ;
            }
            return (List<FactorsQ>)HttpContext.Current.Application["FactorsQ"];
        }
        public static FactorsQ Find(float Q)
        {
            // Matches by exact float equality; with no match the result is a new FactorsQ whose Q
            // and k are both 0, never null.
            FactorsQ _FactorsQ = GetFactorsQ().Find(match => match.Q == Q);
            if (_FactorsQ != null)
                return _FactorsQ;
            return new FactorsQ();
        }
    }
}
