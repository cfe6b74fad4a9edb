using System.Globalization;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// An expanded implementation of standard Button that adds extra feautures used in this application
    /// </summary>
    public class Button : System.Web.UI.WebControls.Button, IButton
    {
        #region IControl

        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            get { return (IPage) Page; }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        bool IControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        #endregion

        #region IWebControl
        bool IWebControl.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region IButton

        event System.EventHandler IButton.Click
        {
            add { Click += value; }
            remove { Click -= value; }
        }

        string IButton.OnClientClick
        {
            get { return OnClientClick; }
            set { OnClientClick = value; }
        }

        string IButton.Confirmation
        {
            get { return Confirmation; }
            set { Confirmation = value; }
        }

        #endregion

        /// <summary>
        /// Renders the HTML opening tag of the control to the specified writer.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
        /// <exception cref="System.ArgumentNullException">The writer is null.</exception>
        /// <remarks>This method is used primarily by control developers. </remarks>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }

            // The confirmation text is escaped so quotes in it cannot break the generated script.
            if (!string.IsNullOrEmpty(Confirmation))
            {
                string confirmScript = string.Format(
                    CultureInfo.InvariantCulture,
                    "if (!confirm(\"{0}\")){{ return false;}};",
                    JavaScriptUtils.EscapeString(Confirmation, false)
                    );

                PostBackOptions options = GetPostBackOptions();
                if (options.PerformValidation)
                {
                    // The confirm prompt appears only after client validation passes; if the
                    // validation script is absent, it is asked anyway. This replaces any existing
                    // OnClientClick.
                    OnClientClick = "if (typeof(Page_ClientValidate) != 'function' || "
                        + "Page_ClientValidate('" + JavaScriptUtils.EscapeString(options.ValidationGroup, false) + "')) {"
                        + confirmScript + "};";
                }
                else
                {
                    // If PerformValidation is off
                    OnClientClick += confirmScript;
                }
            }

            if (DisableOnSubmit)
            {
                StringBuilder clientClickScript = new StringBuilder();

                clientClickScript.Append("function _disableButton(){");
                // A button without validation is disabled at once; otherwise it is disabled only
                // if the page passed validation.
                if (!CausesValidation)
                {
                    clientClickScript.Append("this.disabled = true;}");
                }
                else
                {
                    // Page_IsValid == undefined if the form doesn't have any validators
                    clientClickScript.Append(
                        "if(typeof(Page_IsValid) == 'undefined' || Page_IsValid == true)");
                    clientClickScript.Append("{this.disabled = true;}}");
                }
                // Relies on ASP.NET AJAX for Function.createDelegate so that "this" is still the
                // button inside the timeout.
                clientClickScript.Append(
                    "_disableButtonHandler = Function.createDelegate(this, _disableButton);");

                // Script must be executed after firing other events, e.g. click
                clientClickScript.Append(
                    "window.setTimeout(function () { _disableButtonHandler(); }, 1)");

                // Runs on every render, so the script is added again to whatever OnClientClick
                // already holds.
                OnClientClick += clientClickScript.ToString();
            }

            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Determines whether should the button be a confirmed action (just ask user to confirm on client)
        /// or a standard button (a known action on server)
        /// </summary>
        public string Confirmation
        {
            get { return (string) ViewState["confirmation"]; }
            set { ViewState["confirmation"] = value; }
        }

        /// <summary>
        /// Determines whether the button should be disabled after its click
        /// </summary>
        public bool DisableOnSubmit
        {
            // Defaults to false when never set.
            get { return (bool?) ViewState["disableOnSubmit"] ?? false; }
            set { ViewState["disableOnSubmit"] = value; }
        }
    }
}
