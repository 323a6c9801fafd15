/*
 * Passes the given item to the standard DataGridItemEventArgs and adds no members of its own.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class DataGridItemEventArgs : System.Web.UI.WebControls.DataGridItemEventArgs
    {
        public DataGridItemEventArgs(System.Web.UI.WebControls.DataGridItem DataGridItem) : base(DataGridItem)
        {

        }
    }
}
