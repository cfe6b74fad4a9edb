/*
 * Declares list-view state kept under an Id and holding collapsed groups, with a provider keyed by
 * state key, a cache, and a persister that loads and saves untyped state data. GetCollapsedGroups
 * returns a HashSet, so membership follows ListViewGroup equality.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.State
{
    public interface IListViewState
    {
        string Id { get; }

        HashSet<ListViewGroup> GetCollapsedGroups();
        void ChangeCollapsedGroups(
            IEnumerable<ListViewGroup> collapsedGroupsArg, IEnumerable<ListViewGroup> expandedGroupsArg);

        void Flush();
    }

    public interface IListViewStateProvider
    {
        IListViewState GetState(string stateKey);
    }

    public interface IListViewStateCache
    {
        IListViewState GetState(string stateId);
        IListViewState SetState(IListViewState state);
    }

    public interface IListViewStatePersiter
    {
        object LoadState(string stateId);
        void SaveState(string stateId, object stateData);
    }
}
