/*
 * Shows approval requests in a grid. It builds a fixed set of columns (operation description,
 * initiator, request date, processed by, approvers, status, denial or cancellation reason) and
 * passes itself to an ApprovalRequestGridViewPresenter. The presenter sees the grid only through
 * IApprovalRequestGridView, whose members forward to this class's own. GridType and State live in
 * view state and default to Requests and Pending. The search cookie and filter string live in
 * control state, so they survive postbacks until Reset clears them.
 */
using System;
using Resources;
using Daldalio.Adaxes.Web.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using ApprovalRequestGridType = Daldalio.Adaxes.Web.ApprovalRequests.ApprovalRequestGridType;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
    public class ApprovalRequestGridView : Daldalio.Adaxes.Web.UI.Common.Controls.GridView.GridView, IApprovalRequestGridView
    {
        /// <summary>
        /// Names for the description, initiator, approvers and processed-by columns; the date,
        /// status and reason columns are added below without a Name.
        /// </summary>
        public const string DescriptionColumnName = "Description";
        public const string InitiatorColumnName = "Initiator";
        public const string ApproversColumnName = "Approvers";
        public const string ProcessedByColumnName = "ProcessedBy";

        #region implementing IApprovalRequestGridView

        /// <summary>
        /// The explicit interface members forward to the class members, so the presenter can read
        /// the filter settings and load or save search state; LoadSearchCookie is protected on the
        /// class, so the interface is the only outside route to it.
        /// </summary>
        ADM_APPROVALSTATE_ENUM IApprovalRequestGridView.State
        {
            get { return this.State; }
        }

        ApprovalRequestGridType IApprovalRequestGridView.GridType
        {
            get { return this.GridType; }
        }

        byte[] IApprovalRequestGridView.LoadSearchCookie()
        {
            return this.LoadSearchCookie();
        }

        void IApprovalRequestGridView.SaveSearchCookie(byte[] value)
        {
            this.SaveSearchCookie(value);
        }

        string IApprovalRequestGridView.LoadSearchFilter()
        {
            return LoadSearchFilter();
        }

        void IApprovalRequestGridView.SaveSearchFilter(string value)
        {
            SaveSearchFilter(value);
        }

        #endregion

        /// <summary>
        /// In this overload, save search state.
        /// </summary>
        protected override object SaveControlState()
        {
            // Control state is a three-slot array of base state, cookie and filter;
            // LoadControlState depends on exactly this order and length.
            return new object[] { base.SaveControlState(), this.searchCookie, this.searchFilter };
        }

        /// <summary>
        /// In this overload, restore search state.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            object[] states = savedState as object[];

            // Any other shape is ignored, including the base slot, so the grid keeps its current
            // values instead of failing on a cast.
            if (states == null || states.Length != 3)
                return;

            base.LoadControlState(states[0]);

            // The casts assume the slots hold a byte[] and a string (either may be null), as
            // SaveControlState writes them.
            this.searchCookie = (byte[])states[1];
            this.searchFilter = (string)states[2];
        }

        protected override GridViewPresenter CreatePresenter()
        {
            return new ApprovalRequestGridViewPresenter(this);
        }

        protected override GridViewColumnCollection CreateColumns()
        {
            // The approval-request columns are appended after whatever columns the base collection
            // already holds.
            GridViewColumnCollection columns = base.CreateColumns();

            #region Operation to approve

            columns.Add(
                new ApprovalRequestOperationDescriptionColumn
                {
                    Name = DescriptionColumnName,
                    WidthWeight = 40,
                    IsSelective = false,
                    Visible = true,
                    Title = global::Resources.ApprovalRequestsStrings.OperationToApprove,
                    DataCellCssClass = "descriptionCell"
                });
            #endregion

            columns.Add(
                new GuidColumn
                {
                    Name = InitiatorColumnName,
                    WidthWeight = 10,
                    ObjectGuidPropertyName = "adm-ApprovalRequestorGuid",
                    IsSelective = true,
                    Visible = true,
                    ObjectNameProperty = "displayName",
                    DescriptionProperty = "userPrincipalName",

                    ObjectTypeIconsDir = "~/Images/ObjectTypeIcons/",
                    UnavailableObjectIcon = "object.unavailable.png",
                    LinkUrlFormat = "~/ViewObject.aspx?path={0}",
                    Title = global::Resources.ApprovalRequestsStrings.RequestInitiator,
                    DescriptionLabelCssClass = "userDescription",
                    DataCellCssClass = "initiator"
                }
            );

            // The request date column is hidden until chosen; its cell content comes from the
            // handler attached below rather than from the raw property.
            DirectoryPropertyColumn requestDateColumn =
                new DirectoryPropertyColumn("adm-ApprovalRequestCreationTime")
                {
                    WidthWeight = 10,
                    IsSelective = true,
                    Visible = false,
                    Title = global::Resources.ApprovalRequestsStrings.RequestDate
                };
            // The handler turns the stored file-time number into a short date string.
            requestDateColumn.PopulatingDataCell += RequestDataColumn_PopulatingDataCell;
            columns.Add(requestDateColumn);

            columns.Add(
                new GuidColumn
                {
                    Name = ProcessedByColumnName,
                    WidthWeight = 10,
                    ObjectGuidPropertyName = "adm-ProcessedByGuid",
                    IsSelective = true,
                    Visible = true,
                    ObjectNameProperty = "displayName",
                    DescriptionProperty = "userPrincipalName",

                    ObjectTypeIconsDir = "~/Images/ObjectTypeIcons/",
                    UnavailableObjectIcon = "object.unavailable.png",
                    LinkUrlFormat = "~/ViewObject.aspx?path={0}",
                    Title = ApprovalRequestsStrings.ProcessedBy,
                    DescriptionLabelCssClass = "userDescription",
                    DataCellCssClass = "processedBy"
                }
            );

            #region Approvers

            columns.Add(
                new RequestApproversColumn
                {
                    Name = ApproversColumnName,
                    WidthWeight = 10,
                    IsSelective = true,
                    Visible = true,
                    Title = ApprovalRequestsStrings.Approvers
                }
            );
            #endregion

            // The status column stores a numeric state, so the handler swaps it for the state's
            // display title; the column starts hidden.
            DirectoryPropertyColumn stateColumn =
                new DirectoryPropertyColumn("adm-ApprovalState")
                {
                    WidthWeight = 10,
                    Title = ApprovalRequestsStrings.Status
                };
            stateColumn.PopulatingDataCell += StateColumn_PopulatingDataCell;
            stateColumn.IsSelective = true;
            stateColumn.Visible = false;
            columns.Add(stateColumn);

            // No PopulatingDataCell handler is attached here, so the reason text is left to the
            // column's own rendering; the column starts hidden.
            columns.Add(
                new DirectoryPropertyColumn(
                    "adm-DenialOrCancelingReason")
                {
                    WidthWeight = 20,
                    Title = ApprovalRequestsStrings.DenialCancellationReason,
                    IsSelective = true,
                    Visible = false
                });

            return columns;
        }

        /// <summary>
        /// Besides the base reset, the stored cookie and filter are dropped, so the next search
        /// starts with no saved search state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.searchCookie = null;
            this.searchFilter = null;
        }

        /// <summary>
        /// If view state holds no value, the getter returns Requests, which matches the
        /// DefaultValue attribute.
        /// </summary>
        [DefaultValue(ApprovalRequestGridType.Requests)]
        public ApprovalRequestGridType GridType
        {
            get { return ViewStateAccessor.GetValue<ApprovalRequestGridType>("GridType", ApprovalRequestGridType.Requests); }
            set { ViewStateAccessor.SetValue<ApprovalRequestGridType>("GridType", value); }
        }

        /// <summary>
        /// If view state holds no value, the getter returns the pending state, which matches the
        /// DefaultValue attribute.
        /// </summary>
        [DefaultValue(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)]
        public ADM_APPROVALSTATE_ENUM State
        {
            get { return ViewStateAccessor.GetValue<ADM_APPROVALSTATE_ENUM>("State", ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING); }
            set { ViewStateAccessor.SetValue<ADM_APPROVALSTATE_ENUM>("State", value); }
        }

        /// <summary>
        /// These four accessors only read or write the two fields; control state is what carries
        /// the fields across postbacks.
        /// </summary>
        protected byte[] LoadSearchCookie()
        {
            return this.searchCookie;
        }

        public void SaveSearchCookie(byte[] value)
        {
            this.searchCookie = value;
        }

        public string LoadSearchFilter()
        {
            return this.searchFilter;
        }

        public void SaveSearchFilter(string value)
        {
            this.searchFilter = value;
        }

        private static void RequestDataColumn_PopulatingDataCell(object sender, PopulatingDataCellEventArgs e)
        {
            // The cell is marked as populated before the check, so a request with no creation time
            // ends up with an empty cell.
            e.IsCellPopulated = true;

            if (e.DataItem.Values.ContainsKey("adm-ApprovalRequestCreationTime"))
            {
                // The value is a Windows file time (100-nanosecond ticks since 1601-01-01 UTC),
                // and FromFileTime converts it to local time; for example, 0 gives the start of
                // 1601 UTC in local time. The cast throws if the stored value is not a long.
                long propValue = (long)e.DataItem.Values["adm-ApprovalRequestCreationTime"];

                DateTime date = DateTime.FromFileTime(propValue);

                Label label = new Label();
                label.Text = FormattedMessageUtils.ConvertDateToShortString(date);
                e.Cell.Controls.Add(label);
            }
        }


        private static void StateColumn_PopulatingDataCell(object sender, PopulatingDataCellEventArgs e)
        {
            e.IsCellPopulated = true;

            if (e.DataItem.Values.ContainsKey("adm-ApprovalState"))
            {
                // The stored value is cast to the enum, and ApprovalStateInfo supplies the
                // localized title shown in the label.
                ApprovalStateInfo state = ApprovalStateInfo.Create((ADM_APPROVALSTATE_ENUM)e.DataItem.Values["adm-ApprovalState"]);

                Label label = new Label();
                label.Text = state.Title;
                e.Cell.Controls.Add(label);
            }
        }

        #region private data

        /// <summary>
        /// Both fields are null until the presenter saves a value, and again after Reset.
        /// </summary>
        private byte[] searchCookie;
        private string searchFilter;

        #endregion
    }
}
