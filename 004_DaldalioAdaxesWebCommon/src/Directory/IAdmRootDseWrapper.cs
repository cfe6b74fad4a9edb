/*
 * Combines the directory object, password change and password operations, and adds a search across
 * all domains, an aggregator with optional duplicate tracking, aggregate allowed operations by
 * object type, and list-item builders, optionally over an existing list.
 */
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmRootDseWrapper : IAdmTopWrapper, IAdmChangePasswordOpsWrapper, IAdmPasswordOpsWrapper
    {
        IDirectorySearcherAggregator CreateAggregator(bool trackDuplicates);
        IDirectorySearcher FindInAllDomains();

        AggregateAllowedOperations GetAggregateAllowedOperations(string[] allowedObjectTypes);

        IAdmListItemsBuilderWrapper CreateListItemsBuilder();
        IAdmListItemsBuilderWrapper CreateListItemsBuilder(IAdmListItemsWrapper listItems);
    }
}
