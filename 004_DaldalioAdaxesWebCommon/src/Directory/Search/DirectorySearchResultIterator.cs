/*
 * Wraps a directory search result iterator and turns each raw search result into a DirectoryObject
 * through the factory, using the same creation parameters for every result. GetAll fetches
 * everything synchronously, while the async methods fetch either everything or the next page.
 * Dispose releases the wrapped iterator.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public sealed class DirectorySearchResultIterator : IDirectorySearchResultIterator
	{
		private readonly IAdmSearchResultIterator2 iterator;

		private readonly CreateDirectoryObjectParameters createObjectParams;

		private readonly IDirectoryObjectFactory directoryObjectFactory;

		private readonly ILogger logger;

		private readonly IAdsiConvert adsiConvert;

		public DirectorySearchResultIterator(IAdmSearchResultIterator2 iterator,
		                                     CreateDirectoryObjectParameters createObjectParams, IDirectoryObjectFactory directoryObjectFactory,
		                                     ILogger logger, IAdsiConvert adsiConvert)
		{
			if (iterator == null)
			{
				throw new ArgumentNullException("iterator");
			}

			if (createObjectParams == null)
			{
				throw new ArgumentNullException("createObjectParams");
			}

			if (directoryObjectFactory == null)
			{
				throw new ArgumentNullException("directoryObjectFactory");
			}

			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}

			this.iterator = iterator;
			this.createObjectParams = createObjectParams;
			this.directoryObjectFactory = directoryObjectFactory;
			this.logger = logger;
			this.adsiConvert = adsiConvert;
		}

		public DirectoryObject[] GetAll()
		{
			logger.Trace("Enter {0}", "DirectorySearchResultIterator.GetAll");
			try
			{
				// Any failure, from fetching or converting, is traced and rethrown as the
				// exception NormalizeException returns, not the original one.
				AdmSearchResult[] searchResults = iterator.FetchAll();
				var objects = ConvertToDirectoryObject(searchResults);
				logger.Trace("Exit {0}", "DirectorySearchResultIterator.GetAll");
				return objects;
			}
			catch (Exception ex)
			{
				logger.Trace("Exit {0}. Exception {1}", "DirectorySearchResultIterator.GetAll", ex);
				throw adsiConvert.NormalizeException(ex);
			}
		}

		public async Task<DirectoryObject[]> GetAllAsync()
		{
			// Unlike GetAll, the async methods do not trace and do not normalize exceptions, so
			// callers see them as thrown.
			var searchResults = await iterator.FetchAllAsync();
			var objects = ConvertToDirectoryObject(searchResults);
			return objects;
		}

		public async Task<DirectoryObject[]> GetNextPageAsync()
		{
			// Only the page just returned is converted; earlier pages are not kept here.
			var searchResults = await iterator.GetNextPageAsync();
			var objects = ConvertToDirectoryObject(searchResults);
			return objects;
		}

		public void Dispose()
		{
			iterator.Dispose();
		}

		private DirectoryObject[] ConvertToDirectoryObject(AdmSearchResult[] searchResults)
		{
			// Output keeps the input order and length: three results give a three-element array,
			// and an empty result gives an empty array.
			DirectoryObject[] objects = new DirectoryObject[searchResults.Length];
			for (int i = 0; i < searchResults.Length; i++)
			{
				objects[i] = directoryObjectFactory.CreateObject(searchResults[i], createObjectParams);
			}
			return objects;
		}
	}
}
