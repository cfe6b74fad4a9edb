/*
 * Implements password operations for Azure AD objects. Reset and change are handed to dedicated
 * executors along with the connector and context, while the remaining checks return fixed answers
 * or throw NotSupportedException. Only password expiry consults the directory, and only to detect
 * a never-expires flag.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Executors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADPasswordOperations : DirectoryConnectorPasswordOperations<AzureADDirectoryConnector>
{
    public AzureADPasswordOperations(AzureADDirectoryConnector connector) : base(connector)
    {
    }

    public override void ResetPassword(AdsPath objectPath, string newPassword, bool? mustChangePwdAtNextLogon, bool enforcePwdHistoryAndAgePolicies, DirectoryConnectorOperationContext context)
    {
        ResetPasswordAzureADExecutor.Execute(objectPath, newPassword, mustChangePwdAtNextLogon, Connector, context);
    }

    public override CanChangePasswordResult CanChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context)
    {
        // Always reports changing as allowed, without contacting the directory.
        return new CanChangePasswordResult(CanChangePasswordResultType.Allowed, null);
    }

    public override ConfirmPasswordResult ConfirmPassword(AdsPath objectPath, string password, DirectoryConnectorOperationContext context)
    {
        // Always reports the password as valid; no check against the stored password happens here.
        return new ConfirmPasswordResult(ConfirmPasswordResultType.Valid, null);
    }

    public override void ChangePassword(AdsPath objectPath, string oldPassword, string newPassword, DirectoryConnectorOperationContext context)
    {
        ChangePasswordAzureADExecutor.Execute(objectPath, oldPassword, newPassword, Connector, context);
    }

    public override PasswordPolicyInfo GetPasswordPolicy(AdsPath objectPath, bool isNewObject, DirectoryConnectorOperationContext context)
    {
        var domain = ManagedDomainServices.GetManagedDomainFor(objectPath, false);
        // The policy is reported on the domain's default naming context with a fixed minimum
        // length of 8, and no other policy fields are set.
        return new PasswordPolicyInfo
        {
            AdsPath = new AdsPath(domain.Name, domain.DefaultNamingContext).ToString(),
            MinPasswordLength = 8
        };
    }

    public override long GetPasswordExpiresTimestamp(AdsPath objectPath, DirectoryConnectorOperationContext context)
    {
        // The null-conditional yields null if GetObject returns null or the attribute is absent,
        // and the method then falls through to the exception.
        var onPremPasswordNeverExpires = Connector.GetObject(objectPath, ["userAccountControl"], true, context)?.GetValue<int?>("userAccountControl");
        // For example, userAccountControl 66048 (0x10200) has the 0x10000 never-expires bit set,
        // so long.MaxValue is returned; 512 (0x200) does not have it, so the call throws.
        if (onPremPasswordNeverExpires is {} && ((onPremPasswordNeverExpires.Value & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0))
        {
            return long.MaxValue;
        }
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override bool GetCanNotChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context)
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void SetCanNotChangePassword(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context)
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }
}
