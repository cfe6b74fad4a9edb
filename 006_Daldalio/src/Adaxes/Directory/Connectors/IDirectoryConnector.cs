/*
 * Contract for one kind of directory backend, named by DirectoryType. It groups queries and group,
 * user, managed-by, Exchange and domain operations as sub-interfaces, and handles object reads,
 * creation, changes, deletion, moves, restores, value comparison, deletion protection, search
 * sources and group membership lookups. Object calls take an AdsPath and a
 * DirectoryConnectorOperationContext, while schema is fetched per forest name and server info per
 * server name.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnector
{
    DirectoryType DirectoryType { get; }
    IDirectoryConnectorQueries Queries { get; }
    IDirectoryConnectorGroupOperations GroupOperations { get; }
    IDirectoryConnectorUserOperations UserOperations { get; }
    IDirectoryConnectorManagedByOperations ManagedByOperations { get; }
    IDirectoryConnectorExchangeOperations ExchangeOperations { get; }
    IDirectoryConnectorDomainManager DomainManager { get; }

    IDirectorySchema GetDirectorySchema(string forestName);
    IDirectoryServerInfo GetServerInfo(string server);
    string GetGetPreferredDomainController(string server, bool doNotIncludePort);
    /// <summary>
    /// requiredAttributes is nullable, unlike the path and context arguments.
    /// </summary>
    AdmSearchResult GetObject(AdsPath objectPath, string[]? requiredAttributes, bool suppressNotFoundException, DirectoryConnectorOperationContext context);
    /// <summary>
    /// Properties and modifications come in as IReadOnlyCollection, so the connector receives a
    /// read-only view of them.
    /// </summary>
    CreateDirectoryObjectResult CreateObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> properties, DirectoryConnectorOperationContext context);
    void ModifyObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> modifications, DirectoryConnectorOperationContext context);
    void DeleteObject(AdsPath objectPath, bool deleteAsSubtree, DirectoryConnectorOperationContext context);
    bool ComparePropertyValue(AdsPath objectPath, string propertyName, object value, DirectoryConnectorOperationContext context);
    /// <summary>
    /// The result is an AdsPath, so callers should take the object's path after the move from the
    /// return value, not reuse objectPath; newRdn is nullable.
    /// </summary>
    AdsPath MoveObject(AdsPath objectPath, AdsPath newContainerPath, string? newRdn, DirectoryConnectorOperationContext context);
    /// <summary>
    /// As with MoveObject, the path of the restored object comes back as the return value, and
    /// newRdn is nullable.
    /// </summary>
    AdsPath RestoreDeletedObject(AdsPath objectPath, AdsPath restoreContainerPath, string? newRdn, DirectoryConnectorOperationContext context);
    /// <summary>
    /// The returned source is then set through its settable properties and read with FetchNext or
    /// FetchNextAsync.
    /// </summary>
    ISearchResultSource CreateSearchResultSource(AdsPath baseObjectPath, DirectoryConnectorOperationContext context);
    bool GetProtectedFromDeletion(AdsPath objectPath, DirectoryConnectorOperationContext context);
    void SetProtectedFromDeletion(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context);
    /// <summary>
    /// Returns GUIDs of parent groups; directOnly chooses between direct parents and the fuller
    /// list.
    /// </summary>
    Guid[] GetParentGroupGuids(AdsPath objectPath, bool directOnly, DirectoryConnectorOperationContext context);
    Sid[] GetTokenGroups(AdsPath objectPath, DirectoryConnectorOperationContext context);
    Sid[] GetTokenGroupsGlobalAndUniversal(AdsPath objectPath, DirectoryConnectorOperationContext context);
}
