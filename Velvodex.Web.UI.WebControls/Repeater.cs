/*
 * A repeater with an extra ParentId string. The value is held in a field, not in view state, so it
 * must be set again on each request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class Repeater : System.Web.UI.WebControls.Repeater
    {protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        private string _ParentId;
        public string ParentId
        {
            get { return _ParentId; }
            set { _ParentId = value; }
        }
        
    }
}
