/*
 * Specializes the password editor for password self-service. It sends its own callback handler
 * key, turns on the small-screen field labels, and keeps a cookie string in session state rather
 * than view state.
 */
namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    using System.Web;

    using Adaxes.Web.PasswordSelfService.Controls;

    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

    /// <summary>
    /// Represents the PSS password editor.
    /// </summary>
    public class PssPasswordEditor : PasswordEditor, IPssPasswordEditor
    {
        string IPssPasswordEditor.PssCookie
        {
            get
            {
                return this.PssCookie;
            }
            set
            {
                this.PssCookie = value;
            }
        }

        protected override string CallbackRequestHandlerKey
        {
            get { return "PssPasswordEditorHandler"; }
        }

        protected override bool ShowLabelsOnSmallScreen
        {
            get { return true; }
        }

        public string PssCookie
        {
            get
            {
                // Reads from the session under a fixed key; when nothing is stored the cast yields
                // null. The value lasts for the session, not only for this control's page.
                return (string)this.Context.Session["PasswordSelfServiceCookie"];
            }
            set
            {
                this.Context.Session["PasswordSelfServiceCookie"] = value;
            }
        }
    }
}
