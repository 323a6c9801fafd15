/*
 * A panel with a close image in its top-right corner and a client-side script object. OnInit
 * includes the embedded Panel.js, and OnPreRender adds the image and its click handler. Render
 * writes the Style string as the style attribute and registers a script that creates a variable
 * named ID_obj from the panel's ID, its ClientID and the image's ClientID.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Velvodex.Web.UI.WebControls
{
    public class Panel : System.Web.UI.WebControls.Panel
    {
        Image Image = new Image();

        private string _OnClose = "";
        public string onclose
        {
            get
            {
                return _OnClose;
            }
            set
            {
                _OnClose = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "Velvodex.Scripts.Panel.js", Page.ClientScript.GetWebResourceUrl(GetType(), "Velvodex.Scripts.Panel.js"));
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // A fixed ID gives the image a predictable ClientID for the startup script.
            Image.ID = ID + "_Image";

            Image.Style.Add("position", "absolute");
            Image.Style.Add("top", "0px");
            Image.Style.Add("right", "0px");
            Image.Style.Add("cursor", "pointer");

            Image.ImageUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "Velvodex.Images.icon-cross.gif");

            if (_OnClose != "")
                Image.Attributes.Add("onclick", _OnClose);
            else
                Image.Attributes.Add("onclick", ID + "_obj.MoveDiv('Y', -2);");

            Controls.Add(Image);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Style != null) writer.AddAttribute("style", Style);

            base.Render(writer);

            Page.RegisterStartupScript(ClientID, "<script>var " + ID + "_obj=new Velvodex.Web.UI.WebControls.Panel('" + ID + "', '" + ClientID + "', '" + Image.ClientID + "');</script>");
        }

        /// <summary>
        /// A plain string held in view state, separate from the base control's CSS style
        /// collection.
        /// </summary>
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

    }
}
