/*
 * Shows mail-flow settings read-only in two sections, message size restrictions and delivery
 * restrictions, each a panel with an icon title and a viewer control, followed by an edit button.
 * LoadParameters hands the parameter object to the presenter created by CreatePresenter, and the
 * presenter reaches the panels and viewers through explicit interface properties that call
 * EnsureChildControls first. Both section panels start hidden, and their visibility is left to the
 * presenter.
 */
using System;
using System.Text;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Implements the presenter's nested view interface, which exposes the section panels
    /// separately from their viewers so the presenter can toggle a whole section and fill its
    /// contents independently.
    /// </summary>
    public class MailFlowSettingsExchangeParametersViewer : ExchangeParametersViewer, 
        MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer
    {
        /// <summary>
        /// Added to the class list by BuildCssClass after the base classes.
        /// </summary>
        private const string defaultCssClass = "mailFlowViewer";
        /// <summary>
        /// Combined with the shared property-set panel class on the size section only; the delivery
        /// section uses the shared class alone.
        /// </summary>
        private const string msgSizeRestrictionPanelCssClass = "mailFlowViewer-msgSizeRestrictionPanel";

        //--------------- Message Size Restrictions -------------
        private Panel messageSizeRestrictionPanel;
        private MessageSizeRestrictionsViewer msgSizeRestrictionsViewer;
        //------------- End Message Size Restrictions -----------

        //------------------- Message Delivery ------------------
        private Panel deliveryRestrictionsPanel;
        private DeliveryRestrictionsViewer deliveryRestrictions;
        //----------------- End Message Delivery ----------------

        #region MailFlowSettingsExchangeParametersViewer Members

        IPanel MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer.MessageSizeRestrictionPanel
        {
            get
            {
                // EnsureChildControls builds the children on first use, so the presenter never
                // receives a null panel.
                EnsureChildControls();
                return messageSizeRestrictionPanel;
            }
        }

        IMessageSizeRestrictionsViewer MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer.MessageSizeRestrictionsViewer
        {
            get
            {
                // Same lazy creation as the other getters; the viewer exists as soon as this
                // property is read.
                EnsureChildControls();
                return msgSizeRestrictionsViewer;
            }
        }
        
        IPanel MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer.DeliveryRestrictionsPanel
        {
            get
            {
                // Returns the outer panel, which holds both the delivery title and its viewer, so
                // hiding it hides the whole section.
                EnsureChildControls();
                return deliveryRestrictionsPanel;
            }
        }

        IDeliveryRestrictionsViewer MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer.DeliveryRestrictions
        {
            get
            {
                // Ensures the delivery viewer is built before the presenter fills it.
                EnsureChildControls();
                return deliveryRestrictions;
            }
        }

        #endregion

        protected override IPresenter CreatePresenter()
        {
            // LoadParameters casts Presenter back to this type, so the two methods must stay in
            // step.
            return new MailFlowSettingsExchangeParametersViewerPresenter(this);
        }

        /// <summary>
        /// The cast throws InvalidCastException if Presenter is not the object made by
        /// CreatePresenter.
        /// </summary>
        protected override void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            ((MailFlowSettingsExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
        }

        protected override void CreateChildControls()
        {
            // Base children come first, so both sections render after them.
            base.CreateChildControls();
            
            // Message Size restrictions section
            messageSizeRestrictionPanel = new Panel();
            Controls.Add(messageSizeRestrictionPanel);
            // Two classes joined by a space, so both the shared property-set style and the
            // size-section style apply to the same element.
            messageSizeRestrictionPanel.CssClass = "exPropertyViewer-propertySetPanel "
                                                   + msgSizeRestrictionPanelCssClass;

            // The title text comes from the ManageDirectoryStrings resource, and the numeric
            // arguments are passed to IconLink as they stand.
            IconLink title = new IconLink(ManageDirectoryStrings.MessageSizeRestrictions, 5, 16, "exProperty-icon");
            messageSizeRestrictionPanel.Controls.Add(title);
            title.CssClass = "titlePanel separatorTitle";

            //   message size
            msgSizeRestrictionsViewer = new MessageSizeRestrictionsViewer();
            // The viewer sits inside the section panel, below the title, so it shows or hides
            // together with it.
            messageSizeRestrictionPanel.Controls.Add(msgSizeRestrictionsViewer);

            // Message delivery restrictions section
            deliveryRestrictionsPanel = new Panel();
            Controls.Add(deliveryRestrictionsPanel);
            // Uses the base class's property-set constant, with no section-specific class added.
            deliveryRestrictionsPanel.CssClass = ExchangeParametersViewer.PropertySetPanelCssClass;

            IconLink deliveryTitle = new IconLink(ManageDirectoryStrings.MessageDeliveryRestrictions, 6, 16, "exProperty-icon");
            deliveryRestrictionsPanel.Controls.Add(deliveryTitle);
            deliveryTitle.CssClass = "titlePanel separatorTitle";

            // Built like the size section: title first, then the viewer, both inside the section
            // panel.
            deliveryRestrictions = new DeliveryRestrictionsViewer();
            deliveryRestrictionsPanel.Controls.Add(deliveryRestrictions);

            // make both panels Visible = false, will be shown by presenter
            messageSizeRestrictionPanel.Visible = false;
            deliveryRestrictionsPanel.Visible = false;

            // Added last, so the edit button follows both sections in the control tree.
            AddEditButton();
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                // Rejects a null builder before the base or HtmlUtils use it.
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }
    }
}
