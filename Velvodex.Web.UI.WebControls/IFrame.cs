/*
 * A Panel subclass whose overrides only call the base, so it renders and behaves like a standard
 * Panel.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class IFrame : System.Web.UI.WebControls.Panel
    {

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
    }


}
