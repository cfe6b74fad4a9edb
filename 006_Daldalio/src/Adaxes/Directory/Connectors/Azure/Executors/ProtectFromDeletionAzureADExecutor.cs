/*
 * Marks or unmarks an Azure AD object as protected from deletion by writing a boolean
 * adm-ProtectedFromDeletion property to the local backend store; no call goes to the cloud
 * directory. IsProtected reads the same property back from the store, and a missing value counts
 * as false.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    /// <summary>
    /// Azure implementation of ProtectFromDeletion operation
    /// </summary>
    internal class ProtectFromDeletionAzureADExecutor
    {
        public static void Execute(Adsi.AdsPath objectPath, bool protect, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            AzureADOperationData data = new AzureADOperationData(objectPath, connector, context);

            Store.AzureADObjectBackendStore backendStore = new Store.AzureADObjectBackendStore(data.Domain);

            // Unprotecting clears the property rather than writing false. IsProtected's default of
            // false makes a cleared property read the same as an explicit false.
            Adsi.PropertyModification propertyModification = protect ?
                new Adsi.PropertyModification("adm-ProtectedFromDeletion", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_BOOLEAN, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, true) :
                new Adsi.PropertyModification("adm-ProtectedFromDeletion", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_BOOLEAN, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, null);

            // The single modification is wrapped in an array because the shared helper saves a
            // batch of modifications in one call.
            PropertyModificationExecutorBase.SaveModificationsOnBackend(backendStore, data.ObjectPath, new Adsi.PropertyModification[] { propertyModification });
        }

        public static bool IsProtected(Adsi.AdsPath objectPath, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            AzureADOperationData data = new AzureADOperationData(objectPath, connector, context);

            Store.AzureADObjectBackendStore backendStore = new Store.AzureADObjectBackendStore(data.Domain);

            return backendStore.GetPropertyValue<bool>(data.ObjectPath, "adm-ProtectedFromDeletion", false);
        }
    }
}
