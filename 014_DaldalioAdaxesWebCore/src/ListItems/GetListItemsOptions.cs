/*
 * Flags for list item fetches; None is 0 and FetchPhoto is 1.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
	[Flags]
	public enum GetListItemsOptions
	{
		None       = 0,
		FetchPhoto = 1
	}
}
