/*
 * Carries out Lync enable and disable requests for on-premises directory objects by building a
 * LyncEnableDisableOperation with an OnPremiseObjectOperationCredentialProvider and executing it
 * at once. Enabling passes the pool, SIP address, telephony mode, line URIs and policies, while
 * disabling passes only the pool FQDN to the shorter constructor.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class OnPremiseLyncOperations : DirectoryConnectorLyncOperations<OnPremiseDirectoryConnector>
    {
        public OnPremiseLyncOperations(OnPremiseDirectoryConnector connector)
            : base(connector)
        {
        }


        /// <summary>
        /// Each call creates its own credential provider, which looks up the network credential for
        /// the managed domain the object belongs to.
        /// </summary>
        public override void LyncEnable(AdsPath objectPath, string poolFqdnArg, string sipAddressArg,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg,
            IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy,
            DirectoryConnectorOperationContext context)
        {
            IOnPremiseObjectOperationCredentialProvider credentialProvider =
                new OnPremiseObjectOperationCredentialProvider();

            var operation = new LyncEnableDisableOperation(
                objectPath, context, credentialProvider,
                poolFqdnArg, sipAddressArg, telephonyOptionsArg,
                lineUriArg, lineServerUriArg, policiesArg,
                voicePolicy, dialPlanPolicy);

            operation.Execute();
        }


        /// <summary>
        /// Disabling uses the four-argument constructor, so the operation receives no SIP,
        /// telephony or policy values.
        /// </summary>
        public override void LyncDisable(AdsPath objectPath, string poolFqdn, DirectoryConnectorOperationContext context)
        {
            IOnPremiseObjectOperationCredentialProvider credentialProvider =
                new OnPremiseObjectOperationCredentialProvider();

            LyncEnableDisableOperation operation = new LyncEnableDisableOperation(
                objectPath, context, credentialProvider, poolFqdn);

            operation.Execute();
        }
    }
}
