/*
 * Renders a panel with service notices taken from the nearest service's notice board during
 * OnLoad. OnLoad keeps only alert and critical-issue notices and drops those whose ID and type
 * match a "ClosedNotices_" cookie read by GetClosedNotices. If nothing is left, it hides the whole
 * control. Otherwise it builds the child controls and fills them from the first remaining notice,
 * picking the CSS class and icon by that notice's type. The filtered list and the service host
 * name go to the client component through BuildScriptDescriptor, together with the properties
 * marked as client properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// Displays service notices to current user.
    /// </summary>
    [
    AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal)
    ]
    [
    ClientScriptComponentType("Daldalio.Adaxes.ServiceNoticeViewerControl"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/jquery.ui.js"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ServiceNoticeViewerControl.js"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/jquery.bgiframe.js"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/jquery.cookie.js")
    ]
    public class ServiceNoticeViewer : ScriptControlBase, INamingContainer
    {
        #region Constants

        /// <summary>
        /// Cookie names are this prefix followed by a notice ID; the prefix is matched ordinally,
        /// so its case matters, while the IDs after it are compared ignoring case.
        /// </summary>
        private const string closedNoticesCookieNamePrefix = "ClosedNotices_";

        /// <summary>
        /// Fixed CSS classes set in CreateChildControls on the close link, the icon panel and the
        /// view-details panel.
        /// </summary>
        private const string closeLinkCssClass = "close";
        private const string iconPanelCssClass = "icon";
        private const string viewDetailsPanelCssClass = "details";

        #endregion


        #region Fields

        /// <summary>
        /// Filled in OnLoad with the notices that pass both filters, in notice-board order; element
        /// 0 is the one rendered on the server, and the field stays null until OnLoad has run.
        /// </summary>
        private List<IAdmServiceNotice> serviceNotices;

        private string dialogTitle; // name of server that serviceNotices were load from

        private HiddenField displayedNoticeIdHiddenField;
        private Panel mainPanel;
        private Image icon;
        private Label textLabel;
        private Image closeIcon;
        private HyperLink viewDetailsLink;

        #endregion

        #region Properties

        /// <summary>
        /// Kept in view state and sent to the client as alertIconUrl; OnLoad also puts it on the
        /// server icon when the first notice is an alert.
        /// </summary>
        [
        UrlProperty,
        ClientPropertyName("alertIconUrl"),
        ClientProperty,
        RequiredProperty
        ]
        public string AlertIconUrl
        {
            get { return ViewStateAccessor.GetValue("AlertIconUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("AlertIconUrl", value); }
        }

        [
        ClientProperty,
        RequiredProperty,
        ClientPropertyName("alertCssClass")
        ]
        public string AlertCssClass
        {
            get { return ViewStateAccessor.GetValue("AlertCssClass", string.Empty); }
            set { ViewStateAccessor.SetValue("AlertCssClass", value); }
        }

        /// <summary>
        /// Unlike the other URL properties, this value lives on the close image itself, so both
        /// accessors call EnsureChildControls to create closeIcon first; setting it from markup
        /// therefore builds the child controls early.
        /// </summary>
        [UrlProperty]
        public string CloseIconUrl
        {
            get
            {
                EnsureChildControls();
                return closeIcon.ImageUrl;
            }
            set
            {
                EnsureChildControls();
                closeIcon.ImageUrl = value;
            }
        }

        [
        UrlProperty,
        RequiredProperty,
        ClientProperty,
        ClientPropertyName("criticalIssueIconUrl")
        ]
        public string CriticalIssueIconUrl
        {
            get { return ViewStateAccessor.GetValue("CriticalIssueIconUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("CriticalIssueIconUrl", value); }
        }

        [
        ClientProperty,
        ClientPropertyName("criticalIssueCssClass"),
        RequiredProperty
        ]
        public string CriticalIssueCssClass
        {
            get { return ViewStateAccessor.GetValue("CriticalIssueCssClass", string.Empty); }
            set { ViewStateAccessor.SetValue("CriticalIssueCssClass", value); }
        }

        /// <summary>
        /// Renders the control's outer element as a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the filtered notice list and the host name to the client component; both are set in
        /// OnLoad, so this relies on OnLoad having run first.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            descriptor.AddProperty("serviceNotices", serviceNotices);
            descriptor.AddProperty("dialogTitle", dialogTitle);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The service is resolved per request from the current HTTP context; its DNS host name
            // becomes dialogTitle below.
            IAdmService service = ExecutionContext.Create(Context).NearestService;

            // retrieving notices
            IAdmServiceNoticeBoard noticeBoard = service.GetNoticeBoard();
            dialogTitle = service.DnsHostName; // remembering service that was used as a source of notices

            // getting notices closed by user
            Dictionary<string, ADM_SERVICENOTICETYPE_ENUM> closedNotices = GetClosedNotices();

            // filtering out rejected notices
            serviceNotices = new List<IAdmServiceNotice>();
            // Count is read once before the loop, and notices are visited by index.
            for (int i = 0, count = noticeBoard.Count; i < count; i++)
            {
                IAdmServiceNotice notice = (IAdmServiceNotice) noticeBoard.GetItem(i);

                if (notice.Type != ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT &&
                    notice.Type != ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE)
                {
                    // only alerts and critical issues are displayed
                    continue;
                }

                // A notice is hidden only when a cookie exists for its ID and the stored type
                // equals its current type; for example, a cookie for ID 7525 that holds the alert
                // type hides notice 7525 while it is an alert, but not once it becomes a critical
                // issue.
                if (closedNotices != null && closedNotices.ContainsKey(notice.Id) && closedNotices[notice.Id] == notice.Type)
                {
                    // notice is closed, don't display it
                    continue;
                }

                serviceNotices.Add(notice);
            }

            if (serviceNotices.Count == 0)
            {
                // there are no critical issues notices
                // control is not visible
                Visible = false;
                return;
            }

            // Builds the child controls if they are not built yet, so the fields used below are
            // non-null.
            EnsureChildControls();

            // Only the first notice is rendered on the server; the full list reaches the client
            // through the script descriptor.
            IAdmServiceNotice displayingNotice = serviceNotices[0];
            displayedNoticeIdHiddenField.Value = displayingNotice.Id;

            // setting the correct css class depending on notice type
            if (displayingNotice.Type == ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT)
            {
                mainPanel.CssClass = AlertCssClass;
                icon.ImageUrl = AlertIconUrl;
            }
            else
            {
                mainPanel.CssClass = CriticalIssueCssClass;
                icon.ImageUrl = CriticalIssueIconUrl;
            }

            textLabel.Text = displayingNotice.Text;
            // The details link is hidden with an inline display:none rather than Visible=false, so
            // it is still rendered and stays in the markup.
            if (string.IsNullOrEmpty(displayingNotice.ExtraData))
            {
                viewDetailsLink.Style[HtmlTextWriterStyle.Display] = "none";
            }
        }

        /// <summary>
        /// Builds a fixed tree: a hidden field for the shown notice ID, a heading, then mainPanel
        /// holding the close link with closeIcon, the icon panel, the text label and the details
        /// panel. Each control is added to its parent before its properties are set.
        /// </summary>
        protected override void CreateChildControls()
        {
            displayedNoticeIdHiddenField = new HiddenField();
            Controls.Add(displayedNoticeIdHiddenField);

            // "Service messages:"
            Controls.Add(new LiteralControl("<h3>" + Strings.ServiceMessages + "</h3>"));

            mainPanel = new Panel();
            Controls.Add(mainPanel);

            // "Close" link
            HyperLink closeLink = new HyperLink();
            mainPanel.Controls.Add(closeLink);
            closeLink.CssClass = closeLinkCssClass;
            // A javascript:{} URL makes the link do nothing by itself when clicked.
            closeLink.NavigateUrl = "javascript:{}";
            closeLink.ToolTip = Strings.Close;
            closeIcon = new Image();
            closeLink.Controls.Add(closeIcon);

            // icon for current notice
            Panel iconPanel = new Panel();
            mainPanel.Controls.Add(iconPanel);
            iconPanel.CssClass = iconPanelCssClass;
            icon = new Image();
            iconPanel.Controls.Add(icon);

            // notice text
            textLabel = new Label();
            mainPanel.Controls.Add(textLabel);

            // link
            Panel viewDetailsPanel = new Panel();
            mainPanel.Controls.Add(viewDetailsPanel);
            viewDetailsPanel.CssClass = viewDetailsPanelCssClass;
            viewDetailsLink = new HyperLink();
            viewDetailsPanel.Controls.Add(viewDetailsLink);
            viewDetailsLink.NavigateUrl = "javascript:{}";
            viewDetailsLink.Text = Strings.ViewDetails;
        }

        /// <summary>
        /// Scans every request cookie and maps notice ID to notice type for each cookie whose name
        /// starts with the prefix and whose value parses as an invariant-culture integer that is a
        /// defined ADM_SERVICENOTICETYPE_ENUM value. It never returns null; with no matching
        /// cookies the dictionary is empty.
        /// </summary>
        private Dictionary<string, ADM_SERVICENOTICETYPE_ENUM> GetClosedNotices()
        {
            // Keys are compared ordinally ignoring case, so "ClosedNotices_abc" and
            // "ClosedNotices_ABC" refer to the same notice.
            Dictionary<string, ADM_SERVICENOTICETYPE_ENUM> closedNotices = new Dictionary<string, ADM_SERVICENOTICETYPE_ENUM>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < Context.Request.Cookies.Count; i++)
            {
                HttpCookie cookie = Context.Request.Cookies[i];

                // closedNoticesCookieNamePrefix = "ClosedNotices_";
                // cookie name = "ClosedNotices_<ID notice>", ex : "ClosedNotices_7525", cookie value = "<notice type>".

                if (cookie.Name.StartsWith(closedNoticesCookieNamePrefix, StringComparison.Ordinal))
                {
                    // Everything after the prefix is the ID; for example, "ClosedNotices_7525"
                    // gives "7525".
                    string noticeId = cookie.Name.Substring(closedNoticesCookieNamePrefix.Length);
                    string typeValue = cookie.Value;

                    int typeValueAsInt32;
                    // Both checks are needed: TryParse rejects non-numbers, and IsDefined rejects
                    // integers that parse but name no enum member.
                    if (int.TryParse(typeValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out typeValueAsInt32) &&
                        Enum.IsDefined(typeof(ADM_SERVICENOTICETYPE_ENUM), typeValueAsInt32))
                    {
                        ADM_SERVICENOTICETYPE_ENUM type = (ADM_SERVICENOTICETYPE_ENUM) typeValueAsInt32;

                        if (!closedNotices.ContainsKey(noticeId))
                        {
                            // if for any reason some cookie names repeat, we use only first occurence
                            closedNotices.Add(noticeId, type);
                        }
                    }

                    // else, invalid cookie - just ignore
                }
            }
            return closedNotices;
        }

        #endregion
    }
}
