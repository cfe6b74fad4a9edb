/*
 * Shows a list of approval requests, filtered by a status drop-down, and lets the user approve,
 * deny or cancel the selected rows. The drop-down's selected index is kept in control state. On
 * every load it is turned into a grid state, which decides the visible columns, whether rows can
 * be selected and which button panel appears. A private grid operation listens to the three
 * buttons, records the target state and reason, and hands them to an executor that the grid runs
 * on the selected rows. ApprovalStateInfo maps each state to its icon files and localized title,
 * and the drop-down uses it for its captions.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using ApprovalRequestGridType = Daldalio.Adaxes.Web.ApprovalRequests.ApprovalRequestGridType;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls
{
    [ClientScriptComponentType("Daldalio.Adaxes.ApprovalRequestsControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ApprovalRequests/ApprovalRequestsControl.js")]
    [RequiredScript(typeof(BalloonExtender))]
    public class ApprovalRequestsControl : ScriptUserControlBase
    {
        protected SimpleHeader Header;
        protected DropDownList StatusDropDown;
        protected ApprovalRequestGridView Gr;
        protected Panel ApproveDenyPanel;
        protected Button ApproveButton;
        protected Button DenyButton;
        protected TextBox DenialReasonTextBox;
        protected CueTextExtender DenialReasonCueExtender;
        protected Panel CancelPanel;
        protected Button CancelButton;
        protected TextBox CancellationReasonTextBox;
        protected CueTextExtender CancellationReasonCueExtender;

        /// <summary>
        /// A grid operation with no UI of its own. The parent's Approve, Deny and Cancel buttons
        /// trigger it, and each click stores the target state so that CreateExecutor can build the
        /// executor for the selected rows.
        /// </summary>
        private class ChangeApprovalRequestStateOperation : GridViewSelectedRowOperation
        {
            ApprovalRequestsControl parentControl;

            /// <summary>
            /// Filled from the denial or cancellation text box. Approval never sets it, and a new
            /// instance is created in each OnInit, so it stays null for an approval.
            /// </summary>
            string reason;

            ADM_APPROVALSTATE_ENUM newState;

            /// <summary>
            /// The parent's button fields must already be assigned when this runs, because the
            /// click handlers are attached here, as OnInit does.
            /// </summary>
            public ChangeApprovalRequestStateOperation(ApprovalRequestsControl parentControl)
            {
                this.parentControl = parentControl;

                this.Visible = true;

                this.parentControl.ApproveButton.Click += ApproveButton_Click;
                this.parentControl.DenyButton.Click += DenyButton_Click;
                this.parentControl.CancelButton.Click += CancelButton_Click;
            }

            /// <summary>
            /// This, IsEmbedded and CreateControl give the operation no script type, no embedded
            /// placement and no control. Everything the user sees for it lives in the parent
            /// control.
            /// </summary>
            protected override string ScriptTypeName
            {
                get { return null; }
            }

            public override bool IsEmbedded
            {
                get { return false; }
            }

            protected override System.Web.UI.Control CreateControl()
            {
                return null;
            }

            protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
            {
                // Uses the state and reason stored by whichever button handler ran last in this
                // request.
                return new ChangeApprovalRequestStateExecutor(this.reason, this.newState);
            }

            private void ApproveButton_Click(object sender, EventArgs e)
            {
                // When page validators fail, the handler returns before setting MustBeExecuted, so
                // nothing runs for this postback.
                if (!this.parentControl.Page.IsValid)
                    return;

                this.MustBeExecuted = true;

                this.newState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED;
                this.OnSelectedForExecution(EventArgs.Empty);
            }

            private void DenyButton_Click(object sender, EventArgs e)
            {
                if (!this.parentControl.Page.IsValid)
                    return;

                this.MustBeExecuted = true;

                this.newState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED;
                // The reason is copied before the box is cleared. The executor still gets the
                // text, while the box comes back empty after the postback.
                this.reason = this.parentControl.DenialReasonTextBox.Text;
                this.parentControl.DenialReasonTextBox.Text = String.Empty;
                this.OnSelectedForExecution(EventArgs.Empty);
            }

            private void CancelButton_Click(object sender, EventArgs e)
            {
                if (!this.parentControl.Page.IsValid)
                    return;

                this.MustBeExecuted = true;

                this.newState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED;
                // Same ordering as the deny case, applied to the cancellation text box.
                this.reason = this.parentControl.CancellationReasonTextBox.Text;
                this.parentControl.CancellationReasonTextBox.Text = String.Empty;
                this.OnSelectedForExecution(EventArgs.Empty);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Opts into control state so that the selected status survives postbacks through
            // SaveControlState and LoadControlState, whether or not view state is on.
            this.Page.RegisterRequiresControlState(this);

            this.StatusDropDown.SelectedIndexChanged += this.StatusDropDown_SelectedIndexChanged;

            // A fresh operation is created on each request, and its constructor subscribes to the
            // three buttons.
            this.Gr.SelectedRowOperations.Add(new ChangeApprovalRequestStateOperation(this));

            // PreRenderComplete fires after every control's PreRender, so the handler sees the
            // grid's final content visibility.
            this.Page.PreRenderComplete += this.Page_PreRenderComplete;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The list is filled before SetGridState reads SelectedValue. With no saved index a
            // drop-down shows its first item, Pending, so a first visit lists pending requests.
            this.EnsureStatusDropDownListIsPopulated();
            this.SetGridState();
        }

        protected override object SaveControlState()
        {
            // Only the index is stored. It makes sense only against the fixed item order that
            // EnsureStatusDropDownListIsPopulated builds.
            return this.StatusDropDown.SelectedIndex;
        }

        protected override void LoadControlState(object savedState)
        {
            // Control state is loaded before OnLoad, so the items are created here first;
            // otherwise the index would point into an empty list. For example, index 3 restores
            // Canceled, which exists only for the Requests grid.
            this.EnsureStatusDropDownListIsPopulated();
            this.StatusDropDown.SelectedIndex = (int)savedState;
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);

            // Lets the client-side component find the grid by its client ID.
            descriptor.AddComponentProperty("gridView", this.Gr.ClientID);
        }

        #region Properties

        public string Description
        {
            get { return this.Header.Description; }
            set { this.Header.Description = value; }
        }

        public string Name
        {
            get { return this.Header.Name; }
            set { this.Header.Name = value; }
        }

        public ApprovalRequestGridType GridType
        {
            get { return this.Gr.GridType; }
            set { this.Gr.GridType = value; }
        }

        #endregion

        public void SetHeaderIconUrl(string value)
        {
            this.Header.SetIconUrl(value);
        }

        private static ListItem CreateStatusListItem(ADM_APPROVALSTATE_ENUM status)
        {
            // The caption is the state's localized title. The value is the numeric enum value
            // written in invariant culture, which SetGridState parses back.
            return new ListItem(ApprovalStateInfo.Create(status).Title,
                ((int)status).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Pending makes rows selectable and shows the matching action panel. Every other state is
        /// shown as read-only history with no selection and no panels.
        /// </summary>
        private void SetGridState()
        {
            // Fallback used when the selected value is empty or not an integer.
            ADM_APPROVALSTATE_ENUM selectedGridState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;

            int intSelectedGridStateValue;
            if (!String.IsNullOrEmpty(this.StatusDropDown.SelectedValue) &&
                Int32.TryParse(this.StatusDropDown.SelectedValue, out intSelectedGridStateValue))
            {
                // The integer is cast without checking that it is a defined state. Any value other
                // than Pending takes the read-only branch below.
                selectedGridState = (ADM_APPROVALSTATE_ENUM)intSelectedGridStateValue;
            }

            this.Gr.State = selectedGridState;

            var approvalsColumn = this.Gr.Columns["Approvers"];
            var processedByColumn = this.Gr.Columns["ProcessedBy"];

            if (this.Gr.State == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                if (approvalsColumn != null)
                    approvalsColumn.Visible = true;

                // The column is removed from the collection rather than hidden, so it can no
                // longer be found by name. That is why both branches check for null.
                if (processedByColumn != null)
                    this.Gr.Columns.Remove(processedByColumn);

                this.Gr.DisplaySelectRowColumn = true;

                // The Approvals grid gets Approve and Deny; any other grid type gets Cancel.
                if (this.Gr.GridType == ApprovalRequestGridType.Approvals)
                {
                    this.ApproveDenyPanel.Visible = true;
                    this.CancelPanel.Visible = false;
                }
                else
                {
                    this.ApproveDenyPanel.Visible = false;
                    this.CancelPanel.Visible = true;
                }
            }
            else
            {
                if (approvalsColumn != null)
                    approvalsColumn.Visible = false;

                if (processedByColumn != null)
                    processedByColumn.Visible = true;

                this.Gr.DisplaySelectRowColumn = false;

                this.ApproveDenyPanel.Visible = false;
                this.CancelPanel.Visible = false;
            }
        }

        private void EnsureStatusDropDownListIsPopulated()
        {
            // Called from both LoadControlState and OnLoad. The count check keeps the items from
            // being added twice.
            if (this.StatusDropDown.Items.Count != 0)
                return;

            this.StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING));
            this.StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED));
            this.StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED));

            // Canceled is listed only for the Requests grid, so GridType must be set before the
            // list is built. The hosting page sets it in its OnInit, which runs before control
            // state is loaded.
            if (this.GridType == ApprovalRequestGridType.Requests)
                this.StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED));
        }

        #region Event handlers

        private void StatusDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reset clears the grid before the new state and columns are applied. Update then
            // refreshes the grid with them.
            this.Gr.Reset();
            this.SetGridState();

            this.Gr.Update();
        }

        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // When the grid's non-empty content is hidden there are no rows to act on. Both panels
            // are then hidden, whatever SetGridState chose earlier.
            if (!((IGridViewChildPanel)this.Gr.ContentPanel.NonEmptyContentPanel).Visible)
            {
                this.ApproveDenyPanel.Visible = false;
                this.CancelPanel.Visible = false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Immutable description of one approval state: its small and big icon file names and its
    /// localized title.
    /// </summary>
    public class ApprovalStateInfo
    {
        private ADM_APPROVALSTATE_ENUM state;
        private string smallIcon;
        private string bigIcon;
        private string title;

        private ApprovalStateInfo(ADM_APPROVALSTATE_ENUM state, string smallIcon, string bigIcon, string title)
        {
            this.state = state;
            this.smallIcon = smallIcon;
            this.bigIcon = bigIcon;
            this.title = title;
        }

        public ADM_APPROVALSTATE_ENUM State
        {
            get { return this.state; }
        }

        public string SmallIcon
        {
            get { return this.smallIcon; }
        }

        public string BigIcon
        {
            get { return this.bigIcon; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public static ApprovalStateInfo Create(ADM_APPROVALSTATE_ENUM state)
        {
            // Returns null for any state other than the four listed. Callers that read Title must
            // pass one of them, as CreateStatusListItem does.
            switch (state)
            {
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING:
                    return new ApprovalStateInfo(state, "approval.pending.png", "approval.pending.big.png",
                        Strings.Pending);

                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                    return new ApprovalStateInfo(state, "approval.approved.png", "approval.approved.big.png",
                        Strings.Approved);

                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                    return new ApprovalStateInfo(state, "approval.denied.png", "approval.denied.big.png",
                        Strings.Denied);

                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                    return new ApprovalStateInfo(state, "approval.cancelled.png", "approval.cancelled.big.png",
                        Strings.Cancelled);
            }

            return null;
        }
    }
}
