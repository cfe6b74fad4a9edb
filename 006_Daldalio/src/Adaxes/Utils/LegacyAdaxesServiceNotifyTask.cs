/*
 * Runs on the thread pool and compares the versions that service instances report in the
 * monitoring data. If any version differs from the first entry's, it publishes an alert notice
 * under a fixed id naming the current host. Otherwise it removes that notice. Any failure is
 * logged, and the notice is then removed.
 */
namespace Daldalio.Adaxes.Utils;

using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop.Adsi;

internal class LegacyAdaxesServiceNotifyTask : Task
{
	internal const string LegacyAdaxesServiceNotifyId = "ee54dc5e-a3ac-4b17-a23d-374996cc0015";
	private const string taskName = "LegacyAdaxesServiceNotifyTask";

	public override TaskExecutionMode ExecutionMode
	{
		get { return TaskExecutionMode.ThreadPool; }
	}

	public override void Execute()
	{
		try
		{
			ExecuteCore();
		}
		catch (Exception ex)
		{
			Logger.Log(LogId.LegacyAdaxesServiceNotifyTaskProblem, new LogMessageOptions { Exception = ex });
			try
			{
				// After a failed check, the notice is removed so that no alert is left from that
				// run. A failure during removal is logged separately.
				RemoveWarning();
			}
			catch (Exception removeEx)
			{
				Logger.Log(LogId.LegacyAdaxesServiceNotifyTaskProblem, new LogMessageOptions { Exception = removeEx });
			}
		}
	}

	public override string ToString()
	{
		return taskName;
	}

	private static void ExecuteCore()
	{
		AdaxesServiceMonitoringData[] monitoringData = AdaxesServiceMonitor.GetData();

		// With a single instance there is nothing to compare. An empty array also ends in removal,
		// because the loop never sets the notify flag.
		if (monitoringData.Length == 1)
		{
			RemoveWarning();
			return;
		}
		Version? version = null;
		bool isNotifyNeeded = false;
		for (int i = 0; i < monitoringData.Length; i++)
		{
			AdaxesServiceMonitoringData data = monitoringData[i];
			if (i == 0)
			{
				version = data.Version;
				continue;
			}

			// Each version is compared with the first entry's. For example, versions x, x, y set
			// the flag at the third entry.
			if (data.Version.CompareTo(version) != 0)
			{
				isNotifyNeeded = true;
				break;
			}
		}

		if (isNotifyNeeded)
		{
			string currentServiceDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
			string notifyText = string.Format(CultureInfo.CurrentCulture, Strings.LegacyAdaxesServiceNotifyTeamplate, currentServiceDnsHostName);
			// The fixed id is what lets RemoveWarning find and delete this notice later.
			AdmServiceNoticeBoardManager.GetInstance().PublishNotice(notifyText, ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT, LegacyAdaxesServiceNotifyId, string.Empty);
			Logger.Log(LogId.LegacyAdaxesServiceNotifyTaskIsNotified, currentServiceDnsHostName);
		}
		else
		{
			RemoveWarning();
		}
	}

	private static void RemoveWarning()
	{
		AdmServiceNoticeBoardManager noticeBoardManager = AdmServiceNoticeBoardManager.GetInstance();
		// A missing notice gives a negative index, so deletion is attempted only when the notice
		// is present.
		if (noticeBoardManager.GetNoticeIndex(LegacyAdaxesServiceNotifyId) >= 0)
		{
			try
			{
				noticeBoardManager.DeleteNotice(LegacyAdaxesServiceNotifyId);
			}
			catch (KeyNotFoundException)
			{
				//Ignore exception - notice could be removed by concurrenly running task of another service
			}
		}
	}
}
