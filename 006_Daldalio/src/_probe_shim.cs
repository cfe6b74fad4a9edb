// PROBE SHIM (branch all006 only, never on main): empty stand-ins for types still to be written, so that the compiler gets past the declaration layer and reports the method-body errors of all 006. Delete a line when the real type is written.
public class AdmO365TenantCompanyInfo {}
public class DirectoryGroupDto {}
public interface IAdmAggregateExchangeAllowedOperationsInfo {}
public interface IAdmAttributeAliasesOps {}
public interface IAdmAttributeFriendlyNamesOps {}
public interface IAdmCheckForUpdatesQueries {}
public interface IAdmConfigurationSetAdministratorManager {}
public interface IAdmConfigurationSetAdministratorManager2 {}
public interface IAdmConfigurationSetSettings3 {}
public interface IAdmCreateObjectAction {}
public interface IAdmCustomCommandAction {}
public interface IAdmDestinationLocationCondition {}
public interface IAdmDirectoryTypeCondition {}
public interface IAdmExchangeRecipientAction {}
public interface IAdmGetPasswordSelfServiceEnrollmentParametersAction {}
public interface IAdmGroupMembershipCondition2 {}
public interface IAdmLocationCondition {}
public interface IAdmLocationCondition2 {}
public interface IAdmMailEnabledCondition {}
public interface IAdmMailboxEnabledCondition {}
public interface IAdmManagedDomainExchangeOps {}
public interface IAdmManagedDomainLyncOps {}
public interface IAdmManagedDomainRegistrationStatusCallback {}
public interface IAdmMemberAttrOperatorValueCondition {}
public interface IAdmMemberBusinessUnitMembershipCondition {}
public interface IAdmMemberGroupMembershipCondition {}
public interface IAdmMemberSpecificObjectCondition {}
public interface IAdmObjectExistsCondition {}
public interface IAdmParameterADObject {}
public interface IAdmReportDocumentCSV {}
public interface IAdmReportDocumentExtended {}
public interface IAdmReportDocumentFactory {}
public interface IAdmReportDocumentPageLayout {}
public interface IAdmReportDocumentXLSX {}
public interface IAdmReportGeneratorADSearch {}
public interface IAdmReportIncludeObjectConditions {}
public interface IAdmReportScheduledTaskSelfService {}
public interface IAdmRestoreDeletedObjectAction {}
public interface IAdmRolePermissionEntry {}
public interface IAdmSelfScheduleReportAction {}
public interface IAdmSelfServiceClientSettings4 {}
public interface IAdmSelfServiceClientSettings5 {}
public interface IAdmSelfServiceClientSettings6 {}
public interface IAdmServiceSettings {}
public interface IAdmSetAccountOptionsAction {}
public interface IAdmSpecificObjectCondition {}
public interface IAdmTrusteeUserCondition2 {}
public interface IAdmUnmanagedAccountsInfo {}
public interface IAdmUsernamePropertyPatternItem {}
public interface IAdmWebUIDirectoryPropertiesSectionItemDNParams2 {}
public interface IWindowsAuthenticator {}
public class PolicyProvider {}
public class PolicyProviderAttribute {}
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionParameters { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionParametersSourceProviders { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Apps { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Attributes { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.CollectionsAndSearch { class ProbeShim {} }
namespace Daldalio.Adaxes.Contracts { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.GuidesAndCheckins { class ProbeShim {} }
namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Header { class ProbeShim {} }
namespace Daldalio.Adaxes.Interop.Adsi.Management { public interface IAdmAttributeAliasesOps {} }
namespace Daldalio.Adaxes.Interop.Adsi.Reports { public interface IAdmReportColumn {} }
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule { public interface IAdmReportScheduledTaskSelfService {} }
namespace Daldalio.Adaxes.Interop.Adsi { public interface IAdmRestoreDeletedObjectAction {} }
namespace Daldalio.Adaxes.Interop.Adsi.Exchange { public interface IAdmSetExchangeMailParametersAction {} }
namespace Daldalio.Adaxes.Models.WebApp.LinkedAccounts { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.Common.Metadirectory { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.Directory.Search { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Search { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.TargetAccounts { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Toolbar { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.ToolsAdministration { class ProbeShim {} }
public interface IAdmChangeGroupMembershipAction2 {}
