/*
 * Turns Lync on or off for a directory object: enabling takes pool, SIP address, telephony mode,
 * line URIs and policies, while disabling takes only the pool FQDN.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorLyncOperations
{
    void LyncEnable(AdsPath objectPath, string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy, DirectoryConnectorOperationContext context);
    void LyncDisable(AdsPath objectPath, string poolFqdn, DirectoryConnectorOperationContext context);
}
