using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	/// <summary>
	/// Sets a fixed filter and replaces any filter already on the searcher, unlike the other
	/// setters, which AND onto it.
	/// </summary>
	public class DummyDirectorySearcherFilterSetter : IDirectorySearchScopeFilterSetter
	{
		public DummyDirectorySearcherFilterSetter(string ldapFilter)
		{
			this.ldapFilter = ldapFilter;
		}

		public void SetFilters(IDirectorySearcher searcher, string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
		{
			if (searcher == null)
			{
				throw new ArgumentNullException("searcher");
			}

			// If ldapFilter is null or empty, we need to use any filter, otherwise searcher will throw an exception
			searcher.SearchFilter = string.IsNullOrEmpty(this.ldapFilter) ? "(objectClass=*)" : this.ldapFilter;
		}

		#region Fields

		private string ldapFilter;

		#endregion
	}
}
