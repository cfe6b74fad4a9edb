/*
 * Serves the sign-in area as an application configuration restrictor that answers only three
 * questions. Password self-service follows the forgot-password flag of the sign-in configuration,
 * approvals are always reported enabled, and Export yields null. Every other operation, setting
 * and query throws NotSupportedException, so callers in the sign-in context can use only those
 * three members. The flag is read once at construction, and no link to the configuration object is
 * kept afterwards.
 */
using System;

using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors;

internal class CommonSignInConfigurationRestrictor : IAppConfigurationRestrictor
{
    /// <summary>
    /// Copies the bool out of configuration.SignInPasswordSelfService, so a null configuration or a
    /// null SignInPasswordSelfService fails here with a NullReferenceException rather than on later
    /// use.
    /// </summary>
    public CommonSignInConfigurationRestrictor(CommonSignInConfiguration configuration)
    {
        forgotPasswordEnabled = configuration.SignInPasswordSelfService.ForgotPasswordEnabled;
    }

    /// <summary>
    /// Snapshot of the forgot-password setting. As a value-type copy it does not change if the
    /// configuration is edited after construction.
    /// </summary>
    private readonly bool forgotPasswordEnabled;

    /// <summary>
    /// Schema and object-type queries, like most members here, throw NotSupportedException instead
    /// of returning a default, so a caller that reaches them fails at once rather than getting an
    /// empty answer.
    /// </summary>
    public ISchemaConfigurationRestrictor SchemaRestrictor => throw new NotSupportedException();

    public string[] GetReadableObjectTypes()
    {
        throw new NotSupportedException();
    }

    public bool IsObjectTypeReadable(string objectType)
    {
        throw new NotSupportedException();
    }

    public IConfigurationRestrictorOperation AddMember => throw new NotSupportedException();

    public IConfigurationRestrictorOperation RemoveMember => throw new NotSupportedException();

    public IConfigurationRestrictorOperation AddToBasket => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ChangePassword => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ResetPassword => throw new NotSupportedException();

    public IConfigurationRestrictorOperation Copy => throw new NotSupportedException();

    /// <summary>
    /// Unlike its neighbours, Export returns null instead of throwing, so a caller reading it gets
    /// no operation object and must handle null.
    /// </summary>
    public IConfigurationRestrictorOperation Export => null;

    public IConfigurationRestrictorCreateOperation Create => throw new NotSupportedException();

    public IConfigurationRestrictorOperation EnableAccount => throw new NotSupportedException();

    public IConfigurationRestrictorOperation DisableAccount => throw new NotSupportedException();

    public IConfigurationRestrictorOperation Delete => throw new NotSupportedException();

    public IConfigurationRestrictorModifyOperation Modify => throw new NotSupportedException();

    public IConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ModifyUserAdvancedParams => throw new NotSupportedException();

    public IConfigurationRestrictorOperation CreateMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorOperation DeleteMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorOperation MoveMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorOperation EnableEmailAddress => throw new NotSupportedException();

    public IConfigurationRestrictorOperation DeleteEmailAddress => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ConvertToSharedMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ConvertToRegularMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorConvertMailboxOperation ConvertMailbox => throw new NotSupportedException();

    public IConfigurationRestrictorExchangePropertiesOperation ExchangeProperties => throw new NotSupportedException();

    public IConfigurationRestrictorOperation Move => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ResetAccount => throw new NotSupportedException();

    public IConfigurationRestrictorOperation SendMail => throw new NotSupportedException();

    public IConfigurationRestrictorOperation SendSms => throw new NotSupportedException();

    public IConfigurationRestrictorOperation UnlockAccount => throw new NotSupportedException();

    public IConfigurationRestrictorOperation RestoreDeletedObjects => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ExportVCard => throw new NotSupportedException();

    public IConfigurationRestrictorOperation ResetMultifactorAuthentication => throw new NotSupportedException();

    /// <summary>
    /// True exactly when the forgot-password flag was true at construction. This and
    /// ApprovalsEnabled are the only boolean settings here that do not throw.
    /// </summary>
    public bool PasswordSelfServiceEnabled => this.forgotPasswordEnabled;

    public bool ReportsEnabled => throw new NotSupportedException();

    public bool BasketEnabled => throw new NotSupportedException();

    public bool FavoritesEnabled => throw new NotSupportedException();

    /// <summary>
    /// Fixed to true, whatever the configuration says.
    /// </summary>
    public bool ApprovalsEnabled => true;

    public bool ServiceNotificationsEnabled => throw new NotSupportedException();

    public IConfigurationRestrictorReportsSettings ReportsSettings => throw new NotSupportedException();

    /// <summary>
    /// Throws for every report id, matching ReportsEnabled and ReportsSettings, which are also
    /// unsupported.
    /// </summary>
    public bool IsReportGenerationAllowed(Guid reportId)
    {
        throw new NotSupportedException();
    }
}
