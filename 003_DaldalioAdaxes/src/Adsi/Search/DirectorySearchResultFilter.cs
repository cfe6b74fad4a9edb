/*
 * Base type for search-result predicates. RequiredAttributes names the attributes that IsMatch
 * reads, and IsMatch decides whether a single AdmSearchResult is kept.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Adsi.Search
{
	[SuppressMessage("Microsoft.Design", "CA1034")]
	[Serializable]
	public abstract class DirectorySearchResultFilter
	{
		public abstract string[] RequiredAttributes { get; }

		public abstract bool IsMatch(AdmSearchResult searchResult);
	}
}
