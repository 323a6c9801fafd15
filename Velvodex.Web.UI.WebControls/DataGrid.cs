/*
 * Adds per-column role checks and single-cell editing to DataGrid. Its settings live in view state
 * under keys prefixed with ID. OnItemCreated hides the columns the current roles may not view and
 * shows the read-only template in edit-row cells that are not editable. It also makes editable
 * cells post back "cell:row:column", and RaisePostBackEvent turns that argument into an
 * ItemCellCommand event.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    [Serializable()]
    public class DataGrid : System.Web.UI.WebControls.DataGrid, IPostBackEventHandler
    {

        #region DataGrid private fields
        //Delegates zdefiniowanie metod wywołanych w reakcji na zdarzenie
        //jakie ja przygotwałem
        public delegate void ItemEventHandler(object sender, DataGridCommandCellEventArgs e);
        //Event wystepujący w odpowiedzi na komórkę arkuszu
        public event ItemEventHandler ItemCellCommand;
        #endregion

        #region DataGrid custom properties
        /// <summary>
        /// -1 means every permitted cell of the edit row is editable. Any other value limits
        /// editing to that column.
        /// </summary>
        public int EditItemCellIndex
        {
            get
            {
                if (ViewState[ID + "_EditItemCellIndex"] == null) ViewState[ID + "_EditItemCellIndex"] = -1;

                return Convert.ToInt32(ViewState[ID + "_EditItemCellIndex"].ToString());
            }
            set
            {
                ViewState[ID + "_EditItemCellIndex"] = value;
            }
        }

        public char SeparatorPermissions
        {
            get
            {
                if (ViewState[ID + "_SeparatorPermissions"] == null) ViewState[ID + "_SeparatorPermissions"] = ',';

                return (char)ViewState[ID + "_SeparatorPermissions"];
            }
            set
            {
                ViewState[ID + "_SeparatorPermissions"] = value;
            }
        }

        /// <summary>
        /// Holds the current user's roles, split by SeparatorPermissions. An empty value grants all
        /// access.
        /// </summary>
        public string CurrentPermissions
        {
            get
            {
                if (ViewState[ID + "_CurrentPermissions"] == null) ViewState[ID + "_CurrentPermissions"] = "";

                return ViewState[ID + "_CurrentPermissions"].ToString();
            }
            set
            {
                ViewState[ID + "_CurrentPermissions"] = value;
            }
        }

        /// <summary>
        /// Semicolon-separated, with one entry per column in column order. Each entry is a role
        /// list split by SeparatorPermissions, and columns past the last entry are unrestricted.
        /// EditPermissions has the same shape.
        /// </summary>
        public string ViewPermissions
        {
            get
            {
                if (ViewState[ID + "_ViewPermissions"] == null) ViewState[ID + "_ViewPermissions"] = "";

                return ViewState[ID + "_ViewPermissions"].ToString();
            }
            set
            {
                ViewState[ID + "_ViewPermissions"] = value;
            }
        }

        public string EditPermissions
        {
            get
            {
                if (ViewState[ID + "_EditPermissions"] == null) ViewState[ID + "_EditPermissions"] = "";

                return ViewState[ID + "_EditPermissions"].ToString();
            }
            set
            {
                ViewState[ID + "_EditPermissions"] = value;
            }
        }

        #endregion

        #region DataGrid custom methods

        /// <summary>
        /// Case-insensitive. It returns true when any non-empty current role appears in the
        /// column's list. Example: CurrentPermissions "admin,user" with entry "USER,GUEST" gives
        /// true, while an empty entry gives false unless CurrentPermissions is empty.
        /// </summary>
        private bool IsAccess(string Permissions)
        {
            string[] Roles;

            if (CurrentPermissions == "") return true;

            Roles = CurrentPermissions.ToUpper().Split(SeparatorPermissions);

            foreach (string Role in Roles)
            {
                if (Role != "" && Array.IndexOf(Permissions.ToUpper().Split(SeparatorPermissions), Role) >= 0) return true;
            }

            return false;
        }

        #endregion

        #region DataGrid Events


        protected override void OnItemCreated(System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            base.OnItemCreated(e);

            string[] Roles;
            string[] RolesEditColumn;
            bool Access = false;
            int iColumn;

            Roles = ViewPermissions.Split(';');

            RolesEditColumn = EditPermissions.Split(';');

            // The loop stops before the last cell, so that cell is never hidden, reset or made
            // clickable.
            for (iColumn = 0; iColumn < e.Item.Cells.Count - 1; iColumn++)
            {
                //kolumny inne niż TemplateColumn (w tym generowane) nie mają szablonu edycji
                TemplateColumn Template = (iColumn < Columns.Count) ? Columns[iColumn] as TemplateColumn : null;

                if (Roles.Length > iColumn)
                {
                    if (!IsAccess(Roles[iColumn])) e.Item.Cells[iColumn].Visible = false;
                }

                // Applies only to the row being edited. Cells without edit permission, or other
                // than EditItemCellIndex when it is set, get their edit controls hidden and the
                // ItemTemplate added, so they show read-only.
                if ((e.Item.ItemIndex == EditItemIndex) && (e.Item.ItemType == ListItemType.EditItem))
                {
                    Access = true;

                    if (RolesEditColumn.Length > iColumn)
                    {
                        if (!IsAccess(RolesEditColumn[iColumn])) Access = false;
                    }

                    if (!((Access) && ((EditItemCellIndex == -1) || (EditItemCellIndex == iColumn))))
                    {

                        if (Template != null && Template.EditItemTemplate != null)
                        {
                            foreach (Control Control in e.Item.Cells[iColumn].Controls)
                            {
                                Control.Visible = false;
                            }


                            Template.ItemTemplate.InstantiateIn(e.Item.Cells[iColumn]);
                        }

                    }
                }

                // Makes a template cell clickable when a handler exists and the cell is not
                // already in edit mode. That covers any non-edit row, or another cell of the edit
                // row while single-cell editing is on.
                if ((Template != null && Template.EditItemTemplate != null) && (ItemCellCommand != null) && ((e.Item.ItemIndex != EditItemIndex) || (((e.Item.ItemIndex == EditItemIndex) && (EditItemCellIndex != iColumn)) && (EditItemCellIndex != -1))))
                {

                    Access = true;

                    if (RolesEditColumn.Length > iColumn)
                    {
                        if (!IsAccess(RolesEditColumn[iColumn])) Access = false;
                    }

                    if (Access)
                    {
                        // For example, row 3, column 2 posts back "cell:3:2".
                        e.Item.Cells[iColumn].Attributes.Add("onclick", Page.ClientScript.GetPostBackEventReference(this, "cell:" + e.Item.ItemIndex.ToString() + ":" + iColumn.ToString()));

                        e.Item.Cells[iColumn].Style.Add("cursor", "hand");
                    }
                }
            }
        }


        protected override System.Web.UI.WebControls.DataGridItem CreateItem(int itemIndex, int dataSourceIndex, ListItemType itemType)
        {

            // Grid items get ItemCellIndex -1, meaning no single cell is targeted.
            DataGridItem dataGridItem = new DataGridItem(itemIndex, dataSourceIndex, itemType, -1);
            return dataGridItem;
        }


        public void RaisePostBackEvent(string eventArgument)
        {

            string[] CellIndex;

            // Other arguments, and postbacks with no subscriber, are ignored.
            if ((eventArgument.StartsWith("cell")) && (ItemCellCommand != null))
            {
                // "cell:3:2" splits into cell, 3 and 2. The event gets a new EditItem carrying row
                // 3 and cell 2 with data set index 0, rather than the grid's existing row, and a
                // CellEdit command whose argument is the raw string.
                CellIndex = eventArgument.Split(':');

                if (ItemCellCommand != null)
                {
                    ItemCellCommand(this, new DataGridCommandCellEventArgs(new DataGridItem(int.Parse(CellIndex[1]), 0, ListItemType.EditItem, int.Parse(CellIndex[2])), this, new CommandEventArgs("CellEdit", eventArgument)));
                }
            }
        }
        #endregion

    }
}
