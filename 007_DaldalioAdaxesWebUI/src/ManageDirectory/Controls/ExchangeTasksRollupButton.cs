/*
 * Builds a drop-down of Exchange task links: PopulateContentPanel creates one link per task plus a
 * separator, and each visibility property calls EnsureChildControls before touching its link
 * field. Configure and HideNotAllowedTasks can only set links to hidden, so calling both leaves a
 * task visible only when the configuration and the allowed operations both permit it, whichever
 * runs first. Render then hides the separator when it would have nothing on one side of it. Every
 * link shares one click handler, which raises TaskSelected with the link's task.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Panel = System.Web.UI.WebControls.Panel;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents a rollup button containing Exchange tasks.
    /// </summary>
    public class ExchangeTasksRollupButton : RollupButton, IExchangeTasksRollupButton
    {
        /// <summary>
        /// Added to the panel's classes in BuildCssClass; the link classes below extend it with a
        /// suffix, e.g. "exTasksRpBtn-deleteMailboxLnk".
        /// </summary>
        private const string DefaultCssClass = "exTasksRpBtn";
        private const string DeleteMailboxLinkCssClass = DefaultCssClass + "-deleteMailboxLnk";
        private const string MailDisableLinkCssClass = DefaultCssClass + "-mailDisableLnk";
        private const string RemoveAttrLinkCssClass = DefaultCssClass + "-removeAttrLnk";
        /// <summary>
        /// These fields stay null until PopulateContentPanel assigns them, so code must reach them
        /// only after EnsureChildControls.
        /// </summary>
        private ExchangeTaskLink exchangePropertiesLink;
        /// <summary>
        /// Sits between the properties link and the mailbox tasks; Render hides it when either side
        /// is empty.
        /// </summary>
        private LiteralControl separator;
        private ExchangeTaskLink createMailboxLink;
        private ExchangeTaskLink moveMailboxLink;
        private ExchangeTaskLink deleteMailboxLink;
        private ExchangeTaskLink mailDisableLink;
        private ExchangeTaskLink mailEnableLink;
        private ExchangeTaskLink groupMailEnableLink;
        private ExchangeTaskLink removeAttrLink;

        /// <summary>
        /// Only the reference identity matters: it is the key under which TaskSelected handlers are
        /// stored in Events, and it is static so every instance uses the same key.
        /// </summary>
        private static readonly object taskSelectedEventKey = new object();

        /// <summary>
        /// Occurs when user selects a task.
        /// </summary>
        public event EventHandler<ExchangeTaskEventArgs> TaskSelected
        {
            add { Events.AddHandler(taskSelectedEventKey, value); }
            remove { Events.RemoveHandler(taskSelectedEventKey, value); }
        }

        /// <summary>
        /// True when at least one of the eight links is visible. Each flag it reads goes through
        /// EnsureChildControls, so reading this property can cause the child links to be built.
        /// </summary>
        public bool IsAnyTaskVisible
        {
            get 
            {
                if (ExchangePropertiesVisible ||
                    CreateMailboxVisible ||
                    MoveMailboxVisible ||
                    DeleteMailboxVisible ||
                    MailEnableVisible ||
                    GroupMailEnableVisible ||
                    MailDisableVisible ||
                    RemoveExchangeAttributesVisible)
                {
                    return true;
                }
                return false; 
            }
        }
            

        /// <summary>
        /// EnsureChildControls runs first so the link field is assigned before it is read or
        /// written; every visibility property below repeats this pattern.
        /// </summary>
        public bool ExchangePropertiesVisible 
        { 
            get
            {
                EnsureChildControls();
                return exchangePropertiesLink.Visible;
            }
            set
            {
                EnsureChildControls();
                exchangePropertiesLink.Visible = value;                
            }
        }

        public bool CreateMailboxVisible
        {
            get
            {
                EnsureChildControls();
                return createMailboxLink.Visible;
            }
            set
            {
                EnsureChildControls();
                createMailboxLink.Visible = value;
            }
        }

        public bool MoveMailboxVisible
        {
            get
            {
                EnsureChildControls();
                return moveMailboxLink.Visible;
            }
            set
            {
                EnsureChildControls();
                moveMailboxLink.Visible = value;
            }
        }

        public bool DeleteMailboxVisible
        {
            get
            {
                EnsureChildControls();
                return deleteMailboxLink.Visible;
            }
            set
            {
                EnsureChildControls();
                deleteMailboxLink.Visible = value;
            }
        }

        public bool MailEnableVisible
        {
            get
            {
                EnsureChildControls();
                return mailEnableLink.Visible;
            }
            set
            {
                EnsureChildControls();
                mailEnableLink.Visible = value;
            }
        }

        public bool GroupMailEnableVisible
        {
            get
            {
                EnsureChildControls();
                return groupMailEnableLink.Visible;
            }
            set
            {
                EnsureChildControls();
                groupMailEnableLink.Visible = value;
            }
        }

        public bool MailDisableVisible
        {
            get
            {
                EnsureChildControls();
                return mailDisableLink.Visible;
            }
            set
            {
                EnsureChildControls();
                mailDisableLink.Visible = value;
            }
        }

        public bool RemoveExchangeAttributesVisible
        {
            get
            {
                EnsureChildControls();
                return removeAttrLink.Visible;
            }
            set
            {
                EnsureChildControls();
                removeAttrLink.Visible = value;
            }
        }

        /// <summary>
        /// Configures task links based on the configuration parameters.
        /// </summary>
        /// <param name="configurationParameters">The configuration parameters.</param>
        public void Configure(ExchangeTaskOperationParametersElement configurationParameters)
        {
            // Each check only hides a link when its setting is false. A true setting leaves the
            // current visibility alone, so this cannot show a link that an earlier call hid.
            if (configurationParameters == null)
            {
                throw new ArgumentNullException("configurationParameters");
            }

            if (!configurationParameters.EditExchangeProperties)
            {
                ExchangePropertiesVisible = false;
            }

            if (!configurationParameters.CreateMailbox)
            {
                CreateMailboxVisible = false;
            }

            if (!configurationParameters.MoveMailbox)
            {
                MoveMailboxVisible = false;
            }

            if (!configurationParameters.DeleteMailbox)
            {
                DeleteMailboxVisible = false;
            }

            if (!configurationParameters.EstablishEmailAddress)
            {
                MailEnableVisible = false;
            }

            if (!configurationParameters.EstablishEmailAddressOnGroup)
            {
                GroupMailEnableVisible = false;
            }

            if (!configurationParameters.DeleteEmailAddresses)
            {
                MailDisableVisible = false;
            }

            if (!configurationParameters.RemoveExchangeAttributes)
            {
                RemoveExchangeAttributesVisible = false;
            }
        }

        /// <summary>
        /// Hides tasks that are not allowed in a specified context.
        /// </summary>
        /// <param name="allowedOperationsInfo">The context.</param>
        public void HideNotAllowedTasks(ExchangeAllowedOperationsInfo allowedOperationsInfo)
        {
            // Like Configure, this only hides links, so the two calls combine as an intersection
            // regardless of their order.
            if (allowedOperationsInfo == null)
            {
                throw new ArgumentNullException("allowedOperationsInfo");
            }

            // Edit properties is governed by the allowed-operations object's own check for
            // property changes, not by an entry in AllowedOperations.
            if (!allowedOperationsInfo.IsAnyPropertyModificationAllowed())
            {
                ExchangePropertiesVisible = false;
            }

            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX))
            {
                CreateMailboxVisible = false;
            }

            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX))
            {
                MoveMailboxVisible = false;
            }

            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX))
            {
                DeleteMailboxVisible = false;
            }

            // One mail-enable operation controls both the user and the group mail-enable links, so
            // both are hidden together.
            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
            {
                MailEnableVisible = false;
                GroupMailEnableVisible = false;
            }

            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE))
            {
                MailDisableVisible = false;
            }

            if (!allowedOperationsInfo.AllowedOperations.Contains(Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_REMOVEALLPROPS))
            {
                RemoveExchangeAttributesVisible = false;
            }
        }

        #region RollupButton overrides

        /// <summary>
        /// Renders the rollupbutton and shows the separator when appropriate.
        /// </summary>
        /// <param name="writer">The provided output stream.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            // The separator is hidden when the properties link is hidden, or when none of the
            // other seven links is visible. Example: only the properties link visible gives no
            // trailing rule; only Create mailbox visible gives no leading rule.
            if (!exchangePropertiesLink.Visible || !(
                createMailboxLink.Visible ||
                moveMailboxLink.Visible ||
                deleteMailboxLink.Visible ||
                mailDisableLink.Visible ||
                mailEnableLink.Visible ||
                groupMailEnableLink.Visible ||
                removeAttrLink.Visible))
            {
                separator.Visible = false;
            }

            // The separator must be adjusted before this call, because the base rendering writes
            // the child controls.
            base.Render(writer);
        }

        /// <summary>
        /// Gets default caption
        /// </summary>
        protected override string DefaultCaption
        {
            get { return ManageDirectoryStrings.ExchangeTasks; }
        }
        #endregion

        #region CompositePanel Overrides

        /// <summary>
        /// Builds the default and dynamic CSS classes for the panel.
        /// </summary>
        /// <param name="cssClassBuilder">CSS class builder for the panel.</param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            // The default class is appended after the base classes, so it comes last in the built
            // list.
            HtmlUtils.AddCssClass(cssClassBuilder, ExchangeTasksRollupButton.DefaultCssClass);
        }

        /// <summary>
        /// Populates the content panel with content controls.
        /// </summary>
        protected override void PopulateContentPanel()
        {
            // An inner panel holds the links so they get the content styling; all links go into it
            // rather than straight into ContentPanel.
            Panel contentPanelContent = new Panel();
            contentPanelContent.CssClass = ContentPanelContentCssClass;
            ContentPanel.Controls.Add(contentPanelContent);

            // The order of the Controls.Add calls sets the rendered order: properties, separator,
            // create, move, delete, mail-enable, group mail-enable, mail-disable, remove
            // attributes.
            exchangePropertiesLink = CreateItemPanel(ExchangeTask.EditExchangeProperties);
            contentPanelContent.Controls.Add(exchangePropertiesLink);

            separator = new LiteralControl("<hr/>");
            contentPanelContent.Controls.Add(separator);

            createMailboxLink = CreateItemPanel(ExchangeTask.CreateMailbox);
            contentPanelContent.Controls.Add(createMailboxLink);

            moveMailboxLink = CreateItemPanel(ExchangeTask.MoveMailbox);
            contentPanelContent.Controls.Add(moveMailboxLink);

            deleteMailboxLink = CreateItemPanel(ExchangeTask.DeleteMailbox);
            contentPanelContent.Controls.Add(deleteMailboxLink);
            // Delete and mail-disable get their own classes so they can be styled apart from the
            // other links.
            deleteMailboxLink.CssClass = DeleteMailboxLinkCssClass;

            mailEnableLink = CreateItemPanel(ExchangeTask.MailEnable);
            contentPanelContent.Controls.Add(mailEnableLink);

            groupMailEnableLink = CreateItemPanel(ExchangeTask.GroupMailEnable);
            contentPanelContent.Controls.Add(groupMailEnableLink);

            mailDisableLink = CreateItemPanel(ExchangeTask.MailDisable);
            contentPanelContent.Controls.Add(mailDisableLink);
            mailDisableLink.CssClass = MailDisableLinkCssClass;

            removeAttrLink = CreateItemPanel(ExchangeTask.RemoveExchangeAttributes);
            contentPanelContent.Controls.Add(removeAttrLink);
        }
        #endregion

        /// <summary>
        /// Fires the TaskSelected event
        /// </summary>
        /// <param name="args">The event data.</param>
        protected virtual void OnTaskSelected(ExchangeTaskEventArgs args)
        {
            // Events returns null when no handler is attached, and casting null succeeds, so with
            // no subscribers the event is silently skipped.
            EventHandler<ExchangeTaskEventArgs> eventHandler = (EventHandler<ExchangeTaskEventArgs>)Events[taskSelectedEventKey];
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Each link stores its task and subscribes to the shared click handler, which later reads
        /// the task back from the sender.
        /// </summary>
        private ExchangeTaskLink CreateItemPanel(ExchangeTask task)
        {
            ExchangeTaskLink link = new ExchangeTaskLink();
            link.ExchangeTask = task;
            link.Click += this.ExchangeTaskLink_Click;

            return link;
        }

        private void ExchangeTaskLink_Click(object sender, EventArgs eventArgs)
        {
            // The cast holds because this handler is attached only in CreateItemPanel, and only to
            // ExchangeTaskLink instances.
            ExchangeTaskLink link = (ExchangeTaskLink)sender;
            OnTaskSelected(new ExchangeTaskEventArgs(link.ExchangeTask));
        }
    }
}
