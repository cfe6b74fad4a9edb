/*
 * Watches the Entra ID app client secrets used by operating Azure AD managed domains, Microsoft
 * 365 tenants with app-secret credentials and Entra ID SMTP authentication, and posts an alert
 * notice for each secret that expires within a configured number of days. The task manager client
 * decides on each poll whether to start a new EntraAppSecretExpirationTask, and keeps the notice
 * ids and a snapshot of secret usages that the finished task hands back. The task clears its
 * previous notices, asks Microsoft Graph for each secret's end date, and publishes new notices.
 * Change events from domains, tenants and mail settings abort any running task and request an
 * early poll.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils.Security
{
  using Task = System.Threading.Tasks.Task;
  /// <summary>
  /// All mutable state of the client is guarded by sync, because polls, task completion and change
  /// events can arrive on different threads.
  /// </summary>
  internal sealed class EntraAppSecretExpirationTaskManagerClient : TaskManagerClient, IDisposable
  {
      /// <summary>
      /// Reads the warning threshold from configuration as a whole number of days and subscribes to
      /// four static change events, so Dispose must be called to detach this instance from them.
      /// </summary>
      internal EntraAppSecretExpirationTaskManagerClient(ICurrentDateTime currentDateTime = null)
      {
          this.currentDateTime = currentDateTime ?? CurrentDateTime.Instance;
          threshold = TimeSpan.FromDays((int)ConfigurationParameterCache.Instance.GetParameter("Entra.AppSecretExpirationWarningDaysThreshold"));
          ManagedDomainServices.Registration += OnManagedDomainRegistration;
          ManagedDomainServices.StatusChanged += OnManagedDomainStatusChanged;
          M365TenantManager.Instance.Cache.Change += OnM365TenantManagerCacheChange;
          MailSettings.Change += OnMailSettingsChange;
      }

      #region TaskManager

      /// <summary>
      /// Removes exactly the four handlers attached in the constructor.
      /// </summary>
      public void Dispose()
      {
          ManagedDomainServices.Registration -= OnManagedDomainRegistration;
          ManagedDomainServices.StatusChanged -= OnManagedDomainStatusChanged;
          M365TenantManager.Instance.Cache.Change -= OnM365TenantManagerCacheChange;
          MailSettings.Change -= OnMailSettingsChange;
      }

      /// <summary>
      /// The first poll happens five minutes after the client is created.
      /// </summary>
      public override DateTime FirstPollDateTime => currentDateTime.GetNow().AddMinutes(5);

      /// <summary>
      /// Returns at most one task per poll. While a task is still running, the client polls again
      /// in one minute and starts nothing. Otherwise a new task starts when secrets or usages
      /// differ from the last run, the threshold setting changed, or no run has finished on today's
      /// calendar date; for example, a run that finished at 23:50 is followed by a new one at the
      /// first poll after midnight. In every other case it waits for the five-minute poll interval.
      /// </summary>
      public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
      {
          lock (sync)
          {
              if (currentTask != null)
              {
                  nextPollTimeSpan = TimeSpan.FromMinutes(1);
                  return Array.Empty<ITask>();
              }

              if (!AreCredentialsOrUsagesChanged() && !IsThresholdChanged() && IsRunToday())
              {
                  nextPollTimeSpan = pollInterval;
                  return Array.Empty<ITask>();
              }

              nextPollTimeSpan = pollInterval;
              // The ids of notices published by the previous run are passed in so the new task can
              // delete them before posting fresh ones.
              currentTask = new EntraAppSecretExpirationTask(currentDateTime, threshold, publishedNoticesIds);
              return [currentTask];
          }
      }

      /// <summary>
      /// Takes back the task's published notice ids and its usage snapshot, records the completion
      /// time for the once-a-day check, and clears currentTask so the next poll can start another
      /// task.
      /// </summary>
      public override void NotifyTaskIsExecuted(ITask task)
      {
          lock (sync)
          {
              if (task is EntraAppSecretExpirationTask expirationTask)
              {
                  publishedNoticesIds = expirationTask.GetPublishedNoticeIds();
                  lastSnapshot = expirationTask.GetSnapshot();
                  lastExecutionTime = currentDateTime.GetNow();
                  
                  currentTask = null;
              }
          }
      }

      /// <summary>
      /// Has the side effect of storing the new threshold, so a change is reported only once. For
      /// example, a setting changed from 14 to 30 days returns true on one call and false on the
      /// next.
      /// </summary>
      private bool IsThresholdChanged()
      {
          lock (sync)
          {
              TimeSpan newThreshold = TimeSpan.FromDays((int)ConfigurationParameterCache.Instance.GetParameter("Entra.AppSecretExpirationWarningDaysThreshold"));
              if (newThreshold != threshold)
              {
                  threshold = newThreshold;
                  return true;
              }
              return false;
          }
      }

      /// <summary>
      /// Returns true until a first run has stored a snapshot. After that, it compares the stored
      /// snapshot with the live configuration as sets, after a cheap length check, because the two
      /// arrays may list the same entries in a different order.
      /// </summary>
      private bool AreCredentialsOrUsagesChanged()
      {
          if (lastSnapshot == null)
          {
              return true;
          }

          var currentSnapshot = CollectCurrentSecretsSnapshot();
          if (lastSnapshot.Length != currentSnapshot.Length)
          {
              return true;
          }
          
          var normalizedOldSnapshot = new HashSet<AppSecretSnapshot>(lastSnapshot);

          return !normalizedOldSnapshot.SetEquals(currentSnapshot); 
      }

      private bool IsRunToday()
      {
          if (lastExecutionTime == default)
          {
              return false;
          }

          DateTime now = currentDateTime.GetNow();

          return lastExecutionTime.Date == now.Date;
      }

      /// <summary>
      /// Builds the same (secret id, usage kind, name) entries that a task's GetSnapshot yields,
      /// but from local configuration only, without calling Graph, so the poll stays cheap. SMTP
      /// usage gets an empty name, matching the empty string that GetSnapshot substitutes for its
      /// null name.
      /// </summary>
      private static AppSecretSnapshot[] CollectCurrentSecretsSnapshot()
      {
          var snapshot = new HashSet<AppSecretSnapshot>();
          foreach (var managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD).Where(d => d.Status.IsOperating))
          {
              var domainCredential = (AzureAppDomainCredential)managedDomain.GetCredential(false);
              
              if (domainCredential == null)
              {
                  continue;
              }

              snapshot.Add(new AppSecretSnapshot(AppSecretId.Create(domainCredential), SecretUsageKind.Domain, managedDomain.Name));
          }
          var tenants = M365TenantManager.Instance.GetRegisteredTenants();
          // A null tenant list is treated as empty here.
          foreach (var tenant in tenants ?? Array.Empty<M365Tenant>())
          {
              if (tenant.Credential is not M365AppSecretTenantCredential credential)
              {
                  continue;
              }
              snapshot.Add(new AppSecretSnapshot(AppSecretId.Create(credential), SecretUsageKind.Tenant, tenant.Name));
          }

          var mailSettings = MailSettings.Load();
          if (mailSettings != null && mailSettings.SmtpAuth?.AuthType == SmtpAuthType.EntraId)
          {
              var entraIdAuth = (AdmSmtpEntraIdAuth)mailSettings.SmtpAuth;
              // An SMTP entry is added only when both the client secret and the client id are
              // non-empty.
              if (!string.IsNullOrEmpty(entraIdAuth?.ClientSecret) && !string.IsNullOrEmpty(entraIdAuth?.ClientId))
              {
                  snapshot.Add(new AppSecretSnapshot(AppSecretId.Create(entraIdAuth), SecretUsageKind.SmtpSettings, string.Empty));
              }
          }

          return snapshot.ToArray();
      }

      /// <summary>
      /// Compares two id arrays as sets, treating null as empty; arrays of different length are
      /// unequal before any set comparison.
      /// </summary>
      private static bool AreSameIds(AppSecretId[] oldIds, AppSecretId[] newIds)
      {
          oldIds ??= [];
          newIds ??= [];

          if (oldIds.Length != newIds.Length)
          {
              return false;
          }

          var normalizedOldIds = new HashSet<AppSecretId>(oldIds);

          return normalizedOldIds.SetEquals(newIds);
      }

      /// <summary>
      /// Only reacts when an Azure AD domain moves into an operating status, because only operating
      /// domains are scanned.
      /// </summary>
      private void OnManagedDomainStatusChanged(object sender, ManagedDomainStatusEventArgs e)
      {
          if (e.ManagedDomain.DirectoryType != DirectoryType.AzureAD || !e.NewStatus.IsOperating)
          {
              return;
          }

          RestartTaskAndPollNow();
      }

      /// <summary>
      /// Any registration event for an Azure AD domain triggers a fresh scan.
      /// </summary>
      private void OnManagedDomainRegistration(object sender, ManagedDomainRegistrationEventArgs e)
      {
          if (e.ManagedDomain.DirectoryType != DirectoryType.AzureAD)
          {
              return;
          }

          RestartTaskAndPollNow();
      }

      private void OnM365TenantManagerCacheChange(object sender, EventArgs e)
      {
          RestartTaskAndPollNow();
      }

      private void OnMailSettingsChange(object sender, EventArgs e)
      {
          RestartTaskAndPollNow();
      }

      /// <summary>
      /// Aborts and forgets the running task under the lock, then asks for an extra poll in five
      /// seconds outside the lock. Because currentTask is null, that poll is not held back by the
      /// one-minute wait for a running task.
      /// </summary>
      private void RestartTaskAndPollNow()
      {
          lock (sync)
          {
              currentTask?.Abort();
              currentTask = null;
          }

          InitiateUnexpectedPoll(TimeSpan.FromSeconds(5));
      }

      /// <summary>
      /// Where a secret is used; it is part of each snapshot entry and picks the text that
      /// describes the usage in messages.
      /// </summary>
      private enum SecretUsageKind
      {
          Domain,
          Tenant,
          SmtpSettings
      }

      private static readonly TimeSpan pollInterval = TimeSpan.FromMinutes(5);

      private readonly ICurrentDateTime currentDateTime;
      private readonly Lock sync = new Lock();
      private EntraAppSecretExpirationTask currentTask;
      private TimeSpan threshold;
      /// <summary>
      /// Ids of notices posted by the last finished task; null before the first run, which the task
      /// treats as empty.
      /// </summary>
      private string[] publishedNoticesIds;
      private AppSecretSnapshot[] lastSnapshot;
      /// <summary>
      /// Stays at its default value until the first task completes, which makes IsRunToday return
      /// false.
      /// </summary>
      private DateTime lastExecutionTime;
            
      #endregion TaskManager

      /// <summary>
      /// Performs one scan: it removes earlier notices, collects expiration data per unique secret
      /// from Graph, and publishes one alert for each secret that expires within the threshold. The
      /// manager reads the results through GetPublishedNoticeIds and GetSnapshot after execution.
      /// </summary>
      private sealed class EntraAppSecretExpirationTask : TaskAsync
      {
          public EntraAppSecretExpirationTask(ICurrentDateTime currentDateTime, TimeSpan threshold, IEnumerable<string> publishedNoticeIds = null)
          {
              this.currentDateTime = currentDateTime;
              this.threshold = threshold;
              // Copies the incoming ids into a list owned by the task; RemoveNotices and
              // PublishNotice both change this list.
              this.publishedNoticeIds = new List<string>(publishedNoticeIds ?? []);

              board = AdmServiceNoticeBoardManager.GetInstance();
          }

          protected override async Task ExecuteAsync(CancellationToken token)
          {
              // Old notices are removed before anything else, so a threshold of zero days clears
              // all notices and publishes none.
              RemoveNotices();

              if (threshold == TimeSpan.Zero)
              {
                  return;
              }

              try
              {
                  expirationMap = await CollectExpirationInfo(token);
                  DateTime now = currentDateTime.GetNow();
                 
                  foreach (var pair in expirationMap)
                  {
                      if (!pair.Value.ExpiresAt.HasValue)
                      {
                          continue;
                      }

                      var expiresAt = pair.Value.ExpiresAt.Value;
                      // Skips secrets that have already expired and secrets whose expiry lies
                      // further away than the threshold. With a threshold of 14 days, a secret
                      // ending in 10 days gets a notice, while one ending in 20 days does not.
                      if (expiresAt <= now || expiresAt.Subtract(now) > threshold)
                      {
                          continue;
                      }
                      // The notice id joins a fixed prefix, the app id and the secret hash, so the
                      // same secret always maps to the same notice id.
                      string id = $"{noticeIdPrefix}:{pair.Key.AppId}:{pair.Key.SecretHash}";
                      var message = BuildNoticeMessage(pair.Value, now);

                      PublishNotice(message, id);
                  }
              }
              catch (OperationCanceledException)
              {
                  // ignored
              }
              catch (Exception exception)
              {
                  Logger.Log(2608, exception.Message, new LogMessageOptions{Exception = exception});
              }
          }

          public override string ToString()
          {
              return taskName;
          }

          public string[] GetPublishedNoticeIds()
          {
              return publishedNoticeIds.ToArray();
          }

          /// <summary>
          /// Flattens the expiration map into one entry per usage, so a secret shared by two
          /// domains yields two entries with the same id. A null usage name becomes an empty
          /// string, which keeps SMTP entries equal to those built by
          /// CollectCurrentSecretsSnapshot.
          /// </summary>
          public AppSecretSnapshot[] GetSnapshot()
          {
              var snapshot = new List<AppSecretSnapshot>();
              foreach (var pair in expirationMap)
              {
                  foreach (var usage in pair.Value.Usages)
                  {
                      snapshot.Add(new AppSecretSnapshot(pair.Key, usage.Kind, usage.Name ?? string.Empty));
                  }
              }
              return snapshot.ToArray();
          }

          /// <summary>
          /// Every collector adds to the same dictionary, so a secret already queried for a domain
          /// is not queried again for a tenant or for SMTP; only a new usage is appended.
          /// </summary>
          private async Task<Dictionary<AppSecretId, AppSecretExpirationInfo>> CollectExpirationInfo(CancellationToken token)
          {
              Dictionary<AppSecretId, AppSecretExpirationInfo> result = [];

              await CollectExpirationInfoInDomains(result, token);
              await CollectExpirationInfoInTenants(result, token);
              await CollectExpirationInfoInMailSettings(result, token);

              return result;
          }

          private async Task CollectExpirationInfoInDomains(Dictionary<AppSecretId, AppSecretExpirationInfo> result, CancellationToken cancellationToken)
          {
              var domains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD).Where(d => d.Status.IsOperating);
              foreach (var domain in domains)
              {
                  var domainCredential = (AzureAppDomainCredential)domain.GetCredential(false);
                  if (domainCredential == null)
                  {
                      continue;
                  }

                  var secretId = AppSecretId.Create(domainCredential);
                  if (!result.TryGetValue(secretId, out var info))
                  {
                      GraphServiceClient client = GraphServiceClientProvider.Instance.GetForDomain(domain.Name);

                      // Graph exposes only a short hint for each stored secret, so the matching
                      // password credential is the one whose hint is a prefix of the locally
                      // stored secret.
                      info = await TryGetExpirationInfo(client, SecretUsageKind.Domain, domain.Name, domainCredential.ApplicationId, hint => domainCredential.Secret.StartsWith(hint), cancellationToken);
                      // When no expiration data can be obtained, an empty entry is still stored so
                      // the secret's usages appear in the snapshot; its null ExpiresAt keeps it
                      // out of notices.
                      info ??= new AppSecretExpirationInfo();
                      result.Add(secretId, info);
                  }
                  info.Usages.Add(new AppSecretUsageInfo{Name = domain.Name, Kind = SecretUsageKind.Domain});
              }
          }

          private async Task CollectExpirationInfoInTenants(Dictionary<AppSecretId, AppSecretExpirationInfo> result, CancellationToken cancellationToken)
          {
              IList<M365Tenant> tenants = M365TenantManager.Instance.GetRegisteredTenants();
              foreach (var tenant in tenants)
              {
                  if (tenant.Credential is not M365AppSecretTenantCredential credential)
                  {
                      continue;
                  }

                  var secretId = AppSecretId.Create(credential);
                  if (!result.TryGetValue(secretId, out var info))
                  {
                      GraphServiceClient client = M365ApiFactory.Instance.GetGraphClient(tenant.GetApiParameters());
                      // The tenant secret is converted to a string once here and reused by the
                      // hint predicate.
                      var secretStr = AdsiConvert.ConvertToString(credential.GetSecret());
                      info = await TryGetExpirationInfo(client, SecretUsageKind.Tenant, tenant.Name, credential.AppId, hint => secretStr.StartsWith(hint), cancellationToken);
                      info ??= new AppSecretExpirationInfo();
                      result.Add(secretId, info);
                  }
                  info.Usages.Add(new AppSecretUsageInfo{Name = tenant.Name, Kind = SecretUsageKind.Tenant});
              }
          }

          private async Task CollectExpirationInfoInMailSettings(Dictionary<AppSecretId, AppSecretExpirationInfo> result, CancellationToken cancellationToken)
          {
              MailSettings mailSettings = MailSettings.Load();
              
              if (mailSettings == null || mailSettings.SmtpAuth?.AuthType != SmtpAuthType.EntraId)
              {
                  return;
              }

              var entraIdAuth = (AdmSmtpEntraIdAuth)mailSettings.SmtpAuth;

              // Only a null secret stops collection here; an empty secret still gets a Graph
              // lookup.
              if (entraIdAuth.ClientSecret == null)
              {
                  return;
              }
              
              var secretId = AppSecretId.Create(entraIdAuth);
              if (!result.TryGetValue(secretId, out var info))
              {
                  GraphServiceClient client = GraphApiMailHelper.GetGraphServiceClient(entraIdAuth);

                  info = await TryGetExpirationInfo(client, SecretUsageKind.SmtpSettings, string.Empty, entraIdAuth.ClientId, hint => entraIdAuth.ClientSecret.StartsWith(hint), cancellationToken);
                  info ??= new AppSecretExpirationInfo();
                  result.Add(secretId, info);
              }
              info.Usages.Add(new AppSecretUsageInfo{Kind = SecretUsageKind.SmtpSettings});
          }

          /// <summary>
          /// Only 401 and 403 responses are caught: each is logged with a readable description of
          /// the usage and turned into null, which the callers replace with an empty entry. Any
          /// other failure reaches ExecuteAsync and stops the rest of the scan.
          /// </summary>
          private async Task<AppSecretExpirationInfo> TryGetExpirationInfo(GraphServiceClient client, SecretUsageKind usage, string name, string appId, Func<string, bool> secretPredicate, CancellationToken cancellationToken)
          {
              try
              {
                  return await GetExpirationInfo(client, appId, secretPredicate, cancellationToken);
              }
              catch (ApiException e) when (e.ResponseStatusCode is 403 or 401)
              {
                  string message = usage switch
                  {
                      SecretUsageKind.Domain => FormatUsage(new AppSecretUsageInfo{Kind = SecretUsageKind.Domain, Name = name}),
                      SecretUsageKind.Tenant => FormatUsage(new AppSecretUsageInfo{Kind = SecretUsageKind.Tenant, Name = name}),
                      SecretUsageKind.SmtpSettings => FormatUsage(new AppSecretUsageInfo{Kind = SecretUsageKind.SmtpSettings}),
                      _ => Strings.NotAvailable
                  };
                  Logger.Log(2609, new object[] { message, e.Message }, new LogMessageOptions{Exception = e}, (object)null);

                  return null;
              }
          }

          /// <summary>
          /// Queries applications filtered by app id and selects only the fields needed. Result is
          /// null unless exactly one application matches and one of its password credentials has a
          /// hint that satisfies the predicate; the first match is used. The end date is converted
          /// to local time before it is compared with GetNow.
          /// </summary>
          private static async Task<AppSecretExpirationInfo> GetExpirationInfo(GraphServiceClient client, string appId, Func<string, bool> secretePredicate, CancellationToken cancellationToken)
          {
              var applicationsResponse = await client.Applications.GetAsync(request =>
              {
                  // Single quotes in the app id are doubled, so the value stays inside the quoted
                  // OData filter literal.
                  request.QueryParameters.Filter = $"appId eq '{appId?.Replace("'", "''")}'";
                  request.QueryParameters.Select = ["id", "displayName", "appId", "passwordCredentials"];
              }, cancellationToken);

              List<Application> applications = applicationsResponse?.Value;
              if (applications?.Count != 1)
              {
                  return null;
              }

              var application = applications[0];
              if (application.PasswordCredentials == null)
              {
                  return null;
              }

              foreach (var passwordCredential in application.PasswordCredentials)
              {
                  if (passwordCredential.Hint != null && secretePredicate(passwordCredential.Hint))
                  {
                      return new AppSecretExpirationInfo
                      {
                          AppName = application.DisplayName,
                          ExpiresAt = passwordCredential.EndDateTime?.LocalDateTime
                      };
                  }
              }
              return null;
          }
          
          /// <summary>
          /// Joins the usage descriptions with Strings.AndTemplate. One usage is used as is, two
          /// are passed directly to the template, and for three or more (A, B, C) the leading ones
          /// are comma-joined into "A, B" and passed together with C.
          /// </summary>
          private static string BuildNoticeMessage(AppSecretExpirationInfo info, DateTime now)
          {
              string daysLeft = FormatHelper.AsDaysLeft(now, info.ExpiresAt.Value);
              string usage;
              if (info.Usages.Count == 1)
              {
                  usage = FormatUsage(info.Usages[0]);
              }
              else if (info.Usages.Count == 2)
              {
                  usage = string.Format(CultureInfo.CurrentCulture, Strings.AndTemplate, FormatUsage(info.Usages[0]), FormatUsage(info.Usages[1]));
              }
              else
              {
                  StringBuilder usagesSB = new StringBuilder();
                  for (int i = 0; i < info.Usages.Count - 1; i++)
                  {
                      if (i != 0)
                      {
                          usagesSB.Append(", ");
                      }
                      usagesSB.Append(FormatUsage(info.Usages[i]));
                  }
                  usage = string.Format(CultureInfo.CurrentCulture, Strings.AndTemplate, usagesSB, FormatUsage(info.Usages[^1]));
              }

              return string.Format(CultureInfo.CurrentCulture, Strings.EntraAppSecretExpiresMessageTemplate, info.AppName, daysLeft, usage);
          }

          private static string FormatUsage(AppSecretUsageInfo usage)
          {
              return usage.Kind switch
              {
                  SecretUsageKind.Domain => string.Format(CultureInfo.CurrentCulture, Strings.EntraAppClientSecretUsageDomain, usage.Name),
                  SecretUsageKind.Tenant => string.Format(CultureInfo.CurrentCulture, Strings.EntraAppClientSecretUsageTenant, usage.Name),
                  SecretUsageKind.SmtpSettings => Strings.EntraAppClientSecretUsageSmtp,
                  _ => Strings.NotAvailable
              };
          }

          /// <summary>
          /// The id is recorded only after PublishNotice returns, so the next run deletes just the
          /// notices that were actually posted.
          /// </summary>
          private void PublishNotice(string notice, string noticeId)
          {
              board.PublishNotice(notice, ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT, noticeId, string.Empty);
              publishedNoticeIds.Add(noticeId);
          }

          /// <summary>
          /// A notice that is already gone from the board raises KeyNotFoundException, which is
          /// ignored so the remaining ids are still deleted.
          /// </summary>
          private void RemoveNotices()
          {
              foreach (string noticeId in publishedNoticeIds)
              {
                  try
                  {
                      board.DeleteNotice(noticeId);
                  }
                  catch (KeyNotFoundException)
                  {
                      // ignored
                  }
              }
              publishedNoticeIds.Clear();
          }

          private const string noticeIdPrefix = "170cc0f5-6b5a-4941-8ab5-6e39dc67fa9a";
          private const string taskName = "EntraAppSecretExpirationTask";
          
          private readonly TimeSpan threshold;
          private readonly AdmServiceNoticeBoardManager board;
          private readonly ICurrentDateTime currentDateTime;
          private readonly List<string> publishedNoticeIds;

          /// <summary>
          /// Starts empty and is replaced only after collection finishes, so after a failure or an
          /// early return GetSnapshot yields an empty array.
          /// </summary>
          private Dictionary<AppSecretId, AppSecretExpirationInfo> expirationMap = new();
      }

      /// <summary>
      /// Identifies a secret by app id plus a hash of its first three characters. Domains, tenants
      /// and SMTP settings that use the same app and secret therefore share one id, and the raw
      /// secret is never kept.
      /// </summary>
      private class AppSecretId
      {
          private AppSecretId(string appId, int secretHash) 
          {
              this.appId = appId;
              this.secretHash = secretHash; 
          }
          
          /// <summary>
          /// Equality also requires the exact same runtime type, so an instance of a derived type
          /// never equals an AppSecretId.
          /// </summary>
          public override bool Equals(object obj)
          {
              if (obj == null)
              {
                  return false;
              }

              if (ReferenceEquals(this, obj))
              {
                  return true;
              }

              if (obj.GetType() != GetType())
              {
                  return false;
              }
              return Equals((AppSecretId)obj);
          }

          public override int GetHashCode()
          {
              return HashCode.Combine(appId, secretHash);
          }

          public static AppSecretId Create(AzureAppDomainCredential credential)
          {
              return new AppSecretId(credential.ApplicationId, ComputeSecretHash(credential.Secret));
          }

          public static AppSecretId Create(AdmSmtpEntraIdAuth auth)
          {
              return new AppSecretId(auth.ClientId, ComputeSecretHash(auth.ClientSecret));
          }
          
          public static AppSecretId Create(M365AppSecretTenantCredential credential)
          {
              return new AppSecretId(credential.AppId, ComputeSecretHash(AdsiConvert.ConvertToString(credential.GetSecret())));
          }

          private bool Equals(AppSecretId other)
          {
              return appId == other.appId && secretHash == other.secretHash;
          }

          /// <summary>
          /// Takes the first three characters and pads shorter secrets with '0', so "ab" becomes
          /// "ab0" and "abcdef" becomes "abc", then hashes that string with Fnv32.GetHash. Secrets
          /// that share their first three characters under the same app id get equal ids.
          /// </summary>
          private static int ComputeSecretHash(string secret)
          {
              StringBuilder hintBuilder = new StringBuilder(3);
              for (int i = 0; i < 3; i++)
              {
                  char ch = i < secret.Length ? secret[i] : '0';
                  hintBuilder.Append(ch);
              }
              return Fnv32.GetHash(hintBuilder.ToString());
          }

          public string AppId => appId;

          public int SecretHash => secretHash;

          private readonly string appId;
          private readonly int secretHash;
      }

      /// <summary>
      /// AppName and ExpiresAt stay null when Graph returned nothing usable. Usages is filled by
      /// the collectors after the lookup and lists every place the secret is used.
      /// </summary>
      private class AppSecretExpirationInfo
      {
          public string AppName { get; init; }
          public DateTime? ExpiresAt { get; init; }
         
          public List<AppSecretUsageInfo> Usages { get; } = [];
      }
      
      private class AppSecretUsageInfo
      {
          public string Name { get; init; }
          public SecretUsageKind Kind { get; init; }
      }

      /// <summary>
      /// As a record, it compares all three components by value; Id relies on the Equals override
      /// of AppSecretId, which lets snapshots be compared as sets.
      /// </summary>
      private record AppSecretSnapshot(AppSecretId Id, SecretUsageKind UsageKind, string Name)
      {
      }
  }
}
