using System.Linq.Expressions;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Provides property syncing for commands.
/// </summary>
internal class AzureADPropertySyncer
{
    /// <summary>
    /// Save the specified properties of a user to the backend store.
    /// </summary>
    public static void SyncUserToBackendStore(
        AzureADOperationData data,
        User user,
        Expression<Func<User, object>> propertiesToSync,
        bool setWhenChanged)
    {
        // Property names come from the expression, so a lambda such as u => new { u.DisplayName,
        // u.Mail } gives two names.
        SyncUserToBackendStore(
            data,
            user,
            AzureADExtensions.ExtractPropertyNames(propertiesToSync, false).ToArray(),
            setWhenChanged);
    }

    /// <summary>
    /// Save the specified properties of a user to the backend store.
    /// </summary>
    public static void SyncUserToBackendStore(
        AzureADOperationData data,
        User user,
        string[] propertiesToSync,
        bool setWhenChanged)
    {
        // createCopy is false here, unlike SyncUser and SyncGroup, so the caller's User instance
        // is handed to the store as is.
        var userContext = new SaveAzureADUserContext(
            data.Domain,
            propertiesToSync,
            initialSync: false,
            skipNotExistentObjects: false,
            CancellationToken.None)
        {
            WhenChangedToSet = setWhenChanged ? DateTime.UtcNow : null
        };

        AzureADObjectBackendStore userStore = new(data.Domain);
        userStore.SaveUsers(new[] { user }, userContext);
        // Per-object save failures do not throw; they are reported back to the caller's context as
        // warnings.
        AzureADExceptionHelper.AddFailuresAsWarnings(userContext.GetFailures(), data.Context);
    }

    /// <summary>
    /// Sync the user properties from Azure AD to the user on the Adaxes side.
    /// </summary>
    public static void SyncUser(
        AzureADOperationData data,
        IReadOnlyList<string> properties,
        bool setWhenChanged)
    {
        AzureADObjectBackendStore store = new(data.Domain);
        SaveAzureADUserContext userContext = new(
            data.Domain,
            properties,
            initialSync: false,
            skipNotExistentObjects: true,
            CancellationToken.None);
        if (setWhenChanged) {
          userContext.WhenChangedToSet = DateTime.UtcNow;
        }

        // Only the requested properties are fetched, so the store is given exactly the fields
        // named in properties.
        var user = data.Client.Users[data.ObjectId]
          .GetAsync(config => { config.QueryParameters.Select = properties.ToArray(); })
          .ToComException()
          .ExecuteSync();

        // Id may not come back when it is not in the select list, and the store needs it to match
        // the cached object.
        user.Id = data.ObjectId;

        store.SaveUsers(new[] { user }, userContext);
    }

    /// <summary>
    /// Sync the group properties from Azure AD to the group on the Adaxes side.
    /// </summary>
    public static void SyncGroup(
        AzureADOperationData data,
        IReadOnlyList<string> properties,
        bool setWhenChanged)
    {
        AzureADObjectBackendStore store = new(data.Domain);
        SaveAzureADObjectContext context = new(
            properties,
            initialSync: false,
            skipNotExistentObjects: true,
            CancellationToken.None);
        if (setWhenChanged) {
          context.WhenChangedToSet = DateTime.UtcNow;
        }

        // Same as the user path: fetch only the selected properties, then set Id so the store can
        // find the cached group.
        var group = data.Client.Groups[data.ObjectId]
          .GetAsync(config => { config.QueryParameters.Select = properties.ToArray(); })
          .ToComException()
          .ExecuteSync();

        group.Id = data.ObjectId;

        store.SaveGroups(new[] { group }, context);
    }
}
