/*
 * A drop-down list whose Message setter attaches a change confirmation. Cancelling resets the
 * selection to the first item and returns false.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class DropDownList : System.Web.UI.WebControls.DropDownList
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }


	    public string Message
	    {
	        set
	        {
	            // The text is escaped to fit inside the single-quoted script string.
	            Attributes.Add("onChange", "if (confirm('" + HttpUtility.JavaScriptStringEncode(value) + "')==false) {this.selectedIndex=0; return false;}");
	        }
	    } 
    }
}
