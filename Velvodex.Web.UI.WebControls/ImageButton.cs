/*
 * An image button with role-based visibility and a hide-on-click script, optionally wrapped in a
 * confirmation. Message is kept in view state across postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;


namespace Velvodex.Web.UI.WebControls
{
    public class ImageButton : System.Web.UI.WebControls.ImageButton
    {
        protected string _Permissions = "";
        protected string _Message = "";
        protected string[] _AccessCode;
        protected override void OnPreRender(EventArgs e)
        {
            string s = "this.style.visibility='hidden'; ";

            if (_Permissions != "") this.Visible = false;

            if (_AccessCode != null)
            {
                foreach (string x in _AccessCode)
                {
                    // Permissions is a comma list, with spaces removed and uppercased, wrapped in
                    // commas so codes match whole entries. Example: "edit, view" becomes
                    // ",EDIT,VIEW,", which a VIEW code matches and a VIE code does not.
                    if (("," + _Permissions.Replace(" ", "").ToUpper() + ",").IndexOf("," + x + ",") >= 0) this.Visible = true;
                }
            }

            if (Message != "")
            {
                // Any OnClientClick script runs only after confirmation. It is then cleared and
                // kept out of saved view state, so the base control does not also emit it.
                s = s + " if (confirm('" + HttpUtility.JavaScriptStringEncode(Message) + "')) {" + OnClientClick + ((OnClientClick != "") ? ";" : "") + " return true; } else {this.style.visibility='visible'; return false;}";
                OnClientClick = "";
                ViewState.SetItemDirty("OnClientClick", false);
            }

            Attributes.Add("onclick", s);

            base.OnPreRender(e);
        }

        public string AccessCode
        {
            set
            {
                _AccessCode = value.Replace(" ", "").ToUpper().Split(',');
            }
        }

        public string Permissions
        {
            set
            {
                _Permissions = value;
            }
        }

        public string Message
        {
            get
            {
                if (ViewState[ID + "_Message"] != null)
                    return ViewState[ID + "_Message"].ToString();
                else
                    return "";
            }
            set
            {
                _Message = value;
                ViewState[ID + "_Message"] = value;
            }
        }
    }

}
