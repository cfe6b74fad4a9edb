/*
 * Names well-known directory objects by explicit integer values, running from BackendRootDse at 0
 * to HiddenUserObjectsRootContainer at 21 without gaps; because every value is written out,
 * reordering the members does not renumber them.
 */
namespace Daldalio.Adaxes.Models
{
	public enum WellKnownDirectoryObject
	{
		BackendRootDse = 0,
		PropertyPatternsContainer = 1,
		BusinessUnitsContainer = 2,
		BusinessUnitQueries = 3,
		WebUIConfigurationContainer = 4,
		ManagedDomains = 5,
		CloudServicesM365 = 6,
		ConfigurationSetSettings = 7,
		ServiceSettings = 8,
		Reports = 9,
		ReportOverviews = 10,
		ReportRoot = 11,
		WebUISetting = 12,
		ReplicatedPartition = 13,
		ApprovalRequests = 14,
		ConfigurationRoot = 15,
		CustomCommands = 16,
		ServiceLog = 17,
		SecurityRoles = 18,
		ClientAppContainer = 19,
		DefaultDomain = 20,
		/// <summary>Root container of the hidden user objects.</summary>
		HiddenUserObjectsRootContainer = 21
	}
}
