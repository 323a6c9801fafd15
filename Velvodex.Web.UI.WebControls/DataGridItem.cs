/*
 * A grid item that also carries a cell index. The index is set at construction and kept in the
 * item's view state.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class DataGridItem : System.Web.UI.WebControls.DataGridItem
    {
        public int ItemCellIndex
        {
            get
            {
                // An unset value reads as -1, the same value CreateItem passes for whole rows.
                if (ViewState[ID + "_ItemCellIndex"] == null) ViewState[ID + "_ItemCellIndex"] = -1;

                return Convert.ToInt32(ViewState[ID + "_ItemCellIndex"]);
            }
            set
            {
                ViewState[ID + "_ItemCellIndex"] = value;
            }
        }

        public  DataGridItem(int itemIndex, int dataSetIndex, ListItemType itemType, int itemCellIndex ) : base( itemIndex,  dataSetIndex,  itemType)
        {
            ItemCellIndex = itemCellIndex;
        }
    }
}
