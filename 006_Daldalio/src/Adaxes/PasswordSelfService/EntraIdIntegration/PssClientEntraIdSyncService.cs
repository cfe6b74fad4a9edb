/*
 * Pushes password self-service client settings into a device-management policy through the
 * Microsoft Graph beta API. For Windows the target is a group policy configuration's definition
 * values, and for macOS it is a custom app configuration's XML preference file. On the Windows
 * path, SyncWinPolicy reads the policy definitions for the settings' categories and the current
 * definition values, each with its presentations. It hands both to a builder that works out the
 * update, and posts that update only when something was added, updated or deleted. On the macOS
 * path, SyncMacPolicy converts the settings to a plist and writes it only when no file exists or
 * its text differs. Each nested manager wraps the shared Graph client and one policy id.
 */
using System.Text;

using Microsoft.Graph;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;

using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;

internal class PssClientEntraIdSyncService
{
	/// <summary>
	/// One Graph client per service, used by both sync paths and passed into every manager they
	/// create.
	/// </summary>
	private readonly GraphServiceClient client;
		
	public PssClientEntraIdSyncService(ManagedDomain domain)
	{
		try
		{
			client = GraphServiceClientProvider.Instance.GetForDomain(domain.Name);
		}
		catch
		{
			// Any exception from the lookup, not only a missing entry, leads to building a new
			// client from the domain itself.
			client = GraphServiceClientProvider.Instance.CreateNewForDomain(domain);
		}
	}

	public async Task SyncWinPolicy(string policyId, IAdmSelfServiceClientSettings6 value,
		CancellationToken token)
	{
		var manager = new GroupPolicyConfigurationManager(client, policyId);
		// Definitions and current values are both loaded before the builder exists, because the
		// builder receives them in its constructor.
		var definitions = await manager.GetPssDefinitions(token);
		var definitionValues = await manager.GetDefinitionValues(token);

		var builder = new PssSettingsToGpoDefinitionValuesBuilder(client, definitions, definitionValues);
		builder.SetFromSettings(value);

		var update = builder.GetResult();

		// A null collection makes its comparison false, so it counts as "no change". For example,
		// Added with 2 items and the other two null gives true.
		bool hasChanges = update.Added?.Count > 0 || update.Updated?.Count > 0 || update.DeletedIds?.Count > 0;
		if (hasChanges)
		{
			// Last cancellation check before the write; after this, only the token passed to the
			// post can stop it.
			token.ThrowIfCancellationRequested();
			await manager.UpdateDefinitionValues(update, token);
		}
	}

	public async Task SyncMacPolicy(string policyId, IAdmSelfServiceClientSettings6 value, CancellationToken token)
	{
		var manager = new MacOSPolicyManager(client, policyId);
		byte[]? currentOs = await manager.GetPreferenceFile(token);
		byte[] sourceOs = PssSettingsToPlistConverter.Convert(value);

		// A null file means the policy has no preference file yet, so the comparison is skipped
		// and the new file is always written.
		if (currentOs != null)
		{
			string current = Encoding.UTF8.GetString(currentOs);
			string source = Encoding.UTF8.GetString(sourceOs);

			// Ordinal comparison of the UTF-8 decoded text; any single character difference
			// triggers a rewrite.
			bool hasChanges = !string.Equals(current, source);
			if (!hasChanges)
			{
				return;
			}
		}

		token.ThrowIfCancellationRequested();
		await manager.SetPreferenceFile(sourceOs, token);
	}

	/// <summary>
	/// The primary constructor captures the client and policy id for every request this manager
	/// makes.
	/// </summary>
	private class GroupPolicyConfigurationManager(GraphServiceClient client, string policyId)
	{
		public async Task<List<GroupPolicyDefinitionValue>> GetDefinitionValues(CancellationToken token)
		{
			var response =
				await client.DeviceManagement.GroupPolicyConfigurations[policyId].DefinitionValues.GetAsync(options =>
				{
					// Expands only the id of each value's definition, so each returned value
					// carries a reference to the definition it belongs to.
					options.QueryParameters.Expand = ["definition($select=id)"];
				}, token);
			var defValues = response?.Value;
			if (defValues?.Count > 0)
			{
				// Chunks of 20 match the batch capacity set below, so each chunk becomes one batch
				// post. For example, 45 values produce batches of 20, 20 and 5.
				foreach (var portion in defValues.Chunk(20))
				{
					token.ThrowIfCancellationRequested();

					var batchRequest = new BatchRequestContentCollection(client, 20);
					// Maps each batch step id back to its value, so every response is attached to
					// the object that requested it.
					Dictionary<string, GroupPolicyDefinitionValue> requestsMap = [];
					foreach (var defValue in portion)
					{
						// Values without an id get no request and keep PresentationValues as
						// returned.
						if (!string.IsNullOrEmpty(defValue.Id))
						{
							var rq = client.DeviceManagement.GroupPolicyConfigurations[policyId].DefinitionValues[
									defValue.Id]
								.PresentationValues.ToGetRequestInformation(options =>
								{
									options.QueryParameters.Expand = ["presentation($select=id)"];
								});
							var id = await batchRequest.AddBatchRequestStepAsync(rq);
							requestsMap.Add(id, defValue);
						}
					}

					var batchResponse = await client.Batch.PostAsync(batchRequest, token);
					foreach (var pair in requestsMap)
					{
						var presentationsResponse = await batchResponse
							.GetResponseByIdAsync<GroupPolicyPresentationValueCollectionResponse>(pair.Key);
						// Sets presentations on the objects inside defValues in place, so the list
						// returned below carries them.
						pair.Value.PresentationValues = presentationsResponse.Value;
					}
				}
			}

			// May be null when the response or its Value is null.
			return defValues;
		}

		public async Task UpdateDefinitionValues(Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item
				.UpdateDefinitionValues.UpdateDefinitionValuesPostRequestBody body, CancellationToken token) =>
			await client.DeviceManagement.GroupPolicyConfigurations[policyId].UpdateDefinitionValues.PostAsync(body, token: token);

		public async Task<List<GroupPolicyDefinition>> GetPssDefinitions(CancellationToken token)
		{
			var sb = new StringBuilder();
			int categoryCount = 0;
			// ORs one clause per category display name. For example, names A and B give
			// "displayName eq 'A' or displayName eq 'B'".
			foreach (string dn in PssSettingsAdmx.Instance.GetCategoriesDisplayNames())
			{
				categoryCount++;
				if (sb.Length > 0)
				{
					sb.Append(" or ");
				}

				sb.Append($"displayName eq '{dn}'");
			}

			string categoryFilter = sb.ToString();

			var response =
				await client.DeviceManagement.GroupPolicyCategories.GetAsync(options =>
				{
					options.QueryParameters.Filter = categoryFilter;
					options.QueryParameters.Expand = ["definitions"];
					// Top equals the number of names, so all matching categories arrive in one
					// page. Math.Max keeps it at 1 when there are no names and the filter is
					// empty.
					options.QueryParameters.Top = Math.Max(categoryCount, 1);
				}, token);
			var categories = response?.Value;

			List<GroupPolicyDefinition> defs = [];
			if (categories?.Count > 0)
			{
				foreach (var category in categories)
				{
					if (category.Definitions?.Count > 0)
					{
						defs.AddRange(category.Definitions);
					}
				}

				if (defs.Count > 0)
				{
					await ExpandDefinitionsWithPresentations(defs, token);
				}
			}

			return defs;
		}

		/// <summary>
		/// Uses the same batching as GetDefinitionValues: 20 presentation requests per batch, and
		/// results are stored on each definition in place.
		/// </summary>
		private async Task ExpandDefinitionsWithPresentations(List<GroupPolicyDefinition> defs,
			CancellationToken token)
		{
			foreach (var portion in defs.Chunk(20))
			{
				token.ThrowIfCancellationRequested();

				var batchRequest = new BatchRequestContentCollection(client, 20);
				Dictionary<string, GroupPolicyDefinition> requestsMap = [];
				foreach (var def in portion)
				{
					if (!string.IsNullOrEmpty(def.Id))
					{
						var rq = client.DeviceManagement.GroupPolicyDefinitions[def.Id].Presentations
							.ToGetRequestInformation();
						var id = await batchRequest.AddBatchRequestStepAsync(rq);
						requestsMap.Add(id, def);
					}
				}

				var batchResponse = await client.Batch.PostAsync(batchRequest, token);
				foreach (var pair in requestsMap)
				{
					var presentationsResponse =
						await batchResponse.GetResponseByIdAsync<GroupPolicyPresentationCollectionResponse>(pair.Key);
					pair.Value.Presentations = presentationsResponse.Value;
				}
			}
		}
	}

	private class MacOSPolicyManager(GraphServiceClient client, string policyId)
	{
		public async Task<byte[]?> GetPreferenceFile(CancellationToken token)
		{
			// The cast throws if the configuration is of another type; a null response passes
			// through as null.
			var configuration = (MacOSCustomAppConfiguration)await client.DeviceManagement.DeviceConfigurations[policyId].GetAsync(null, token);
			return configuration?.ConfigurationXml;
		}

		public async Task SetPreferenceFile(byte[] configurationXml, CancellationToken token)
		{
			// OdataType names the derived type, so the PATCH body is read as a macOS custom app
			// configuration and not as the base type.
			var configuration = new MacOSCustomAppConfiguration
			{
				Id = policyId,
				ConfigurationXml = configurationXml,
				OdataType = "#microsoft.graph.macOSCustomAppConfiguration"
			};
			await client.DeviceManagement.DeviceConfigurations[policyId].PatchAsync(configuration, token: token);
		}
	}
}
