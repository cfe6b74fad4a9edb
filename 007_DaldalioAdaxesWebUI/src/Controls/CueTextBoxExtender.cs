namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System.ComponentModel;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Core;

    /// <summary>
    /// Represents the extender adds display hint ("cue") to the extended text boxes.
    /// </summary>
    [TargetControlType(typeof(TextBox))]
    [ClientScriptComponentType("Daldalio.Adaxes.CueTextBoxBehavior")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/CueTextBoxBehavior.js")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class CueTextBoxExtender : ExtenderBase
    {
        public CueTextBoxExtender()
        {
            // Client state must be enabled, since TextBoxWasChanged reads it to tell whether the
            // user typed something.
            EnabledClientState = true;
        }

        /// <summary>
        /// Gets or sets the default display hint ("cue") for the extended Textbox.
        /// </summary>
        [DefaultValue("")]
        [RequiredProperty]
        [ClientPropertyName("cueText")]
        [ClientProperty]
        public string CueText
        {
            get { return ViewStateAccessor.GetValue("CueText", string.Empty); }
            set { ViewStateAccessor.SetValue("CueText", value); }
        }

        /// <summary>
        /// Gets or sets the css class used to style the display hint for the extended Textbox when a user has not entered any text.
        /// </summary>
        [DefaultValue("")]
        [RequiredProperty]
        [ClientPropertyName("cueTextCssClass")]
        [ClientProperty]
        public string CueTextCssClass
        {
            get { return ViewStateAccessor.GetValue("CueTextCssClass", string.Empty); }
            set { ViewStateAccessor.SetValue("CueTextCssClass", value); }
        }

        public bool TextBoxWasChanged
        {
            // Any non-empty client state counts as a change; the value itself is never examined.
            get { return !string.IsNullOrEmpty(ClientState); }
        }
    }
}
