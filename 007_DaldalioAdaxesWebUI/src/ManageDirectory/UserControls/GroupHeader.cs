/*
 * Renders the header for a group: its icon, name, description, action links and an Exchange tasks
 * rollup button. A GroupHeaderPresenter fills the header through the IGroupHeader members. When
 * the user picks a task from the button, the header passes the task to the presenter to run. The
 * Exchange tasks panel appears only after the presenter calls DisplayExchangeTasksButton, which
 * also chooses which tasks the button offers.
 */
using System;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public class GroupHeader : DirectoryObjectHeader<IGroupHeader>, IGroupHeader
    {
        #region Web controls

        protected ImageWithoutID ObjectIcon;
        protected LabelWithoutID NameLabel;
        protected ObjectActionsLinks ALinks;
        protected LabelWithoutID DescriptionLabel;
        protected PanelWithoutID AdditionalLinksPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExchangeTasksPanel;
        protected ExchangeTasksRollupButton ETasksRollupBtn;

        #endregion Web controls

        #region Public Interface

        /// <summary>
        /// This shows the panel and sets each task entry's visibility on the button. Nothing in
        /// this class hides the panel again.
        /// </summary>
        public void DisplayExchangeTasksButton(bool createMailboxVisible, bool deleteMailboxVisible,
                                               bool mailEnableVisible, bool groupMailEnableVisible,
                                               bool mailDisableVisible, bool removeExchangeAttributesVisible)
        {
            ExchangeTasksPanel.Visible = true;
            ETasksRollupBtn.CreateMailboxVisible = createMailboxVisible;
            ETasksRollupBtn.DeleteMailboxVisible = deleteMailboxVisible;
            ETasksRollupBtn.MailEnableVisible = mailEnableVisible;
            ETasksRollupBtn.GroupMailEnableVisible = groupMailEnableVisible;
            ETasksRollupBtn.MailDisableVisible = mailDisableVisible;
            ETasksRollupBtn.RemoveExchangeAttributesVisible = removeExchangeAttributesVisible;
        }

        public string Description
        {
            get { return DescriptionLabel.Text; }
            set { DescriptionLabel.Text = value; }
        }

        #endregion Public Interface

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is wired during Init. Because the control tree is rebuilt on every
            // request, it is attached again each time.
            ETasksRollupBtn.TaskSelected += ETasksRollupBtn_TaskSelected;
        }

        /// <summary>
        /// TargetObjectInfo must be set before Load, because its icons and object type are read
        /// here without a null check.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ObjectIcon.ImageUrl = GlobalConstants.BuildObjectTypeIconUrl(TargetObjectInfo.Icons.Big);
            ObjectIcon.AlternateText =
                AdsiSchemaHelper.GetObjectClassDisplayName(TargetObjectInfo.ObjectType);
        }

        protected override ObjectActionsLinks ObjectActionsLinks
        {
            get { return ALinks; }
        }

        protected override string Name
        {
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }

        protected override DirectoryObjectHeaderPresenter<IGroupHeader> CreatePresenter()
        {
            return new GroupHeaderPresenter(this);
        }

        #region IGroupHeader Members

        /// <summary>
        /// The edit and rename flags read and write the matching panels of the action links
        /// control.
        /// </summary>
        public bool EditLinkVisible
        {
            get { return this.ObjectActionsLinks.EditPanelVisible; }
            set { this.ObjectActionsLinks.EditPanelVisible = value; }
        }

        public bool RenameLinkVisible
        {
            get { return this.ObjectActionsLinks.RenamePanelVisible; }
            set { this.ObjectActionsLinks.RenamePanelVisible = value; }
        }

        #endregion

        /// <summary>
        /// This works only when the presenter from CreatePresenter is an
        /// ExchangeTasksEnableObjectHeaderPresenter&lt;IGroupHeader&gt;. Otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        void ETasksRollupBtn_TaskSelected(object sender, ExchangeTaskEventArgs e)
        {
            ((ExchangeTasksEnableObjectHeaderPresenter<IGroupHeader>)Presenter).PerformExchangeTask(e.Task);
        }
    }
}
