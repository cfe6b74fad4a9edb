/*
 * Applies a Managed By list change to an on-premises object. It reads only the object's
 * objectClass and objectGuid and hands that search result, with the modification, to the base
 * class's SetManagedByListAsManagedByListGuids.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;


namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class OnPremiseManagedByOperations : DirectoryConnectorManagedByOperations<OnPremiseDirectoryConnector>
    {
        public OnPremiseManagedByOperations(OnPremiseDirectoryConnector connector)
            : base(connector)
        {
        }


        public override void SetManagedByList(AdsPath objectPath, PropertyModification modification, DirectoryConnectorOperationContext context)
        {
            var searchResult = Connector.GetObject(objectPath, new[] { AttributeNames.ObjectClass, AttributeNames.ObjectGuid }, false, context);
            SetManagedByListAsManagedByListGuids(searchResult, modification);
        }
    }
}
