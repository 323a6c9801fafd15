/*
 * A list box that reads and writes its multiple selection as a comma-separated string of item
 * values.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class ListBox : System.Web.UI.WebControls.ListBox
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// Ustawienie wielu zaznaczeń dla tej listy
        /// </summary>
        public string SelectedValues 
        {
          get{
                string Strings="";
                
                foreach(ListItem Item in Items)
                {
                    if (Item.Selected==true) Strings = Strings + "," + Item.Value;
                }
                
                // Drops the leading comma: selected items a and c give ",a,c", then "a,c".
                if (Strings.Length>0) Strings = Strings.Substring(1,Strings.Length-1);
                
                return Strings;
             }
          set{
                        
                foreach(ListItem Item in Items)
                {
                    // Only adds selections, so items already selected stay selected. Values must
                    // match whole entries, so "a,c" selects c but not cc.
                    if (("," + value + ",").IndexOf("," + Item.Value + ",")>=0) Item.Selected = true;
                }
              }
       }
        
    }
}
