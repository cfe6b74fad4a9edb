using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Contains extension methods of <see cref="IAdmObject" />
	/// for management of AD object on-premise to Azure AD object synchronization. 
	/// </summary>
	internal static class AdmObjectSyncPartnerExtensions
	{
		/// <summary>
		/// Returns the counterpart on the other side of synchronization, or null when the object is
		/// neither an Active Directory nor an Azure AD object, or has no partner.
		/// </summary>
		public static IAdmObject GetSyncPartner(
			this IAdmObject admObject,
			bool returnHiddenAzureADObject = false
		)
		{
			if (admObject.DirectoryType == DirectoryType.AzureAD)
			{
				// Get on-premise sync source directory object
				return admObject.GetOnPremiseSyncSource(false);
			}

			if (admObject.DirectoryType == DirectoryType.OnPremise)
			{
				// Get Azure AD synchronized object
				return admObject.GetAzureADSyncedObject(returnHiddenAzureADObject);
			}

			return null;
		}

		/// <summary>
		/// Gets an Azure AD sync source Active Directory object.
		/// </summary>
		public static IAdmObject GetOnPremiseSyncSource(
			this IAdmObject admObject,
			bool throwIfOnPremiseDomainNotManaged = false
		)
		{
			var connectorContext = CreateConnectorContext(admObject);

			// Only objectGuid and objectClass are loaded, since that is what binding the result
			// needs.
			AdmSearchResult onPremiseObject = DirectoryConnectorProvider.Instance.AzureADConnector
				.GetOnPremiseSyncSource(
					admObject.ObjectInfo.Path,
					new string[] { "objectGuid", "objectClass" },
					throwIfOnPremiseDomainNotManaged,
					connectorContext
				);

			if (onPremiseObject == null)
			{
				return null;
			}

			// The result keeps the caller's client context and pipelining mode.
			return AdmObjectBinder.BindToObject(
				onPremiseObject,
				admObject.ObjectInfo.ClientContext,
				admObject.Pipelined
			);
		}

		/// <summary>
		/// Gets the matching Azure AD synchronized object for an Active Directory object.
		/// </summary>
		public static IAdmObject GetAzureADSyncedObject(
			this IAdmObject admObject,
			bool returnHiddenObject = false
		)
		{
			var connectorContext = CreateConnectorContext(admObject);

			AdmSearchResult syncedObject = DirectoryConnectorProvider.Instance.OnPremiseConnector
				.GetAzureADSyncedObject(
					new AdsPath(admObject.ObjectInfo.Path.Server, admObject.ObjectInfo.ObjectGuid),
					new string[] { "objectGuid", "objectClass" },
					returnHiddenObject,
					connectorContext
				);

			if (syncedObject == null)
			{
				return null;
			}

			return AdmObjectBinder.BindToObject(
				syncedObject,
				admObject.ObjectInfo.ClientContext,
				admObject.Pipelined
			);
		}

		/// <summary>
		/// Returns the managed domain of the object's synchronized Azure AD object.
		/// Works only for Active Directory objects having a matching Azure AD object.
		/// </summary>
		public static AzureADManagedDomain GetAzureADSyncedObjectDomain(
			this IAdmObject admObject
		)
		{
			var connectorContext = CreateConnectorContext(admObject);

			// Passes true so hidden Azure AD objects count too; only the object's path is needed
			// to find its managed domain.
			AdmSearchResult syncedObject = DirectoryConnectorProvider.Instance.OnPremiseConnector
				.GetAzureADSyncedObject(
					new AdsPath(admObject.ObjectInfo.Path.Server, admObject.ObjectInfo.ObjectGuid),
					null,
					true,
					connectorContext
				);

			if (syncedObject == null)
			{
				return null;
			}

			var managedDomain = (AzureADManagedDomain)ManagedDomainServices
				.GetManagedDomainFor(syncedObject.AdsPath, false);

			return managedDomain;
		}

		private static DirectoryConnectorOperationContext CreateConnectorContext(IAdmObject obj)
		{
			// The DN recover lets the connector re-resolve the object's DN if it has changed.
			return new DirectoryConnectorOperationContext
			{
				ClientContext = obj.ObjectInfo.ClientContext,
				DNRecover = new AdmObjectDNRecover(obj)
			};
		}
	}
}
