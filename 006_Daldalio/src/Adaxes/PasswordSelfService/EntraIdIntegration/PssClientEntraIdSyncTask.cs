/*
 * Represents one queued sync of a domain's Windows or macOS policy and records how it ended.
 * ExecuteAsync runs the matching service method and turns any exception into a failed result,
 * parsing Graph OData errors into readable text. After execution, the task manager calls
 * AfterTaskIsExecuted, which stores the result in the shared results object unless skipSave is
 * set, then always writes a log entry. Id joins the domain name with the sync type, so the manager
 * holds at most one task per domain and type.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;

internal class PssClientEntraIdSyncTask : TaskAsync
{
	private readonly ADM_PSSCLIENTENTRASYNCTYPE_ENUM type;
	private readonly ManagedDomain domain;

	private string policyId;
	private IAdmSelfServiceClientSettings6? valueToSync;
	private readonly bool skipSave;
	private AdmSelfServiceClientEntraIdSyncResult? result;

	public PssClientEntraIdSyncTask(ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, ManagedDomain domain, 
		string policyId, IAdmSelfServiceClientSettings6? valueToSync, bool skipSave = false)
	{
		this.type = type;
		this.domain = domain;
		this.policyId = policyId;
		this.valueToSync = valueToSync;
		this.skipSave = skipSave;
	}

	public ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type => type;
	public ManagedDomain Domain => domain;
	/// <summary>
	/// Hides the base Id. The enum is appended by name, so a WIN task for domain D has the id "D"
	/// followed by "ADM_PSSCLIENTENTRASYNCTYPE_WIN".
	/// </summary>
	public new string Id => domain.Name + type;

	protected override async Task ExecuteAsync(CancellationToken token)
	{
		try
		{
			var service = new PssClientEntraIdSyncService(Domain);
			switch (type)
			{
				case ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN:
					// The null-forgiving operator only silences the compiler; a null value still
					// reaches the sync method.
					await service.SyncWinPolicy(policyId, valueToSync!, token);
					break;
				case ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC:
					await service.SyncMacPolicy(policyId, valueToSync!, token);
					break;
				default:
					// Any other type performs no sync but still falls through to a success result.
					break;
			}

			result = new AdmSelfServiceClientEntraIdSyncResult(type, domain.Name)
			{
				Success = true,
				PolicyId = policyId,
				Date = DateTime.UtcNow
			};
		}
		catch (Exception ex)
		{
			// Every exception, cancellation included, is recorded as a failure here rather than
			// propagated to the task runner.
			string error = ex.Message;
			if (ex is Microsoft.Graph.Beta.Models.ODataErrors.ODataError oDataError)
			{
				error = oDataError.ParseErrorMessage();
			}

			result = new AdmSelfServiceClientEntraIdSyncResult(type, domain.Name)
			{
				Success = false,
				PolicyId = policyId,
				Date = DateTime.UtcNow,
				Error = error
			};
		}
	}

	public void AfterTaskIsExecuted()
	{
		if (!skipSave)
		{
			try
			{
				var taskProgress = AdmSelfServiceClientSettings.BindToEntraIdSyncResultsObject();
				AdmSelfServiceClientEntraIdSyncHelper.UpdateLastResult(taskProgress, result);
				// SetInfo commits the updated result; any failure while binding or saving is
				// swallowed so logging below still runs.
				taskProgress.SetInfo();
			}
			catch
			{
			}
		}

		LogResult();
	}

	private void LogResult()
	{
		var builder = LogDetailsBuilder.Summary().AddLine();
		// The display name comes from the result's type; a type other than WIN or MAC throws.
		string name = result.Type switch
		{
			ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN => PasswordSelfServiceStrings
				.EntraSyncronizationTaskNameWin,
			ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC => PasswordSelfServiceStrings
				.EntraSyncronizationTaskNameMacOS,
			_ => throw new ArgumentOutOfRangeException(nameof(Type)),
		};
		if (result.Success)
		{
			string description = PasswordSelfServiceStrings.EntraSyncronizationTaskStatusSuccess;
			builder.AddStatus(name, description);
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			string description = PasswordSelfServiceStrings.EntraSyncronizationTaskStatusFailed;
			builder.AddStatus(name, description)
				.AddLine(result.Error);
		}

		Logger.Log(1406, domain.Name, new LogMessageOptions
		{
			AdditionalInfo = builder,
			MessageType = result.Success ? MessageType.Information : MessageType.Error
		});
	}
}
