/*
 * Declares a builder that fills the IAdmListItemsWrapper exposed as Result. Each Add method
 * returns the int ID, or IDs, of the items it adds. The build is closed by SetCompleted or, with
 * the exception that stopped it, by SetFailed.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
    public interface IAdmListItemsBuilderWrapper
    {
        IAdmListItemsWrapper Result { get; }

        CreateDirectoryObjectParameters CreateDirectoryObjectParams { get; set; }

        int AddDirectoryObjectItem(IAdmSearchResult searchResult);

        int[] AddSearchResults(IDirectorySearcher directorySearcher);

        int AddCustomItem(int iconIndex, string displayName, string displayType, IAdmKeyValuePair[] columnValues);

        void SetCompleted();
        void SetFailed(Exception exception);
    }
}
