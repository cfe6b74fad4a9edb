/*
 * Forms the base for Lync-related connector helpers. It keeps the connector passed to its
 * constructor for subclasses and declares enabling an object with pool, SIP address, telephony
 * mode, line URIs and policies, and disabling it for a pool.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors
{
    internal abstract class DirectoryConnectorLyncOperations<TConnector> : IDirectoryConnectorLyncOperations
        where TConnector : IDirectoryConnector
    {
        private readonly TConnector connector;

        protected DirectoryConnectorLyncOperations(TConnector connector)
        {
            this.connector = connector;
        }

        protected TConnector Connector
        {
            get
            {
                return connector;
            }
        }

        /// <summary>
        /// The voice and dial plan policies are passed separately from the general policies array.
        /// </summary>
        public abstract void LyncEnable(AdsPath objectPath, string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy, DirectoryConnectorOperationContext context);

        public abstract void LyncDisable(AdsPath objectPath, string poolFqdn, DirectoryConnectorOperationContext context);
    }
}
