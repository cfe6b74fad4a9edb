namespace Daldalio.Adaxes.Web.Core.ListView.State;

using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

/// <summary>
/// Realization of <see cref="IListViewStateCache"/>.
/// </summary>
[ServiceRegistration(typeof(IListViewStateCache), ServiceRegistrationScope.SingleInstance)]
public class ListViewStateCache
    : SelfCleaningContainer<System.WeakReference<IListViewState>>,
        IListViewStateCache
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewStateCache"/> class.
    /// </summary>
    /// <param name="timerFactory">The timer factory.</param>
    /// <param name="logger">The logger.</param>
    public ListViewStateCache(ITimerFactory timerFactory, ILogger logger)
        : this(timerFactory, TimeSpan.FromMinutes(1), logger)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewStateCache"/> class.
    /// </summary>
    /// <param name="timerFactory">The timer factory.</param>
    /// <param name="cleanupInterval">The cleanup interval.</param>
    /// <param name="logger">The logger.</param>
    public ListViewStateCache(ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger)
        : base(timerFactory, cleanupInterval, logger)
    {
    }

    /// <summary>
    /// Gets the list view state. Returns null if state not found.
    /// </summary>
    /// <param name="stateId">The state identifier.</param>
    /// <returns>Implementation of <see cref="IListViewState" />.</returns>
    public IListViewState GetState(string stateId)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(stateId, nameof(stateId));

        System.WeakReference<IListViewState> reference;
        // A missing key and a collected target both give null, so the caller creates a new state.
        if (this.TryGetValue(stateId, out reference))
        {
            IListViewState state;
            if (reference.TryGetTarget(out state))
            {
                return state;
            }
        }

        return null;
    }

    /// <summary>
    /// Updates the state cache. Returns an actual list view state.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <returns>The actual state (if state already presents in cache).</returns>
    public IListViewState SetState(IListViewState state)
    {
        if (state == null)
        {
            throw new ArgumentNullException(nameof(state));
        }

        IListViewState stateToReturn = state;

        // The lookup and replace run inside ModifyItem, so two requests racing for the same id end
        // up sharing one state object.
        this.ModifyItem(
            state.Id,
            TimeSpan.Zero,
            item =>
            {
                if (item == null)
                {
                    return new System.WeakReference<IListViewState>(state);
                }

                // A live instance wins over the new one, so unsaved changes already held in memory
                // are not lost.
                if (item.TryGetTarget(out var alreadyPresentState))
                {
                    stateToReturn = alreadyPresentState;
                }
                else
                {
                    // The dead reference is reused and pointed at the new state.
                    item.SetTarget(state);
                }

                return item;
            });

        return stateToReturn;
    }

    /// <summary>
    /// Defines whether an exhausted cached item can be removed. Each container realization
    /// should call this method to check prerequisites and apply additional checks.
    /// If <paramref name="value" /> more valid and should be stored then the overridden
    /// methods should return <c>false</c>.
    /// </summary>
    /// <param name="value">The cached value.</param>
    /// <returns><c>true</c> if the item can be removed; otherwise, <c>false</c>.</returns>
    protected override bool CanItemBeRemoved(System.WeakReference<IListViewState> value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        if (!base.CanItemBeRemoved(value))
        {
            return false;
        }

        // An entry that has expired is kept while its target is still alive, so living states keep
        // their cache slot.
        return !value.TryGetTarget(out var state);
    }
}
