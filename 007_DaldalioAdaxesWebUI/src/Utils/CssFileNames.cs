/*
 * Holds the style sheet file names that pages add to their required CSS list: ViewObject adds
 * ManageDirectoryPages and ViewReport adds ReportsPage, each after the base class has added its
 * own entries. The class has no access modifier, so it is internal to its assembly.
 */
namespace Daldalio.Adaxes.Web.UI.Utils
{
	static class CssFileNames
	{
		public const string ApprovalsPage = "ApprovalsPage.css";
		public const string BasketPage = "BasketPage.css";
		public const string ChangePasswordPage = "ChangePasswordPage.css";
		public const string Common="Common.css";
		public const string CustomCss = "CustomCss.css";
		public const string ErrorPage = "ErrorPage.css";
		public const string FavoritesPage = "FavoritesPage.css";
		public const string Home = "Home.css";
		public const string IE = "IE.css";
		public const string IE8 = "IE8.css";
		public const string ManageDirectoryPages = "ManageDirectoryPages.css";
		public const string PssEnrollPage = "PssEnrollPage.css";
		public const string ReportsPage = "ReportsPage.css";
		public const string SearchPage = "SearchPage.css";
		public const string SelectObjectPage = "SelectObjectPage.css";
		public const string SelfPasswordResetPage = "SelfPasswordResetPage.css";
		public const string SendMailPage = "SendMailPage.css";
		public const string SettingsPage = "SettingsPage.css";
		public const string SignIn = "SignIn.css";
		/// <summary>
		/// The master page sheet names keep a .Master segment, unlike the page sheet names.
		/// </summary>
		public const string SimpleMaster = "Simple.Master.css";
		public const string SkeletonMaster = "Skeleton.Master.css";

		// Separate stylesheets
		public const string BluePrintPint = "BluePrint/print.css";
		/// <summary>
		/// Unlike the other values, these two include a BluePrint/ folder, so they point one level
		/// below the other sheets.
		/// </summary>
		public const string BluePrintScreen = "BluePrint/screen.css";
	}
}
