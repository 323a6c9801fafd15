/*
 * A text box whose IsVisible property accepts a value and discards it, so setting it changes
 * nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class TextBox : System.Web.UI.WebControls.TextBox
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
  
        public string IsVisible
        {
            set
            {
            }
        
        }
        
    }
}
