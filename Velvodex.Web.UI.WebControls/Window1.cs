/*
 * A plain class that holds an ID string in a field and has no behaviour of its own.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Velvodex.Web.UI.WebControls
{
    public class Window1
    {
        protected string _ID = "";
        public string ID
        {
            get
            {

                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
    }
}
