/*
 * An UpdatePanel with a Style string kept in view state and written as an inline style attribute
 * at render time.
 */
using System.Web.UI;

namespace Velvodex.Web.UI.WebControls
{
    public class UpdatePanel : System.Web.UI.UpdatePanel
    {
         public string Style
        {
            get
            {
                if (ViewState[ID + "_Style"] != null)
                    return ViewState[ID + "_Style"].ToString();
                else
                    return "";
            }
            set
            {
                ViewState[ID + "_Style"] = value;
            }
        }

         protected override void Render(HtmlTextWriter writer)
         {

             // The writer applies the queued attribute to the next tag that the base render opens.
             if (Style != null) writer.AddAttribute("style", Style);

             base.Render(writer);
         }
    }


}
