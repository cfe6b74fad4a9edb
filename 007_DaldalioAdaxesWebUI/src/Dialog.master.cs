/*
 * Code-behind fields for a master page whose markup declares a form named DialogForm and a content
 * placeholder named Content.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Daldalio.Adaxes.Web.UI
{
    public class Dialog : System.Web.UI.MasterPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm DialogForm;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder Content;
    }
}
