/*
 * Extends the standard button with role-based visibility and a click script that hides the button
 * while the click is processed, optionally behind a confirmation prompt. The setters only store
 * values, and every decision is made in OnPreRender.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class Button : System.Web.UI.WebControls.Button
    {
        protected string _Permissions = "";
        protected string _Message = ""; 
        protected string[] _AccessCode;
        protected override void OnPreRender(EventArgs e)
        {
            string s = " this.style.visibility='hidden'; ";

            // Any non-empty Permissions hides the button until an access code matches. An empty
            // Permissions leaves Visible as it was set elsewhere.
            if(_Permissions!="") this.Visible=false;

            if (_AccessCode != null)
            {
                foreach (string x in _AccessCode)
                {
                    // The codes are already uppercased and free of spaces, and they are compared
                    // exactly. A code of ADMIN, or a Permissions of ALL, also matches. Example:
                    // AccessCode "edit, admin" gives EDIT and ADMIN, so any non-empty Permissions
                    // shows the button.
                    if ((_Permissions == x) || (x == "ADMIN") || (_Permissions == "ALL")) this.Visible = true;
                }
            }

            if (_Message != "")
                s = s + " if (confirm('" + HttpUtility.JavaScriptStringEncode(_Message) + "')) return true; else {this.style.visibility='visible'; return false;} ";

            Attributes.Add("onclick", s );

            Style.Add("cursor", "hand");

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
            set
            {
                _Message= value;
            }
        }
    }
}
