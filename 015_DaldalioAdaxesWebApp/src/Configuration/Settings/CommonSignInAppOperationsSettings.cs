/*
 * Supplies host-app operation settings for the common sign-in configuration, and the provider's
 * CommonSignIn branch creates it. The constructor copies one flag, whether forgot-password
 * self-service is on, from the configuration's password self-service section.
 * PasswordSelfServiceEnabled later reports that copy. Approvals are reported as enabled with a
 * fixed value, and Export yields null. The object keeps no reference to the configuration, so a
 * later change to that configuration is not seen here, and a new instance must be built to pick it
 * up.
 */
using System;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.App.Configuration.Settings;

/// <summary>
/// Operation settings for the shared sign-in app. Only the password self-service flag comes from
/// configuration; the approvals flag and the Export value are fixed in code.
/// </summary>
internal class CommonSignInAppOperationsSettings : IHostAppOperationsSettings
{
    /// <summary>
    /// Snapshot of the forgot-password flag, taken once at construction and readonly, so it stays
    /// the same for the life of the instance.
    /// </summary>
    private readonly bool forgotPasswordEnabled;

    /// <summary>
    /// Reads configuration.SignInPasswordSelfService.ForgotPasswordEnabled exactly once. There is
    /// no null check, so a null configuration or a null self-service section fails here with a
    /// NullReferenceException.
    /// </summary>
    public CommonSignInAppOperationsSettings(CommonSignInConfiguration configuration)
    {
        this.forgotPasswordEnabled = configuration.SignInPasswordSelfService.ForgotPasswordEnabled;
    }

    public bool IsPropertyAllowed(string propertyName)
    {
        throw new NotImplementedException();
    }

    public string[] GetReadableObjectTypes()
    {
        throw new NotImplementedException();
    }

    public bool IsObjectTypeReadable(string objectType)
    {
        throw new NotImplementedException();
    }

    public bool IsMailboxStoragesAllowed()
    {
        throw new NotImplementedException();
    }

    public IConfigurationRestrictorOperation AddMember
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation RemoveMember
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation AddToBasket
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ChangePassword
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ResetPassword
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation Copy
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Export is answered with null rather than a restrictor object, so any caller that reads it
    /// must handle null.
    /// </summary>
    public IConfigurationRestrictorOperation Export
    {
        get { return null; }
    }

    public IConfigurationRestrictorCreateOperation Create
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation EnableAccount
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation DisableAccount
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation Delete
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorModifyOperation Modify
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ModifyUserAdvancedParams
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation CreateMailbox
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation DeleteMailbox
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation MoveMailbox
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation EnableEmailAddress
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation DeleteEmailAddress
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorConvertMailboxOperation ConvertMailbox
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorExchangePropertiesOperation ExchangeProperties
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation Move
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ResetAccount
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation SendMail
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation SendSms
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation UnlockAccount
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation RestoreDeletedObjects
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ExportVCard
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorOperation ResetMfa
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Returns the stored snapshot. For example, a configuration built with ForgotPasswordEnabled
    /// true yields true here for as long as this instance lives.
    /// </summary>
    public bool PasswordSelfServiceEnabled
    {
        get { return this.forgotPasswordEnabled; }
    }

    public bool ReportsEnabled
    {
        get { throw new NotImplementedException(); }
    }

    public bool BasketEnabled
    {
        get { throw new NotImplementedException(); }
    }

    public bool FavoritesEnabled
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Always reports approvals as enabled, whatever the configuration passed to the constructor
    /// holds.
    /// </summary>
    public bool ApprovalsEnabled
    {
        get { return true; }
    }

    public bool ServiceNotificationsEnabled
    {
        get { throw new NotImplementedException(); }
    }

    public string UserImageProperty
    {
        get { throw new NotImplementedException(); }
    }

    public IConfigurationRestrictorReportsSettings ReportsSettings
    {
        get { throw new NotImplementedException(); }
    }
}
