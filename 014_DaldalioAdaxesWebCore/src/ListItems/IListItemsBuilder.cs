/*
 * Fills an IListItems result from directory search output or from custom items, and each add call
 * returns the new item IDs or ID; generation ends with SetCompleted, or with SetFailed and an
 * exception, and CustomEntityFactory can be set.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Web.Core.Directory.Search;


namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItemsBuilder
	{
		IListItems Result { get; }
		IListItemCustomEntityFactory CustomEntityFactory { get; set; }
		int[] AddSearchResults(IDirectorySearcher directorySearcher);
		int AddCustomItem (int iconIndex, string displayName, string displayType, IAdmKeyValuePair[] columnValues);
		void SetCompleted();
		void SetFailed(Exception exception);
	}
}
