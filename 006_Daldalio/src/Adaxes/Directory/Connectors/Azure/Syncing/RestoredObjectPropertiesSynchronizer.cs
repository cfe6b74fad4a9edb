/*
 * Re-reads restored users and groups from Microsoft Graph and writes them into the backend store.
 * It then rebuilds the relationships that link them to other objects: for a user, the manager link
 * of each direct report and its entries in owned and parent groups; for a group, its owners and
 * members page by page. Each public call appends per-object save failures to one list, which
 * builds up across calls on the same instance. Not-found responses are ignored, cancellation is
 * rethrown, and any other exception is recorded as a failure for that object. The
 * waiting-for-sync-after-restore flag is reset only once every step for the object has finished
 * without throwing.
 */
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Models;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
	/// <summary>
	/// Synchronizes properties of directory objects rotated to previous state due to restoring deleted user or group.
	/// </summary>
	internal class RestoredObjectPropertiesSynchronizer
	{
		private readonly Microsoft.Graph.Beta.GraphServiceClient graphClient;
		private readonly AzureADObjectBackendStore backendStore;
		/// <summary>
		/// Shared by every Sync call on this instance and never cleared, so callers read it after
		/// all objects are processed.
		/// </summary>
		private readonly List<SaveDirectoryObjectFailure> failures = [];

		/// <summary>
		/// Uses the same select expressions as the initial sync, so a restored object is read with
		/// the same property set.
		/// </summary>
		private readonly string[] userProperties = AzureADExtensions
			.ExtractPropertyNames<Microsoft.Graph.Beta.Models.User>(AzureADInitialSyncTask.SelectUserExpression, false).ToArray();

		private readonly string[] groupProperties = AzureADExtensions
			.ExtractPropertyNames<Microsoft.Graph.Beta.Models.Group>(AzureADInitialSyncTask.SelectGroupExpression, false).ToArray();

		/// <summary>
		/// Related objects are requested with only their Id, since only ids are needed to rebuild
		/// relationship links.
		/// </summary>
		private readonly string[] idProperty = AzureADExtensions
			.ExtractPropertyNames<Microsoft.Graph.Beta.Models.DirectoryObject>(static obj => obj.Id, false).ToArray();

		public RestoredObjectPropertiesSynchronizer(Microsoft.Graph.Beta.GraphServiceClient graphClient, AzureADObjectBackendStore backendStore)
		{
			this.graphClient = graphClient;
			this.backendStore = backendStore;
		}

		public List<SaveDirectoryObjectFailure> Failures => failures;

		public async Task SyncUser(string azureId, CancellationToken cancellationToken)
		{
			try
			{
				// The context carries the property list, so the store writes the same set of
				// properties that was selected from Graph.
				var saveUserContext = new SaveAzureADUserContext(backendStore.ManagedDomain, userProperties, false, true, cancellationToken);
				var user = await graphClient.Users[azureId].GetAsync(config =>
				{
					config.QueryParameters.Select = userProperties;
					// Expands Manager so the user's own manager link is saved in the same
					// SaveUsers call as its properties.
					config.QueryParameters.Expand = AzureADExtensions
						.ExtractPropertyNames<Microsoft.Graph.Beta.Models.User>(user => user.Manager, false).ToArray();
				}, cancellationToken).ConfigureAwait(false);

				backendStore.SaveUsers([user], saveUserContext);
				failures.AddRange(saveUserContext.GetFailures());
				// These run after the user is saved, so links from other objects point to a user
				// already present in the store.
				await EnsureUserInManagerOfSubordinates(azureId, cancellationToken);
				await EnsureUserInOwnersOfManagedGroups(azureId, cancellationToken);
				await EnsureUserInMembersOfParentGroups(azureId, cancellationToken);

				// Skipped when any earlier step throws, leaving the flag set for a later attempt.
				backendStore.ResetWaitingForSyncAfterRestore(azureId);
			}
			catch (OperationCanceledException)
			{
				// This catch comes before the general Exception catch, so cancellation propagates
				// instead of being recorded as a failure.
				throw;
			}
			catch (ODataError oe) when (oe.ResponseStatusCode == (int)HttpStatusCode.NotFound)
			{
				// user deleted in the restored sub-domain
				return;
			}
			catch (Exception ex)
			{
				// Builds the failure record from the stored Id and DisplayName. If the store has
				// no such user, it falls back to a bare object holding only the id.
				var user = backendStore.GetAzureUser(azureId, user => new { user.Id, user.DisplayName } ) ?? 
					new Microsoft.Graph.Beta.Models.User { Id = azureId };
				failures.Add(new SaveDirectoryObjectFailure(user, ex, null));
			}
		}

		public async Task SyncGroup(string azureId, CancellationToken cancellationToken)
		{
			try
			{
				// Each of the three phases (properties, owners, members) uses its own context, and
				// each context's failures are collected right after that phase.
				var saveOwnersContext = new SaveAzureADObjectContext(groupProperties, false, true, cancellationToken);
				var group = await graphClient.Groups[azureId].GetAsync(config =>
				{
					config.QueryParameters.Select = groupProperties;
				}, cancellationToken).ConfigureAwait(false);

				backendStore.SaveGroups([group], saveOwnersContext);
				failures.AddRange(saveOwnersContext.GetFailures());

				// This context is restricted to Owners. Each page is therefore saved as a stub
				// group carrying only its Id and that page's owners.
				saveOwnersContext = new SaveAzureADObjectContext(static (Microsoft.Graph.Beta.Models.Group group) => group.Owners, false, true, cancellationToken);
				var owners = await graphClient.Groups[azureId].Owners.GetAsync(config =>
				{
					config.QueryParameters.Select = idProperty;
				}, cancellationToken);
				// Follows OdataNextLink until it is null. An empty page is not saved, but its next
				// link is still followed.
				while (owners != null)
				{
					if (owners.Value != null && owners.Value.Count != 0)
					{
						group = new Microsoft.Graph.Beta.Models.Group { Id = azureId, Owners = owners.Value };
						backendStore.SaveGroups([group], saveOwnersContext);
					}
					if (owners.OdataNextLink == null)
						break;
					owners = await graphClient.Groups[azureId].Owners.WithUrl(owners.OdataNextLink).GetAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
				} 
				failures.AddRange(saveOwnersContext.GetFailures());

				// Same paging pattern as for owners, with a context restricted to Members.
				var saveMembersContext = new SaveAzureADObjectContext(static (Microsoft.Graph.Beta.Models.Group group) => group.Members, false, true, cancellationToken);
				var members = await graphClient.Groups[azureId].Members.GetAsync(config =>
				{
					config.QueryParameters.Select = idProperty;
				}, cancellationToken);
				while (members != null)
				{
					if (members.Value != null && members.Value.Count != 0)
					{
						group = new Microsoft.Graph.Beta.Models.Group { Id = azureId, Members = members.Value };
						backendStore.SaveGroups([group], saveMembersContext);
					}
					if (members.OdataNextLink == null)
						break;
					members = await graphClient.Groups[azureId].Members.WithUrl(members.OdataNextLink).GetAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
				}
				failures.AddRange(saveMembersContext.GetFailures());

				backendStore.ResetWaitingForSyncAfterRestore(azureId);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (ODataError oe) when (oe.ResponseStatusCode == (int)HttpStatusCode.NotFound)
			{
				// group deleted in the restored sub-domain
				return;
			}
			catch (Exception ex)
			{	
				var group = backendStore.GetAzureGroup(azureId, group => new { group.Id, group.DisplayName }) ?? 
					new Microsoft.Graph.Beta.Models.Group { Id = azureId };
				failures.Add(new SaveDirectoryObjectFailure(group, ex, null));
			}
		}

		/// <summary>
		/// Gathers every page of direct reports first and then saves them in one batch. For
		/// example, three reports over two pages become three user stubs, each with Manager set to
		/// this user, written in a single SaveUsers call.
		/// </summary>
		private async Task EnsureUserInManagerOfSubordinates(string azureId, CancellationToken cancellationToken)
		{
			var usersToSave = new List<Microsoft.Graph.Beta.Models.User>();

			var users = await graphClient.Users[azureId].DirectReports.GetAsync(config =>
			{
				config.QueryParameters.Select = idProperty;
			}, cancellationToken);
			var manager = new Microsoft.Graph.Beta.Models.User { Id = azureId };
			do
			{
				if (users?.Value != null)
				{
					usersToSave.AddRange(users.Value.Select(directReport => new Microsoft.Graph.Beta.Models.User 
					{
						Id = directReport.Id,
						Manager = manager
					}));
				}

				// A null first response ends the loop after one pass with nothing collected.
				users = users?.OdataNextLink == null
					? null
					: await graphClient.Users[azureId].DirectReports.WithUrl(users.OdataNextLink).GetAsync(cancellationToken: cancellationToken)
						.ConfigureAwait(false);

			} while (users != null);

			// Skips the store call entirely when the user has no direct reports.
			if (usersToSave.Count != 0)
			{
				var context = new SaveAzureADUserContext(backendStore.ManagedDomain, static (Microsoft.Graph.Beta.Models.User usr) => usr.Manager, false, true, cancellationToken);
				backendStore.SaveUsers(usersToSave, context);
				failures.AddRange(context.GetFailures());
			}
		}

		/// <summary>
		/// Gives each group the user owns a stub that carries only its Id and an "owners@delta"
		/// entry holding this user's id. This is the shape of a Graph delta-query relationship
		/// annotation, and the context is limited to Owners.
		/// </summary>
		private async Task EnsureUserInOwnersOfManagedGroups(string azureId, CancellationToken cancellationToken)
		{
			var groups = await graphClient.Users[azureId].OwnedObjects.GraphGroup.GetAsync(config =>
			{
				config.QueryParameters.Select = idProperty;
			}, cancellationToken)
			.ConfigureAwait(false);

			var ownersPropertyName = AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(static group => group.Owners);
			// One dictionary instance is shared by every group stub built below.
			var additionalData = new Dictionary<string, object>
			{ 
				{ ownersPropertyName + "@delta", new[] { new AzureADRelationshipValue { Id = azureId } }} 
			};

			var groupsToSave = new List<Microsoft.Graph.Beta.Models.Group>();
			do
			{
				if (groups?.Value != null)
				{
					groupsToSave.AddRange(groups.Value.Select(obj => new Microsoft.Graph.Beta.Models.Group
					{
						Id = obj.Id,
						AdditionalData = additionalData
					}));
				}

				groups = groups?.OdataNextLink == null
					? null
					: await graphClient.Users[azureId].OwnedObjects.GraphGroup.WithUrl(groups.OdataNextLink).GetAsync(cancellationToken: cancellationToken)
						.ConfigureAwait(false);

			} while (groups != null);

			if (groupsToSave.Count > 0)
			{
				var context = new SaveAzureADObjectContext(static (Microsoft.Graph.Beta.Models.Group group) => group.Owners, false, true, cancellationToken);
				backendStore.SaveGroups(groupsToSave, context);
				failures.AddRange(context.GetFailures());
			}
		}

		/// <summary>
		/// Mirrors the owned-groups step for membership, adding this user as a "members@delta"
		/// entry on every object returned by MemberOf.
		/// </summary>
		private async Task EnsureUserInMembersOfParentGroups(string azureId, CancellationToken cancellationToken)
		{
			var groups = await graphClient.Users[azureId].MemberOf.GetAsync(config =>
			{
				config.QueryParameters.Select = idProperty;
			}, cancellationToken);

			var membersPropertyName = AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(static group => group.Members);
			var additionalData = new Dictionary<string, object>
			{ 
				{ membersPropertyName + "@delta", new[] { new AzureADRelationshipValue { Id = azureId } }} 
			};

			var groupsToSave = new List<Microsoft.Graph.Beta.Models.Group>();
			do
			{
				if (groups?.Value != null)
				{
					groupsToSave.AddRange(groups.Value.Select(obj => new Microsoft.Graph.Beta.Models.Group
					{
						Id = obj.Id,
						AdditionalData = additionalData
					}));
				}

				groups = groups?.OdataNextLink == null
					? null
					: await graphClient.Users[azureId].MemberOf.WithUrl(groups.OdataNextLink).GetAsync(cancellationToken: cancellationToken)
						.ConfigureAwait(false);

			} while (groups != null);

			// Each group's stub is saved in a single batch, and its failures are added to the
			// shared list.
			if (groupsToSave.Count > 0)
			{
				var context = new SaveAzureADObjectContext(static (Microsoft.Graph.Beta.Models.Group group) => group.Members, false, true, cancellationToken);
				backendStore.SaveGroups(groupsToSave, context);
				failures.AddRange(context.GetFailures());
			}
		}
	}
}
