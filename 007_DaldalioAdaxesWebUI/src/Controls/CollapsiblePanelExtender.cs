namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.UI.Core;

    /// <summary>
    /// Represents the extender extends a web control and adds collapse / expand functionality to the extended controls.
    /// </summary>
    [DefaultProperty("TriggerElementID")]
    [TargetControlType(typeof(Control))]
    [ClientScriptComponentType("Daldalio.Adaxes.CollapsiblePanelBehavior")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/CollapsiblePanelBehavior.js")]
    [RequiredScript(typeof(CommonScripts))]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class CollapsiblePanelExtender : ExtenderBase
    {
        public CollapsiblePanelExtender()
        {
            // Client state must be enabled because Collapsed is stored in ClientState, which the
            // browser updates when the user toggles the panel.
            this.EnabledClientState = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the extended control is collapsed or expanded. If set to true, the control will be hidden. If set to false, the control will be shown.
        /// </summary>
        /// <value>
        ///     <c>true</c> if collapsed; otherwise, <c>false</c>.
        /// </value>
        [ClientProperty]
        [DefaultValue(false)]
        [ClientPropertyName("collapsed")]
        public bool Collapsed
        {
            get
            {
                // Client state holds "1" for collapsed and "0" for expanded; an empty value means
                // no state was set and reads as expanded.
                var collapsed = this.ClientState;
                if (string.IsNullOrEmpty(collapsed))
                {
                    return false;
                }
                // Any nonzero integer counts as collapsed, but text that is not an integer makes
                // int.Parse throw a FormatException.
                return int.Parse(collapsed, CultureInfo.InvariantCulture) != 0;
            }
            set
            {
                ClientState = value ? "1" : "0";
            }
        }

        /// <summary>
        /// Gets or sets the trigger element ID. The trigger element is a control on the page that initiates a collapse / expand operation of the extended control when a user interacts with it.
        /// </summary>
        /// <value>The trigger element ID.</value>
        [ClientProperty]
        [IDReferenceProperty]
        [ElementReference]
        [RequiredProperty]
        [DefaultValue("")]
        [ClientPropertyName("triggerElement")]
        public string TriggerElementID
        {
            get { return ViewStateAccessor.GetValue("TriggerElementID", string.Empty); }
            set { ViewStateAccessor.SetValue("TriggerElementID", value); }
        }

        /// <summary>
        /// Gets or sets the text label element ID. This element's text will change based on whether the extended control is collapsed or expanded.
        /// </summary>
        /// <value>The text label ID.</value>
        [ClientProperty]
        [IDReferenceProperty]
        [ElementReference]
        [DefaultValue("")]
        [ClientPropertyName("textLabel")]
        public string TextLabelID
        {
            get { return ViewStateAccessor.GetValue("TextLabelID", string.Empty); }
            set { ViewStateAccessor.SetValue("TextLabelID", value); }
        }

        /// <summary>
        /// Gets or sets the text displayed in the <see cref="TextLabelID"/> element when the extended control is expanded.
        /// </summary>
        /// <value>The expanded text.</value>
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("expandedText")]
        public string ExpandedText
        {
            get { return ViewStateAccessor.GetValue("ExpandedText", string.Empty); }
            set { ViewStateAccessor.SetValue("ExpandedText", value); }
        }

        /// <summary>
        /// Gets or sets the text displayed in the <see cref="TextLabelID"/> element when the extended control is collapsed.
        /// </summary>
        /// <value>The collapsed text.</value>
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("collapsedText")]
        public string CollapsedText
        {
            get { return ViewStateAccessor.GetValue("CollapsedText", string.Empty); }
            set { ViewStateAccessor.SetValue("CollapsedText", value); }
        }

        /// <summary>
        /// Gets or sets the image element ID. The image displayed depends on whether the extended control is collapsed or expanded.
        /// </summary>
        /// <value>The image element ID.</value>
        [ClientProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        [ElementReference]
        [ClientPropertyName("imageElement")]
        public string ImageElementID
        {
            get { return ViewStateAccessor.GetValue("ImageElementID", string.Empty); }
            set { ViewStateAccessor.SetValue("ImageElementID", value); }
        }

        /// <summary>
        /// Gets or sets the URL of the image displayed when the extended control is collapsed. By default, the <see cref="ImageElementID"/>
        /// must be an ASP.NET <see cref="System.Web.UI.WebControls.Image"/> or HTML <see cref="System.Web.UI.HtmlControls.HtmlImage"/> element.
        /// </summary>
        /// <value>The URL of the collapsed image.</value>
        [ClientProperty]
        [UrlProperty]
        [RequiredProperty]
        [ClientPropertyName("collapsedImageUrl")]
        public string CollapsedImageUrl
        {
            get { return ViewStateAccessor.GetValue("CollapsedImageUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("CollapsedImageUrl", value); }
        }

        /// <summary>
        /// Gets or sets the URL of the image displayed when the extended control is expanded. By default, the <see cref="ImageElementID"/>
        /// must be an ASP.NET <see cref="System.Web.UI.WebControls.Image"/> or HTML <see cref="System.Web.UI.HtmlControls.HtmlImage"/> element.
        /// </summary>
        /// <value>The URL of the expanded image.</value>
        [ClientProperty]
        [UrlProperty]
        [RequiredProperty]
        [ClientPropertyName("expandedImageUrl")]
        public string ExpandedImageUrl
        {
            get { return ViewStateAccessor.GetValue("ExpandedImageUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("ExpandedImageUrl", value); }
        }

        /// <summary>
        /// Handles the <see cref="E:System.Web.UI.Control.PreRender"/> event. We calculate specified image URLs for specified image element 
        /// and hide the extended control if neccessary.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!string.IsNullOrEmpty(this.ImageElementID))
            {
                // A missing image control is skipped without error, and so is one that is neither
                // a WebControls.Image nor an HtmlImage.
                var imageElement = this.FindControl(this.ImageElementID);
                if (imageElement != null)
                {
                    var collapsibleWebImage = imageElement as System.Web.UI.WebControls.Image;
                    var collapsibleImage = imageElement as HtmlImage;

                    // Both values start as the collapsed pair and are swapped to the expanded pair
                    // when the panel is open, so the image and its alt text always match the
                    // current state.
                    string collapsedAltText = this.CollapsedText;
                    string collapsedImageUrl = this.CollapsedImageUrl;
                    if (!this.Collapsed)
                    {
                        collapsedAltText = this.ExpandedText;
                        collapsedImageUrl = this.ExpandedImageUrl;
                    }

                    if (collapsibleWebImage != null)
                    {
                        collapsibleWebImage.ImageUrl = collapsedImageUrl;
                        collapsibleWebImage.AlternateText = collapsedAltText;
                    }
                    else if (collapsibleImage != null)
                    {
                        collapsibleImage.Src = collapsedImageUrl;
                        collapsibleImage.Alt = collapsedAltText;
                    }
                }
            }

            // The target is hidden on the server as well, so a collapsed panel renders hidden
            // before the client script starts and does not flash open.
            if (this.Collapsed)
            {
                var webControl = this.TargetControl as WebControl;
                if (webControl != null)
                {
                    webControl.Style.Add(HtmlTextWriterStyle.Display, "none");
                }
                else
                {
                    // A target that is neither a WebControl nor an HtmlControl gets no
                    // display:none style.
                    var htmlControl = this.TargetControl as HtmlControl;
                    if (htmlControl != null)
                    {
                        htmlControl.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }
                }
            }
        }
    }
}
