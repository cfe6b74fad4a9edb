/*
 * Type codes for directory objects with explicit values: 0 to 10 for the first group, then a
 * second group from 100 upward.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum DirectoryObjectTypeCode // ADM_DIRECTORYOBJECTTYPECODE_ENUM
	{
		General = 0,
		Contact = 1,
		User = 2,
		Group = 3,
		Computer = 4,
		DomainDns = 5,
		ResourceMailbox = 6,
		LinkedMailbox = 7,
		PublicFolderMailbox = 8,
		SystemMailbox = 9,
		ManagedServiceAccount = 10,
		BusinessUnit = 100,
		SecurityRole = 101,
		ManagedDomain = 102,
		Report = 103,
		ReportOverview = 104,
		/// <summary>
		/// 106 has no member: ApprovalRequest is 105 and BusinessRule is 107.
		/// </summary>
		ApprovalRequest = 105,
		BusinessRule = 107,
		PropertyPattern = 108,
		CustomCommand = 109,
		ScheduledTask = 110,
		WebConfig = 111,
		ReportSchedule = 112
	}
}
