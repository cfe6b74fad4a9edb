using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using System;
using System.Linq;

namespace Daldalio.Adaxes.Directory.Connectors
{
	/// <summary>
	/// Defines base functionality for managed by operations.
	/// </summary>
	/// <typeparam name="TDirectoryConnector">Type of the directory connector.</typeparam>
	internal abstract class DirectoryConnectorManagedByOperations<TDirectoryConnector> : IDirectoryConnectorManagedByOperations where TDirectoryConnector : IDirectoryConnector
    {
        private readonly TDirectoryConnector connector;

        public abstract void SetManagedByList(AdsPath objectPath, PropertyModification modification, DirectoryConnectorOperationContext context);

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryConnectorManagedByOperations{TDirectoryConnector}"/> class.
        /// </summary>
        /// <param name="connector">Connector, that provide access to directory.</param>
        protected DirectoryConnectorManagedByOperations(TDirectoryConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Provides access to connector.
        /// </summary>
        protected TDirectoryConnector Connector
        {
            get { return connector; }
        }

        /// <summary>
        /// Sets ManagedByListGuids instead of ManagedByList. ManagedByList can not be saved due lack of flag ADS_PROPERTY_APPEND_AS_UPDATE.
        /// </summary>
        /// <param name="searchResult">Search result that describe managed by user</param>
        /// <param name="modification">Modification that should be applied</param>
        protected void SetManagedByListAsManagedByListGuids(AdmSearchResult searchResult, PropertyModification modification)
        {
            var objectType = searchResult.ObjectType;
            var serverInfo = ServerInfoFactory.GetServerInfo(searchResult.AdsPath.Server);
            // Objects whose schema query lacks adm-ManagedByList are rejected with a Win32 error
            // before any binding takes place.
            if (!ServiceDirectorySchemaProvider.Schema.GetQueries(serverInfo.ForestName)
                                                      .IsInAttributes(objectType, "adm-ManagedByList", QueryAttributeOptions.GetEverything))
            {
                var hresult = ComHresult.FromWin32(8239);
                var comExceptionBuilder = new ComExceptionBuilder(hresult, null);
                throw comExceptionBuilder.CreateException();
            }

            var guid = searchResult.GetObjectGuid();
            if (!guid.HasValue)
            {
                // The list is stored on the extending object found by GUID, so an object without a
                // GUID cannot be handled.
                throw new System.Management.Automation.PropertyNotFoundException();
            }

            var admObject = ExtendingObjectFetcher.Instance.BindToExtendingObject(guid.Value,
                                                                                  objectType,
                                                                                  null,
                                                                                  () => new CreateExtendingObjectParams
                                                                                  {
                                                                                      DirectoryType = this.Connector.DirectoryType
                                                                                  });

            //we should not allow to add ManagedByList to object whose schema doesn't allow it
            AdsiHelper.EnsureObjectClassAttached(admObject, "adm-ManageableObject");

            PropertyModification modToBeApplied;
            // A clear carries no values, so an empty array is sent explicitly instead of the
            // original values.
            if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                //ADS_PROPERTY_CLEAR for adm-ManagedByList doesn't become adm-ManagedByListGuids
                modToBeApplied = new PropertyModification("adm-ManagedByListGuids", modification.PropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, Array.Empty<object>());
            }
            else
            {
                // Values are passed through unchanged, so they must already be in the form the
                // GUID attribute expects.
                modToBeApplied = new PropertyModification("adm-ManagedByListGuids", modification.PropertyType, modification.ControlCode, modification.Values.ToArray());
            }

            BackendDNPropertyHelper.SavePropertyValue(admObject, modToBeApplied);
        }
    }
}
