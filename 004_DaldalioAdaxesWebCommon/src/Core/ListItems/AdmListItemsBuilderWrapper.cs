/*
 * Wraps a raw list-items builder so callers add directory objects, search results and custom items
 * through it, then read the finished list as a wrapper. Additions, completion and failure are
 * forwarded straight to the raw builder. The wrapped result is built lazily by the injected
 * factory from the raw builder's result and CreateDirectoryObjectParams, so those parameters must
 * be set before Result is first read.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
	public class AdmListItemsBuilderWrapper : IAdmListItemsBuilderWrapper
	{
		public AdmListItemsBuilderWrapper(IAdmListItemsBuilder rawBuilder, Func<IAdmListItems, CreateDirectoryObjectParameters, IAdmListItemsWrapper> listItemsFactory)
		{
			if (rawBuilder == null)
			{
				throw new ArgumentNullException("rawBuilder");
			}
			this.rawBuilder = rawBuilder;
			this.listItemsFactory = listItemsFactory;
		}

		public IAdmListItemsWrapper Result
		{
			get
			{
				// The wrapper is built once and cached. Later changes to
				// CreateDirectoryObjectParams, or further additions to the raw builder, do not
				// rebuild it.
				if (result == null)
				{
					if (createDirectoryObjectParams == null)
					{
						throw new InvalidOperationException();
					}
					result = listItemsFactory(rawBuilder.Result, createDirectoryObjectParams);
				}
				return result;
			}
		}

		public CreateDirectoryObjectParameters CreateDirectoryObjectParams
		{
			get
			{
				return createDirectoryObjectParams;
			}
			set
			{
				createDirectoryObjectParams = value;
			}
		}

		public int AddDirectoryObjectItem(IAdmSearchResult searchResult)
		{
			return rawBuilder.AddDirectoryObjectItem(searchResult);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "The argument is validated")]
		public int[] AddSearchResults(IDirectorySearcher directorySearcher)
		{
			if (directorySearcher == null)
			{
				throw new ArgumentNullException("directorySearcher");
			}

			// The raw builder receives the unwrapped searcher from GetRawSearcher, with null as
			// its second argument.
			Adaxes.Adsi.IAdmDirectorySearcher rawSearcher = directorySearcher.GetRawSearcher();
			return rawBuilder.AddSearchResults(rawSearcher, null);
		}

		public int AddCustomItem(int iconIndex, string displayName, string displayType, IAdmKeyValuePair[] columnValues)
		{
			return rawBuilder.AddCustomItem(iconIndex, displayName, displayType, columnValues);
		}

		public void SetCompleted()
		{
			rawBuilder.SetCompleted();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "The argument is validated.")]
		public void SetFailed(Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			try
			{
				rawBuilder.SetFailed(exception);
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
				// If the raw builder cannot serialize the given exception, the call is repeated
				// with a DirectoryComException. That exception carries only the original message
				// and the generic COM failure code E_FAIL. An error from this second call is not
				// caught here.
				const int E_FAIL = unchecked((int)0x80004005);
				var adaxesException = new Adaxes.Adsi.DirectoryComException(exception.Message, E_FAIL);
				rawBuilder.SetFailed(adaxesException);
			}
		}

		#region Fields

		private IAdmListItemsBuilder rawBuilder;
		private Func<IAdmListItems, CreateDirectoryObjectParameters, IAdmListItemsWrapper> listItemsFactory;
		private IAdmListItemsWrapper result;
		private CreateDirectoryObjectParameters createDirectoryObjectParams;

		#endregion
	}
}
