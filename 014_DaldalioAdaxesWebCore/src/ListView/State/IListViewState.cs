/*
 * List view state under a string ID that holds collapsed groups; a change passes the groups to
 * collapse and the groups to expand, and Flush is a separate call.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.State
{
	public interface IListViewState
	{
		string Id { get; }
		HashSet<ListViewGroup> GetCollapsedGroups();
		void ChangeCollapsedGroups (IEnumerable<ListViewGroup> collapsedGroupsArg, IEnumerable<ListViewGroup> expandedGroupsArg);
		void Flush();
	}
}
