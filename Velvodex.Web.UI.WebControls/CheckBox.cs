/*
 * Keeps checkbox selections in session state so they survive across requests and page changes. All
 * checkboxes that share one ID share one Hashtable in Session[ID]. Each entry is keyed ID_Identity
 * and holds Identity as its value. The Checked setter adds or removes entries, OnPreRender
 * re-checks boxes whose key is present, and the static helpers read or clear the whole set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Specialized;

namespace Velvodex.Web.UI.WebControls
{
    public class CheckBox : System.Web.UI.WebControls.CheckBox
    {
        protected override void OnPreRender(EventArgs e)
        {
             if (Context.Session[ID] != null)
                if (((System.Collections.Hashtable)Context.Session[ID]).ContainsKey(ID + "_" + _Identity)) Checked = true;

            base.OnPreRender(e); 
        }
        protected override bool  LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Identity is restored from view state before Checked is set below, because the setter
            // skips the session when Identity is empty.
            if (ViewState[ID + "_Identity"] != null) _Identity = ViewState[ID + "_Identity"].ToString();

            // Checked follows whether a value for ID was posted, so unchecking a box also removes
            // it from the session set.
            if (postCollection[ID] != null) Checked = true; else Checked = false;
             
           return base.LoadPostData(postDataKey, postCollection); 
        }

        public static string GetSelectedStr(string ID, HttpContext HttpContext)
        {
            StringBuilder sb = new StringBuilder();

            // The leading 0 keeps the result non-empty. With identities 12 and 15 stored, the
            // result is "0,12,15", in Hashtable enumeration order.
            sb.Append("0");

            if (HttpContext.Session[ID] != null)
            {
                foreach (string value in ((System.Collections.Hashtable)HttpContext.Session[ID]).Values)
                {
                    sb.Append("," + value);        
                }
            }

            return sb.ToString();
        }

        public static void ClearSelected(string ID, HttpContext HttpContext)
        {
             HttpContext.Session[ID] = null;

        }

        private string _Identity = "";
        public string Identity
        {
            get
            {
                return _Identity;
            }
            set
            {
                _Identity = value;
                // Kept in view state so LoadPostData can recover it on postback.
                ViewState[ID + "_Identity"] = _Identity;
            }
        }

        public override bool Checked
        {
            get
            {
                return base.Checked;
            }
            set
            {
                if (_Identity != "")
                {
                    Hashtable hash;

                    // The table is written back even when it is new, which creates the session
                    // entry on first use.
                    if (Context.Session[ID] != null) hash = (Hashtable)Context.Session[ID]; else hash = new Hashtable();

                    if ((value) && (!hash.ContainsKey(ID + "_" + _Identity))) hash.Add(ID + "_" + _Identity, Identity);

                    if ((!value) && (hash.ContainsKey(ID + "_" + _Identity))) hash.Remove(ID + "_" + _Identity);

                    Context.Session[ID] = hash;
                }

                 base.Checked = value;
            }
        }

    }
}
