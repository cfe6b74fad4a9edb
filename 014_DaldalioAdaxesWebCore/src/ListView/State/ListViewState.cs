namespace Daldalio.Adaxes.Web.Core.ListView.State;

using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.Utils.DI;

/// <summary>
/// Realization of <see cref="IListViewState"/>.
/// </summary>
/// <seealso cref="IListViewState"/>
[ServiceRegistration(typeof(IListViewState))]
public sealed class ListViewState : IListViewState
{
    /// <summary>
    /// An empty or null id marks a state that is never loaded, while Flush still passes that id to
    /// the persister.
    /// </summary>
    private readonly string id;
    private readonly IListViewStatePersiter persister;
    private bool isDirty;
    private readonly HashSet<ListViewGroup> collapsedGroups;

    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewState"/> class.
    /// </summary>
    /// <param name="id">The state identifier.</param>
    /// <param name="persister">The persister.</param>
    public ListViewState(string id, IListViewStatePersiter persister)
    {
        if (persister == null)
        {
            throw new ArgumentNullException(nameof(persister));
        }

        this.id = id;
        this.persister = persister;

        this.collapsedGroups = new HashSet<ListViewGroup>();
        // Without an id there is nothing to look up, so the state starts with no collapsed groups.
        if (!string.IsNullOrEmpty(this.id))
        {
            // The persister returns a plain object, so the cast assumes the file was written by
            // this class as StateData.
            var data = (StateData)this.persister.LoadState(this.id);
            if (data != null && data.CollapsedGroups != null)
            {
                this.collapsedGroups.UnionWith(data.CollapsedGroups);
            }
        }
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public string Id
    {
        get { return this.id; }
    }

    /// <summary>
    /// Gets all the collapsed list view groups.
    /// </summary>
    public HashSet<ListViewGroup> GetCollapsedGroups()
    {
        // A copy is returned so callers can enumerate it while other threads change the set under
        // the lock.
        lock (this)
        {
            return new HashSet<ListViewGroup>(this.collapsedGroups);
        }
    }

    /// <summary>
    /// Changes the set of collapsed list view groups.
    /// </summary>
    /// <param name="collapsedGroupsArg">The collapsed groups to add.</param>
    /// <param name="expandedGroupsArg">The expanded groups to remove.</param>
    public void ChangeCollapsedGroups(
        IEnumerable<ListViewGroup> collapsedGroupsArg,
        IEnumerable<ListViewGroup> expandedGroupsArg)
    {
        if (collapsedGroupsArg == null)
        {
            throw new ArgumentNullException(nameof(collapsedGroupsArg));
        }

        if (expandedGroupsArg == null)
        {
            throw new ArgumentNullException(nameof(expandedGroupsArg));
        }

        lock (this)
        {
            foreach (var g in collapsedGroupsArg)
            {
                // The dirty flag is set only when the set really changes, so repeating the same
                // collapse or expand never causes a write.
                if (this.collapsedGroups.Add(g))
                {
                    this.isDirty = true;
                }
            }

            // Expanded groups are processed after collapsed ones, so a group named in both lists
            // ends up expanded.
            foreach (var g in expandedGroupsArg)
            {
                if (this.collapsedGroups.Remove(g))
                {
                    this.isDirty = true;
                }
            }
        }
    }

    /// <summary>
    /// Forces the changes to be saved to the storage (if needed).
    /// </summary>
    public void Flush()
    {
        StateData data = null;

        lock (this)
        {
            if (!this.isDirty)
            {
                return;
            }

            // An empty set leaves data null, which tells the persister to delete the file instead
            // of writing an empty record.
            if (this.collapsedGroups.Count > 0)
            {
                data = new StateData();
                data.CollapsedGroups = this.collapsedGroups.ToArray();
            }

            // The flag is cleared before saving, so a failed save is not retried on the next Flush
            // unless something changes again.
            this.isDirty = false;
        }

        // Saving happens outside the lock so slow file work does not block readers and writers of
        // this state.
        this.persister.SaveState(this.id, data);
    }

    /// <summary>
    /// State data structure to serialize.
    /// </summary>
    [Serializable]
    private sealed class StateData
    {
        /// <summary>
        /// Gets or sets all the collapsed groups.
        /// </summary>
        /// <value>
        /// All the collapsed groups.
        /// </value>
        public ListViewGroup[] CollapsedGroups;
    }
}
