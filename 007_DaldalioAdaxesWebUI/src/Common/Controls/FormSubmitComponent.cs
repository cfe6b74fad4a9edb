/*
 * Configures a client-side script component for a form's submit and cancel buttons and an optional
 * form parent element. When the script descriptor is built, each of these is taken from a directly
 * assigned control or else looked up by ID in the naming container. The descriptor then receives
 * the client element IDs, disabled state, validation group and loading-panel settings. A direct
 * control reference and its ID string exclude each other: setting one clears the other. IDs and
 * the other settings go through ViewStateAccessor, while the control references live only in
 * fields.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [ClientScriptComponentType("Daldalio.Adaxes.FormSubmitComponent")]
    [ClientScriptReference(ScriptFilePath="~/ClientSide/Common/FormSubmitComponent.js")]
    [RequiredScript(typeof(AlwaysVisibleControlExtender))]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class FormSubmitComponent : ScriptComponentBase
    {
        /// <summary>
        /// Directly assigned cancel button; it is non-null only while CancelButtonID is empty,
        /// because each setter clears the other.
        /// </summary>
        private WebControl cancelButton;
        private WebControl submitButton;
        /// <summary>
        /// Form parent control, either assigned directly or cached here by BuildScriptDescriptor
        /// after a successful lookup of FormParentElementID.
        /// </summary>
        private Control formParentElement;

        /// <summary>
        /// Adds this control's own properties after the base descriptor is filled. Both buttons are
        /// resolved before the submit button is examined again for its validation group.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // The image path is passed through ResolveClientUrl so the script gets a URL usable
            // from the rendered page rather than a server-relative one.
            descriptor.AddProperty("loadingIconUrl", 
                this.ResolveClientUrl(CommonImages.BuildImageUrl("loading.gif")));
            descriptor.AddProperty("loadingPanelCssClass", 
                "loadingPanel pane");

            // The same helper serves both buttons and differs only in the client property names it
            // writes.
            RegisterButtonProperties(descriptor, CancelButton, CancelButtonID,
                "cancelButton", "cancelButtonEnabled");
            RegisterButtonProperties(descriptor, SubmitButton, SubmitButtonID,
                "submitButton", "submitButtonEnabled");

            // The submit button is resolved a second time. Only controls implementing
            // IButtonControl can supply a validation group; any other WebControl is skipped here.
            IButtonControl button = GetButton(submitButton, SubmitButtonID) as IButtonControl;

            // The validation group is written only when it is non-empty, so buttons with no group
            // add no property.
            if (button != null
                && !string.IsNullOrEmpty(button.ValidationGroup))
            {
                descriptor.AddProperty("submitButtonValidationGroup", 
                    button.ValidationGroup);
            }

            // Nothing is written for the form parent unless either a control or an ID has been
            // supplied.
            if (formParentElement != null 
                || !string.IsNullOrEmpty(FormParentElementID))
            {
                if (formParentElement == null)
                {
                    // The lookup result is stored in the field, so later builds reuse it until
                    // FormParentElementID or FormParentElement is set again.
                    formParentElement = NamingContainer.FindControl(FormParentElementID);
                }

                // When the lookup fails, the ID is sent unchanged as the element ID, so it only
                // reaches an element whose client id equals that raw value.
                if (formParentElement == null)
                {
                    descriptor.AddElementProperty("formParentElement", FormParentElementID);
                }
                else
                {
                    // ClientID is used because it carries any naming-container prefixes the
                    // element actually has in the rendered page.
                    descriptor.AddElementProperty("formParentElement", formParentElement.ClientID);
                }
            }
        }

        public WebControl CancelButton
        {
            get
            {
                return this.cancelButton;
            }

            set
            {
                // Order matters: the CancelButtonID setter nulls cancelButton, so the new
                // reference has to be assigned after the ID is cleared.
                this.CancelButtonID = null;
                this.cancelButton = value;
            }
        }

        /// <summary>
        /// The ID is stored through ViewStateAccessor with an empty default. Setting it drops any
        /// directly assigned cancel button so that the ID is used next time.
        /// </summary>
        public string CancelButtonID
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("CancelButtonID", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("CancelButtonID", value);
                cancelButton = null;
            }
        }

        /// <summary>
        /// Sent to the client script as cancelButtonUrl through its ClientProperty attributes
        /// rather than through BuildScriptDescriptor.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("cancelButtonUrl")]
        [UrlProperty]
        [System.ComponentModel.DefaultValue("")]
        public string CancelButtonUrl
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("CancelButtonUrl", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("CancelButtonUrl", value);
            }
        }

        /// <summary>
        /// Setting this ID also clears the cached formParentElement, so the next descriptor build
        /// looks the control up again.
        /// </summary>
        public string FormParentElementID
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("FormParentElementID", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("FormParentElementID", value);
                formParentElement = null;
            }
        }

        public Control FormParentElement
        {
            get
            {
                return this.formParentElement;
            }

            set
            {
                // As with CancelButton, the ID must be cleared first because its setter nulls the
                // field being assigned.
                this.FormParentElementID = null;
                this.formParentElement = value;
            }
        }

        /// <summary>
        /// Offsets are plain integers with default 0, stored alongside the position enums that they
        /// accompany.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("loadingPanelHorizontalOffset")]
        [System.ComponentModel.DefaultValue(0)]
        public int LoadingPanelHorizontalOffset
        {
            get
            {
                return this.ViewStateAccessor.GetValue<int>("LoadingPanelHorizontalOffset", 0);
            }

            set
            {
                this.ViewStateAccessor.SetValue<int>("LoadingPanelHorizontalOffset", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("loadingPanelHorizontalPosition")]
        [System.ComponentModel.DefaultValue(HorizontalPosition.Left)]
        public HorizontalPosition LoadingPanelHorizontalPosition
        {
            get
            {
                return this.ViewStateAccessor.GetValue<HorizontalPosition>("LoadingPanelHorizontalPosition",
                    HorizontalPosition.Left);
            }

            set
            {
                this.ViewStateAccessor.SetValue<HorizontalPosition>("LoadingPanelHorizontalPosition", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("loadingPanelVerticalOffset")]
        [System.ComponentModel.DefaultValue(0)]
        public int LoadingPanelVerticalOffset
        {
            get
            {
                return this.ViewStateAccessor.GetValue<int>("LoadingPanelVerticalOffset", 0);
            }

            set
            {
                this.ViewStateAccessor.SetValue<int>("LoadingPanelVerticalOffset", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("loadingPanelVerticalPosition")]
        [System.ComponentModel.DefaultValue(VerticalPosition.Top)]
        public VerticalPosition LoadingPanelVerticalPosition
        {
            get
            {
                return this.ViewStateAccessor.GetValue<VerticalPosition>("LoadingPanelVerticalPosition",
                    VerticalPosition.Top);
            }

            set
            {
                this.ViewStateAccessor.SetValue<VerticalPosition>("LoadingPanelVerticalPosition", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("loadingPanelSubmitText")]
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LoadingPanelSubmitText
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("LoadingPanelSubmitText", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("LoadingPanelSubmitText", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("loadingPanelCancelText")]
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LoadingPanelCancelText
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("LoadingPanelCancelText", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("LoadingPanelCancelText", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("showLoadingPanel")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowLoadingPanel
        {
            get
            {
                return this.ViewStateAccessor.GetValue<bool>("ShowLoadingPanel", false);
            }

            set
            {
                this.ViewStateAccessor.SetValue<bool>("ShowLoadingPanel", value);
            }
        }

        public WebControl SubmitButton
        {
            get
            {
                return this.submitButton;
            }

            set
            {
                // The ID is cleared before assignment, because the SubmitButtonID setter nulls
                // submitButton.
                this.SubmitButtonID = null;
                this.submitButton = value;
            }
        }

        /// <summary>
        /// Setting this ID discards any directly assigned submit button.
        /// </summary>
        public string SubmitButtonID
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("SubmitButtonID", string.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<string>("SubmitButtonID", value);
                submitButton = null;
            }
        }

        [ClientProperty]
        [ClientPropertyName("preventDisablingOnCancel")]
        [System.ComponentModel.DefaultValue(false)]
        public bool PreventDisablingOnCancel
        {
            get
            {
                return this.ViewStateAccessor.GetValue<bool>("PreventDisablingOnCancel", false);
            }

            set
            {
                this.ViewStateAccessor.SetValue<bool>("PreventDisablingOnCancel", value);
            }
        }

        /// <summary>
        /// Writes the button's element property and, if the button is disabled, its enabled-state
        /// property. For example, with no direct reference and buttonID "SaveBtn" found in the
        /// naming container, the ClientID of that control is written; if it is not found, "SaveBtn"
        /// itself is written.
        /// </summary>
        private void RegisterButtonProperties(ScriptComponentDescriptor descriptor,
            WebControl button, string buttonID, 
            string buttonPropertyName, string buttonEnableStatePropertyName)
        {
            // With neither a control nor an ID, nothing is written for this button.
            if (button == null && string.IsNullOrEmpty(buttonID))
            {
                return;
            }

            if (button == null)
            {
                // FindControl on the NamingContainer only finds controls in the same naming
                // container as this component. A found control that is not a WebControl is treated
                // as not found.
                button = NamingContainer.FindControl(buttonID) as WebControl;

                if (button == null)
                {
                    descriptor.AddElementProperty(buttonPropertyName, buttonID);
                    // No enabled state can be known for an unresolved button, so the method
                    // returns after writing the raw ID.
                    return;
                }
            }
            
            descriptor.AddElementProperty(buttonPropertyName, button.ClientID);

            // Only a disabled button produces the enabled-state property; enabled buttons add
            // nothing.
            if (!button.Enabled)
            {
                descriptor.AddProperty(buttonEnableStatePropertyName, false);
            }
        }

        /// <summary>
        /// Resolves a button the same way as RegisterButtonProperties without writing anything.
        /// Returns null when the lookup fails or finds a control that is not a WebControl.
        /// </summary>
        private WebControl GetButton(WebControl button, string buttonID)
        {
            if (button == null)
            {
                return NamingContainer.FindControl(buttonID) as WebControl;
            }
            else
            {
                return button;
            }
        }
    }
}
