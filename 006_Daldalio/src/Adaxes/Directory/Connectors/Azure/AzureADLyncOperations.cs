/*
 * Gives the cloud directory connector the telephony operations its base type expects, and rejects
 * every call before any argument is read. Callers get the same error whatever object path, pool or
 * policies they pass.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	/// <summary>
	/// Telephony enablement is not offered for cloud directory objects; both operations throw
	/// NotSupportedException.
	/// </summary>
	internal class AzureADLyncOperations : DirectoryConnectorLyncOperations<AzureADDirectoryConnector>
	{
		/// <summary>
		/// Only hands the connector to the base type; this class keeps no state of its own.
		/// </summary>
		public AzureADLyncOperations(AzureADDirectoryConnector connector) : base(connector)
		{
		}

		public override void LyncEnable(AdsPath objectPath, string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy, DirectoryConnectorOperationContext context)
		{
			throw new NotSupportedException(Resources.DirectoryStrings.OperationNotSupportedAzureAD);
		}

		public override void LyncDisable(AdsPath objectPath, string poolFqdn, DirectoryConnectorOperationContext context)
		{
			throw new NotSupportedException(Resources.DirectoryStrings.OperationNotSupportedAzureAD);
		}
	}
}
