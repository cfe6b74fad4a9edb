/*
 * Gives a reusable operation panel whose main control is a plain link button. Its behavior comes
 * from a presenter type passed to the constructor, which is instantiated by reflection when the
 * base class asks for a presenter.
 */
using System;
using System.Web.UI;

using Resources;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents a panel that holds a LinkButton control as the main control.
    /// </summary>
    public class LinkButtonOperationPanel : AdditionalOperationPanel
    {
        #region Members

        private Type presenterType;

        #endregion

        public LinkButtonOperationPanel(Type presenterType)
        {
            // A null type is rejected at construction, not later when the presenter is first
            // needed.
            if (presenterType == null)
            {
                throw new ArgumentNullException("presenterType");
            }
            this.presenterType = presenterType;
        }

        protected override IPresenter CreatePresenter()
        {
            // Activator.CreateInstance needs a public constructor that accepts this panel; a type
            // without one fails here. The result must implement IPresenter, or the cast throws.
            return (IPresenter)Activator.CreateInstance(this.presenterType, this);
        }

        protected override Control CreateMainControl(Control parentControl)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException("parentControl");
            }

            // The same link button that is added to the parent is returned as the panel's main
            // control.
            LinkButton linkButton = new LinkButton();
            parentControl.Controls.Add(linkButton);
            linkButton.CssClass = LinkButtonOperationPanel.AdditionalOperationLinkCssClass;
            
            return linkButton;
        }
    }
}
