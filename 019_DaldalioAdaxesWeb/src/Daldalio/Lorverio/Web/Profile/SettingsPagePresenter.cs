/*
 * Presents the user's UI settings page. Init binds the choice lists for cultures, grid page sizes
 * and themes. Load fills the controls from the current user's stored UI settings on the first
 * request, and warns when those settings can't be kept. Save copies the view's values back into
 * the settings, persists them, shows the outcome and reloads the page.
 */
using System.Collections.Generic;
using Daldalio.Lorverio.Web.Resources;
using Daldalio.Lorverio.Web.Profile;
using Daldalio.Lorverio.Web.Utils;

namespace Daldalio.Lorverio.Web.Profile
{
    /// <summary>
    /// Presenter for <see cref="ISettingsPage"/>.
    /// </summary>
    public class SettingsPagePresenter : SkeletonPresenter<ISettingsPage>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SettingsPagePresenter"/> class.
        /// </summary>
        /// <param name="view">A view to interact with.</param>
        public SettingsPagePresenter(ISettingsPage view)
            : base(view)
        {
        }

        /// <summary>
        /// Initializes the settings controls.
        /// </summary>
        public void Init()
        {
            // Culture and page-size choices come from the web configuration; theme names come from
            // GetThemes.
            View.DataBindUICulturesList(WebConfig.Current.UICultures);
            View.DataBindPageSizeList(WebConfig.Current.PossibleGridPageSizes);
            View.DataBindThemesList(GetThemes());
        }

        public override void Load()
        {
            base.Load();

            // Controls are filled only on the first request, so on a postback they keep the user's
            // edited values, which are the values Save reads.
            if (View.IsPostBack == false)
            {
                // When binding the user object failed, the reason selects a warning that settings
                // won't persist. A reason not listed in the switch shows no message.
                if (View.ExecutionContext.CurrentUser.BindUserObjectFailureReason !=
                    BindCurrentUserFailureReason.None)
                {
                    // Display information to user that settings wil not be applied
                    switch (View.ExecutionContext.CurrentUser.BindUserObjectFailureReason)
                    {
                        // Users from an unmanaged domain and unauthenticated users both get the
                        // guest warning.
                        case BindCurrentUserFailureReason.UserFromUnmanagedDomain:
                        case BindCurrentUserFailureReason.UserIsNotAuthenticated:
                            OperationResult guestNotice = new OperationResult(
                                ProfileStrings.SettingsWilNotPersistedGuest,
                                OperationResultType.Warning);
                            View.DisplayResult(guestNotice);
                            break;

                        case BindCurrentUserFailureReason.UserIsServiceAdminFromUnmanagedDomain:
                            OperationResult skipServiceAdminNotice = new OperationResult(
                                ProfileStrings.SettingsWilNotPersistedUnmanagedDomain,
                                OperationResultType.Warning);
                            View.DisplayResult(skipServiceAdminNotice);
                            break;

                        case BindCurrentUserFailureReason.UserIsInvisibleForHimself:
                            OperationResult invisibleUserNotice = new OperationResult(
                                ProfileStrings.SettingsWilNotPersistedProperties,
                                OperationResultType.Warning);
                            View.DisplayResult(invisibleUserNotice);
                            break;
                    }
                }

                // The selected theme is taken from the theme the view is currently using, not from
                // the stored ColorTheme.
                View.ColorTheme = View.CurrentTheme;

                if (string.IsNullOrEmpty(View.ExecutionContext.CurrentUser.UISettings.CultureName) == false)
                {
                    View.CultureName = View.ExecutionContext.CurrentUser.UISettings.CultureName;
                }

                // A stored page size of zero is treated as unset, and the configured GridPageSize
                // is used instead. Culture and start page are left as the controls have them when
                // the stored values are empty.
                if (View.ExecutionContext.CurrentUser.UISettings.PageSize != 0)
                {
                    View.PageSize = View.ExecutionContext.CurrentUser.UISettings.PageSize;
                }
                else
                {
                    View.PageSize = WebConfig.Current.GridPageSize;
                }

                if (string.IsNullOrEmpty(View.ExecutionContext.CurrentUser.UISettings.StartPage) == false)
                {
                    View.StartPage = View.ExecutionContext.CurrentUser.UISettings.StartPage;
                }
            }
        }

        /// <summary>
        /// Persists user's settings chosen with <see cref="ISettingsPage"/>.
        /// </summary>
        public void Save()
        {
            // All four values go into the in-memory settings before SaveCurrentUserUISettings
            // runs. Its result is shown, and the page reloads whether or not the save succeeded.
            View.ExecutionContext.CurrentUser.UISettings.ColorTheme = View.ColorTheme;
            View.ExecutionContext.CurrentUser.UISettings.CultureName = View.CultureName;
            View.ExecutionContext.CurrentUser.UISettings.PageSize = View.PageSize;
            View.ExecutionContext.CurrentUser.UISettings.StartPage = View.StartPage;

            OperationResult operationResult =
                View.ExecutionContext.CurrentUser.SaveCurrentUserUISettings();

            View.DisplayResult(operationResult);

            View.Reload();
        }

        /// <summary>
        /// Gets the available theme names.
        /// </summary>
        /// <returns>
        /// The available theme names.
        /// </returns>
        private ICollection<string> GetThemes()
        {
            // Theme names are looked up relative to the application's physical path supplied by
            // the view.
            return ThemeUtils.GetThemes(View.ApplicationPhisicalPath);
        }
    }
}
