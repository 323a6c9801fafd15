/*
 * Passes the item, source and command to DataGridCommandEventArgs unchanged. The item it receives
 * from the grid is this namespace's DataGridItem, which carries ItemCellIndex.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class DataGridCommandCellEventArgs : DataGridCommandEventArgs
    {
         public DataGridCommandCellEventArgs(DataGridItem item, object commandSource,  CommandEventArgs orginalArgs) : base(item, commandSource, orginalArgs)
        {
        }
    }
}
