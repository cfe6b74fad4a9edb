/*
 * Gives a read-only view of a managed domain. It covers names, forest, type, default naming
 * context, the security identifier as a VARIANT and the GUID as a string. It also covers domain
 * and forest functional levels, status, Exchange support and organization types, UPN suffixes and
 * synced domain names.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("BE29B81E-CBC3-406a-9DD2-D013B5F33565")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmManagedDomainInfo
	{
		#region Public Properties

		string Name { get; }

		string DisplayName { get; }

		string NetbiosName { get; }

		string Forest { get; }

		DirectoryType DomainType { get; }

		string DefaultNamingContext { get; }

		/// <summary>
		/// The identifier arrives as a VARIANT object, so callers must check its runtime type
		/// before using it.
		/// </summary>
		object SecurityIdentifier { [return: MarshalAs(UnmanagedType.Struct)] get; }

		string Guid { get; }

		ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode { get; }

		ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestMode { get; }

		ADM_MANAGEDDOMAINSTATUS_ENUM Status { get; }		
	
		bool IsExchangeSupported { get; }

		ADM_EXCHANGE_ORGTYPE_ENUM AvailableExchangeOrganizationTypes { get; }

		string[] UpnSuffixes {get;}
		
		string DefaultUpnSuffix {get;}

		string[] SyncedDomainNames { get; }

		#endregion	
	}
}
