/*
 * Backs up and restores the service's configuration objects, one category at a time, as LDIF files
 * in a processor subfolder of the archive's temporary directory. Backup exports each category's
 * container with ldifde, rewrites the base DN into a per-category placeholder, runs post-export
 * record modifiers and feeds every file to a GUID corrector whose data is saved alongside. Restore
 * imports each file under a timestamped container in a temporary area, moves the live container
 * aside to a rollback name and renames the imported one into place. RollBackRestore undoes those
 * swaps; RestoreComplete deletes the rollback containers and replays the saved GUID and container
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Utils.Ldif;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
	/// <summary>
	/// Implements the Backup, Restore, RollBackRestore and RestoreComplete steps for the backend.
	/// Restore fills contextsToRollback, and the two later steps read it, so they must run on the
	/// same instance after Restore. Backup creates configurationObjectGuidCorrector, which every
	/// export then uses.
	/// </summary>
	public class BackendBackupRestoreProcessor : BackupRestoreProcessor
	{
		/// <summary>
		/// Describes how one category is exported: the container to read, the filter and scope, the
		/// output file name, the placeholder that stands for the base DN, and the record modifiers
		/// to run on the file afterwards. Instances come only from the static factories, which set
		/// the private fields directly.
		/// </summary>
		private class ExportContext
		{
			public string BaseObjectDN => baseObjectDN;

			public string LdapFilter => ldapFilter;

			public string Caption => caption;

			public string File => file;

			public string BaseObjectDNReplacement => baseObjectDNReplacement;

			public List<LdifRecordModifier> PostExportModifiers => postExportModifiers;

			public ADS_SCOPEENUM Scope => scope;

			private string baseObjectDN;

			/// <summary>
			/// The default filter matches every object. Only the managed-domains and
			/// configuration-set factories replace it.
			/// </summary>
			private string ldapFilter = "(objectClass=*)";

			private string caption;

			private string file;

			private string baseObjectDNReplacement;

			private readonly List<LdifRecordModifier> postExportModifiers = new List<LdifRecordModifier>();

			/// <summary>
			/// Subtree is the default. The service-log factory narrows it to base scope, so only
			/// the log object itself is exported.
			/// </summary>
			private ADS_SCOPEENUM scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			/// <summary>
			/// Each factory pairs a base container with a file name and a placeholder. The
			/// ImportContext factory for the same category must use the same file name and
			/// placeholder, or restore will not find or rewrite the data.
			/// </summary>
			public static ExportContext GetContextForAccessControl(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.AccessControlRolesBaseContainerDN,
					caption = Strings.BackupSecurityRoles,
					file = "AccessControl.ldif",
					baseObjectDNReplacement = "[AccessControlReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForBusinessRules(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.BusinessRulesBaseContainerDN,
					caption = Strings.BackupBusinessRules,
					file = "BusinessRules.ldif",
					baseObjectDNReplacement = "[BusinessRulesReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForBusinessUnits(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.BusinessUnitsBaseContainerDN,
					caption = Strings.BackupBusinessUnits,
					file = "BusinessUnits.ldif",
					baseObjectDNReplacement = "[BusinessUnitsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForExtendingObjects(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ExtendingObjectsBaseContainerDN,
					caption = Strings.BackupExtendingObjects,
					file = "ExtendingObjects.ldif",
					baseObjectDNReplacement = "[ExtendingObjectsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			/// <summary>
			/// Returns the subclass so that BackupAdditionalContent also writes per-domain content
			/// files. The filter leaves out five Azure object categories, so those objects are not
			/// in ManagedDomains.ldif.
			/// </summary>
			public static ExportManagedDomainContext GetContextForManagedDomain(BackupRestoreContext backupRestoreContext)
			{
				ExportManagedDomainContext exportContext = new ExportManagedDomainContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ManagedDomainsBaseContainerDN,
					caption = Strings.BackupManageDomains,
					file = "ManagedDomains.ldif",
					baseObjectDNReplacement = "[ManagedDomainsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]",
					ldapFilter = "(&(!(objectCategory=adm-AzureSyncedUser))(!(objectCategory=adm-AzureSyncedGroup))(!(objectCategory=adm-AzureDomainDns))(!(objectCategory=adm-AzureDeletedObjectContainer))(!(objectCategory=adm-AzureOrganizationalUnit)))"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForPropertyPatterns(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.PropertyPatternsBaseContainerDN,
					caption = Strings.BackupPropertyPatterns,
					file = "PropertyPatterns.ldif",
					baseObjectDNReplacement = "[PropertyPatternsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForCustomCommands(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.CustomCommandsBaseContainerDN,
					caption = Strings.BackupCustomCommands,
					file = "CustomCommands.ldif",
					baseObjectDNReplacement = "[CustomCommandsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForWebUISettings(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.WebUISettingsDN,
					caption = Strings.BackupWebUISettings,
					file = "WebUISettings.ldif",
					baseObjectDNReplacement = "[WebUISettingsReplacement-{F4EC082D-7C6F-4561-8680-C6AFA770117A}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForConfigurationSetSettings(BackupRestoreContext backupRestoreContext)
			{
				// The filter is a negation on cn, so the single entry whose cn equals the fixed
				// value is left out of the export.
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ConfigurationSetSettingsDN,
					ldapFilter = FilterBuilder.CreateNegation(FilterBuilder.Create("cn", "8D0F8BBE-20FD-40A2-AD09-8C0005CE348F")),
					caption = Strings.BackupConfigSetSettings,
					file = "ConfigurationSetSettings.ldif",
					baseObjectDNReplacement = "[ConfigurationSetSettings-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				// Runs after the base-DN modifier. It strips the default service administrator's
				// SID from the exported administrators list.
				exportContext.postExportModifiers.Add(new RemoveDefaultServiceAdministratorModifier());
				return exportContext;
			}

			public static ExportContext GetContextForScheduledTasks(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ScheduledTasksContainerDN,
					caption = Strings.BackupScheduledTasks,
					file = "ScheduledTasks.ldif",
					baseObjectDNReplacement = "[ScheduledTasks-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForPasswordSelfService(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.PasswordSelfServiceDN,
					caption = Strings.BackupPasswordSelfService,
					file = "PasswordSelfService.ldif",
					baseObjectDNReplacement = "[PasswordSelfService-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForSmsSettings(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.SmsSettingsDN,
					caption = Strings.BackupSmsSettings,
					file = "SmsSettings.ldif",
					baseObjectDNReplacement = "[SmsSettings-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForSelfServiceClientSettings(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.SelfServiceClientSettingsDN,
					caption = Strings.BackupSelfServiceClientSettings,
					file = "SelfServiceClientSettings.ldif",
					baseObjectDNReplacement = "[SelfServiceClientSettings-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForApprovalRequests(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ApprovalRequestsContainerDN,
					caption = Strings.BackupApprovalRequests,
					file = "ApprovalRequests.ldif",
					baseObjectDNReplacement = "[ApprovalRequests-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				exportContext.scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				return exportContext;
			}

			public static ExportContext GetContextForCommandQueue(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.CommandQueueContainerDN,
					caption = Strings.BackupPendingOperations,
					file = "AdaxesCommandQueueBackup.ldif",
					baseObjectDNReplacement = "[CommandQueue-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				exportContext.scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				return exportContext;
			}

			public static ExportContext GetContextForServiceLog(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ServiceLogDN,
					caption = Strings.BackupServiceLog,
					file = "ServiceLog.ldif",
					baseObjectDNReplacement = "[ServiceLog-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				// Base scope means only the service-log object itself is exported, not any objects
				// beneath it.
				exportContext.scope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
				return exportContext;
			}

			public static ExportContext GetContextForCloudServicesContainer(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.CloudServicesContainerDN,
					caption = Strings.BackupCloudServicesContainer,
					file = "CloudServicesContainer.ldif",
					baseObjectDNReplacement = "[CloudServices-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				exportContext.scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				return exportContext;
			}

			public static ExportContext GetContextForReportsRootContainer(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ReportsRootDN,
					caption = Strings.BackupReports,
					file = "ReportsRoot.ldif",
					baseObjectDNReplacement = "[ReportsRootReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			public static ExportContext GetContextForClientAps(BackupRestoreContext backupRestoreContext)
			{
				ExportContext exportContext = new ExportContext
				{
					baseObjectDN = backupRestoreContext.ServiceInfo.BackendInfo.ClientAppsContainerDN,
					caption = Strings.BackupClientApps,
					file = "ClientApps.ldif",
					baseObjectDNReplacement = "[ClientAppsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]"
				};
				AddPostExportModifiers(exportContext);
				return exportContext;
			}

			/// <summary>
			/// A hook that ExportObjects calls right after ldifde succeeds. It does nothing here
			/// and is overridden only for managed domains.
			/// </summary>
			public virtual void BackupAdditionalContent(BackupRestoreContext context)
			{
			}

			/// <summary>
			/// Every export context gets this modifier first, built from the base DN and its
			/// placeholder. Category-specific modifiers are appended after it.
			/// </summary>
			private static void AddPostExportModifiers(ExportContext exportContext)
			{
				exportContext.postExportModifiers.Add(new ReplaceTailStringModifier(exportContext.BaseObjectDN, exportContext.BaseObjectDNReplacement));
			}
		}

		/// <summary>
		/// Adds a second export step for managed domains, writing each Azure AD domain's content to
		/// its own file.
		/// </summary>
		private class ExportManagedDomainContext : ExportContext
		{
			public override void BackupAdditionalContent(BackupRestoreContext context)
			{
				SearchResultEntryCollection searchResultEntryCollection;
				// The connection is disposed once the one-level search returns. Later work runs on
				// the collected entries, and each domain's backup makes its own connection via
				// AzureManagedDomainContentBackupRestore.
				using (LdapConnection connection = new LdapConnectionBuilder(new LdapDirectoryIdentifier(context.ServiceInfo.BackendInfo.InstanceInfo.Server), context.ServiceAdministratorCredential).Build())
				{
					DirectoryType directoryType = DirectoryType.AzureAD;
					// Matches only children whose adm-DirectoryType holds the integer value of
					// DirectoryType.AzureAD, formatted with the invariant culture so the digits do
					// not depend on the thread culture.
					string filter = FilterBuilder.Create("adm-DirectoryType", ((int)directoryType).ToString(CultureInfo.InvariantCulture));
					// Requesting the attribute "1.1" asks LDAP for no attributes. Only the DNs are
					// needed.
					searchResultEntryCollection = new LdapSearchHelper(connection).FetchOneLevelChildren(context.ServiceInfo.BackendInfo.ManagedDomainsBaseContainerDN, filter, false, "1.1");
				}
				foreach (SearchResultEntry domainEntry in searchResultEntryCollection)
				{
					// The file name embeds the domain's leaf RDN, for example
					// ManagedDomainsContent-CN=Domain1.ldif. ImportManagedDomainsContext later
					// rebuilds the domain DN from that part of the name.
					DN dN = new DN(domainEntry.DistinguishedName);
					using FileStream outputStream = System.IO.File.Create(Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), string.Format(CultureInfo.InvariantCulture, "ManagedDomainsContent-{0}.ldif", dN.Leaf)));
					new AzureManagedDomainContentBackupRestore(context.ServiceAdministratorCredential, context.ServiceInfo.BackendInfo.InstanceInfo, context.ServiceInfo.BackendSchema, domainEntry.DistinguishedName).Backup(outputStream);
				}
			}
		}

		/// <summary>
		/// Describes how one category is restored: the live base DN, the restore and rollback DNs
		/// under the temporary container, the placeholder, and the pre-import record modifiers. The
		/// two flags record which rollback or cleanup steps apply to the category.
		/// </summary>
		private class ImportContext
		{
			private readonly List<LdifRecordModifier> preImportModifiers = new List<LdifRecordModifier>();

			public string BaseContainerDN => baseContainerDN;

			public string BaseContainerDNReplacement => baseContainerDNReplacement;

			public string Caption => caption;

			public string File => file;

			/// <summary>
			/// Set by ImportObjects once the live container may have been moved or replaced.
			/// RollBackRestore acts only on contexts where this is true.
			/// </summary>
			public bool NeedToRollback
			{
				get
				{
					return needToRollback;
				}
				set
				{
					needToRollback = value;
				}
			}

			/// <summary>
			/// Set only when a live container existed and was renamed to the rollback DN.
			/// RestoreComplete then deletes that rollback container.
			/// </summary>
			public bool NeedToDeleteRollbackContainer
			{
				get
				{
					return needToDeleteRollbackContainer;
				}
				set
				{
					needToDeleteRollbackContainer = value;
				}
			}

			/// <summary>
			/// For example, a leaf CN=Business Rules with restore suffix _Restore{T} becomes
			/// CN=Business Rules_Restore{T} directly under the temporary container. The rollback DN
			/// is built the same way with the rollback suffix.
			/// </summary>
			public string RestoreBaseContainerDN => restoreBaseContainerDN;

			public string RollbackBaseContainerDN => rollbackBaseContainerDN;

			public List<LdifRecordModifier> PreImportModifiers => preImportModifiers;

			private string baseContainerDN;

			private string caption;

			private string file;

			private bool needToRollback;

			private string restoreBaseContainerDN;

			private string rollbackBaseContainerDN;

			private string baseContainerDNReplacement;

			private bool needToDeleteRollbackContainer;

			/// <summary>
			/// The suffixes are shared by every category of one restore run, so the restore and
			/// rollback containers of a run can be told apart from those of other runs.
			/// </summary>
			public static ImportContext GetContextForAccessControl(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.AccessControlRolesBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreSecurityRoles;
				importContext.file = "AccessControl.ldif";
				importContext.baseContainerDNReplacement = "[AccessControlReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForBusinessRules(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.BusinessRulesBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "BusinessRules.ldif";
				importContext.caption = Strings.RestoreBusinessRules;
				importContext.baseContainerDNReplacement = "[BusinessRulesReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				// Business rules, custom commands and scheduled tasks also get the trustee-role
				// fix. Reports root adds the same modifier inline.
				AddBusinessRuleSpecificModifiers(importContext);
				return importContext;
			}

			public static ImportContext GetContextForBusinessUnits(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.BusinessUnitsBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "BusinessUnits.ldif";
				importContext.caption = Strings.RestoreBusinessUnits;
				importContext.baseContainerDNReplacement = "[BusinessUnitsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForExtendingObjects(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ExtendingObjectsBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "ExtendingObjects.ldif";
				importContext.caption = Strings.RestoreExtendingObjects;
				importContext.baseContainerDNReplacement = "[ExtendingObjectsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			/// <summary>
			/// Returns the subclass so that, after the LDIF import, the per-domain content files
			/// are restored under the restore container.
			/// </summary>
			public static ImportManagedDomainsContext GetContextForManagedDomains(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportManagedDomainsContext importManagedDomainsContext = new ImportManagedDomainsContext();
				importManagedDomainsContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ManagedDomainsBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importManagedDomainsContext.file = "ManagedDomains.ldif";
				importManagedDomainsContext.caption = Strings.RestoreManageDomains;
				importManagedDomainsContext.baseContainerDNReplacement = "[ManagedDomainsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importManagedDomainsContext, backupRestoreContext);
				return importManagedDomainsContext;
			}

			public static ImportContext GetContextForPropertyPatterns(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.PropertyPatternsBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "PropertyPatterns.ldif";
				importContext.caption = Strings.RestorePropertyPatterns;
				importContext.baseContainerDNReplacement = "[PropertyPatternsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForCustomCommands(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.CustomCommandsBaseContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "CustomCommands.ldif";
				importContext.caption = Strings.RestoreCustomCommands;
				importContext.baseContainerDNReplacement = "[CustomCommandsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				AddBusinessRuleSpecificModifiers(importContext);
				return importContext;
			}

			public static ImportContext GetContextForWebUISettings(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.WebUISettingsDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "WebUISettings.ldif";
				importContext.caption = Strings.RestoreWebUISettings;
				importContext.baseContainerDNReplacement = "[WebUISettingsReplacement-{F4EC082D-7C6F-4561-8680-C6AFA770117A}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForScheduledTasks(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ScheduledTasksContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "ScheduledTasks.ldif";
				importContext.caption = Strings.RestoreScheduledTasks;
				importContext.baseContainerDNReplacement = "[ScheduledTasks-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				AddBusinessRuleSpecificModifiers(importContext);
				return importContext;
			}

			public static ImportContext GetContextForPasswordSelfService(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.PasswordSelfServiceDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestorePasswordSelfService;
				importContext.file = "PasswordSelfService.ldif";
				importContext.baseContainerDNReplacement = "[PasswordSelfService-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForSmsSettings(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.SmsSettingsDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreSmsSettings;
				importContext.file = "SmsSettings.ldif";
				importContext.baseContainerDNReplacement = "[SmsSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForSelfServiceClientSettings(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.SelfServiceClientSettingsDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreSelfServiceClientSettings;
				importContext.file = "SelfServiceClientSettings.ldif";
				importContext.baseContainerDNReplacement = "[SelfServiceClientSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForApprovalRequests(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ApprovalRequestsContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreApprovalRequests;
				importContext.file = "ApprovalRequests.ldif";
				importContext.baseContainerDNReplacement = "[ApprovalRequests-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForConfigurationSetSettings(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ConfigurationSetSettingsDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "ConfigurationSetSettings.ldif";
				importContext.caption = Strings.RestoreConfigSetSettings;
				importContext.baseContainerDNReplacement = "[ConfigurationSetSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				// The attribute aliases and friendly names are taken from data another processor
				// left in CrossProcessorData. Each is added only if a key is present.
				if (backupRestoreContext.CrossProcessorData.ContainsKey("AttributeAliasesToRestore"))
				{
					// The stored alias value is wrapped as a single value. The friendly-names
					// entry below is cast to object[] and used as a multi-valued list, so it must
					// have been stored as object[].
					object[] aliasValues = new object[1] { backupRestoreContext.CrossProcessorData["AttributeAliasesToRestore"] };
					AddAttributeModifier aliasesModifier = new AddAttributeModifier("adm-AttributeAliases", aliasValues, "adm-ConfigurationSetSettings");
					importContext.PreImportModifiers.Add(aliasesModifier);
				}
				if (backupRestoreContext.CrossProcessorData.ContainsKey("AttributeFriendlyNamesToRestore"))
				{
					object[] friendlyNameValues = (object[])backupRestoreContext.CrossProcessorData["AttributeFriendlyNamesToRestore"];
					AddAttributeModifier friendlyNamesModifier = new AddAttributeModifier("adm-AttributeFriendlyNames", friendlyNameValues, "adm-ConfigurationSetSettings");
					importContext.PreImportModifiers.Add(friendlyNamesModifier);
				}
				// The export excludes adm-LicenseInfo, so the license comes from ReadLicense
				// instead. A null result adds nothing.
				byte[] array = backupRestoreContext.ReadLicense();
				if (array != null)
				{
					object[] attributeValues3 = new object[1] { array };
					// AddAttributeModifier leaves a record alone if it already holds the
					// attribute, so these values never overwrite what the LDIF carries.
					AddAttributeModifier item3 = new AddAttributeModifier("adm-LicenseInfo", attributeValues3, "adm-ConfigurationSetSettings");
					importContext.PreImportModifiers.Add(item3);
				}
				return importContext;
			}

			public static ImportContext GetContextForCommandQueue(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.CommandQueueContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestorePendingOperations;
				importContext.file = "AdaxesCommandQueueBackup.ldif";
				importContext.baseContainerDNReplacement = "[CommandQueue-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForServiceLog(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ServiceLogDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreServiceLog;
				importContext.file = "ServiceLog.ldif";
				importContext.baseContainerDNReplacement = "[ServiceLog-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForCloudServicesContainer(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.CloudServicesContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.caption = Strings.RestoreCloudServicesContainer;
				importContext.file = "CloudServicesContainer.ldif";
				importContext.baseContainerDNReplacement = "[CloudServices-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			public static ImportContext GetContextForReportsRoot(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ReportsRootDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "ReportsRoot.ldif";
				importContext.caption = Strings.RestoreReports;
				importContext.baseContainerDNReplacement = "[ReportsRootReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				importContext.preImportModifiers.Add(new FixRequiredDNAttributeModifier("adm-TrusteeRoleCondition", "adm-TrusteeRole"));
				return importContext;
			}

			public static ImportContext GetContextForClientApps(BackupRestoreContext backupRestoreContext, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				ImportContext importContext = new ImportContext();
				importContext.InitCommonFields(backupRestoreContext.ServiceInfo.BackendInfo.ClientAppsContainerDN, restoreSuffix, rollbackSuffix, tmpContainerDN);
				importContext.file = "ClientApps.ldif";
				importContext.caption = Strings.RestoreClientApps;
				importContext.baseContainerDNReplacement = "[ClientAppsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";
				AddCommonModifiers(importContext, backupRestoreContext);
				return importContext;
			}

			/// <summary>
			/// A hook that ImportObjects calls after the LDIF import succeeds, while the data is
			/// still under the restore DN. It does nothing here and is overridden only for managed
			/// domains.
			/// </summary>
			public virtual void RestoreAdditionalContent(BackupRestoreContext context)
			{
			}

			/// <summary>
			/// Takes only the leaf RDN of the original DN, appends the suffix to its value, keeps
			/// its type, and hangs the result under tmpContainerDN.
			/// </summary>
			private static string AddSuffix(string originalStrDN, string suffix, string tmpContainerDN)
			{
				Rdn leaf = new DN(originalStrDN).Leaf;
				DN dN = new DN(tmpContainerDN);
				dN.AddLeaf(new Rdn(leaf.Type, leaf.Value + suffix));
				return dN.ToString();
			}

			/// <summary>
			/// Must run before the modifiers are added, because AddCommonModifiers reads
			/// RestoreBaseContainerDN.
			/// </summary>
			private void InitCommonFields(string baseObjectDN, string restoreSuffix, string rollbackSuffix, string tmpContainerDN)
			{
				baseContainerDN = baseObjectDN;
				restoreBaseContainerDN = AddSuffix(baseObjectDN, restoreSuffix, tmpContainerDN);
				rollbackBaseContainerDN = AddSuffix(baseObjectDN, rollbackSuffix, tmpContainerDN);
			}

			/// <summary>
			/// The order matters: placeholders are turned into restore DNs first, and each later
			/// modifier works on those rewritten DNs.
			/// </summary>
			private static void AddCommonModifiers(ImportContext importContext, BackupRestoreContext backupRestoreContext)
			{
				// Archives whose recorded service version is at most 2.6.6513 get an extra first
				// step, built from the live base DN and the placeholder. For example, version
				// 2.6.6513 gets it and 2.6.6514 does not.
				if (backupRestoreContext.ArchiveInfo.ServiceVersion <= new Version(2, 6, 6513))
				{
					importContext.preImportModifiers.Add(new ReplaceTailStringModifier(importContext.BaseContainerDN, importContext.BaseContainerDNReplacement));
				}
				// Turns the placeholder into the restore container DN. The same pair is also
				// handed to LdifImporter as an LdifImportReplacement in ImportObjects.
				importContext.preImportModifiers.Add(new ReplaceTailStringModifier(importContext.BaseContainerDNReplacement, importContext.RestoreBaseContainerDN));
				importContext.preImportModifiers.Add(new FixDNWithUnsafeCharsModifier(importContext.RestoreBaseContainerDN));
				importContext.preImportModifiers.Add(new FixConflictedNamesModifier());
				importContext.preImportModifiers.Add(new RemoveTombstoneDNsModifier());
				// Added last, so its split of DN-valued attributes into separate modify records
				// happens after all DN rewriting and normalizing.
				importContext.preImportModifiers.Add(new MoveDNModificationToEndModifier());
			}

			private static void AddBusinessRuleSpecificModifiers(ImportContext importContext)
			{
				importContext.preImportModifiers.Add(new FixRequiredDNAttributeModifier("adm-TrusteeRoleCondition", "adm-TrusteeRole"));
			}
		}

		/// <summary>
		/// Restores the per-domain content files that ExportManagedDomainContext wrote.
		/// </summary>
		private class ImportManagedDomainsContext : ImportContext
		{
			public override void RestoreAdditionalContent(BackupRestoreContext context)
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(GetProcessorDirPath(context.ArchiveTmpDirectory));
				// Builds the pattern ManagedDomainsContent-*.ldif, so every domain content file in
				// the processor folder is picked up.
				string searchPattern = string.Format(CultureInfo.InvariantCulture, "ManagedDomainsContent-{0}.ldif", "*");
				FileInfo[] files = directoryInfo.GetFiles(searchPattern);
				foreach (FileInfo fileInfo in files)
				{
					// Strips the prefix and extension to recover the leaf RDN, then appends the
					// restore container DN. For example, ManagedDomainsContent-CN=Domain1.ldif
					// becomes CN=Domain1, followed by the restore DN, because the domain objects
					// at this point exist only under the restore container.
					string restoredDomainDN = Path.GetFileNameWithoutExtension(fileInfo.FullName).Substring("ManagedDomainsContent-".Length) + "," + RestoreBaseContainerDN;
					using FileStream fileStream = System.IO.File.OpenRead(fileInfo.FullName);
					new AzureManagedDomainContentBackupRestore(context.ServiceAdministratorCredential, context.ServiceInfo.BackendInfo.InstanceInfo, context.ServiceInfo.BackendSchema, restoredDomainDN).Restore(fileStream, CancellationToken.None);
				}
			}
		}
		/// <summary>
		/// Extends the modifier context with ServiceInfo. The modifiers below cast their context to
		/// this interface, so they need a BackupLdifRecordModifierContext, or the cast throws.
		/// </summary>
		private interface IBackupLdifRecordModifierContext : ILdifRecordModifierContext
		{
			public ServiceInfo ServiceInfo { get; }
		}

		/// <summary>
		/// Gives modifiers the backend schema and the ServiceInfo of the current backup or restore.
		/// </summary>
		private sealed class BackupLdifRecordModifierContext : IBackupLdifRecordModifierContext, ILdifRecordModifierContext
		{
			public IDirectorySchema Schema { get; }

			public ServiceInfo ServiceInfo { get; }

			public BackupLdifRecordModifierContext(BackupRestoreContext backupRestoreContext)
			{
				Schema = backupRestoreContext.ServiceInfo.BackendSchema;
				ServiceInfo = backupRestoreContext.ServiceInfo;
			}
		}

		/// <summary>
		/// Makes sure objects of the given class carry the given DN attribute. It falls back to the
		/// replicated partition DN when the value is missing or points at a deleted object.
		/// </summary>
		private class FixRequiredDNAttributeModifier : LdifRecordModifier
		{
			private readonly string objectClassName;

			private readonly string attributeName;

			/// <summary>
			/// ModifyRecord uses the same text as an inline literal when it checks values.
			/// </summary>
			private const string deletedObjectSubstring = "\\0ADEL:";

			public FixRequiredDNAttributeModifier(string objectClassName, string attributeName)
			{
				this.objectClassName = objectClassName;
				this.attributeName = attributeName;
			}

			/// <summary>
			/// Returns true when the record was changed. Only Add and Modification records are
			/// inspected.
			/// </summary>
			public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
			{
				IBackupLdifRecordModifierContext backupRestoreModifierContext = (IBackupLdifRecordModifierContext)context;
				if (ldifRecord.Content.ContentType == LdifContentType.Add)
				{
					LdifAddContent ldifAddContent = (LdifAddContent)ldifRecord.Content;
					// The attribute is added only when the object's objectClass values include the
					// class and the attribute is absent. An existing value is kept unchanged.
					if (ContainsObjectClass(ldifAddContent, objectClassName) && GetAttribute(ldifAddContent.Attributes, attributeName) == null)
					{
						DirectoryAttribute directoryAttribute = new DirectoryAttribute(attributeName, backupRestoreModifierContext.ServiceInfo.BackendInfo.ReplicatedPartitionDN);
						ldifAddContent.Attributes.Add(directoryAttribute);
						return true;
					}
				}
				else if (ldifRecord.Content.ContentType == LdifContentType.Modification)
				{
					LdifModifyContent ldifModifyContent = (LdifModifyContent)ldifRecord.Content;
					// Only the first modification that adds this attribute is handled, because the
					// method returns inside the loop.
					foreach (DirectoryAttributeModification modification in ldifModifyContent.Modifications)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(modification.Name, attributeName) || modification.Operation != DirectoryAttributeOperation.Add)
						{
							continue;
						}
						foreach (object value in modification)
						{
							// When any string value contains the deleted-object substring, every
							// value is dropped and replaced by the replicated partition DN.
							if (value is string str && str.IndexOf("\\0ADEL:", StringComparison.OrdinalIgnoreCase) >= 0)
							{
								modification.Clear();
								modification.Add(backupRestoreModifierContext.ServiceInfo.BackendInfo.ReplicatedPartitionDN);
								break;
							}
						}
						// The operation becomes Replace whether or not a value was swapped, and
						// true is reported even if the values did not change.
						modification.Operation = DirectoryAttributeOperation.Replace;
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Compares objectClass values case-insensitively. Returns false when the record has no
			/// objectClass attribute.
			/// </summary>
			private static bool ContainsObjectClass(LdifAddContent addContent, string objectClassName)
			{
				DirectoryAttribute attribute = GetAttribute(addContent.Attributes, "objectClass");
				if (attribute != null)
				{
					foreach (object item in (CollectionBase)attribute)
					{
						if (item is string str && StringComparer.OrdinalIgnoreCase.Equals(str, objectClassName))
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Removes the default service administrator's SID from the configuration-set
		/// administrators list during export.
		/// </summary>
		private class RemoveDefaultServiceAdministratorModifier : LdifRecordModifier
		{
			/// <summary>
			/// Only Add records carrying adm-ConfigurationSetAdministratorsSid are affected. The
			/// values are read as byte arrays and compared byte by byte.
			/// </summary>
			public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
			{
				IBackupLdifRecordModifierContext backupRestoreModifierContext = (IBackupLdifRecordModifierContext)context;
				if (ldifRecord.Content.ContentType != LdifContentType.Add)
				{
					return false;
				}
				LdifAddContent ldifAddContent = (LdifAddContent)ldifRecord.Content;
				DirectoryAttribute attribute = GetAttribute(ldifAddContent.Attributes, "adm-ConfigurationSetAdministratorsSid");
				if (attribute == null)
				{
					return false;
				}
				byte[] defaultServiceAdministratorSid = GetDefaultServiceAdministratorSid(backupRestoreModifierContext.ServiceInfo.DefaultServiceAdministratorSid);
				object[] values = attribute.GetValues(typeof(byte[]));
				for (int i = 0; i < values.Length; i++)
				{
					if (ByteArrayComparer.Default.Equals((byte[])values[i], defaultServiceAdministratorSid))
					{
						// Only the first matching value is removed before returning. If that
						// leaves the attribute empty, the attribute itself is removed from the
						// record.
						attribute.RemoveAt(i);
						if (attribute.Count == 0)
						{
							ldifAddContent.Attributes.Remove(attribute);
						}
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Converts the Sid to its binary form so it can be compared with the byte[] values
			/// stored in the attribute.
			/// </summary>
			private static byte[] GetDefaultServiceAdministratorSid(Sid defaultServiceAdministratorSid)
			{
				byte[] binarySid = new byte[defaultServiceAdministratorSid.BinaryLength];
				defaultServiceAdministratorSid.GetBinaryForm(binarySid, 0);
				return binarySid;
			}
		}

		/// <summary>
		/// Normalizes the record's DN and every string value in it through DNNormalizer, replacing
		/// each one for which Normalize reports true.
		/// </summary>
		private class FixConflictedNamesModifier : LdifRecordModifier
		{
			public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
			{
				bool modified = false;
				// The record is rebuilt with the normalized DN but the same content object, so the
				// attribute edits below still apply to it.
				if (DNNormalizer.Normalize(ldifRecord.DN, out var normalizedDN))
				{
					ldifRecord = new LdifRecord(normalizedDN, ldifRecord.Content);
					modified = true;
				}
				if (ldifRecord.Content.ContentType == LdifContentType.Add)
				{
					foreach (DirectoryAttribute attribute in ((LdifAddContent)ldifRecord.Content).Attributes)
					{
						if (ProcessDirectoryAttribute(attribute))
						{
							modified = true;
						}
					}
				}
				else if (ldifRecord.Content.ContentType == LdifContentType.Modification)
				{
					foreach (DirectoryAttributeModification modification in ((LdifModifyContent)ldifRecord.Content).Modifications)
					{
						if (ProcessDirectoryAttribute(modification))
						{
							modified = true;
						}
					}
				}
				return modified;
			}

			/// <summary>
			/// Edits values in place by index. Values that are not strings, such as binary data,
			/// are skipped.
			/// </summary>
			private static bool ProcessDirectoryAttribute(DirectoryAttribute attribute)
			{
				bool modified = false;
				for (int i = 0; i < attribute.Count; i++)
				{
					string stringValue = attribute[i] as string;
					if (stringValue != null && DNNormalizer.Normalize(stringValue, out var normalizedDN))
					{
						attribute[i] = normalizedDN;
						modified = true;
					}
				}
				return modified;
			}
		}

		/// <summary>
		/// Takes DN-syntax attributes out of an Add record and reissues the writable ones as
		/// separate modify records on the same DN, queued through AddAdditionalRecord.
		/// </summary>
		private class MoveDNModificationToEndModifier : LdifRecordModifier
		{
			/// <summary>
			/// Attributes listed here are removed from the Add record but never reissued, even when
			/// the schema marks them as writable.
			/// </summary>
			private static readonly HashSet<string> NonWritableAttributest = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "adm-PermissionRole", "adm-AssignmentRole" };

			public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
			{
				IBackupLdifRecordModifierContext backupRestoreModifierContext = (IBackupLdifRecordModifierContext)context;
				if (ldifRecord.Content.ContentType != LdifContentType.Add)
				{
					return false;
				}
				LdifAddContent ldifAddContent = (LdifAddContent)ldifRecord.Content;
				List<DirectoryAttribute> dnAttributes = null;
				foreach (DirectoryAttribute attribute in ldifAddContent.Attributes)
				{
					AttributeType attributeType;
					// Attributes missing from the schema are left in the Add record untouched.
					try
					{
						attributeType = backupRestoreModifierContext.Schema.GetAttributeType(attribute.Name);
					}
					catch (DirectorySchemaItemNotFoundException)
					{
						continue;
					}
					// distinguishedName is excluded, so the object's own DN stays in the Add
					// record.
					if (attributeType.Syntax.Type == SyntaxType.DN && !StringComparer.OrdinalIgnoreCase.Equals("distinguishedName", attribute.Name))
					{
						if (dnAttributes == null)
						{
							dnAttributes = new List<DirectoryAttribute>();
						}
						dnAttributes.Add(attribute);
					}
				}
				if (dnAttributes == null)
				{
					return false;
				}
				// The DN attributes are collected first and removed afterwards, because the
				// attribute collection cannot be changed while it is being enumerated.
				foreach (DirectoryAttribute dnAttribute in dnAttributes)
				{
					ldifAddContent.Attributes.Remove(dnAttribute);
					AttributeType dnAttributeType = backupRestoreModifierContext.Schema.GetAttributeType(dnAttribute.Name);
					// Removed attributes that are non-writable or on the blocked list are simply
					// dropped from the restored data.
					if (NonWritableAttributest.Contains(dnAttribute.Name) || !dnAttributeType.CanWrite)
					{
						continue;
					}
					DirectoryAttributeModification directoryAttributeModification = new DirectoryAttributeModification();
					directoryAttributeModification.Name = dnAttribute.Name;
					// A single-valued attribute is written with Replace. A multi-valued one uses
					// Add, so existing values on the object are kept.
					if (dnAttributeType.SingleValued)
					{
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Replace;
					}
					else
					{
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Add;
					}
					directoryAttributeModification.AddRange(dnAttribute.GetValues(typeof(string)));
					// No follow-up record is made when the attribute has no string values. The
					// method still reports true, because the Add record was changed.
					if (directoryAttributeModification.Count != 0)
					{
						LdifModifyContent ldifModifyContent = new LdifModifyContent();
						ldifModifyContent.Modifications.Add(directoryAttributeModification);
						LdifRecord record = new LdifRecord(ldifRecord.DN, ldifModifyContent);
						AddAdditionalRecord(record);
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Adds a fixed attribute with fixed values to Add records of a given object class, unless
		/// the record already has that attribute.
		/// </summary>
		private class AddAttributeModifier : LdifRecordModifier
		{
			private readonly string attributeName;

			private readonly object[] attributeValues;

			private readonly string objectClass;

			public AddAttributeModifier(string attributeName, object[] attributeValues, string objectClass)
			{
				this.attributeName = attributeName;
				this.attributeValues = attributeValues;
				this.objectClass = objectClass;
			}

			public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
			{
				if (!(ldifRecord.Content is LdifAddContent ldifAddContent))
				{
					return false;
				}
				DirectoryAttribute directoryAttribute = null;
				foreach (DirectoryAttribute attribute in ldifAddContent.Attributes)
				{
					// Returns as soon as the attribute is found, even if objectClass has not been
					// seen yet. An existing value always wins.
					if (StringComparer.OrdinalIgnoreCase.Equals(attribute.Name, attributeName))
					{
						return false;
					}
					if (StringComparer.OrdinalIgnoreCase.Equals(attribute.Name, "objectClass"))
					{
						directoryAttribute = attribute;
					}
				}
				// A record without an objectClass attribute is never changed, even when
				// objectClass is null.
				if (directoryAttribute == null)
				{
					return false;
				}
				if (!IsObjectClassMatch(directoryAttribute))
				{
					return false;
				}
				ldifAddContent.Attributes.Add(new DirectoryAttribute(attributeName, attributeValues));
				return true;
			}

			private bool IsObjectClassMatch(DirectoryAttribute objectClassAttr)
			{
				// A null class matches every record that has an objectClass attribute.
				if (objectClass == null)
				{
					return true;
				}
				foreach (object item in (CollectionBase)objectClassAttr)
				{
					if (item is string str && StringComparer.OrdinalIgnoreCase.Equals(str, objectClass))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The leaf added to each partition DN to form the temporary container that holds the
		/// restore and rollback containers.
		/// </summary>
		private const string tmpContainerRdn = "CN=AdaxesRestoreTmp";

		/// <summary>
		/// The file-name and placeholder constants repeat the literals that the ExportContext and
		/// ImportContext factories use inline. The factories are the ones that count.
		/// </summary>
		private const string accessControlFileName = "AccessControl.ldif";

		private const string accessControlReplacement = "[AccessControlReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string businessRulesFileName = "BusinessRules.ldif";

		private const string businessRulesReplacement = "[BusinessRulesReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string businessUnitsFileName = "BusinessUnits.ldif";

		private const string businessUnitsReplacement = "[BusinessUnitsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string extendingObjectsFileName = "ExtendingObjects.ldif";

		private const string extendingObjectsReplacement = "[ExtendingObjectsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string managedDomainsFileName = "ManagedDomains.ldif";

		private const string managedDomainsReplacement = "[ManagedDomainsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string propertyPatternsFileName = "PropertyPatterns.ldif";

		private const string propertyPatternsReplacement = "[PropertyPatternsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string customCommandsFileName = "CustomCommands.ldif";

		private const string customCommandsReplacement = "[CustomCommandsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string webUISettingsFileName = "WebUISettings.ldif";

		private const string webUISettingsReplacement = "[WebUISettingsReplacement-{F4EC082D-7C6F-4561-8680-C6AFA770117A}]";

		private const string configurationSetSettingsFileName = "ConfigurationSetSettings.ldif";

		private const string configurationSetSettingsReplacement = "[ConfigurationSetSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string passwordSelfServiceFileName = "PasswordSelfService.ldif";

		private const string passwordSelfServiceReplacement = "[PasswordSelfService-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string scheduledTasksFileName = "ScheduledTasks.ldif";

		private const string scheduledTasksReplacement = "[ScheduledTasks-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string smsSettingsFileName = "SmsSettings.ldif";

		private const string smsSettingsReplacement = "[SmsSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string approvalRequestsFileName = "ApprovalRequests.ldif";

		private const string approvalRequestsReplacement = "[ApprovalRequests-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string selfServiceClientSettingsFileName = "SelfServiceClientSettings.ldif";

		private const string selfServiceClientSettingsReplacement = "[SelfServiceClientSettings-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string serviceLogFileName = "ServiceLog.ldif";

		private const string serviceLogReplacement = "[ServiceLog-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string cloudServicesContainerFileName = "CloudServicesContainer.ldif";

		private const string cloudServicesContainerReplacement = "[CloudServices-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string reportsRootFileName = "ReportsRoot.ldif";

		private const string reportsRootReplacement = "[ReportsRootReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		private const string clientAppsFileName = "ClientApps.ldif";

		private const string clientAppsReplacement = "[ClientAppsReplacement-{86962A79-CE21-4156-B8DC-697B49505789}]";

		/// <summary>
		/// The same prefix appears as a literal when ImportManagedDomainsContext cuts it off file
		/// names.
		/// </summary>
		private const string managedDomainsContentSuffix = "ManagedDomainsContent-";

		private const string managedDomainsContentFileName = "ManagedDomainsContent-{0}.ldif";

		/// <summary>
		/// Filled during Restore in import order. It stays null until Restore runs, and both
		/// RollBackRestore and RestoreComplete check for that.
		/// </summary>
		private List<ImportContext> contextsToRollback;

		/// <summary>
		/// Built fresh in Backup and again in RestoreComplete. ExportObjects calls it, so it must
		/// be set before any export.
		/// </summary>
		private ConfigurationObjectGuidCorrector configurationObjectGuidCorrector;

		private const string configurationObjectGuidCorrectorDataFileName = "ConfigurationObjectGuidCorrector.xml";

		private const string configurationObjectContainerInfoFileName = "ConfigurationObjectContainerInfo.xml";

		protected override void Backup(BackupRestoreContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// The processor subfolder must exist before ldifde writes the LDIF files into it.
			System.IO.Directory.CreateDirectory(GetProcessorDirPath(context.ArchiveTmpDirectory));
			configurationObjectGuidCorrector = new ConfigurationObjectGuidCorrector(context);
			// Categories are exported one after another. An exception in any export stops the
			// backup, and the corrector data is not saved.
			ExportObjects(context, ExportContext.GetContextForAccessControl(context));
			ExportObjects(context, ExportContext.GetContextForBusinessRules(context));
			ExportObjects(context, ExportContext.GetContextForBusinessUnits(context));
			ExportObjects(context, ExportContext.GetContextForExtendingObjects(context));
			ExportObjects(context, ExportContext.GetContextForManagedDomain(context));
			ExportObjects(context, ExportContext.GetContextForPropertyPatterns(context));
			ExportObjects(context, ExportContext.GetContextForCustomCommands(context));
			ExportObjects(context, ExportContext.GetContextForWebUISettings(context));
			ExportObjects(context, ExportContext.GetContextForConfigurationSetSettings(context));
			ExportObjects(context, ExportContext.GetContextForScheduledTasks(context));
			ExportObjects(context, ExportContext.GetContextForPasswordSelfService(context));
			ExportObjects(context, ExportContext.GetContextForSmsSettings(context));
			ExportObjects(context, ExportContext.GetContextForSelfServiceClientSettings(context));
			ExportObjects(context, ExportContext.GetContextForApprovalRequests(context));
			ExportObjects(context, ExportContext.GetContextForCommandQueue(context));
			ExportObjects(context, ExportContext.GetContextForServiceLog(context));
			ExportObjects(context, ExportContext.GetContextForCloudServicesContainer(context));
			ExportObjects(context, ExportContext.GetContextForReportsRootContainer(context));
			ExportObjects(context, ExportContext.GetContextForClientAps(context));
			// Saved after all exports, so the corrector data covers every file that was written.
			SaveConfigurationObjectGuidCorrectorData(context);
			SaveConfigurationObjectContainerInfo(context);
		}

		/// <summary>
		/// Imports the categories in a fixed order that differs from the backup order. For example,
		/// password self-service is restored right after business units.
		/// </summary>
		protected override void Restore(BackupRestoreContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// A new list each run, so a later rollback touches only this run's contexts.
			contextsToRollback = new List<ImportContext>();
			// One timestamp feeds both suffixes. The restore and rollback containers of one run
			// therefore share the same time text and differ only in the word before it.
			string timestamp = DateTime.Now.ToString(CultureInfo.InvariantCulture);
			string restoreSuffix = "_Restore{" + timestamp + "}";
			string rollbackSuffix = "_Rollback{" + timestamp + "}";
			// Approval requests are restored only when requested and the service is stand-alone.
			// The service is queried when ServiceInfo does not already hold the answer.
			bool restoreApprovalRequests = context.RestoreApprovalRequests;
			if (restoreApprovalRequests)
			{
				bool isStandAlone;
				if (!context.ServiceInfo.IsStandAlong.HasValue)
				{
                    isStandAlone = ServiceInfo.DetermineIsStandAloneService(context.ServiceInfo.BackendInfo.InstanceInfo.Server, context.ServiceAdministratorCredential);
				}
				else
				{
					isStandAlone = context.ServiceInfo.IsStandAlong.Value;
				}
				// For a service that is not stand-alone the request is dropped and logged, not
				// failed. Restore then falls through to copying only the container properties.
				if (!isStandAlone)
				{
					restoreApprovalRequests = false;
					Logger.Log(30014);
				}
			}
			// This check runs before any container is created, so a missing command-queue file
			// fails the restore without changing the directory.
			if (restoreApprovalRequests && !System.IO.File.Exists(Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), "AdaxesCommandQueueBackup.ldif")))
			{
				throw new BackupRestoreException(Strings.ErrorApprovalRequestsNotInBackup);
			}
			// Any leftover temporary container from an earlier run is deleted and then created
			// anew. DeleteContainer treats a missing object as success.
			string tmpContainerDN = GetTmpContainerDN(context.ServiceInfo.BackendInfo.ReplicatedPartitionDN);
			DeleteContainer(context, tmpContainerDN);
			CreateContainer(context, tmpContainerDN);
			// A second temporary container in the local partition. Only the command-queue context
			// is built against it.
			string localTmpContainerDN = GetTmpContainerDN(context.ServiceInfo.BackendInfo.LocalPartitionDN);
			DeleteContainer(context, localTmpContainerDN);
			CreateContainer(context, localTmpContainerDN);
			// Each context joins contextsToRollback before its import. If the import fails before
			// NeedToRollback is set, rollback skips that context.
			ImportContext contextForAccessControl = ImportContext.GetContextForAccessControl(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForAccessControl);
			ImportObjects(context, contextForAccessControl);
			ImportContext contextForBusinessRules = ImportContext.GetContextForBusinessRules(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForBusinessRules);
			ImportObjects(context, contextForBusinessRules);
			ImportContext contextForBusinessUnits = ImportContext.GetContextForBusinessUnits(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForBusinessUnits);
			ImportObjects(context, contextForBusinessUnits);
			ImportContext contextForPasswordSelfService = ImportContext.GetContextForPasswordSelfService(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForPasswordSelfService);
			ImportObjects(context, contextForPasswordSelfService);
			ImportContext contextForExtendingObjects = ImportContext.GetContextForExtendingObjects(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForExtendingObjects);
			ImportObjects(context, contextForExtendingObjects);
			ImportContext contextForManagedDomains = ImportContext.GetContextForManagedDomains(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForManagedDomains);
			ImportObjects(context, contextForManagedDomains);
			ImportContext contextForPropertyPatterns = ImportContext.GetContextForPropertyPatterns(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForPropertyPatterns);
			ImportObjects(context, contextForPropertyPatterns);
			ImportContext contextForCustomCommands = ImportContext.GetContextForCustomCommands(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForCustomCommands);
			ImportObjects(context, contextForCustomCommands);
			ImportContext contextForWebUISettings = ImportContext.GetContextForWebUISettings(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForWebUISettings);
			ImportObjects(context, contextForWebUISettings);
			ImportContext contextForConfigurationSetSettings = ImportContext.GetContextForConfigurationSetSettings(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForConfigurationSetSettings);
			ImportObjects(context, contextForConfigurationSetSettings);
			ImportContext contextForScheduledTasks = ImportContext.GetContextForScheduledTasks(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForScheduledTasks);
			ImportObjects(context, contextForScheduledTasks);
			ImportContext contextForSmsSettings = ImportContext.GetContextForSmsSettings(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForSmsSettings);
			ImportObjects(context, contextForSmsSettings);
			ImportContext contextForSelfServiceClientSettings = ImportContext.GetContextForSelfServiceClientSettings(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForSelfServiceClientSettings);
			ImportObjects(context, contextForSelfServiceClientSettings);
			// The approval-requests context is always built, because its placeholder and base DN
			// are needed in either branch.
			ImportContext contextForApprovalRequests = ImportContext.GetContextForApprovalRequests(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			if (restoreApprovalRequests)
			{
				contextsToRollback.Add(contextForApprovalRequests);
				ImportObjects(context, contextForApprovalRequests);
				// The command queue is the only category placed under localTmpContainerDN, the
				// local-partition temporary container.
				ImportContext contextForCommandQueue = ImportContext.GetContextForCommandQueue(context, restoreSuffix, rollbackSuffix, localTmpContainerDN);
				contextsToRollback.Add(contextForCommandQueue);
				ImportObjects(context, contextForCommandQueue);
			}
			else
			{
				// Without a full restore of approval requests, only a fixed set of the container's
				// own attributes is copied from the backup. Pending requests are left as they are.
				RestoreApprovalRequestContainerProperties(context, contextForApprovalRequests);
			}
			ImportContext contextForServiceLog = ImportContext.GetContextForServiceLog(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForServiceLog);
			ImportObjects(context, contextForServiceLog);
			ImportContext contextForCloudServicesContainer = ImportContext.GetContextForCloudServicesContainer(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForCloudServicesContainer);
			ImportObjects(context, contextForCloudServicesContainer);
			ImportContext contextForReportsRoot = ImportContext.GetContextForReportsRoot(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForReportsRoot);
			ImportObjects(context, contextForReportsRoot);
			ImportContext contextForClientApps = ImportContext.GetContextForClientApps(context, restoreSuffix, rollbackSuffix, tmpContainerDN);
			contextsToRollback.Add(contextForClientApps);
			ImportObjects(context, contextForClientApps);
		}

		/// <summary>
		/// Reverses the container swaps for each context marked NeedToRollback, in the order they
		/// were imported.
		/// </summary>
		protected override void RollBackRestore(BackupRestoreContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");
			if (contextsToRollback == null)
			{
				return;
			}
			foreach (ImportContext importContext in contextsToRollback)
			{
				if (importContext.NeedToRollback)
				{
					// Deletes whatever sits at the live DN, restored data or nothing. A missing
					// object is tolerated by DeleteContainer.
					DeleteContainer(context, importContext.BaseContainerDN);
					// The rollback container exists only if a live container was moved aside for
					// this category.
					if (DoesObjectExist(context, importContext.RollbackBaseContainerDN))
					{
						// With throwTimeoutException false, a rename that fails with error code
						// 1460 is ignored so the remaining contexts are still rolled back.
						RenameContainer(context, importContext.RollbackBaseContainerDN, importContext.BaseContainerDN, throwTimeoutException: false);
					}
				}
			}
		}

		/// <summary>
		/// Finishes a successful restore: it removes the rollback copies of the old containers,
		/// then applies the saved GUID and container data and records restore information on the
		/// service settings object.
		/// </summary>
		protected override void RestoreComplete(BackupRestoreContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");
			if (contextsToRollback != null)
			{
				foreach (ImportContext importContext in contextsToRollback)
				{
					// Only categories whose old live container was actually renamed have a
					// rollback container to delete.
					if (!importContext.NeedToDeleteRollbackContainer)
					{
						continue;
					}
					try
					{
						DeleteContainer(context, importContext.RollbackBaseContainerDN);
					}
					catch (COMException ex)
					{
						Logger.Log(30020, importContext.RollbackBaseContainerDN, ex.Message, new LogMessageOptions
						{
							Exception = ex
						});
					}
				}
			}
			// A fresh corrector is loaded from the archive's saved data. Missing data or any
			// failure while correcting GUIDs is logged and does not fail the completion.
			configurationObjectGuidCorrector = new ConfigurationObjectGuidCorrector(context);
			try
			{
				LoadConfigurationObjectGuidCorrectorData(context);
				configurationObjectGuidCorrector.CorrectGuids();
			}
			catch (Exception ex)
			{
				Logger.Log(30016, ex.Message, new LogMessageOptions
				{
					Exception = ex
				});
			}
			// Unlike the GUID step, exceptions here are not caught and reach the caller.
			LoadConfigurationObjectContainerInfo(context);
			SetRestoreConfigurationInfo(context);
		}

		/// <summary>
		/// For example, a partition DN DC=X gets the leaf CN=AdaxesRestoreTmp, giving the temporary
		/// container's DN beneath that partition.
		/// </summary>
		private static string GetTmpContainerDN(string partitionDN)
		{
			DN dN = new DN(partitionDN);
			dN.AddLeaf("CN=AdaxesRestoreTmp");
			return dN.ToString();
		}

		/// <summary>
		/// Deletes the object at containerDN with referral chasing turned off. A no-such-object
		/// error and error code 1460 are swallowed. Any other directory error is rethrown as a
		/// DirectoryComException.
		/// </summary>
		private static void DeleteContainer(BackupRestoreContext backupRestoreContext, string containerDN)
		{
			LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(backupRestoreContext.ServiceInfo.BackendInfo.InstanceInfo.Server);
			try
			{
				using LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier, backupRestoreContext.ServiceAdministratorCredential).ReferralChasing(ReferralChasingOptions.None).Build();
				LdapDeleteObjectHelper ldapDeleteObjectHelper = new LdapDeleteObjectHelper(connection);
				ldapDeleteObjectHelper.DeleteObject(containerDN);
			}
			catch (DirectoryException ex)
			{
				DirectoryComException comException = new DirectoryErrorExceptionBuilder(ex, backupRestoreContext.ServiceInfo.BackendInfo.InstanceInfo.Server).CreateException();
				if (comException.ErrorCode != ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT) && comException.ErrorCode != ComHresult.FromWin32(1460))
				{
					throw comException;
				}
			}
		}

		/// <summary>
		/// Stores the archive's service version and the credential and approval-request restore
		/// flags, serialized, in adm-RestoreConfigurationInfo on the service settings object.
		/// </summary>
		private static void SetRestoreConfigurationInfo(BackupRestoreContext backupRestoreContext)
		{
			LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(backupRestoreContext.ServiceInfo.BackendInfo.InstanceInfo.Server);
			try
			{
				using LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier, backupRestoreContext.ServiceAdministratorCredential).Build();
				// Any DirectoryException from the write is swallowed, so a failure here leaves the
				// restore reported as complete.
				string attributeValue = new InitRestoreConfigurationInfo(backupRestoreContext.ArchiveInfo.ServiceVersion, backupRestoreContext.CredentialsRestored, backupRestoreContext.RestoreApprovalRequests).Serialize();
				ModifyRequest request = new ModifyRequest(backupRestoreContext.ServiceInfo.BackendInfo.ServiceSettingsObjectDN, DirectoryAttributeOperation.Replace, "adm-RestoreConfigurationInfo", attributeValue);
				connection.SendRequest(request);
			}
			catch (DirectoryException)
			{
			}
		}

		/// <summary>
		/// Exports one category to its LDIF file, applies the post-export modifiers to that file,
		/// and hands the result to the GUID corrector. A category whose base container does not
		/// exist is skipped and gets no file.
		/// </summary>
		private void ExportObjects(BackupRestoreContext backupRestoreContext, ExportContext exportContext)
		{
			if (!DoesObjectExist(backupRestoreContext, exportContext.BaseObjectDN))
			{
				return;
			}
			string ldifFilePath = Path.Combine(GetProcessorDirPath(backupRestoreContext.ArchiveTmpDirectory), exportContext.File);
			// ldifde itself substitutes the base DN with the placeholder as it exports. The
			// ReplaceTailStringModifier added to every context is applied to the file afterwards.
			LdifdeWrapper ldifdeWrapper = new LdifdeWrapper(backupRestoreContext.ServiceInfo.BackendInfo.InstanceInfo)
			{
				LdifFilePath = ldifFilePath,
				SubstitutionFrom = exportContext.BaseObjectDN,
				SubstitutionTo = exportContext.BaseObjectDNReplacement,
				BaseObjectDN = exportContext.BaseObjectDN,
				SearchFilter = exportContext.LdapFilter,
				SearchScope = exportContext.Scope,
				SamLogicEnabled = true
			};
			// These attributes never reach the archive. For example, the license comes back on
			// restore through ReadLicense.
			ldifdeWrapper.ExcludedAttributes.UnionWith(LdifdeWrapper.CommonExcludeAttributes);
			ldifdeWrapper.ExcludedAttributes.UnionWith(new string[5]
			{
				"adm-SyncRootOwnerDN",
				"adm-ExtendingObjectDeletionTime",
				"adm-LicenseInfo",
				"adm-ScheduledTaskLastStartDateTime",
				"adm-ScheduledTaskLastFinishDateTime"
			});
			// adm-LocalDataStorageId is kept in the export only when credentials are being backed
			// up.
			if (!backupRestoreContext.BackupCredentials)
			{
				ldifdeWrapper.ExcludedAttributes.Add("adm-LocalDataStorageId");
			}
			ldifdeWrapper.LogFileLocation = backupRestoreContext.TmpDirectory;
			ldifdeWrapper.Credential = backupRestoreContext.ServiceAdministratorCredential;
			string stdout;
			// Only LdifdeException is turned into a BackupRestoreException with the category
			// caption. Errors from BackupAdditionalContent of other types pass through unchanged.
			try
			{
				stdout = ldifdeWrapper.Run();
				exportContext.BackupAdditionalContent(backupRestoreContext);
			}
			catch (LdifdeException ex)
			{
				throw new BackupRestoreException(FormattedMessageUtils.EnsureAccuracy(ExceptionHelper.FormatMessage("{0}: {1}", exportContext.Caption, ex.Message)));
			}
			// The modifiers read the LDIF file and write a temporary file, which is then copied
			// over the original. The temporary file is deleted even if applying the modifiers
			// fails.
			string tempFileName = Path.GetTempFileName();
			try
			{
				new LdifRecordModifierApplier(exportContext.PostExportModifiers, new BackupLdifRecordModifierContext(backupRestoreContext)).Apply(ldifFilePath, tempFileName);
				System.IO.File.Copy(tempFileName, ldifFilePath, overwrite: true);
			}
			finally
			{
				System.IO.File.Delete(tempFileName);
			}
			// The corrector parses the file after the modifiers ran, so it sees placeholder DNs
			// and the removed administrator SID.
			configurationObjectGuidCorrector.ParseLdifFile(ldifFilePath);
			Logger.Log(30006, new object[] { exportContext.Caption, ldifdeWrapper.GetLaunchAppDisplayString(), stdout });
		}

		/// <summary>
		/// Swaps one category: it imports into the restore container, moves the live container to
		/// the rollback DN, and renames the restore container into place.
		/// </summary>
		private static void ImportObjects(BackupRestoreContext backupRestoreContext, ImportContext importContext)
		{
			string path = Path.Combine(GetProcessorDirPath(backupRestoreContext.ArchiveTmpDirectory), importContext.File);
			bool imported = false;
			// Without a file in the archive nothing is imported. An existing live container is
			// still moved to the rollback DN, and nothing is renamed into its place.
			if (System.IO.File.Exists(path))
			{
				string modifiedLdifPath = Path.GetTempFileName();
				// The modifiers write a temporary copy, which is the file actually imported. The
				// archive's file is left unchanged.
				new LdifRecordModifierApplier(importContext.PreImportModifiers, new BackupLdifRecordModifierContext(backupRestoreContext)).Apply(path, modifiedLdifPath);
				LdifImporter ldifImporter = new LdifImporter(backupRestoreContext.ServiceInfo.BackendInfo.InstanceInfo.Server, backupRestoreContext.ServiceAdministratorCredential, new LdifImportReplacement(importContext.BaseContainerDNReplacement, importContext.RestoreBaseContainerDN));
				try
				{
					// The thread culture is set to en-US before import. It is not reset
					// afterwards.
					Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
					ldifImporter.Import(modifiedLdifPath, CancellationToken.None);
					// Runs only after the LDIF import succeeded. For managed domains, it restores
					// per-domain content under the restore container.
					importContext.RestoreAdditionalContent(backupRestoreContext);
				}
				catch (Exception ex)
				{
					// On failure the partly imported restore container is deleted, ignoring COM
					// errors, before the error is rethrown. The live container has not been moved
					// yet at that point.
					try
					{
						DeleteContainer(backupRestoreContext, importContext.RestoreBaseContainerDN);
					}
					catch (COMException)
					{
					}
					throw new BackupRestoreException(FormattedMessageUtils.EnsureAccuracy(ExceptionHelper.FormatMessage(Strings.ErrorImportConfObjectsTemplate, ex.Message)));
				}
				finally
				{
					if (System.IO.File.Exists(modifiedLdifPath))
					{
						System.IO.File.Delete(modifiedLdifPath);
					}
				}
				Logger.Log(30001, importContext.Caption);
				imported = true;
			}
			// The old container is renamed to the rollback DN rather than deleted, so
			// RollBackRestore can move it back and RestoreComplete can delete it.
			if (DoesObjectExist(backupRestoreContext, importContext.BaseContainerDN))
			{
				RenameContainer(backupRestoreContext, importContext.BaseContainerDN, importContext.RollbackBaseContainerDN, throwTimeoutException: true);
				importContext.NeedToDeleteRollbackContainer = true;
			}
			// Set only after the live container was moved. From this point, rollback deletes the
			// live DN and restores the rollback copy.
			importContext.NeedToRollback = true;
			// With throwTimeoutException true, any rename failure here propagates. The context is
			// already marked, so RollBackRestore can undo it.
			if (imported)
			{
				RenameContainer(backupRestoreContext, importContext.RestoreBaseContainerDN, importContext.BaseContainerDN, throwTimeoutException: true);
			}
		}

		/// <summary>
		/// Every file this processor writes or reads lives in the BackendBackupRestoreProcessor
		/// subfolder of the given directory.
		/// </summary>
		private static string GetProcessorDirPath(string baseDirPath)
		{
			return Path.Combine(baseDirPath, "BackendBackupRestoreProcessor");
		}

		/// <summary>
		/// Moves an object to newDNStr in one LDAP modify-DN request, using the parent and leaf of
		/// the new DN.
		/// </summary>
		private static void RenameContainer(BackupRestoreContext context, string objectDNStr, string newDNStr, bool throwTimeoutException)
		{
			DN dN = new DN(newDNStr);
			LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(context.ServiceInfo.BackendInfo.InstanceInfo.Server);
			try
			{
				using LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier, context.ServiceAdministratorCredential).Build();
				ModifyDNRequest request = new ModifyDNRequest(objectDNStr, dN.Parent.ToString(), dN.Leaf.ToString());
				connection.SendRequest(request);
			}
			catch (DirectoryException ex)
			{
				DirectoryComException comException = new DirectoryErrorExceptionBuilder(ex, context.ServiceInfo.BackendInfo.InstanceInfo.Server).CreateException();
				// Error code 1460 is swallowed only when throwTimeoutException is false. Every
				// other directory error is always rethrown.
				if (throwTimeoutException || comException.ErrorCode != ComHresult.FromWin32(1460))
				{
					throw comException;
				}
			}
		}

		/// <summary>
		/// Creates a plain object of class container at containerDN. It fails if one already
		/// exists, so Restore deletes the temporary container first.
		/// </summary>
		private static void CreateContainer(BackupRestoreContext context, string containerDN)
		{
			LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(context.ServiceInfo.BackendInfo.InstanceInfo.Server);
			try
			{
				using LdapConnection ldapConnection = new LdapConnectionBuilder(directoryIdentifier, context.ServiceAdministratorCredential).Build();
				AddRequest request = new AddRequest(containerDN, "container");
				ldapConnection.SendRequest(request);
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, context.ServiceInfo.BackendInfo.InstanceInfo.Server).CreateException();
			}
		}

		private static bool DoesObjectExist(BackupRestoreContext context, string objectDN)
		{
			LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(context.ServiceInfo.BackendInfo.InstanceInfo.Server);
			try
			{
				using LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier, context.ServiceAdministratorCredential).Build();
				LdapSearchHelper ldapSearchHelper = new LdapSearchHelper(connection);
				// Requesting the attribute "1.1" asks for no attributes. A null entry means the
				// object does not exist.
				SearchResultEntry searchResultEntry = ldapSearchHelper.FetchSingleEntry(objectDN, throwIfNotThere: false, "1.1");
				return searchResultEntry != null;
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, context.ServiceInfo.BackendInfo.InstanceInfo.Server).CreateException();
			}
		}

		/// <summary>
		/// Written as UTF-8 and overwriting any previous file.
		/// LoadConfigurationObjectGuidCorrectorData reads it back with the same encoding.
		/// </summary>
		private void SaveConfigurationObjectGuidCorrectorData(BackupRestoreContext context)
		{
			using StreamWriter writer = new StreamWriter(Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), "ConfigurationObjectGuidCorrector.xml"), append: false, Encoding.UTF8);
			configurationObjectGuidCorrector.SaveData(writer);
		}

		/// <summary>
		/// A missing file, as with archives that lack this data, leaves the corrector with nothing
		/// loaded.
		/// </summary>
		private void LoadConfigurationObjectGuidCorrectorData(BackupRestoreContext context)
		{
			string path = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), "ConfigurationObjectGuidCorrector.xml");
			if (System.IO.File.Exists(path))
			{
				using StreamReader reader = new StreamReader(path, Encoding.UTF8);
				configurationObjectGuidCorrector.LoadData(reader);
			}
		}

		/// <summary>
		/// ConfigurationObjectContainerInfoPersister writes the data, and
		/// LoadConfigurationObjectContainerInfo gives it back to the same persister on restore.
		/// </summary>
		private static void SaveConfigurationObjectContainerInfo(BackupRestoreContext context)
		{
			using StreamWriter writer = new StreamWriter(Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), "ConfigurationObjectContainerInfo.xml"), append: false, Encoding.UTF8);
			ConfigurationObjectContainerInfoPersister.Backup(context, writer);
		}

		/// <summary>
		/// Skips silently when the archive has no container info file.
		/// </summary>
		private static void LoadConfigurationObjectContainerInfo(BackupRestoreContext context)
		{
			string path = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), "ConfigurationObjectContainerInfo.xml");
			if (System.IO.File.Exists(path))
			{
				using StreamReader reader = new StreamReader(path, Encoding.UTF8);
				ConfigurationObjectContainerInfoPersister.Restore(context, reader);
			}
		}

		/// <summary>
		/// Copies selected properties of the approval-requests container from its backup LDIF onto
		/// the live container, without importing any requests.
		/// </summary>
		private static void RestoreApprovalRequestContainerProperties(BackupRestoreContext context, ImportContext approvalRequestsImportContext)
		{
			string path = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), approvalRequestsImportContext.File);
			if (!System.IO.File.Exists(path))
			{
				return;
			}
			try
			{
				using LdifReader ldifReader = new LdifReader(path);
				LdifRecord ldifRecord = ldifReader.ReadRecord();
				// Only the first record is used, and only when its DN is exactly the placeholder
				// string and it is an Add record. Otherwise the method returns without changes.
				if (ldifRecord == null || ldifRecord.DN != approvalRequestsImportContext.BaseContainerDNReplacement)
				{
					return;
				}
				if (!(ldifRecord.Content is LdifAddContent ldifAddContent))
				{
					return;
				}
				// Only these attributes are copied. The set is matched case-insensitively, and
				// each name is removed from it as it is seen.
				HashSet<string> attributeNamesToRestore = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"description",
					"adm-RequestEmailTemplateInitiatedFooter",
					"adm-RequestEmailTemplateInitiatedHeader",
					"adm-RequestEmailTemplateInitiatedSubject",
					"adm-RequestEmailTemplateApprovedFooter",
					"adm-RequestEmailTemplateApprovedHeader",
					"adm-RequestEmailTemplateApprovedSubject",
					"adm-RequestEmailTemplateCancelledFooter",
					"adm-RequestEmailTemplateCancelledHeader",
					"adm-RequestEmailTemplateCancelledSubject",
					"adm-RequestEmailTemplateDeniedFooter",
					"adm-RequestEmailTemplateDeniedHeader",
					"adm-RequestEmailTemplateDeniedSubject",
					"adm-RequestEmailTemplateFailedSubject",
					"adm-RequestEmailTemplateFailedHeader",
					"adm-RequestEmailTemplateFailedFooter",
					"adm-RequestEmailTemplateFontName",
					"adm-RequestEmailTemplateFontSize",
					"adm-ApproveDenyRequestLinksGenerationEnabled"
				};
				LdapDirectoryIdentifier directoryIdentifier = new LdapDirectoryIdentifier(context.ServiceInfo.BackendInfo.InstanceInfo.Server);
				try
				{
					using LdapConnection ldapConnection = new LdapConnectionBuilder(directoryIdentifier, context.ServiceAdministratorCredential).Build();
					// All changes go into one modify request, so the directory applies them
					// together.
					ModifyRequest modifyRequest = new ModifyRequest(approvalRequestsImportContext.BaseContainerDN, Array.Empty<DirectoryAttributeModification>());
					foreach (DirectoryAttribute attribute in ldifAddContent.Attributes)
					{
						if (!attributeNamesToRestore.Contains(attribute.Name))
						{
							continue;
						}
						// Removing the name means a second attribute with the same name in the
						// record is skipped, and what remains in the set afterwards is the list of
						// attributes the backup lacks.
						attributeNamesToRestore.Remove(attribute.Name);
						DirectoryAttributeModification directoryAttributeModification = new DirectoryAttributeModification();
						directoryAttributeModification.Name = attribute.Name;
						// Only string and byte[] values are copied. Values of any other type are
						// dropped.
						foreach (object item in (CollectionBase)attribute)
						{
							if (item is string str)
							{
								directoryAttributeModification.Add(str);
								continue;
							}
							if (item is byte[] val)
							{
								directoryAttributeModification.Add(val);
							}
						}
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Replace;
						modifyRequest.Modifications.Add(directoryAttributeModification);
					}
					// A Replace with no values removes the attribute. So listed attributes that
					// are missing from the backup are cleared on the live container.
					foreach (string missingAttributeName in attributeNamesToRestore)
					{
						DirectoryAttributeModification clearModification = new DirectoryAttributeModification();
						clearModification.Name = missingAttributeName;
						clearModification.Operation = DirectoryAttributeOperation.Replace;
						modifyRequest.Modifications.Add(clearModification);
					}
					ldapConnection.SendRequest(modifyRequest);
				}
				catch (DirectoryException ex)
				{
					throw new DirectoryErrorExceptionBuilder(ex, context.ServiceInfo.BackendInfo.InstanceInfo.Server).CreateException();
				}
				Logger.Log(30013);
			}
			catch (Exception innerException)
			{
				throw new BackupRestoreException(Strings.ErrorRestoreApprovalRequestContainer, innerException);
			}
		}
	}
}
