/*
 * Attaches a client behaviour to a TextBox and configures it from the server. Two icon URLs are
 * resolved for the client and added to the behaviour descriptor. Four settings live in view state
 * and are marked as client properties under camel-case names. Unset text settings read as empty
 * strings, and the adaptive flag reads as false.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;

    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ShowHidePasswordBehavior.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.ShowHidePasswordBehavior")]
    [RequiredScript(typeof(CommonScripts))]
    [RequiredScript(typeof(Common.Controls.ToolTip))]
    [TargetControlType(typeof(System.Web.UI.WebControls.TextBox))]
    public class ShowHidePasswordExtender : ExtenderBase
    {
        protected override void BuildScriptDescriptor(ScriptBehaviorDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            // Icon paths come from CommonImages and are then resolved by ResolveClientUrl, which
            // makes each URL usable from the requesting page's location.
            descriptor.AddProperty("showPasswordIconPath", this.ResolveClientUrl(CommonImages.BuildImageUrl("pwd.show.png")));
            descriptor.AddProperty("hidePasswordIconPath", this.ResolveClientUrl(CommonImages.BuildImageUrl("pwd.hide.png")));
        }

        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("showPasswordMessage")]
        public string ShowPasswordMessage
        {
            // Kept in view state so the value survives postbacks. When unset, it reads as an empty
            // string, matching DefaultValue.
            get { return this.ViewStateAccessor.GetValue<string>("ShowPasswordMessage", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("ShowPasswordMessage", value); }
        }

        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("hidePasswordMessage")]
        public string HidePasswordMessage
        {
            get { return this.ViewStateAccessor.GetValue<string>("HidePasswordMessage", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("HidePasswordMessage", value); }
        }

        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("showPasswordToolTipTitle")]
        public string ShowPasswordToolTipTitle
        {
            get { return this.ViewStateAccessor.GetValue<string>("ShowPasswordToolTipTitle", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("ShowPasswordToolTipTitle", value); }
        }

		[ClientProperty]
        [ClientPropertyName("isAdaptive")]
		public bool IsAdaptive
		{
			// Reads false until set, so adaptive mode is off by default.
			get { return this.ViewStateAccessor.GetValue<bool>("IsAdaptive", false); }
			set { this.ViewStateAccessor.SetValue<bool>("IsAdaptive", value); }
		}
    }
}
