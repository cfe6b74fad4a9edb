using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptComponentType("Daldalio.Adaxes.ServiceNoticeViewer")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ServiceNoticeViewer.js")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ServiceNoticeViewer : ScriptControlBase, INamingContainer, IServiceNoticeViewer
	{
		private ServiceNoticeViewerPresenter presenter;
		private List<IAdmServiceNotice> serviceNotices;
		private string dialogTitle;

		private HiddenField displayedNoticeIdHiddenField;
		private Panel mainPanel;
		private Image icon;
		private Label textLabel;
		private Image closeIcon;
		private HyperLink viewDetailsLink;

		private const string closeLinkCssClass = "close";
		private const string iconPanelCssClass = "icon";
		private const string viewDetailsPanelCssClass = "details";

		/// <summary>
		/// The presenter is created with the control and fills the notice list when the control
		/// loads.
		/// </summary>
		public ServiceNoticeViewer()
		{
			presenter = new ServiceNoticeViewerPresenter(this);
		}

		#region IServiceNoticeViewer Members

		public string DialogTitle
		{
			get { return dialogTitle; }
			set { dialogTitle = value; }
		}

		public IList<IAdmServiceNotice> ServiceNotices
		{
			get
			{
				if (serviceNotices == null)
					serviceNotices = new List<IAdmServiceNotice>();

				return serviceNotices;
			}
		}

		public void DisplayNotice(IAdmServiceNotice noticeToDisplay)
		{
			if (noticeToDisplay == null)
				throw new ArgumentNullException("noticeToDisplay");

			// The hidden field carries the shown notice's ID so that the client script knows which
			// notice is on screen.
			displayedNoticeIdHiddenField.Value = noticeToDisplay.Id;

			// Any notice type other than alert is shown with the critical issue style and icon.
			if (noticeToDisplay.Type == ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT)
			{
				mainPanel.CssClass = AlertCssClass;
				icon.ImageUrl = AlertIconUrl;
			}
			else
			{
				mainPanel.CssClass = CriticalIssueCssClass;
				icon.ImageUrl = CriticalIssueIconUrl;
			}

			textLabel.Text = noticeToDisplay.Text;

			// The details link is hidden through CSS rather than Visible, so it is still rendered
			// and only kept out of view.
			if (string.IsNullOrEmpty(noticeToDisplay.ExtraData))
				viewDetailsLink.Style[HtmlTextWriterStyle.Display] = "none";
		}

		#endregion

		#region Client properties

		/// <summary>
		/// Gets or sets the url of the image that should be displayed when only an informational service notice should be displayed.
		/// </summary>
		/// <value>The url of the image that should be displayed when only an informational service notice should be displayed.</value>
		[RequiredProperty]
		[UrlProperty]
		[ClientProperty]
		[ClientPropertyName("alertIconUrl")]
		public string AlertIconUrl
		{
			get { return ViewStateAccessor.GetValue<string>("AlertIconUrl", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("AlertIconUrl", value); }
		}

		/// <summary>
		/// Gets or sets the css class to be applied to the service notice when only an informational service notice should be displayed.
		/// </summary>
		/// <value>The css class to be applied to the service notice when only an informational service notice should be displayed.</value>
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("alertCssClass")]
		public string AlertCssClass
		{
			get { return ViewStateAccessor.GetValue<string>("AlertCssClass", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("AlertCssClass", value); }
		}

		/// <summary>
		/// Gets or sets the url of the image that should be used for the close icon.
		/// </summary>
		/// <value>The url of the image that should be used for the close icon.</value>
		[UrlProperty]
		public string CloseIconUrl
		{
			// Both accessors create the child controls first, since the URL is stored on the close
			// image itself.
			get { EnsureChildControls(); return closeIcon.ImageUrl; }
			set { EnsureChildControls(); closeIcon.ImageUrl = value; }
		}

		/// <summary>
		/// Gets or sets the url of the image that should be displayed when a critical issue service notice should be displayed.
		/// </summary>
		/// <value>The url of the image that should be displayed when a critical issue service notice should be displayed.</value>
		[RequiredProperty]
		[UrlProperty]
		[ClientProperty]
		[ClientPropertyName("criticalIssueIconUrl")]
		public string CriticalIssueIconUrl
		{
			get { return ViewStateAccessor.GetValue<string>("CriticalIssueIconUrl", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("CriticalIssueIconUrl", value); }
		}

		/// <summary>
		/// Gets or sets the css class to be applied to the service notice when a critical issue service notice should be displayed.
		/// </summary>
		/// <value>The css class to be applied to the service notice when a critical issue service notice should be displayed.</value>
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("criticalIssueCssClass")]
		public string CriticalIssueCssClass
		{
			get { return ViewStateAccessor.GetValue<string>("CriticalIssueCssClass", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("CriticalIssueCssClass", value); }
		}
		#endregion

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);
			// These are read from fields, so they hold what the presenter set during load. Without
			// any access to ServiceNotices the list is null when it is sent.
			descriptor.AddProperty("serviceNotices", serviceNotices);
			descriptor.AddProperty("dialogTitle", dialogTitle);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Child controls must exist before the presenter runs, since DisplayNotice writes
			// straight into them.
			EnsureChildControls();
			presenter.Load();
		}

		protected override void CreateChildControls()
		{
			displayedNoticeIdHiddenField = new HiddenField();
			Controls.Add(displayedNoticeIdHiddenField);

			// The heading text is added as raw markup without HTML encoding, so the resource
			// string must be valid HTML.
			Controls.Add(new LiteralControl("<h3>" + Strings.ServiceMessages + "</h3>"));

			mainPanel = new Panel();
			Controls.Add(mainPanel);

			HyperLink closeLink = new HyperLink();
			mainPanel.Controls.Add(closeLink);
			closeLink.CssClass = closeLinkCssClass;
			// An empty script URL gives the links a pointer and focus without navigating; the
			// client script handles the click.
			closeLink.NavigateUrl = "javascript:{}";
			closeLink.ToolTip = Strings.Close;

			closeIcon = new Image();
			closeLink.Controls.Add(closeIcon);

			Panel iconPanel = new Panel();
			mainPanel.Controls.Add(iconPanel);
			iconPanel.CssClass = iconPanelCssClass;

			icon = new Image();
			iconPanel.Controls.Add(icon);

			textLabel = new Label();
			mainPanel.Controls.Add(textLabel);

			Panel detailsPanel = new Panel();
			mainPanel.Controls.Add(detailsPanel);
			detailsPanel.CssClass = viewDetailsPanelCssClass;

			viewDetailsLink = new HyperLink();
			detailsPanel.Controls.Add(viewDetailsLink);
			viewDetailsLink.NavigateUrl = "javascript:{}";
			viewDetailsLink.Text = Strings.ViewDetails;
		}

		#region IControl Members

		event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}

		#endregion
	}
}
