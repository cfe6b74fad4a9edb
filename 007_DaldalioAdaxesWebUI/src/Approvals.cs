/*
 * Shows the approval requests control either as the user's approvals or as the user's own
 * requests, chosen by the "type" query-string parameter. LoadQueryStringState parses that
 * parameter into gridType. OnInit then uses gridType to set the grid type, header icon, name,
 * description, navigation name and page title of the control found in the master page's content
 * area. SaveQueryStringState writes the parameter back only when it differs from the default, so
 * the approvals view keeps a URL without it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Strings = global::Resources.Strings;
using ApprovalRequestGridType = Daldalio.Adaxes.Web.ApprovalRequests.ApprovalRequestGridType;

namespace Daldalio.Adaxes.Web.UI
{
    public class Approvals : PageBase, IQueryStringStateClient
    {
        /// <summary>
        /// The default also decides when SaveQueryStringState leaves the type parameter out.
        /// </summary>
        private const ApprovalRequestGridType defaultGridType = ApprovalRequestGridType.Approvals;
        private ApprovalRequestGridType gridType = defaultGridType;

        protected SimpleNavigationPanel NavPanel;
        protected ApprovalRequestsControl ApprovalsCtrl;

        public string QueryStringControlKey
        {
            get { return null; }
        }

        public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            // Only full, non-async navigation reads the parameter, and it is read from
            // Request.QueryString rather than from the passed collection.
            if (!forAsyncNavigating)
            {
                string typeStr = Request.QueryString["type"];

                if (!String.IsNullOrEmpty(typeStr))
                {
                    try
                    {
                        // Enum.Parse also accepts numeric strings and names in the same case, such
                        // as "Requests" or "1"; an unknown name throws ArgumentException, which
                        // is swallowed so the page falls back to the default grid.
                        this.gridType = (ApprovalRequestGridType)Enum.Parse(typeof(ApprovalRequestGridType), typeStr);
                    }
                    catch (ArgumentException) { }
                }
            }
        }

        public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            // For example, Requests adds type=Requests, while Approvals adds nothing.
            if (!forAsyncNavigating && this.gridType != defaultGridType)
                state.Add("type", this.gridType.ToString());
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ((PageBase)this.Page).RegisterRequiresQueryStringState(this);

            // Looked up by its ID in the master's content placeholder. The cast throws if a
            // control of another type has that ID.
            var approvalsControl = this.FindContentControl();

            // Any value other than Approvals, including an undefined number that Enum.Parse
            // accepts such as "7", falls to the Requests branch.
            if (this.gridType == ApprovalRequestGridType.Approvals)
            {
                this.NavPanel.Name = Strings.MyApprovals;
                approvalsControl.GridType = ApprovalRequestGridType.Approvals;
                approvalsControl.SetHeaderIconUrl(CommonImages.BuildImageUrl("myapprovals.big.png"));
                this.Title = String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, Strings.MyApprovals);
                approvalsControl.Name = Strings.MyApprovals;
                approvalsControl.Description = global::Resources.ApprovalRequestsStrings.MyApprovalsDescription;
            }
            else
            {
                this.NavPanel.Name = Strings.MyRequests;
                approvalsControl.GridType = ApprovalRequestGridType.Requests;
                approvalsControl.SetHeaderIconUrl(CommonImages.BuildImageUrl("myrequests.big.png"));
                this.Title = String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, Strings.MyRequests);
                approvalsControl.Name = Strings.MyRequests;
                approvalsControl.Description = global::Resources.ApprovalRequestsStrings.MyRequestsDescription;
            }
        }

        protected override bool IsPageComponentEnabled
        {
            // Whether the page is available follows the approvals component switch in the web
            // interface configuration.
            get { return WebInterfaceSection.ReadOnlyInstance.ApprovalsComponent.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
                throw new ArgumentNullException("files");

            // The base stylesheets are added first, then this page's own stylesheet.
            base.BuildRequiredCssFilesCollection(files);

            files.Add("ApprovalsPage.css");
        }

        private ApprovalRequestsControl FindContentControl()
        {
            return (ApprovalRequestsControl)this.Master.ContentPlaceHolder.FindControl("ApprovalsCtrl");
        }

        #region Pages

        /// <summary>
        /// Hides the base Master so that the Skeleton master's ContentPlaceHolder is reachable. The
        /// cast throws if the page uses a different master page.
        /// </summary>
        public new Skeleton Master
        {
            get { return (Skeleton)base.Master; }
        }

        #endregion
    }
}
