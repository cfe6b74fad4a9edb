using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Represents Unified Office 365/AzureAD management configuration settings.
	/// </summary>
	internal interface IO365ConfigurationSettings
	{
		/// <summary>
		/// Gets relative ADSI path of the container
		/// holding unified management data.
		/// </summary>
		AdsPath TopContainerPath { get; }

		/// <summary>
		/// Gets a value indicating whether we need to check that the tenant credential has DirSync role.
		/// </summary>
		bool CheckTenantCredentialRights { get; }

		/// <summary>
		/// Period of time between checks for the need to set the ExternalDirectoryObjectId property (this property need to reflect Active Directory objectGUID).
		/// </summary>
		TimeSpan StampExchangePropertiesPeriod { get; }

		/// <summary>
		/// Updating tenant domains and user licenses cache.
		/// </summary>
		TimeSpan UpdateTenantDataPeriod { get; }

		/// <summary>
		/// Gets Exchange servers list that must be ignored while the Exchange properties checks.
		/// (Use to avoid repeatly property update on mailbox move within the same Exchange organization).
		/// </summary>
		IList<string> IgnoreExchangeServices { get; }

		/// <summary>
		/// Indicates whether to suppress warnings of violation of properties that are synchronized (replicated) from Active Directory.
		/// </summary>
		bool SuppressDirSyncedPropsUpdateWarnings { get; }

		/// <summary>
		/// Gets the AzureAD registered application id that grants application authorization to acquire access tokens for Graph API operations among other things.
		/// Currently it's used on modal pages for Graph-dependent logic (e.g. pages for setting federation).
		/// </summary>
		string GraphApiAppId { get; }

        /// <summary>
        /// Gets the O365 module tracing settings.
        /// </summary>
        TraceConfigurationSettings TraceSettings { get; }
	}
}
