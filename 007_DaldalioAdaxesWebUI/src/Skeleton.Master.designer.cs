namespace Daldalio.Adaxes.Web.UI
{
	public partial class Skeleton
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm MainForm;
		protected global::System.Web.UI.ScriptManager SManager;
		protected global::System.Web.UI.WebControls.Panel GuestInfoPanel;
		protected global::System.Web.UI.WebControls.Label GuestInfoLabel;
		protected global::System.Web.UI.WebControls.Label WelcomeLabel;
		protected global::System.Web.UI.WebControls.HyperLink HelpLink;
		protected global::System.Web.UI.WebControls.LinkButton SingOutLinkButton;
		protected global::Daldalio.Adaxes.Web.UI.Controls.MainMenu MainMenu;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder SM;
		protected global::System.Web.UI.UpdatePanel InfoMessageUpdatePanel;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.OperationResultViewer ORViewer;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder C1;
		protected global::System.Web.UI.WebControls.Panel QuickSearch;
		protected global::System.Web.UI.WebControls.TextBox QuickSearchTextBox;
		protected global::Daldalio.Adaxes.Web.UI.Controls.CueTextBoxExtender QuickSearchTextBoxEx;
		protected global::System.Web.UI.WebControls.Button GoButton;
		protected global::Daldalio.Adaxes.Web.UI.Controls.FormSubmitComponent SearchFormSubmitComponent;
		protected global::System.Web.UI.WebControls.Localize MyPanelLocalize;
		protected global::System.Web.UI.WebControls.Panel MyPanelContantPanel;
		protected global::Daldalio.Adaxes.Web.UI.Controls.FavoritesRollupButton FRBtn;
		protected global::System.Web.UI.WebControls.Image MyPropertiesImage;
		protected global::System.Web.UI.WebControls.HyperLink MyPropertiesLink;
		protected global::System.Web.UI.WebControls.Image MyTeamImage;
		protected global::System.Web.UI.WebControls.HyperLink MyTeamLink;
		protected global::System.Web.UI.WebControls.Image MyDepartmentImage;
		protected global::System.Web.UI.WebControls.HyperLink MyDepartmentLink;
		protected global::System.Web.UI.WebControls.Image MyManagedObjectsImage;
		protected global::System.Web.UI.WebControls.HyperLink MyManagedObjectsLink;
		protected global::System.Web.UI.WebControls.Image MyApprovalsImage;
		protected global::System.Web.UI.WebControls.HyperLink MyApprovalsLink;
		protected global::System.Web.UI.WebControls.Label MyApprovalsCountLabel;
		protected global::System.Web.UI.WebControls.Image MyRequestsImage;
		protected global::System.Web.UI.WebControls.HyperLink MyRequestsLink;
		protected global::System.Web.UI.WebControls.Label MyRequestsCountLabel;
		protected global::System.Web.UI.WebControls.Image SettingsImage;
		protected global::System.Web.UI.WebControls.HyperLink SettingsLink;
		protected global::System.Web.UI.WebControls.Panel MyPanelNotAllowedPanel;
		protected global::Daldalio.Adaxes.Web.UI.Controls.ServiceNoticeViewer NoticeViewer;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.Footer Footer;
	}
}
