/*
 * Replaces the managed-by list of an Azure AD object. Groups take the change straight through
 * ModifyAzureADObjectExecutor. For other objects the list is stored as managed-by GUIDs and the
 * object is then saved in its domain's backend store, stamped with the current UTC time.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Executors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class AzureADManagedByOperations: DirectoryConnectorManagedByOperations<AzureADDirectoryConnector>
	{
		public AzureADManagedByOperations(AzureADDirectoryConnector connector) : base(connector)
		{
		}

		public override void SetManagedByList(AdsPath objectPath, PropertyModification modification, DirectoryConnectorOperationContext context)
		{
			// objectClass is loaded so ObjectType can tell groups from other objects.
			AdmSearchResult objectData = this.Connector.GetObject(objectPath, new string[] { "objectClass", "objectGuid" }, false, context);

			if (StringComparer.OrdinalIgnoreCase.Equals(objectData.ObjectType, "group"))
			{
				ModifyAzureADObjectExecutor executor = new ModifyAzureADObjectExecutor();
				executor.Execute(objectPath, new PropertyModification[] { modification }, this.Connector, context);
				return;
			}

			this.SetManagedByListAsManagedByListGuids(objectData, modification);

			// The cast assumes the object's managed domain is an Azure AD domain; any other kind
			// throws here.
			AzureADManagedDomain azureADManagedDomain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objectPath, false);
			AzureADObjectBackendStore backendStore = new AzureADObjectBackendStore(azureADManagedDomain);
			backendStore.SaveWhenChanged(objectPath, DateTime.UtcNow);
		}
	}
}
