using System;

using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	/// <summary>
	/// Represents asp.net request scope dependencies of list view data provider.
	/// </summary>
	[ServiceRegistration]
	public class ListViewDataProviderContext
	{
		/// <summary>
		/// Per-request services; builders use ManagedDomainsUtils to find an item's Exchange
		/// organization types.
		/// </summary>
		public required IManagedDomainsUtils ManagedDomainsUtils { get; init; }
		public required Func<IListItemValues> ItemValuesCreator { get; init; }
	}
}
