/*
 * Backs the per-user settings page: it fills the culture list, shows the stored culture, start
 * page and execution-log preference on first load, and writes the edited values back on save. Init
 * binds the list, Load fills the fields only on a first request, and Save loads the current
 * settings, overwrites three fields, saves them and redirects back to the same page. The settings
 * object comes from CurrentUserInfo for the request's context each time.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Settings
{
    /// <summary>Implements common logic for SettingsPage pages.</summary>
    public class SettingsPagePresenter: AuthenticatedUserPresenter<ISettingsPage>
    {
        #region Constructors

        /// <summary>Constructor.</summary>
        public SettingsPagePresenter(ISettingsPage view)
            : base(view)
        {}
        #endregion

        #region Methods

        public void Init()
        {
            View.DataBindUICulturesList(SupportedCultureInfoManager.Instance.SupportedSultures);
        }

        public void Load()
        {
            // On a postback the fields already hold what the user entered, and reloading here
            // would overwrite those edits before Save reads them.
            if (View.IsPostBack)
            {
                return;
            }

            // Without a directory object the page still loads and shows the settings, but a
            // warning tells the user why saving will not persist them; the message depends on
            // whether the user comes from an unmanaged domain.
            if (CurrentUserInfo.AdmObject == null)
            {
                if (CurrentUserInfo.IsUserFromUnmanagedDomain)
                {
                    var result = new OperationResult(Strings.SettingsWilNotPersistedUnmanagedDomain, OperationResultType.Warning);
                    View.DisplayResult(result);
                }
                else
                {
                    var result = new OperationResult(Strings.SettingsWilNotPersistedProperties, OperationResultType.Warning);
                    View.DisplayResult(result);
                }
            }

            var uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);
            // An empty stored culture or start page leaves the view's current selection unchanged.
            if (!String.IsNullOrEmpty(uiSettings.CultureName))
            {
                View.CultureName = uiSettings.CultureName;
            }

            if (!String.IsNullOrEmpty(uiSettings.StartPage))
            {
                View.StartPage = uiSettings.StartPage;
            }

            // When the user has never chosen a value, the default comes from the read-only
            // WebInterface configuration section.
            if (uiSettings.DoNotShowExecutionLogForSucceededOperation != null)
            {
                View.DoNotShowExecutionLogForSuccessOperation = uiSettings.DoNotShowExecutionLogForSucceededOperation.Value;
            }
            else
            {
                View.DoNotShowExecutionLogForSuccessOperation = WebInterfaceSection.ReadOnlyInstance.DoNotShowExecutionLogForSucceededOperation;
            }
        }

        public void Save()
        {
            // The stored settings are loaded first, so any settings this page does not edit keep
            // their values when they are saved back.
            var uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);
            uiSettings.CultureName = View.CultureName;
            uiSettings.StartPage = View.StartPage;
            uiSettings.DoNotShowExecutionLogForSucceededOperation = View.DoNotShowExecutionLogForSuccessOperation;
            
            OperationResult operationResult;
            try
            {
                CurrentUserInfo.SaveUISettings(uiSettings, View.Context);
                operationResult = OperationResult.CreateSuccessOperationResult(null);
            }
            catch (COMException ex)
            {
                // Only COMException becomes an error result for display; any other exception
                // thrown by the save propagates.
                operationResult = OperationResult.CreateErrorOperationResult(ex, null);
            }

            View.DisplayResult(operationResult);
            // The redirect comes after the result is shown; the follow-up request is not a
            // postback, so Load refills the fields from the stored settings.
            View.Context.Response.Redirect("~/Settings.aspx");
        }
        #endregion
    }
}
