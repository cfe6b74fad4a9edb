/*
 * Wraps an interop search result iterator and turns its raw AdmSearchResult arrays into
 * DirectoryObjectDto arrays, either all at once or one page at a time. Every result is built by
 * the DTO factory with the fixed creation parameters and then passed through each result modifier
 * in order. Calls into the adaptee are traced on entry and exit, and exceptions they raise are
 * normalized by the context's AdsiConvert before being rethrown. Dispose releases the wrapped
 * iterator.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
    // Created through DI

    public sealed class DirectorySearchResultIterator :
        BaseAdsiAdapter<IAdmSearchResultIterator>,
        IDirectorySearchResultIterator
    {
        private readonly CreateDirectoryObjectDtoParameters createObjectParams;
        private readonly IEnumerable<IDirectorySearchResultModifier> resultModifiers;
        private readonly IDirectoryObjectDtoFactory directoryObjectFactory;

        public DirectorySearchResultIterator(
            IAdmSearchResultIterator adaptee,
            AdsiAdapterContext context,
            CreateDirectoryObjectDtoParameters createObjectParams,
            IEnumerable<IDirectorySearchResultModifier>? resultModifiers,
            IDirectoryObjectDtoFactory directoryObjectFactory)
            : base(adaptee, context)
        {
            this.createObjectParams = createObjectParams ?? throw new ArgumentNullException(nameof(createObjectParams));
            // A null modifier collection becomes an empty one, so the conversion loop needs no
            // null check.
            this.resultModifiers = resultModifiers ?? [];
            this.directoryObjectFactory = directoryObjectFactory ?? throw new ArgumentNullException(nameof(directoryObjectFactory));
        }

        /// <summary>
        /// Fetching and conversion share one try block, so factory or modifier failures are also
        /// traced and normalized here, unlike in the paging methods.
        /// </summary>
        public DirectoryObjectDto[] GetAll()
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAll));
            try
            {
                AdmSearchResult[] searchResults = Adaptee.FetchAll();
                DirectoryObjectDto[] objects = ConvertToDirectoryObject(searchResults);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAll));
                return objects;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAll), ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        public async Task<DirectoryObjectDto[]> GetAllAsync()
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAllAsync));
            try
            {
                AdmSearchResult[] searchResults = await Adaptee.FetchAllAsync();
                DirectoryObjectDto[] objects = ConvertToDirectoryObject(searchResults);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAllAsync));
                return objects;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetAllAsync), ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Only the page fetch sits in the try block; the size-limit exception and conversion
        /// errors from ProcessNextPageResult reach the caller unnormalized and without the
        /// exception trace. A null result means the search has finished.
        /// </summary>
        public async Task<DirectoryObjectDto[]?> GetNextPageAsync()
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPageAsync));
            AdmSearchResult[] searchResults;
            try
            {
                searchResults = await Adaptee.GetNextPageAsync();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPageAsync));
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPageAsync), ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }

            return ProcessNextPageResult(searchResults);
        }

        /// <summary>
        /// Synchronous twin of GetNextPageAsync, with the same try scope and the same null-at-end
        /// contract.
        /// </summary>
        public DirectoryObjectDto[]? GetNextPage()
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPage));
            AdmSearchResult[] searchResults;
            try
            {
                searchResults = Adaptee.GetNextPage();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPage));
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectorySearchResultIterator) + "." + nameof(GetNextPage), ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }

            return ProcessNextPageResult(searchResults);
        }

        public void Dispose()
        {
            Adaptee.Dispose();
        }

        /// <summary>
        /// An empty page is checked before conversion. If the size limit was exceeded it throws
        /// SizeLimitExceededException; if the search completed it returns null; otherwise it
        /// becomes an empty array, so the caller keeps paging. Example: Length 0 with
        /// IsSizeLimitExceeded false and IsSearchCompleted false gives an empty array. Non-empty
        /// pages are converted without checking either flag.
        /// </summary>
        private DirectoryObjectDto[]? ProcessNextPageResult(AdmSearchResult[] searchResults)
        {
            if (searchResults.Length == 0)
            {
                if (Adaptee.IsSizeLimitExceeded)
                {
                    throw new SizeLimitExceededException();
                }

                if (Adaptee.IsSearchCompleted)
                {
                    return null;
                }
            }

            return ConvertToDirectoryObject(searchResults);
        }

        /// <summary>
        /// Keeps the input length and order; each modifier receives the previous modifier's output,
        /// so the order of modifiers shapes the final object.
        /// </summary>
        private DirectoryObjectDto[] ConvertToDirectoryObject(AdmSearchResult[] searchResults)
        {
            var converted = new DirectoryObjectDto[searchResults.Length];
            for (int i = 0; i < searchResults.Length; i++)
            {
                converted[i] = this.directoryObjectFactory.CreateObject(searchResults[i], this.createObjectParams);
                foreach (IDirectorySearchResultModifier modifier in this.resultModifiers)
                {
                    converted[i] = modifier.Modify(converted[i]);
                }
            }

            return converted;
        }
    }
}
