/*
 * Extends the managed domain interface for a cloud tenant. It exposes read-only tenant identity,
 * national cloud and last sync times, plus writable sync owner, interval and synced-object
 * options. Its methods validate or register a service account by tenant, application id, secret
 * and cloud, and get or set default locations by name.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("DC9DDBCF-F3B4-4B51-9F74-CA5C891E912A")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmAzureManagedDomain : IAdmManagedDomain
	{
		#region Public Properties

		Guid TenantId { get; }

		string TenantName { get; }

		AzureNationalCloud NationalCloud { get; }

		string SyncOwnerServiceDnsHostName { get; set; }

		bool SyncOwnerServicePermanent { get; set; }

		int SyncDataIntervalSec { get; set; }

		IAdmDomainSyncedObjectManagementOptions SyncedObjectManagementOptions { get; set; }

		IADsLargeInteger LastSyncTime { get; }

		IADsLargeInteger LastSyncUpdateTime { get; }

		#endregion

		#region Public Methods

		/// <summary>
		/// These add tenant-based overloads alongside the two-argument ValidateServiceAccount and
		/// Register inherited from IAdmManagedDomain.
		/// </summary>
		void ValidateServiceAccount(
			string tenantIdArg,
			string applicationIdArg,
			string secretArg,
			AzureNationalCloud nationCloudArg);
		
		void Register(
			string tenantIdArg,
			string applicationIdArg,
			string secretArg,
			AzureNationalCloud nationCloudArg);
		
		string GetDefaultLocation(string nameArg);
		
		void SetDefaultLocation(
			string nameArg, 
			string valueArg);
		
		#endregion		
	}
}
