namespace Daldalio.Adaxes.Web.Core.ListView.State;

using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.ListView;

/// <summary>
/// Realization of <see cref="IListViewStateProvider"/>.
/// </summary>
public class ListViewStateProvider : IListViewStateProvider
{
    private readonly Func<string, IListViewState> stateCreator;
    private readonly AuthenticatedUserAccountInfo authAccountInfo;
    private readonly IListViewStateCache cache;
    private readonly string applicationName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewStateProvider"/> class.
    /// </summary>
    /// <param name="stateCreator">The state creator.</param>
    /// <param name="authAccountInfo">The authenticated user account info.</param>
    /// <param name="cache">The state cache.</param>
    /// <param name="applicationName">The application name.</param>
    public ListViewStateProvider(
        Func<string, IListViewState> stateCreator,
        AuthenticatedUserAccountInfo authAccountInfo,
        IListViewStateCache cache,
        string applicationName)
    {
        if (stateCreator == null)
        {
            throw new ArgumentNullException(nameof(stateCreator));
        }

        if (authAccountInfo == null)
        {
            throw new ArgumentNullException(nameof(authAccountInfo));
        }

        if (cache == null)
        {
            throw new ArgumentNullException(nameof(cache));
        }

        ExceptionHelper.ThrowIfNullOrEmpty(applicationName, nameof(applicationName));

        this.stateCreator = stateCreator;
        this.authAccountInfo = authAccountInfo;
        this.cache = cache;
        this.applicationName = applicationName;
    }

    /// <summary>
    /// Gets the state. Creates the new one if state isn't contained in the cache.
    /// </summary>
    /// <param name="stateKey">The state key which identifies the state.</param>
    /// <returns>The state.</returns>
    public IListViewState GetState(string stateKey)
    {
        if (string.IsNullOrEmpty(stateKey))
        {
            // Without a key the state is neither cached nor persisted, and each call returns a new
            // one.
            return this.stateCreator(null);
        }

        var stateId = this.BuildStateId(stateKey);

        var state = this.cache.GetState(stateId);

        if (state == null)
        {
            // SetState may return a state another request added first, so its result replaces the
            // new one.
            state = this.cache.SetState(this.stateCreator(stateId));
        }

        return state;
    }

    /// <summary>
    /// Builds the state id.
    /// </summary>
    /// <param name="stateKey">The state key.</param>
    /// <returns>The state id.</returns>
    private string BuildStateId(string stateKey)
    {
        // Hashing the application name, user SID and key keeps ids apart per user and app, and
        // yields a hex string that is safe as a file name.
        return
            Fnv64.GetHash($"{this.applicationName}{this.authAccountInfo.ObjectSid}{stateKey}").ToString(
                "X",
                CultureInfo.InvariantCulture);
    }
}
