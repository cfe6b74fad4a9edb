using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems;

/// <summary>
/// Factory used to create list item entities and item type infos.
/// </summary>
public interface IListItemEntityFactory
{
    /// <summary>
    /// Adds column names required by this factory to the provided column names storage.
    /// </summary>
    void AddRequiredColumnNames(
        ISet<string> columnNames,
        ISet<ADM_LISTITEMTYPE_ENUM> itemTypes,
        GetListItemsOptions options);

    /// <summary>
    /// Adds column names whose values should be reset after use to the provided column names storage.
    /// </summary>
    void AddColumnNamesToReset(ISet<string> columnNames);

    /// <summary>
    /// Creates another item entity instance.
    /// </summary>
    /// <param name="admItem">The underlying IAdmListItem.</param>
    /// <param name="searchResult">The underlying IAdmSearchResult if results are provided by search. Otherwise null.</param>
    /// <param name="options">The item retrieval options provided by the consumer code.</param>
    /// <param name="entityType">Outputs the created entity type.</param>
    /// <returns>Created entity or null if entity wasn't created for entityType.</returns>
    object? CreateItemEntity(
        IAdmListItem admItem,
        IAdmSearchResult? searchResult,
        GetListItemsOptions options,
        out ListItemEntityType entityType);

    /// <summary>
    /// Creates another ListItemTypeInfo instance.
    /// </summary>
    /// <param name="admTypeInfo">The underlying IAdmListItemTypeInfo.</param>
    /// <returns>Created ListItemTypeInfo.</returns>
    ListItemTypeInfo? CreateTypeInfo(IAdmListItemTypeInfo admTypeInfo);
}

/// <summary>
/// Constructor for IListItemsBuilder.
/// </summary>
/// <param name="adaptee">The underlying IAdmListItemsBuilder.</param>
public delegate IListItemsBuilder ListItemsBuilderCreator(
    IAdmListItemsBuilder adaptee);

/// <summary>
/// Constructor for IListItems.
/// </summary>
/// <param name="admListItems">The underlying IAdmListItems.</param>
/// <param name="customEntityFactory">Optional factory used to create custom item entity instances.</param>
public delegate IListItems ListItemsCreator(
    IAdmListItems admListItems,
    IListItemCustomEntityFactory? customEntityFactory);

/// <summary>
/// Constructor for IListItems that is private to this assembly. 
/// </summary>
/// <param name="adaptee">The underlying AdmListItemsSyncHolder.</param>
/// <param name="entityFactory">The factory used to create all types of entities.</param>
public delegate IListItems ListItemsInternalCreator(
    AdmListItemsSyncHolder adaptee,
    IListItemEntityFactory entityFactory);

/// <summary>
/// Constructor for IListItems that is used by AdmListItemsSyncHolder when inner
/// IAdmListItems is requested by using the IAdmListItemsHolder interface.
/// </summary>
/// <param name="adaptee">The underlying AdmListItemsSyncHolder.</param>
/// <param name="customEntityFactory">Optional factory used to create custom item entity instances.</param>
public delegate IListItems ListItemsViaHolderCreator(
    AdmListItemsSyncHolder adaptee,
    IListItemCustomEntityFactory? customEntityFactory);
