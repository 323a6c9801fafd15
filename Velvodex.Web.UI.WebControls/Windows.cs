/*
 * Hosts modal windows inside this panel; each window is a user control loaded from a path. Open
 * windows are recorded in an ArrayList saved in view state under a key built from ClientID. OnLoad
 * restores the list and rebuilds every window, so the loaded controls exist again on postback.
 * AddWindow loads, wires, records and draws a new window, and its close image and cancel button
 * post back the window's client ID, which RaisePostBackEvent removes.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Collections;
using System.Web;

namespace Velvodex.Web.UI.WebControls
{
    public class Windows : System.Web.UI.WebControls.Panel, IPostBackEventHandler
    {
        /// <summary>
        /// Must be serializable because the list of these records is stored in view state. Delegate
        /// maps event names on the loaded control to method names on Target. ClientID is filled in
        /// after the control is placed.
        /// </summary>
        [Serializable]
        private struct Window
        {
            public string Id;
            public string Path;
            public Hashtable Delegate;

            public string ClientID;
        }

        private ArrayList _ArrayListWindow = new ArrayList();

        /// <summary>
        /// The object whose public methods handle events of the loaded controls. It must be set
        /// before OnLoad so that restored windows get their handlers.
        /// </summary>
        public object Target;
        private string CreateControlId()
        {
            string NewName = "";
            bool IsUnique = true;

            Random oRandom = new Random();

            // Repeats until the random name differs from every recorded window Id.
            while ((NewName == "") || (!IsUnique))
            {
                NewName = "Window_" + oRandom.Next();
                IsUnique = true;
                foreach (Window Window in _ArrayListWindow) { if (Window.Id == NewName) IsUnique = false; }
            }

            return NewName;
        }

        protected override void OnInit(EventArgs e)
        {
            Style.Add("background-color", "white");

            Style.Add("z-index", "10");

            Attributes.Add("Window", "T");

            Page.ClientScript.RegisterClientScriptInclude(GetType(), "Velvodex.Scripts.Windows.js", Page.ClientScript.GetWebResourceUrl(GetType(), "Velvodex.Scripts.Windows.js"));

            Page.RegisterStartupScript("WindowStart","<script>WindowStart();</script>");


            base.OnInit(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }


        private Control CreateControl(string Path, Hashtable Delegate)
        {
            string Id = CreateControlId();

            Window Window = new Window();
            Window.Id = Id;
            Window.Path = Path;
            Window.Delegate = Delegate;

            Control Control = CreateControl(Window);

            // The record is added only after loading, so a failing LoadControl leaves the list
            // unchanged.
            _ArrayListWindow.Add(Window);

            // The same list object is stored, so later edits to the list are also seen in view
            // state.
            ViewState["WindowsArrayListWindow_" + ClientID] = _ArrayListWindow;

            return Control;
        }

        private Control CreateControl(Window Window)
        {
            Control oControl = Page.LoadControl(Window.Path);

            // Reusing the stored Id on every request keeps the control's ID, and so its posted
            // data and events, stable across postbacks.
            oControl.ID = Window.Id;

            AddEvent(oControl, Window.Delegate);

            return oControl;
        }

        private Control DrawControl( Control Control)
        {
            // A full-size, half-transparent overlay that sits under the window panel.
            System.Web.UI.WebControls.Panel PanelGlass = new System.Web.UI.WebControls.Panel();
            PanelGlass.ID = Control.ID + "_PanelGlass";

            PanelGlass.Style.Add("background-color", "black");
            PanelGlass.Style.Add("position", "absolute");
            PanelGlass.Style.Add("top", "0px");
            PanelGlass.Style.Add("left", "0px");
            PanelGlass.Style.Add("width", "100%");
            PanelGlass.Style.Add("height", "100%");
            PanelGlass.Style.Add("z-index", "10");
            PanelGlass.Style.Add("opacity", "0.5");
            PanelGlass.Style.Add("filter", "Alpha(opacity = 50)");

            Controls.Add(PanelGlass);

            System.Web.UI.WebControls.Panel Panel = new System.Web.UI.WebControls.Panel();
            Panel.ID = Control.ID + "_Panel";

            Panel.Style.Add("background-color", "white");
            Panel.Style.Add("border", "1px solid #506070");
            Panel.Style.Add("position", "absolute");
            Panel.Style.Add("top", "0px");
            Panel.Style.Add("left", "0px");
            Panel.Style.Add("z-index", "10");
            Panel.Style.Add("padding", "18px");
            Panel.Style.Add("overflow", "auto");
            Panel.Attributes.Add("PanelWindow", "T");
            // The window panel starts hidden.
            Panel.Style.Add("visibility", "hidden");

            Panel.Controls.Add(Control);

            Image Image = new Image();

            Image.ImageUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "Velvodex.Images.icon-cross.gif");

            Image.Style.Add("top", "0px");
            Image.Style.Add("right", "0px");
            Image.Style.Add("position", "absolute");
            Image.Style.Add("cursor", "hand");

            Panel.Controls.Add(Image);

            System.Web.UI.WebControls.Panel PanelButtons = new System.Web.UI.WebControls.Panel();

            PanelButtons.Style.Add("text-align", "center");
            Panel.Controls.Add(PanelButtons);

            System.Web.UI.WebControls.Button Button = new System.Web.UI.WebControls.Button();
            Button.Text = "Anuluj";
            Button.CssClass = "button";
            PanelButtons.Controls.Add(Button);


            Controls.Add(Panel);


            // Both handlers hide the panel and post back its ClientID minus the six characters of
            // "_Panel", which leaves the loaded control's ClientID: "Window_7_Panel" gives
            // "Window_7". The panel is added first so its ClientID carries any naming-container
            // prefix. Cancel returns false to stop its own submit.
            Image.Attributes.Add("onclick", "this.parentNode.style.visibility='hidden';" + Page.ClientScript.GetPostBackEventReference(this, Panel.ClientID.Substring(0, Panel.ClientID.Length - 6)));
            Button.Attributes.Add("onclick", "this.parentNode.parentNode.style.visibility='hidden';" + Page.ClientScript.GetPostBackEventReference(this, Panel.ClientID.Substring(0, Panel.ClientID.Length - 6)) + ";return false;");

         return Control;
        }


        private void DrawControls()
        {
            for (int i = 0; i < _ArrayListWindow.Count; i++)
                    DrawControl( CreateControl((Window)_ArrayListWindow[i]));
        }

        private void AddEvent(Control Control, Hashtable HashtableDelegate)
        {
            if (HashtableDelegate != null)
            {
                foreach (string Name in HashtableDelegate.Keys)
                {
                    EventInfo EventInfo = Control.GetType().GetEvent(Name);

                    // GetMethod finds only public methods by name, and the method must fit the
                    // event's handler type. Names with no matching event, or a null Target, are
                    // skipped.
                    if ((EventInfo != null) && (Target != null)) EventInfo.AddEventHandler(Control, Delegate.CreateDelegate(EventInfo.EventHandlerType, Target, Target.GetType().GetMethod(HashtableDelegate[Name].ToString())));

                }
            }
        }


        protected override void OnLoad(EventArgs e)
        {            
            // Restoring the list here, before postback events run, lets RemoveWindow find the
            // rebuilt panels.
            if (ViewState["WindowsArrayListWindow_" + ClientID] == null) ViewState["WindowsArrayListWindow_" + ClientID] = new ArrayList();

            _ArrayListWindow = (ArrayList)ViewState["WindowsArrayListWindow_" + ClientID];

            DrawControls();

            base.OnLoad(e);
        }


        public Control AddWindow(string Path)
        {

            return AddWindow(Path, null);

        }
        public Control AddWindow(string Path, Hashtable Delegate)
        {
            Control Control = DrawControl( CreateControl(Path, Delegate));


            // The ClientID is recorded only once the control sits in the tree, where it includes
            // any naming-container prefix.
            UpdateClientID(Control);

            return Control;
        }

        private void UpdateClientID(Control Control)
        {
            for (int i = 0; i < _ArrayListWindow.Count; i++)
            {
             Window Window = (Window)_ArrayListWindow[i];

            if (Window.Id == Control.ID)
                {
                    Window.ClientID = Control.ClientID;

                    // Window is a struct, so the modified copy must be written back into the list.
                    _ArrayListWindow[i] = Window;
                }
            }
        }

        public void RemoveWindow(string ClientID)
        {
            // Iterating backwards keeps RemoveAt from shifting entries not yet visited. A ClientID
            // that matches nothing leaves both the controls and the list unchanged.
            for (int i = _ArrayListWindow.Count - 1; i >= 0; i--)
            {
                for (int j = this.Controls.Count - 1; j >= 0; j--)
                {
                    if ((this.Controls[j].ClientID == ClientID + "_Panel") || (this.Controls[j].ClientID == ClientID + "_PanelGlass"))
                    {
                        this.Controls.RemoveAt(j);
                     }
                }

                if (((Window)_ArrayListWindow[i]).ClientID == ClientID) _ArrayListWindow.RemoveAt(i);

            }


            ViewState["WindowsArrayListWindow_" + this.ClientID] = _ArrayListWindow;
        }

        #region IPostBackEventHandler Members

        public void RaisePostBackEvent(string eventArgument)
        {
            // The argument is the client ID posted by a window's close image or cancel button.
            RemoveWindow(eventArgument);
        }

        #endregion
    }
}
