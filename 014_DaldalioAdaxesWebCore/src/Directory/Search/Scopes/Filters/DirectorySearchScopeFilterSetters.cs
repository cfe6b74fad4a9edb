/*
 * Pairs the optional setter for domain DNS objects with the array of other setters that a
 * handler's CreateFilterSetters returns.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public class DirectorySearchScopeFilterSetters
	{
		public DirectorySearchScopeFilterSetters(
			IDirectorySearchScopeFilterSetter filterSetterForDomainDns,
			IDirectorySearchScopeFilterSetter[] filterSetters)
		{
			if (filterSetters == null)
			{
				throw new ArgumentNullException("filterSetters");
			}

			// The domain DNS setter may be null, since the Exchange recipients handler supplies
			// none. The array itself is required.
			this.filterSetterForDomainDns = filterSetterForDomainDns;
			this.filterSetters = filterSetters;
		}

		public IDirectorySearchScopeFilterSetter FilterSetterForDomainDns
		{
			get
			{
				return this.filterSetterForDomainDns;
			}
		}

		public IDirectorySearchScopeFilterSetter[] FilterSetters
		{
			get
			{
				return this.filterSetters;
			}
		}

		#region Fields

		private IDirectorySearchScopeFilterSetter filterSetterForDomainDns;
		private IDirectorySearchScopeFilterSetter[] filterSetters;

		#endregion
	}
}
