using System;


namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    [Flags]
    public enum CreateSearcherOptions
    {
        None = 0,
        /// <summary>
        ///   When creating a searcher normally 'Sort by' setting is used to provide sorting
        ///   for desired objects (those retrieved by an adsi searcher), while search results
        ///   are still sorted by the 'Linked To Facade Object Sort Property'. When the SkipSortingDesiredObjects option
        ///   is specified the desired objects will not be sorted by the setting. Useful when using sorting by paging.
        /// </summary>
        SkipSortingDesiredObjects = 1 << 0,

        /// <summary>
        ///   Do not add additional restrictions. Useful when creating a searcher for data requests.
        /// </summary>
        SkipAppRestrictions = 1 << 1,
    }
}
