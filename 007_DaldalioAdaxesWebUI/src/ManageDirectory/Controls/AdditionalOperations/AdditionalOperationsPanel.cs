/*
 * Builds the additional-operations menu for a target directory object. Child controls are a main
 * operations panel and a second panel holding an "other operations" roll-up button. Assigning a
 * different TargetObject makes AdditionalOperationsPanelPresenter reload the operations.
 * CreateOperationPanel turns an operation name into a new panel through a static table of
 * factories. At pre-render, visible operation panels get "item" CSS classes and one element gets
 * "last". AddRequiredProperties gathers the property names needed by the presenter and by every
 * operation panel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.UI;

using Resources;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Child controls are created lazily, so every accessor below calls EnsureChildControls before
    /// returning one.
    /// </summary>
    public class AdditionalOperationsPanel : ViewPanel, IAdditionalOperationsPanel, ITargetDirectoryObjectView
    {
        /// <summary>
        /// The outer class is added to the class list in BuildCssClass together with "menu". The
        /// others are set on the child controls in CreateChildControls.
        /// </summary>
        private const string defaultCssClass = "addOpsPnl";
        private const string mainOperationsPanelCssClass = "addOpsPnl-mainOpsPnl";
        private const string otherOperationsRollupButtonPanelCssClass = "addOpsPnl-otherOpsRBtnPnl";
        private const string otherOperationsRollupButtonCssClass = "addOpsPnl-otherOpsRBtn";
        
        #region Members

        /// <summary>
        /// These stay null until CreateChildControls runs.
        /// </summary>
        private Panel mainOperationsPanel;
        private Panel otherOperationsRollupButtonPanel;
        private OtherOperationsRollupButton otherOperationsRollupButton;
        
        /// <summary>
        /// Maps operation names to factories and is shared by all instances. Lookup is ordinal, so
        /// names are case-sensitive: "AddToBasket" matches only with that exact casing. Each
        /// factory returns a new panel on every call.
        /// </summary>
        private static Dictionary<string, AdditionalOperationPanelFactory> operationPanelFactories =
            new Dictionary<string, AdditionalOperationPanelFactory>(StringComparer.Ordinal)
            {
                { "resetPassword", new ResetPasswordPanelFactory() },
                { "changePassword", new ChangePasswordPanelFactory() },
                { "unlockAccount", new UnlockAccountPanelFactory() },
                { "disableAccount", new DisableAccountPanelFactory() },
                { "enableAccount", new EnableAccountPanelFactory() },
                { "resetAccount", new ResetAccountPanelFactory() },
                { "exchangeTasks", new ExchangeTasksPanelFactory() },
                { "viewOrganizationUnitInfo", new ViewOrganizationalUnitInfoPanelFactory() },
                { "viewDomainInfo", new ViewDomainInfoPanelFactory() },
                { "raiseDomainLevel", new RaiseDomainLevelPanelFactory() },
                { "raiseForestLevel", new RaiseForestLevelPanelFactory() },
                { "custom", new CustomCommandPanelFactory() },
                { "editUserAdvancedParameters", new EditUserAdvancedParametersPanelFactory() },
                { "AddToBasket", new AddToBasketPanelFactory() },
                { "sendSms", new SendSmsPanelFactory() }
            };

        /// <summary>
        /// Held only so the TargetObject setter can tell by reference whether the target really
        /// changed.
        /// </summary>
        private BoundDirectoryObjectInfo targetObject;

        #endregion

        #region ITargetDirectoryObjectView Members

        /// <summary>
        /// Forwards to the public TargetObject, so setting the target through the interface also
        /// triggers the reload.
        /// </summary>
        BoundDirectoryObjectInfo ITargetDirectoryObjectView.TargetObject
        {
            get { return this.TargetObject; }
            set { this.TargetObject = value; }
        }

        #endregion

        #region IAdditionalOperationsPanel Members

        /// <summary>
        /// Gets a panel with main operations.
        /// </summary>
        public IPanel MainOperationsPanel
        {
            get
            {
                // Building the children on demand means a presenter can reach this panel before
                // the page lifecycle has created it.
                this.EnsureChildControls();
                return this.mainOperationsPanel;
            }
        }

        /// <summary>
        /// Gets a panel with roll-up buttons with other operations.
        /// </summary>
        public IPanel OtherOperationsRollupButtonPanel
        {
            get
            {
                this.EnsureChildControls();
                return this.otherOperationsRollupButtonPanel;
            }
        }

        /// <summary>
        /// Gets the roll-up button with other operations.
        /// </summary>
        public IOtherOperationsRollupButton OtherOperationsRollupButton
        {
            get
            {
                this.EnsureChildControls();
                return this.otherOperationsRollupButton;
            }
        }

        /// <summary>
        /// Creates an operation panel with the specified name.
        /// </summary>
        /// <param name="operationName">The name of the operation to create the panel for.</param>
        /// <returns>The created operation panel.</returns>
        public IAdditionalOperationPanel CreateOperationPanel(string operationName)
        {
            // A null or empty name is rejected before any lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(operationName, "operationName");
            // The returned panel is not added to this control's tree here; the caller decides
            // where it goes.
            this.EnsureChildControls();

            AdditionalOperationPanelFactory operationPanelFactory;
            // Example: "unlockAccount" finds UnlockAccountPanelFactory, which returns a
            // LinkButtonOperationPanel driven by UnlockAccountOperationPanelPresenter.
            if (AdditionalOperationsPanel.operationPanelFactories.TryGetValue(operationName, out operationPanelFactory))
            {
                return operationPanelFactory.Create();
            }

            // Any name not in the table, such as "UnlockAccount" with a capital U, ends in an
            // ArgumentException whose message is built from the localized template and that name.
            string message = string.Format(
                CultureInfo.CurrentCulture,
                ManageDirectoryStrings.UnknownOperationNameTemplate,
                operationName);
            throw new ArgumentException(message);           
        }

        #endregion

        protected override void CreateChildControls()
        {
            // The two panels are added in render order: main operations first, then the panel
            // holding the roll-up button.
            this.mainOperationsPanel = new Panel();
            this.Controls.Add(this.mainOperationsPanel);
            this.mainOperationsPanel.CssClass = AdditionalOperationsPanel.mainOperationsPanelCssClass;

            this.otherOperationsRollupButtonPanel = new Panel();
            this.Controls.Add(this.otherOperationsRollupButtonPanel);
            this.otherOperationsRollupButtonPanel.CssClass = AdditionalOperationsPanel.otherOperationsRollupButtonPanelCssClass;

            this.otherOperationsRollupButton = new OtherOperationsRollupButton();
            // An explicit ID keeps the roll-up button's generated IDs the same from one request to
            // the next.
            this.otherOperationsRollupButton.ID = "OtherRBtn";
            this.otherOperationsRollupButtonPanel.Controls.Add(this.otherOperationsRollupButton);
            this.otherOperationsRollupButton.CssClass = AdditionalOperationsPanel.otherOperationsRollupButtonCssClass;
            this.otherOperationsRollupButton.CaptionLabelCssClass = "addOpLink";
            this.otherOperationsRollupButton.DisabledHoverBehavior = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Classes are assigned at pre-render, so the Visible values set earlier in the request
            // decide them.
            base.OnPreRender(e);
            this.EnsureChildControls();

            AdditionalOperationPanel latestDisplayedOperationPanel = null;
            // Only visible AdditionalOperationPanel children of the main panel get item classes;
            // other controls and hidden panels are skipped. When the loop ends,
            // latestDisplayedOperationPanel is the last visible panel in control order.
            foreach (Control child in this.mainOperationsPanel.Controls)
            {
                AdditionalOperationPanel operationPanel = child as AdditionalOperationPanel;
                if (operationPanel != null && operationPanel.Visible == true)
                {
                    // A panel whose main control is a RollupButton also gets itemWithRollupButton.
                    if (((IAdditionalOperationPanel)operationPanel).MainControl is RollupButton)
                    {
                        HtmlUtils.AddCssClass(operationPanel, "item itemWithRollupButton");
                    }
                    else
                    {
                        HtmlUtils.AddCssClass(operationPanel, "item");
                    }
                    latestDisplayedOperationPanel = operationPanel;

                }
            }

            // At most one element gets "last": the roll-up button panel if it is visible,
            // otherwise the last visible operation panel. Example: with visible panels A and B and
            // a hidden roll-up panel, B ends as "item last". If the roll-up panel is visible, it
            // takes "last" and B stays "item". If nothing is visible, no "last" is added.
            if (this.otherOperationsRollupButtonPanel.Visible == true)
            {
                HtmlUtils.AddCssClass(this.otherOperationsRollupButtonPanel, "item itemWithRollupButton last");
            }
            else if (latestDisplayedOperationPanel != null)
            {
                HtmlUtils.AddCssClass(latestDisplayedOperationPanel, "last");
            }
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            // The base classes go first, so addOpsPnl and menu follow them in the class list.
            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, AdditionalOperationsPanel.defaultCssClass);
            HtmlUtils.AddCssClass(cssClassBuilder, "menu");
        }

        protected override IPresenter CreatePresenter()
        {
            return new AdditionalOperationsPanelPresenter(this);
        }

        public BoundDirectoryObjectInfo TargetObject
        {
            get { return this.targetObject; }
            set 
            {
                // Assigning the same instance again does nothing. Any other value, including null,
                // is stored before LoadOperations runs, so the presenter sees the new target. The
                // cast relies on CreatePresenter having supplied an
                // AdditionalOperationsPanelPresenter.
                if (object.ReferenceEquals(this.targetObject, value) == false)
                {
                    this.targetObject = value;
                    ((AdditionalOperationsPanelPresenter) this.Presenter).LoadOperations();
                } 
            }
        }

        /// <summary>
        /// Adds required properties to the specified set from all operation panels
        /// included in this panel.
        /// </summary>
        /// <param name="requiredProperties">The set to add required properties to.</param>
        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            // Properties are gathered in three steps: the presenter's own first, then those of
            // every operation panel in the main panel, then those of the panels inside the roll-up
            // button. Names that are added twice collapse in the HashSet.
            AdditionalOperationsPanelPresenter.AddRequiredProperties(requiredProperties);

            this.EnsureChildControls();

            foreach (Control child in this.mainOperationsPanel.Controls)
            {
                AdditionalOperationPanel operationPanel = child as AdditionalOperationPanel;
                if (operationPanel != null)
                {
                    operationPanel.AddRequiredProperties(requiredProperties);
                }
            }

            // Panels in the roll-up button that are not AdditionalOperationPanel contribute
            // nothing.
            foreach (OperationPanel operationPanel in this.otherOperationsRollupButton.OperationPanels)
            {
                AdditionalOperationPanel additionalOperationPanel = operationPanel as AdditionalOperationPanel;
                if (additionalOperationPanel != null)
                {
                    additionalOperationPanel.AddRequiredProperties(requiredProperties);
                }
            }
        }


        #region Classes

        /// <summary>
        /// The table holds one factory instance per name, and each Create call returns a fresh
        /// panel.
        /// </summary>
        private abstract class AdditionalOperationPanelFactory
        {
            public abstract IAdditionalOperationPanel Create();
        }

        private class ResetPasswordPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new ResetPasswordOperationPanel();
            }
        }

        private class ChangePasswordPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new ChangePasswordOperationPanel();
            }
        }

        private class UnlockAccountPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                // Unlock, disable, enable, reset account and add-to-basket all reuse
                // LinkButtonOperationPanel and differ only in the presenter type passed in.
                return new LinkButtonOperationPanel(typeof(UnlockAccountOperationPanelPresenter));
            }
        }

        private class DisableAccountPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new LinkButtonOperationPanel(typeof(DisableAccountOperationPanelPresenter));
            }
        }

        private class EnableAccountPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new LinkButtonOperationPanel(typeof(EnableAccountOperationPanelPresenter));
            }
        }

        private class ResetAccountPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new LinkButtonOperationPanel(typeof(ResetAccountOperationPanelPresenter));
            }
        }

        private class ExchangeTasksPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new ExchangeTaskOperationPanel();
            }
        }

        private class ViewOrganizationalUnitInfoPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new ViewOrganizationalUnitInfoOperationPanel();
            }
        }

        private class ViewDomainInfoPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new ViewDomainInfoOperationPanel();
            }
        }

        private class RaiseDomainLevelPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new RaiseDomainLevelOperationPanel();
            }
        }

        private class RaiseForestLevelPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new RaiseForestLevelOperationPanel();
            }
        }

        private class CustomCommandPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new CustomCommandOperationPanel();
            }
        }

        private class EditUserAdvancedParametersPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new EditUserAdvancedParametersOperationPanel();
            }
        }

        private class AddToBasketPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new LinkButtonOperationPanel(typeof(AddToBasketOperationPanelPresenter));
            }
        }

        private class SendSmsPanelFactory : AdditionalOperationPanelFactory
        {
            public override IAdditionalOperationPanel Create()
            {
                return new SendSmsOperationPanel();
            }
        }

        #endregion
    }
}
