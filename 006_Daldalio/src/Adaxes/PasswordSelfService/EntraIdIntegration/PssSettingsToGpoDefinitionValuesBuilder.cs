/*
 * Turns password self-service client settings into one Microsoft Graph request body that adds,
 * updates or deletes group policy definition values. The constructor indexes the tenant's policy
 * definitions by ADMX policy name and the configuration's existing values by definition ID.
 * SetFromSettings then walks every managed policy and either sets it, through a
 * DefinitionValueBuilder that starts from the previous value, or removes it. Each change lands in
 * a shared Modifications object keyed by definition ID, so the last call for a policy wins.
 * GetResult must be called after SetFromSettings to read the accumulated added, updated and
 * deleted lists.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item.Presentations;
using Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item;
using Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;

class PssSettingsToGpoDefinitionValuesBuilder
{
    /// <summary>
    /// Only used to build OData bind URLs through request-information objects; no request is sent
    /// through it in this class.
    /// </summary>
    private readonly GraphServiceClient client;
    /// <summary>
    /// Definitions keyed case-insensitively by ADMX policy name, such as "02SelfServiceSiteUrl",
    /// not by Graph ID or display name.
    /// </summary>
    private readonly Dictionary<string, GroupPolicyDefinition> definitions;
    /// <summary>
    /// Values already stored in the configuration, keyed case-insensitively by their definition's
    /// ID; a hit decides between update and add, or between delete and cancel.
    /// </summary>
    private readonly Dictionary<string, GroupPolicyDefinitionValue> prevValues;
    /// <summary>
    /// Collects every pending change across all policy calls; read only by GetResult.
    /// </summary>
    private readonly Modifications modifications = new Modifications();

    /// <summary>
    /// Definitions whose display name has no ADMX policy name are left out of the map, and any
    /// later Set or Remove for such a policy throws from GetDefinition.
    /// </summary>
    public PssSettingsToGpoDefinitionValuesBuilder(
        GraphServiceClient client,
        IList<GroupPolicyDefinition> definitions,
        IList<GroupPolicyDefinitionValue>? prevDefinitionValues = null)
    {
        this.client = client;
        this.definitions = this.CreateAdmxPolicyDefinitionsMap(definitions);
        this.prevValues = new();

        if (prevDefinitionValues is not null)
        {
            // Values without a definition ID cannot be matched and are dropped; two values sharing
            // a definition ID make ToDictionary throw ArgumentException.
            this.prevValues = prevDefinitionValues
                .Where(v => v.Definition?.Id is not null)
                .ToDictionary(v => v.Definition.Id!, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Each list is copied from the Modifications dictionaries at call time, so calling it before
    /// SetFromSettings gives three empty lists.
    /// </summary>
    public UpdateDefinitionValuesPostRequestBody GetResult()
    {
        return new UpdateDefinitionValuesPostRequestBody
        {
            Added = modifications.Added,
            Updated = modifications.Updated,
            DeletedIds = modifications.DeletedIds,
        };
    }

    /// <summary>
    /// Every policy this class knows is handled on each call: set when its feature is on, otherwise
    /// removed. Three independent switches drive this: Enabled for the Winlogon, cache and offline
    /// policies, the cache or offline flags for the credential cache group, and NotificationEnabled
    /// for the enrollment group.
    /// </summary>
    public void SetFromSettings(IAdmSelfServiceClientSettings6 v)
    {
        // A null settings object, a false Enabled, or a COMException while reading it all take the
        // else branch and remove the Winlogon, cache and offline policies.
        if (v is not null && UtilsAdsi.GetPropertyValueOrDefault(() => v.Enabled, false))
        {
            this.EnableAllowResetPasswordAtWinlogon();
            this.SetSelfServiceSiteUrl(v);
            this.SetWinlogonScreenTexts(v);
            this.SetWrappingCredentialProvider(v);

            // Both flags fall back to false when the COM property read fails.
            var updateCredentialsCacheEnabled = UtilsAdsi.GetPropertyValueOrDefault(() => v.UpdateCredentialsCacheEnabled, false);
            var offlinePasswordResetEnabled = UtilsAdsi.GetPropertyValueOrDefault(() => v.OfflinePasswordResetEnabled, false);

            // Offline reset also switches on the credentials cache update, so with
            // UpdateCredentialsCacheEnabled false but OfflinePasswordResetEnabled true the cache
            // policies are still written.
            if (updateCredentialsCacheEnabled || offlinePasswordResetEnabled)
            {
                this.EnableUpdateCredentialsCache();

                // The property pattern fails on a null notification settings object, so a missing
                // object removes the notification policies just as a disabled one does.
                if (v.CredentialsCacheDisabledNotifications is { Enabled: true })
                {
                    this.EnableCredentialsCacheDisabledNotification();
                    this.SetCredentialsCacheDisabledNotificationTexts(v);
                    this.SetCredentialsCacheDisabledNotificationInterval(v);
                    this.SetCredentialsCacheDisabledNotificationMenu(v);
                }
                else
                {
                    this.DisableCredentialsCacheDisabledNotification();
                    this.RemoveCredentialsCacheDisabledNotificationTexts();
                    this.RemoveCredentialsCacheDisabledNotificationInterval();
                    this.RemoveCredentialsCacheDisabledNotificationMenu();
                }

                // The error message policy is written only while cache updating is on; otherwise
                // it is removed together with the rest of the cache group.
                if (UtilsAdsi.GetPropertyValueOrDefault(() => v.UpdateCredentialsCacheErrorEnabled, false))
                {
                    this.SetUpdateCredentialsCacheError(v);
                }
                else
                {
                    this.RemoveUpdateCredentialsCacheError();
                }
            }
            else
            {
                this.DisableUpdateCredentialsCache();
                this.DisableCredentialsCacheDisabledNotification();
                this.RemoveCredentialsCacheDisabledNotificationTexts();
                this.RemoveCredentialsCacheDisabledNotificationInterval();
                this.RemoveCredentialsCacheDisabledNotificationMenu();
                this.RemoveUpdateCredentialsCacheError();
            }

            // Offline reset and its three dialog or message policies are set or removed as one
            // group.
            if (offlinePasswordResetEnabled)
            {
                this.EnableOfflinePasswordReset();
                this.SetOfflinePasswordResetIntroDialog(v);
                this.SetOfflinePasswordResetStepsDialog(v);
                this.SetOfflinePasswordResetInvalidResponseKeyError(v);
            }
            else
            {
                this.DisableOfflinePasswordReset();
                this.RemoveOfflinePasswordResetIntroDialog();
                this.RemoveOfflinePasswordResetStepsDialog();
                this.RemoveOfflinePasswordResetInvalidResponseKeyError();
            }
        }
        else
        {
            // Mirrors the enabled branch so that no Winlogon, cache or offline policy from an
            // earlier sync survives once the feature is off.
            this.DisableAllowResetPasswordAtWinlogon();
            this.RemoveSelfServiceSiteUrl();
            this.RemoveWinlogonScreenTexts();
            this.RemoveWrappingCredentialProvider();

            this.DisableUpdateCredentialsCache();
            this.DisableCredentialsCacheDisabledNotification();
            this.RemoveCredentialsCacheDisabledNotificationTexts();
            this.RemoveCredentialsCacheDisabledNotificationInterval();
            this.RemoveCredentialsCacheDisabledNotificationMenu();
            this.RemoveUpdateCredentialsCacheError();

            this.DisableOfflinePasswordReset();
            this.RemoveOfflinePasswordResetIntroDialog();
            this.RemoveOfflinePasswordResetStepsDialog();
            this.RemoveOfflinePasswordResetInvalidResponseKeyError();
        }

        // Evaluated independently of Enabled, so enrollment notifications can be configured while
        // the Winlogon features are off; a null v also removes them.
        if (v is not null && UtilsAdsi.GetPropertyValueOrDefault(() => v.NotificationEnabled, false))
        {
            this.EnableDisplayEnrollmentNotification();
            this.SetEnrollmentBalloonTexts(v);
            this.SetPasswordSelfServiceEnrollmentUrl(v);
            this.SetSelfServiceSiteProxy(v);
            this.SetEnrollmentNotificationInterval(v);
            this.SetEnrollmentInvitationContextMenu(v);
        }
        else
        {
            this.DisableDisplayEnrollmentNotification();
            this.RemoveEnrollmentBalloonTexts();
            this.RemovePasswordSelfServiceEnrollmentUrl();
            this.RemoveSelfServiceSiteProxy();
            this.RemoveEnrollmentNotificationInterval();
            this.RemoveEnrollmentInvitationContextMenu();
        }
    }

    #region Settings ------------------

    /// <summary>
    /// A switch policy with no presentation elements: only Enabled is written.
    /// </summary>
    private void EnableAllowResetPasswordAtWinlogon()
    {
        this.CreateBuilder(Keys.AllowResetPasswordAtWinlogon.Policy)
            .SetEnabled(true)
            .WriteValueToModifications(this.modifications);
    }

    /// <summary>
    /// Disabling deletes the stored value instead of writing one with Enabled false.
    /// </summary>
    private void DisableAllowResetPasswordAtWinlogon()
    {
        this.RemoveDefinitionValue(Keys.AllowResetPasswordAtWinlogon.Policy);
    }

    /// <summary>
    /// WebInterfaceUrl is read without the COM fallback; a null URL drops the element from the
    /// value instead of writing an empty text.
    /// </summary>
    private void SetSelfServiceSiteUrl(IAdmSelfServiceClientSettings6 v)
    {
        var record = v.WebInterfaceUrl;

        this.CreateBuilder(Keys.SelfServiceSiteUrl.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.SelfServiceSiteUrl.ElementUrl, record)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveSelfServiceSiteUrl()
    {
        this.RemoveDefinitionValue(Keys.SelfServiceSiteUrl.Policy);
    }

    /// <summary>
    /// Only Text is guarded against COMException; a null LinkText removes that element and keeps
    /// the additional text.
    /// </summary>
    private void SetWinlogonScreenTexts(IAdmSelfServiceClientSettings6 v)
    {
        var text = UtilsAdsi.GetPropertyValueOrDefault(() => v.Text, string.Empty);
        var linkText = v.LinkText;

        this.CreateBuilder(Keys.WinlogonScreenTexts.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.WinlogonScreenTexts.ElementAdditionalText, text)
            .SetPresentationValue(Keys.WinlogonScreenTexts.ElementLinkText, linkText)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveWinlogonScreenTexts()
    {
        this.RemoveDefinitionValue(Keys.WinlogonScreenTexts.Policy);
    }

    private void EnableUpdateCredentialsCache()
    {
        this.CreateBuilder(Keys.UpdateCredentialsCache.Policy)
            .SetEnabled(true)
            .WriteValueToModifications(this.modifications);
    }

    private void DisableUpdateCredentialsCache()
    {
        this.RemoveDefinitionValue(Keys.UpdateCredentialsCache.Policy);
    }

    private void EnableCredentialsCacheDisabledNotification()
    {
        this.CreateBuilder(Keys.CredentialsCacheDisabledNotification.Policy)
            .SetEnabled(true)
            .WriteValueToModifications(this.modifications);
    }

    private void DisableCredentialsCacheDisabledNotification()
    {
        this.RemoveDefinitionValue(Keys.CredentialsCacheDisabledNotification.Policy);
    }

    /// <summary>
    /// Title falls back to an empty string and is always written; a null body text drops its
    /// element.
    /// </summary>
    private void SetCredentialsCacheDisabledNotificationTexts(IAdmSelfServiceClientSettings6 v)
    {
        var title = UtilsAdsi.GetPropertyValueOrDefault(() => v.CredentialsCacheDisabledNotifications.NotificationTitle, string.Empty);
        var text = v.CredentialsCacheDisabledNotifications.NotificationText;

        this.CreateBuilder(Keys.CredentialsCacheDisabledNotificationTexts.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.CredentialsCacheDisabledNotificationTexts.ElementTitle, title ?? string.Empty)
            .SetPresentationValue(Keys.CredentialsCacheDisabledNotificationTexts.ElementText, text)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveCredentialsCacheDisabledNotificationTexts()
    {
        this.RemoveDefinitionValue(Keys.CredentialsCacheDisabledNotificationTexts.Policy);
    }

    /// <summary>
    /// A missing interval, or one whose read throws COMException, removes the whole interval policy
    /// rather than writing a value without it.
    /// </summary>
    private void SetCredentialsCacheDisabledNotificationInterval(IAdmSelfServiceClientSettings6 v)
    {
        var interval = UtilsAdsi.GetPropertyValueOrDefault(() => v.CredentialsCacheDisabledNotifications.NotificationIntervalMins, (int?)null);
        if (interval is null)
        {
            this.RemoveCredentialsCacheDisabledNotificationInterval();
            return;
        }

        // The int is widened to long and goes through the decimal overload, e.g. 60 minutes is
        // stored as the decimal presentation value 60.
        this.CreateBuilder(Keys.CredentialsCacheDisabledNotificationInterval.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.CredentialsCacheDisabledNotificationInterval.ElementInterval, interval.Value)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveCredentialsCacheDisabledNotificationInterval()
    {
        this.RemoveDefinitionValue(Keys.CredentialsCacheDisabledNotificationInterval.Policy);
    }

    /// <summary>
    /// An empty or unreadable menu text removes the whole menu policy.
    /// </summary>
    private void SetCredentialsCacheDisabledNotificationMenu(IAdmSelfServiceClientSettings6 v)
    {
        var menuText = UtilsAdsi.GetPropertyValueOrDefault(() => v.CredentialsCacheDisabledNotifications.NotificationMenuDoNotShow, string.Empty);
        if (string.IsNullOrEmpty(menuText))
        {
            this.RemoveCredentialsCacheDisabledNotificationMenu();
            return;
        }

        this.CreateBuilder(Keys.CredentialsCacheDisabledNotificationMenu.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.CredentialsCacheDisabledNotificationMenu.ElementText, menuText)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveCredentialsCacheDisabledNotificationMenu()
    {
        this.RemoveDefinitionValue(Keys.CredentialsCacheDisabledNotificationMenu.Policy);
    }

    /// <summary>
    /// The message is read without the COM fallback; a null message leaves the policy enabled with
    /// its element removed.
    /// </summary>
    private void SetUpdateCredentialsCacheError(IAdmSelfServiceClientSettings6 v)
    {
        var message = v.UpdateCredentialsCacheError;

        this.CreateBuilder(Keys.UpdateCredentialsCacheError.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.UpdateCredentialsCacheError.ElementMessageText, message)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveUpdateCredentialsCacheError()
    {
        this.RemoveDefinitionValue(Keys.UpdateCredentialsCacheError.Policy);
    }

    private void EnableOfflinePasswordReset()
    {
        this.CreateBuilder(Keys.OfflinePasswordReset.Policy)
            .SetEnabled(true)
            .WriteValueToModifications(this.modifications);
    }

    private void DisableOfflinePasswordReset()
    {
        this.RemoveDefinitionValue(Keys.OfflinePasswordReset.Policy);
    }

    /// <summary>
    /// Each dialog property maps to one ADMX element; a null property removes only that element, so
    /// the rest of the dialog is still written.
    /// </summary>
    private void SetOfflinePasswordResetIntroDialog(IAdmSelfServiceClientSettings6 v)
    {
        var set = v.OfflinePasswordResetSettings;

        this.CreateBuilder(Keys.OfflinePasswordResetIntroDialog.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementTitle, set.IntroDialogTitle)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementErrorText, set.IntroDialogError)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementText1, set.IntroDialogText1)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementText2, set.IntroDialogText2)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementResetOfflineButton, set.IntroDialogResetOfflineButtonText)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementRetryButton, set.IntroDialogRetryButtonText)
            .SetPresentationValue(Keys.OfflinePasswordResetIntroDialog.ElementCancelButton, set.IntroDialogCancelButtonText)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveOfflinePasswordResetIntroDialog()
    {
        this.RemoveDefinitionValue(Keys.OfflinePasswordResetIntroDialog.Policy);
    }

    /// <summary>
    /// Ten texts feed ten elements; any element name missing from the definition's presentations
    /// throws from GetPresentation before anything is recorded.
    /// </summary>
    private void SetOfflinePasswordResetStepsDialog(IAdmSelfServiceClientSettings6 v)
    {
        var set = v.OfflinePasswordResetSettings;

        this.CreateBuilder(Keys.OfflinePasswordResetStepsDialog.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementTitle, set.StepsDialogTitle)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementHeaderText, set.StepsDialogHeaderText)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementStep1, set.StepsDialogStep1Text)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementStep2, set.StepsDialogStep2Text)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementStep3, set.StepsDialogStep3Text)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementStep4, set.StepsDialogStep4Text)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementResponseKeyLabel, set.StepsDialogResponseKeyLabel)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementNewPasswordLabel, set.StepsDialogNewPasswordLabel)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementCancelButton, set.StepsDialogCancelButtonText)
            .SetPresentationValue(Keys.OfflinePasswordResetStepsDialog.ElementResetButton, set.StepsDialogResetPasswordButtonText)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveOfflinePasswordResetStepsDialog()
    {
        this.RemoveDefinitionValue(Keys.OfflinePasswordResetStepsDialog.Policy);
    }

    /// <summary>
    /// An empty or unreadable message removes the policy instead of enabling it with blank text.
    /// </summary>
    private void SetOfflinePasswordResetInvalidResponseKeyError(IAdmSelfServiceClientSettings6 v)
    {
        var message = UtilsAdsi.GetPropertyValueOrDefault(() => v.OfflinePasswordResetInvalidResponseKeyError, string.Empty);
        if (string.IsNullOrEmpty(message))
        {
            this.RemoveOfflinePasswordResetInvalidResponseKeyError();
            return;
        }

        this.CreateBuilder(Keys.OfflinePasswordResetInvalidResponseKeyError.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.OfflinePasswordResetInvalidResponseKeyError.ElementMessageText, message)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveOfflinePasswordResetInvalidResponseKeyError()
    {
        this.RemoveDefinitionValue(Keys.OfflinePasswordResetInvalidResponseKeyError.Policy);
    }

    private void EnableDisplayEnrollmentNotification()
    {
        this.CreateBuilder(Keys.DisplayEnrollmentNotification.Policy)
            .SetEnabled(true)
            .WriteValueToModifications(this.modifications);
    }

    private void DisableDisplayEnrollmentNotification()
    {
        this.RemoveDefinitionValue(Keys.DisplayEnrollmentNotification.Policy);
    }

    /// <summary>
    /// Title falls back to an empty string; a null text removes only that element.
    /// </summary>
    private void SetEnrollmentBalloonTexts(IAdmSelfServiceClientSettings6 v)
    {
        var title = UtilsAdsi.GetPropertyValueOrDefault(() => v.NotificationTitle, string.Empty);
        var text = v.NotificationText;

        this.CreateBuilder(Keys.EnrollmentBalloonTexts.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.EnrollmentBalloonTexts.ElementTitle, title)
            .SetPresentationValue(Keys.EnrollmentBalloonTexts.ElementText, text)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveEnrollmentBalloonTexts()
    {
        this.RemoveDefinitionValue(Keys.EnrollmentBalloonTexts.Policy);
    }

    /// <summary>
    /// Its element name matches the one used by the site URL policy, which works because each
    /// builder resolves elements only within its own definition's presentations.
    /// </summary>
    private void SetPasswordSelfServiceEnrollmentUrl(IAdmSelfServiceClientSettings6 v)
    {
        var record = v.EnrollWebInterfaceUrl;

        this.CreateBuilder(Keys.PasswordSelfServiceEnrollmentUrl.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.PasswordSelfServiceEnrollmentUrl.ElementUrl, record)
            .WriteValueToModifications(this.modifications);
    }

    private void RemovePasswordSelfServiceEnrollmentUrl()
    {
        this.RemoveDefinitionValue(Keys.PasswordSelfServiceEnrollmentUrl.Policy);
    }

    /// <summary>
    /// No proxy means the proxy policy is removed, not written empty.
    /// </summary>
    private void SetSelfServiceSiteProxy(IAdmSelfServiceClientSettings6 v)
    {
        var url = UtilsAdsi.GetPropertyValueOrDefault(() => v.EnrollConnectionProxy, string.Empty);
        if (string.IsNullOrEmpty(url))
        {
            this.RemoveSelfServiceSiteProxy();
            return;
        }

        this.CreateBuilder(Keys.SelfServiceSiteProxy.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.SelfServiceSiteProxy.ElementProxy, url)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveSelfServiceSiteProxy()
    {
        this.RemoveDefinitionValue(Keys.SelfServiceSiteProxy.Policy);
    }

    /// <summary>
    /// A null interval removes the policy; the int? converts implicitly to the long? overload.
    /// </summary>
    private void SetEnrollmentNotificationInterval(IAdmSelfServiceClientSettings6 v)
    {
        var interval = UtilsAdsi.GetPropertyValueOrDefault(() => v.NotificationIntervalMins, (int?)null);
        if (interval is null)
        {
            this.RemoveEnrollmentNotificationInterval();
            return;
        }

        this.CreateBuilder(Keys.EnrollmentNotificationInterval.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.EnrollmentNotificationInterval.ElementInterval, interval)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveEnrollmentNotificationInterval()
    {
        this.RemoveDefinitionValue(Keys.EnrollmentNotificationInterval.Policy);
    }

    /// <summary>
    /// The policy is removed only when both texts are empty; if just one is empty, that element is
    /// written as an empty string.
    /// </summary>
    private void SetEnrollmentInvitationContextMenu(IAdmSelfServiceClientSettings6 v)
    {
        var menuText = UtilsAdsi.GetPropertyValueOrDefault(() => v.NotificationMenuEnroll, string.Empty);
        var exitText = UtilsAdsi.GetPropertyValueOrDefault(() => v.NotificationMenuExit, string.Empty);

        if (string.IsNullOrEmpty(menuText) && string.IsNullOrEmpty(exitText))
        {
            this.RemoveEnrollmentInvitationContextMenu();
            return;
        }

        this.CreateBuilder(Keys.EnrollmentInvitationContextMenu.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.EnrollmentInvitationContextMenu.ElementEnrollNow, menuText)
            .SetPresentationValue(Keys.EnrollmentInvitationContextMenu.ElementExit, exitText)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveEnrollmentInvitationContextMenu()
    {
        this.RemoveDefinitionValue(Keys.EnrollmentInvitationContextMenu.Policy);
    }

    /// <summary>
    /// When the flag is false the stored value is removed and the ID and display name are not read.
    /// </summary>
    private void SetWrappingCredentialProvider(IAdmSelfServiceClientSettings6 v)
    {
        var enabled = v.WrappingCredentialProviderEnabled;
        if (!enabled)
        {
            this.RemoveWrappingCredentialProvider();
            return;
        }

        var id = v.WrappingCredentialProviderId;
        var displayName = v.WrappingCredentialProviderDisplayName;

        this.CreateBuilder(Keys.WrappingCredentialProvider.Policy)
            .SetEnabled(true)
            .SetPresentationValue(Keys.WrappingCredentialProvider.ElementGuid, id)
            .SetPresentationValue(Keys.WrappingCredentialProvider.ElementDisplayName, displayName)
            .WriteValueToModifications(this.modifications);
    }

    private void RemoveWrappingCredentialProvider()
    {
        this.RemoveDefinitionValue(Keys.WrappingCredentialProvider.Policy);
    }

    /// <summary>
    /// With a stored value, its value ID is queued for deletion; without one there is nothing to
    /// delete on the server, so any add or update queued earlier for this definition is cancelled.
    /// </summary>
    private void RemoveDefinitionValue(string policyName)
    {
        GroupPolicyDefinition def = this.GetDefinition(policyName);

        if (this.prevValues.TryGetValue(def.Id!, out GroupPolicyDefinitionValue? pValue))
        {
            this.modifications.AddToDeleted(def.Id!, pValue);
        }
        else
        {
            this.modifications.Remove(def.Id!);
        }
    }

    #endregion ------------------

    #region Utils ---------------

    /// <summary>
    /// The builder is seeded with the stored value, if any, so it keeps that value's ID and the
    /// presentation values that are not overwritten.
    /// </summary>
    DefinitionValueBuilder CreateBuilder(string policyName)
    {
        var def = this.GetDefinition(policyName);
        var pv = this.prevValues.GetValueOrDefault(def.Id!);
        return new DefinitionValueBuilder(this.client, policyName, def, pv);
    }

    /// <summary>
    /// Each definition is indexed by the ADMX policy name found for its display name; unmatched
    /// definitions are skipped and, when two share a name, the later one replaces the earlier.
    /// </summary>
    private Dictionary<string, GroupPolicyDefinition> CreateAdmxPolicyDefinitionsMap(IList<GroupPolicyDefinition>? defs)
    {
        var map = new Dictionary<string, GroupPolicyDefinition>(StringComparer.OrdinalIgnoreCase);
        if (defs is not null && defs.Count > 0)
        {
            foreach (var def in defs)
            {
                var policyName = PssSettingsAdmx.Instance.GetPolicyNameByDisplayName(def.DisplayName);
                if (!string.IsNullOrEmpty(policyName))
                {
                    map[policyName] = def;
                }
            }
        }
        return map;
    }

    /// <summary>
    /// Throws a sync exception with a localized message naming the policy when the tenant's
    /// definitions lack it.
    /// </summary>
    private GroupPolicyDefinition GetDefinition(string policyName)
    {
        if (!this.definitions.TryGetValue(policyName, out var def))
        {
            throw new PssClientEntraIdSyncException(
                string.Format(CultureInfo.CurrentCulture, PasswordSelfServiceStrings.ErrorNoPolicyInAdmx, policyName));
        }

        return def;
    }

    #endregion

    /// <summary>
    /// Builds the full value for one definition: starts from the stored value's Enabled flag and
    /// text or decimal presentation values, applies setter calls, then records an add or update.
    /// </summary>
    private sealed class DefinitionValueBuilder
    {
        private readonly GraphServiceClient client;
        private readonly GroupPolicyDefinition definition;
        /// <summary>
        /// Null when the configuration holds no value for this definition; this decides between add
        /// and update.
        /// </summary>
        private readonly GroupPolicyDefinitionValue? prevValue;
        /// <summary>
        /// Defaults to false for a new value; callers in this file always set it to true.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// Definition presentations keyed by ADMX element ID, resolved from each presentation's
        /// label.
        /// </summary>
        private readonly Dictionary<string, GroupPolicyPresentation> presentations = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Stored presentation values keyed by presentation ID, kept only so new value objects can
        /// reuse their IDs.
        /// </summary>
        private readonly Dictionary<string, GroupPolicyPresentationValue> prevPresentationsValues = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The presentation values that will be sent, keyed by presentation ID; removing a key
        /// drops that element from the result.
        /// </summary>
        private Dictionary<string, GroupPolicyPresentationValue> presentationValues = new(StringComparer.OrdinalIgnoreCase);

        public DefinitionValueBuilder(GraphServiceClient client, string policyName, GroupPolicyDefinition definition, GroupPolicyDefinitionValue? prevValue = null)
        {
            this.client = client;
            this.definition = definition;
            if (definition.Presentations?.Count > 0)
            {
                foreach (var p in definition.Presentations)
                {
                    // Presentations whose label has no ADMX element ID are left out, and setting
                    // such an element later throws.
                    var elementName = PssSettingsAdmx.Instance.GetPolicyElementIdByLabel(policyName, p.Label);
                    if (!string.IsNullOrEmpty(elementName))
                    {
                        this.presentations[elementName] = p;
                    }
                }
            }

            this.prevValue = prevValue;
            if (prevValue is not null)
            {
                // A stored value with a null Enabled counts as false.
                this.enabled = prevValue.Enabled.GetValueOrDefault();
                if (prevValue.PresentationValues?.Count > 0)
                {
                    foreach (var pValue in prevValue.PresentationValues)
                    {
                        // Must precede the SetPresentationValue call, because the new value object
                        // takes its ID from this map through CreatePresentationValueId.
                        this.prevPresentationsValues[pValue.Presentation!.Id!] = pValue;
                        // Only text and decimal values are copied into presentationValues; stored
                        // values of other kinds are not carried into the result.
                        this.SetPresentationValue(pValue);
                    }
                }
            }
        }

        /// <summary>
        /// The value is bound to its definition through an OData bind URL in AdditionalData.
        /// </summary>
        public void WriteValueToModifications(Modifications modifications)
        {
            var definitionValue = new GroupPolicyDefinitionValue
            {
                Id = this.prevValue?.Id ?? Guid.NewGuid().ToString("D", CultureInfo.InvariantCulture),
                Enabled = this.enabled,
                PresentationValues = this.presentationValues.Values.ToList(),
                AdditionalData =
                {
                    {
                        "definition@odata.bind",
                        this.CreateDefinitionBindODataPath(this.definition.Id!)
                    },
                },
            };

            if (this.prevValue is not null)
            {
                // When the built value matches the stored one under the comparer, nothing is
                // recorded, so an unchanged policy sends no update.
                if (!GroupPolicyDefinitionValueComparer.Instance.Equals(this.prevValue, definitionValue))
                {
                    modifications.AddToUpdated(this.definition.Id!, definitionValue);
                }
            }
            else
            {
                modifications.AddToAdded(this.definition.Id!, definitionValue);
            }
        }

        public DefinitionValueBuilder SetEnabled(bool value)
        {
            this.enabled = value;
            return this;
        }

        /// <summary>
        /// Resolves the ADMX element name to its presentation first, throwing if the definition
        /// lacks it.
        /// </summary>
        public DefinitionValueBuilder SetPresentationValue(string elementName, string? val)
        {
            return this.SetPresentationValue(this.GetPresentation(elementName), val);
        }

        public DefinitionValueBuilder SetPresentationValue(string elementName, long? val)
        {
            return this.SetPresentationValue(this.GetPresentation(elementName), val);
        }

        /// <summary>
        /// Replays a stored value through the typed setters, which rebuilds it as a new object with
        /// the stored ID.
        /// </summary>
        private void SetPresentationValue(GroupPolicyPresentationValue value)
        {
            if (value is GroupPolicyPresentationValueText pText)
            {
                this.SetPresentationValue(value.Presentation!, pText.Value);
                return;
            }
            if (value is GroupPolicyPresentationValueDecimal pDecimal)
            {
                this.SetPresentationValue(value.Presentation!, pDecimal.Value);
                return;
            }
        }

        /// <summary>
        /// A null text removes the element instead of storing a null value.
        /// </summary>
        private DefinitionValueBuilder SetPresentationValue(GroupPolicyPresentation presentation, string? val)
        {
            if (val is null)
            {
                return this.RemovePresentationValue(presentation.Id!);
            }

            // An existing text value is updated in place; if the slot is empty or holds another
            // kind, a new text value bound to the presentation replaces it.
            if (this.presentationValues.GetValueOrDefault(presentation.Id!) is not GroupPolicyPresentationValueText pValue)
            {
                pValue = new GroupPolicyPresentationValueText
                {
                    Id = this.CreatePresentationValueId(presentation.Id!),
                    OdataType = "#microsoft.graph.groupPolicyPresentationValueText",
                    AdditionalData =
                    {
                        {
                            "presentation@odata.bind",
                            this.CreatePresentationBindODataPath(this.definition.Id!, presentation.Id!)
                        },
                    },
                };

                this.presentationValues[presentation.Id!] = pValue;
            }
            pValue.Value = val;

            return this;
        }

        /// <summary>
        /// Same flow as the text setter but for decimal values; a null removes the element.
        /// </summary>
        private DefinitionValueBuilder SetPresentationValue(GroupPolicyPresentation presentation, long? val)
        {
            if (val is null)
            {
                return this.RemovePresentationValue(presentation.Id!);
            }

            if (this.presentationValues.GetValueOrDefault(presentation.Id!) is not GroupPolicyPresentationValueDecimal pValue)
            {
                pValue = new GroupPolicyPresentationValueDecimal
                {
                    Id = this.CreatePresentationValueId(presentation.Id!),
                    OdataType = "#microsoft.graph.groupPolicyPresentationValueDecimal",
                    AdditionalData =
                    {
                        {
                            "presentation@odata.bind",
                            this.CreatePresentationBindODataPath(this.definition.Id!, presentation.Id!)
                        },
                    },
                };

                this.presentationValues[presentation.Id!] = pValue;
            }
            pValue.Value = val.Value;
            return this;
        }

        private DefinitionValueBuilder RemovePresentationValue(string presentationId)
        {
            this.presentationValues.Remove(presentationId);
            return this;
        }

        private GroupPolicyPresentation GetPresentation(string elementName)
        {
            if (!this.presentations.TryGetValue(elementName, out var presentation))
            {
                throw new PssClientEntraIdSyncException(
                    string.Format(CultureInfo.CurrentCulture, PasswordSelfServiceStrings.ErrorNoPolicyElementInAdmx, elementName));
            }

            return presentation;
        }

        /// <summary>
        /// Returns the stored value's ID for this presentation when one exists, so a rewritten
        /// element keeps its ID; otherwise a new GUID.
        /// </summary>
        private string CreatePresentationValueId(string presentationId)
        {
            this.prevPresentationsValues.TryGetValue(presentationId, out var prev);
            return prev?.Id ?? Guid.NewGuid().ToString("D", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Appends the key in OData parenthesis form to the absolute collection URI, e.g.
        /// collection URI + "('d1')".
        /// </summary>
        private string CreateDefinitionBindODataPath(string definitionId)
        {
            var path = this.client.DeviceManagement.GroupPolicyDefinitions.ToGetRequestInformation().URI.AbsoluteUri;
            return $"{path}('{definitionId}')";
        }

        /// <summary>
        /// Takes the path part that the presentations collection adds beyond the definition item
        /// path and appends it, with the presentation key, to the definition bind URL, e.g.
        /// collection URI + "('d1')/presentations('p1')" when that part is "/presentations".
        /// </summary>
        private string CreatePresentationBindODataPath(string definitionId, string presentationId)
        {
            var defBasePath = this.client.DeviceManagement.GroupPolicyDefinitions[definitionId].ToGetRequestInformation().URI.AbsolutePath;
            var presentationBasePath = this.client.DeviceManagement.GroupPolicyDefinitions[definitionId].Presentations.ToGetRequestInformation().URI.AbsolutePath
                .Substring(defBasePath.Length) ?? string.Empty;

            return $"{this.CreateDefinitionBindODataPath(definitionId)}{presentationBasePath}('{presentationId}')";
        }
    }

    /// <summary>
    /// Holds at most one pending change per definition ID: every method clears the other two
    /// dictionaries, so a later call always replaces an earlier one.
    /// </summary>
    private sealed class Modifications
    {
        private readonly Dictionary<string, GroupPolicyDefinitionValue> added;
        private readonly Dictionary<string, GroupPolicyDefinitionValue> updated;
        /// <summary>
        /// Maps definition ID to the stored value ID, because the request deletes by value ID.
        /// </summary>
        private readonly Dictionary<string, string> deletedIds;

        public Modifications()
        {
            this.added = new Dictionary<string, GroupPolicyDefinitionValue>();
            this.updated = new Dictionary<string, GroupPolicyDefinitionValue>();
            this.deletedIds = new Dictionary<string, string>();
        }

        /// <summary>
        /// Each property builds a new list on every read.
        /// </summary>
        public List<GroupPolicyDefinitionValue> Added => added.Values.ToList();
        public List<GroupPolicyDefinitionValue> Updated => updated.Values.ToList();
        public List<string> DeletedIds => deletedIds.Values.ToList();

        public void AddToAdded(string definitionId, GroupPolicyDefinitionValue value)
        {
            this.added[definitionId] = value;
            this.updated.Remove(definitionId);
            this.deletedIds.Remove(definitionId);
        }

        public void AddToUpdated(string definitionId, GroupPolicyDefinitionValue value)
        {
            this.added.Remove(definitionId);
            this.updated[definitionId] = value;
            this.deletedIds.Remove(definitionId);
        }

        /// <summary>
        /// Only the stored value's ID is kept; the value object itself is not needed for deletion.
        /// </summary>
        public void AddToDeleted(string definitionId, GroupPolicyDefinitionValue value)
        {
            this.added.Remove(definitionId);
            this.updated.Remove(definitionId);
            this.deletedIds[definitionId] = value.Id!;
        }

        /// <summary>
        /// Used when no stored value exists, so removing a policy just drops whatever was queued
        /// for it.
        /// </summary>
        public void Remove(string definitionId)
        {
            this.added.Remove(definitionId);
            this.updated.Remove(definitionId);
            this.deletedIds.Remove(definitionId);
        }
    }

    /// <summary>
    /// Decides whether a rebuilt value differs enough from the stored one to need an update.
    /// </summary>
    private sealed class GroupPolicyDefinitionValueComparer : IEqualityComparer<GroupPolicyDefinitionValue>
    {
        public static readonly GroupPolicyDefinitionValueComparer Instance = new();

        public bool Equals(GroupPolicyDefinitionValue? x, GroupPolicyDefinitionValue? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            // Definition ID and value ID are not compared; only Enabled, configuration type and
            // presentation values count.
            if (x.Enabled != y.Enabled) return false;
            if (!StringComparer.OrdinalIgnoreCase.Equals(x.ConfigurationType, y.ConfigurationType)) return false;

            // Two null lists count as equal; one null and one present do not, even if the present
            // list is empty.
            if (x.PresentationValues == null && y.PresentationValues == null) return true;
            if (x.PresentationValues == null || y.PresentationValues == null) return false;
            if (x.PresentationValues.Count != y.PresentationValues.Count) return false;

            // Values are matched by list position, so the same values in another order compare as
            // different.
            for (var i = 0; i < x.PresentationValues.Count; i++)
            {
                var xp = x.PresentationValues[i];
                var yp = y.PresentationValues[i];

                var xpId = xp.Id;
                var ypId = yp.Id;

                if (!StringComparer.OrdinalIgnoreCase.Equals(xpId, ypId)) return false;

                var xv = GetPresentationValue(xp);
                var yv = GetPresentationValue(yp);

                // Both IDs and values compare case-insensitively, e.g. "Reset" and "reset" count
                // as equal and trigger no update.
                if (!StringComparer.OrdinalIgnoreCase.Equals(xv, yv)) return false;
            }

            return true;
        }

        /// <summary>
        /// Folds in lower-cased presentation IDs and values so the hash ignores case, matching how
        /// values are compared.
        /// </summary>
        public int GetHashCode(GroupPolicyDefinitionValue obj)
        {
            var hash = new HashCode();
            hash.Add(obj.Definition?.Id);
            hash.Add(obj.Enabled);
            hash.Add(obj.ConfigurationType);

            if (obj.PresentationValues != null)
            {
                foreach (var pv in obj.PresentationValues)
                {
                    hash.Add(pv.Presentation?.Id?.ToLowerInvariant());
                    hash.Add(GetPresentationValue(pv)?.ToLowerInvariant());
                }
            }

            return hash.ToHashCode();
        }

        /// <summary>
        /// Reduces any presentation value to a string for comparison: decimals and booleans through
        /// ToString, lists joined with commas, multi-text joined with newlines, unknown kinds and
        /// nulls as empty strings except a null text, which stays null.
        /// </summary>
        private static string? GetPresentationValue(GroupPolicyPresentationValue pValue)
        {
            if (pValue is GroupPolicyPresentationValueText pText)
            {
                return pText.Value;
            }
            if (pValue is GroupPolicyPresentationValueDecimal pDecimal)
            {
                return pDecimal.Value is null ? string.Empty : pDecimal.Value.Value.ToString();
            }
            if (pValue is GroupPolicyPresentationValueList pList)
            {
                return pList.Values is not null ? string.Join(",", pList.Values) : string.Empty;
            }
            if (pValue is GroupPolicyPresentationValueMultiText pMulti)
            {
                return pMulti.Values is null ? string.Empty : string.Join("\n", pMulti.Values);
            }
            if (pValue is GroupPolicyPresentationValueBoolean pBool)
            {
                return pBool.Value is null ? string.Empty : pBool.Value.Value.ToString();
            }
            return string.Empty;
        }
    }

    static class UtilsAdsi
    {
        /// <summary>
        /// Runs the getter and returns the default only on COMException; any other exception
        /// propagates to the caller.
        /// </summary>
        public static T GetPropertyValueOrDefault<T>(Func<T> predicate, T defaultValue)
        {
            try
            {
                return predicate.Invoke();
            }
            catch (COMException)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>
    /// ADMX policy names and element IDs; they must equal the names PssSettingsAdmx resolves from
    /// definition display names and presentation labels, or lookups throw.
    /// </summary>
    internal static class Keys
    {
        public static class AllowResetPasswordAtWinlogon
        {
            public const string Policy = "01AllowResetPasswordAtWinlogon";
        }

        public static class SelfServiceSiteUrl
        {
            public const string Policy = "02SelfServiceSiteUrl";
            public const string ElementUrl = "SelfServiceSiteUrlFieldText";
        }

        public static class WinlogonScreenTexts
        {
            public const string Policy = "03WinlogonScreenTexts";
            public const string ElementAdditionalText = "AdditionalText";
            public const string ElementLinkText = "LinkText";
        }

        public static class UpdateCredentialsCache
        {
            public const string Policy = "05UpdateCredentialsCache";
        }

        public static class CredentialsCacheDisabledNotification
        {
            public const string Policy = "06CredentialsCacheDisabledNotification";
        }

        public static class CredentialsCacheDisabledNotificationTexts
        {
            public const string Policy = "07CredentialsCacheDisabledNotificationTexts";
            public const string ElementTitle = "CredentialsCacheDisabledNotificationTitleFieldText";
            public const string ElementText = "CredentialsCacheDisabledNotificationTextFieldText";
        }

        public static class CredentialsCacheDisabledNotificationInterval
        {
            public const string Policy = "08CredentialsCacheDisabledNotificationInterval";
            public const string ElementInterval = "CredentialsCacheDisabledNotificationIntervalText";
        }

        public static class CredentialsCacheDisabledNotificationMenu
        {
            public const string Policy = "09CredentialsCacheDisabledNotificationMenu";
            public const string ElementText = "CredentialsCacheDisabledNotificationMenuText";
        }

        public static class UpdateCredentialsCacheError
        {
            public const string Policy = "10UpdateCredentialsCacheError";
            public const string ElementMessageText = "UpdateCredentialsCacheErrorText";
        }

        public static class OfflinePasswordReset
        {
            public const string Policy = "11OfflinePasswordReset";
        }

        public static class OfflinePasswordResetIntroDialog
        {
            public const string Policy = "12OfflinePasswordResetIntroDialog";
            public const string ElementTitle = "OfflinePasswordResetIntroDialogTitleText";
            public const string ElementErrorText = "OfflinePasswordResetIntroDialogErrorText";
            public const string ElementText1 = "OfflinePasswordResetIntroDialogText1Text";
            public const string ElementText2 = "OfflinePasswordResetIntroDialogText2Text";
            public const string ElementResetOfflineButton = "OfflinePasswordResetIntroDialogResetOfflineButtonText";
            public const string ElementRetryButton = "OfflinePasswordResetIntroDialogRetryButtonText";
            public const string ElementCancelButton = "OfflinePasswordResetIntroDialogCancelButtonText";
        }

        public static class OfflinePasswordResetStepsDialog
        {
            public const string Policy = "13OfflinePasswordResetStepsDialog";
            public const string ElementTitle = "OfflinePasswordResetStepsDialogTitleText";
            public const string ElementHeaderText = "OfflinePasswordResetStepsDialogHeaderText";
            public const string ElementStep1 = "OfflinePasswordResetStepsDialogStep1Text";
            public const string ElementStep2 = "OfflinePasswordResetStepsDialogStep2Text";
            public const string ElementStep3 = "OfflinePasswordResetStepsDialogStep3Text";
            public const string ElementStep4 = "OfflinePasswordResetStepsDialogStep4Text";
            public const string ElementResponseKeyLabel = "OfflinePasswordResetStepsDialogResponseKeyLabelText";
            public const string ElementNewPasswordLabel = "OfflinePasswordResetStepsDialogNewPasswordLabelText";
            public const string ElementCancelButton = "OfflinePasswordResetStepsDialogCancelButtonText";
            public const string ElementResetButton = "OfflinePasswordResetStepsDialogResetButtonText";
        }

        public static class OfflinePasswordResetInvalidResponseKeyError
        {
            public const string Policy = "15OfflinePasswordResetInvalidResponseKeyError";
            public const string ElementMessageText = "OfflinePasswordResetInvalidResponseKeyErrorText";
        }

        public static class DisplayEnrollmentNotification
        {
            public const string Policy = "16DisplayEnrollmentNotification";
        }

        public static class EnrollmentBalloonTexts
        {
            public const string Policy = "17EnrollmentBalloonTexts";
            public const string ElementTitle = "EnrollmentBalloonTitleFieldText";
            public const string ElementText = "EnrollmentBalloonTextFieldText";
        }

        public static class PasswordSelfServiceEnrollmentUrl
        {
            public const string Policy = "18PasswordSelfServiceEnrollmentUrl";
            public const string ElementUrl = "SelfServiceSiteUrlFieldText";
        }

        public static class SelfServiceSiteProxy
        {
            public const string Policy = "19SelfServiceSiteProxy";
            public const string ElementProxy = "SelfServiceSiteProxyFieldText";
        }

        public static class EnrollmentNotificationInterval
        {
            public const string Policy = "20EnrollmentNotificationInterval";
            public const string ElementInterval = "EnrollmentNotificationIntervalFieldText";
        }

        public static class EnrollmentInvitationContextMenu
        {
            public const string Policy = "21EnrollmentInvitationContextMenu";
            public const string ElementEnrollNow = "EnrollmentInvitationContextMenuEnrollFieldText";
            public const string ElementExit = "EnrollmentInvitationContextMenuExitFieldText";
        }

        public static class WrappingCredentialProvider
        {
            public const string Policy = "22WrappingCredentialProvider";
            public const string ElementGuid = "WrappingCredentialProviderId";
            public const string ElementDisplayName = "WrappingCredentialProviderDisplayName";
        }
    }
}
