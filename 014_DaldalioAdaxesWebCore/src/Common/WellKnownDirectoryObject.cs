namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Well-known directory objects; the parts above are ordered by position, so add new items only
	/// at the end.
	/// </summary>
	public enum WellKnownDirectoryObject
	{
		BackendRootDse,
		PropertyPatternsContainer,
		BusinessUnitsContainer,
		BusinessUnitQueries,
		WebUIConfigurationContainer,
		ManagedDomains,
		CloudServicesO365,
		ConfigurationSetSettings,
		ServiceSettings, //for License Management and Starting and Stopping the service
		Reports,
		ReportOverviews,
		ReportRoot,
		WebUISetting,
		ReplicatedPartition, // Default Domain Partition
		ApprovalRequests,
		ConfigurationRoot,
		CustomCommands,
		ServiceLog,
		SecurityRoles,
		ClientAppContainer
	}
}
