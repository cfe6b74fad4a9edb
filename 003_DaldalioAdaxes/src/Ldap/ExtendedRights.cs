using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// Extended rights.
	/// </summary>
	/// <remarks>See http://msdn.microsoft.com/en-us/library/ms676822(VS.85).aspx.</remarks>
	public static class ExtendedRights
	{
		/// <summary>
		/// All extended rights.
		/// </summary>
		public static Guid[] AllExtendedRights
		{
			// The array is rebuilt on every read, so a caller that edits the returned array never
			// changes what later callers see. Each read allocates a new array of the listed
			// identifiers.
			get
			{
				// Only identifiers listed here are reported as part of the full set. Defining a
				// new static Guid field below does not add it to this array, so a new right must
				// be listed here as well. Order follows this list, not the order of the field
				// declarations. Because the list reads static readonly fields, it depends on those
				// fields already being initialized, which holds since it is evaluated lazily
				// inside a getter rather than in a field initializer.
				return new Guid[]
				{
					ChangeDomainMaster,
					ChangeInfrastructureMaster,
					ChangePdc,
					ChangeRidMaster,
					ChangeSchemaMaster,
					DoGarbageCollection,
					ManageOptionalFeatures,
					DSCheckStalePhantoms,
					RecalculateHierarchy,
					RecalculateSecurityInheritance,
					RefreshGroupCache,
					UpdateSchemaCache,
					UserForceChangePassword,
					UserChangePassword,
					ReadLoggingInformation,
					ReadSummaryLog,
					RunScript,
					ExecuteAllCustomCommands,
					EnrollDisenrollUser,
					GetPasswordSelfServiceReport,
					SendSms,
					MoveMailbox,
					CreateMailbox,
					DeleteMailbox,
					ExportMailbox,
					EstablishEmailAddress,
					DeleteEmailAddress,
					ArchiveHomeDirectory,
					GenerateReport,
					ConvertToRegularMailbox,
					ConvertToSharedMailbox,
					ConvertToRoomMailbox,
					ConvertToEquipmentMailbox,
					ConvertToAnyMailboxType,
					ResetMultifactorAuthentication,
					RevokeSignInSessions,
				};
			}
		}

		/// <summary>
		/// Permission to modify the domain master role. 
		/// </summary>
		public static readonly Guid ChangeDomainMaster = new Guid("014bf69c-7b3b-11d1-85f6-08002be74fab");

		/// <summary>
		/// Permission to modify the infrastructure master role. 
		/// </summary>
		public static readonly Guid ChangeInfrastructureMaster = new Guid("cc17b1fb-33d9-11d2-97d4-00c04fd8d5cd");

		/// <summary>
		/// Permission to modify the PDC role.
		/// </summary>
		public static readonly Guid ChangePdc = new Guid("bae50096-4752-11d1-9052-00c04fc2d4cf");

		/// <summary>
		/// Permission to modify the RID role.
		/// </summary>
		public static readonly Guid ChangeRidMaster = new Guid("d58d5f36-0a98-11d1-adbb-00c04fd8d5cd");

		/// <summary>
		/// Permission to update the schema FSMO role. To update the schema master role, the user must have this control access right to the schema master domain controller for the Windows 2000 domain in which the change is to be made and must be a member of the Schema Admins group.
		/// </summary>
		public static readonly Guid ChangeSchemaMaster = new Guid("e12b56b6-0a95-11d1-adbb-00c04fd8d5cd");

		/// <summary>
		/// Permission to initiate garbage collection. This allows deleted objects to be physically removed from the database.
		/// </summary>
		public static readonly Guid DoGarbageCollection = new Guid("fec364e0-0a98-11d1-adbb-00c04fd8d5cd");

		/// <summary>
		/// Permission to manage optional features. This right has been designed to extend any partition object, container, or this partition object. When a container object is picked up by assigning an ACE, it is inherited by all the child objects. 
		/// </summary>
		public static readonly Guid ManageOptionalFeatures = new Guid("7c0e2a7c-a419-48e4-a995-10180aad54dd");

		/// <summary>
		/// Permission to clean up stale phantom records. This allows the KCC to clean up stale phantom records. The administrator can specify the stale time limit so that automatic building of the replication topology can be kept in sync with manual repairs to the replication topology. The minimum value for the stale time is 14 days.
		/// </summary>
		public static readonly Guid DSCheckStalePhantoms = new Guid("69ae6200-7f46-11d2-b9ad-00c04f79f805");

		/// <summary>
		/// Permission to recalculate the DNs of every object in the directory.
		/// </summary>
		public static readonly Guid RecalculateHierarchy = new Guid("0bc1554e-0a99-11d1-adbb-00c04fd8d5cd");


		/// <summary>
		/// Permission to recalculate the cross-forest permission mappings for the current domain.
		/// </summary>
		public static readonly Guid RecalculateSecurityInheritance = new Guid("62dd28a8-7f46-11d2-b9ad-00c04f79f805");

		/// <summary>
		/// Permission to refresh cached group memberships. 
		/// </summary>
		public static readonly Guid RefreshGroupCache = new Guid("9432c620-033c-4db7-8b58-14ef6d0bf477");

		/// <summary>
		/// Permission to update the attributeSchema and ClassSchema cache tables.
		/// </summary>
		public static readonly Guid UpdateSchemaCache = new Guid("be2bb760-7f46-11d2-b9ad-00c04f79f805");

		/// <summary>
		/// Permission to change the password and set the PwdLastSet value.
		/// </summary>
		public static readonly Guid UserForceChangePassword = new Guid("00299570-246d-11d0-a768-00aa006e0529");

		/// <summary>
		/// Permission to change the password. This is a subset of User-Force-Change-Password and does not involve manipulation of the PwdLastSet value.
		/// </summary>
		public static readonly Guid UserChangePassword = new Guid("ab721a53-1e2f-11d0-9819-00aa0040529b");
		
		/// <summary>
		/// Permission to send mail as the object.
		/// </summary>
		public static readonly Guid SendAs = new Guid("ab721a54-1e2f-11d0-9819-00aa0040529b");

		/// <summary>
		/// Permission to invalidate all sessions a user has established with Microsoft Entra ID.
		/// </summary>
		public static readonly Guid RevokeSignInSessions = new Guid("671d2982-63d8-427c-b1b0-6fbb13ec2f38");

		/// <summary>
		/// Permission to read logging information.
		/// </summary>
		public static readonly Guid ReadLoggingInformation = new Guid("B5C7D5F3-F235-43ad-A8D7-9D8374892123");

		/// <summary>
		/// Permission to read the logging summary.
		/// </summary>
		public static readonly Guid ReadSummaryLog = new Guid("ED838A5C-56C2-486e-A85E-4D1B23CD2B54");

		/// <summary>
		/// Permission to run any script.
		/// </summary>
		public static readonly Guid RunScript = new Guid("{8B3541F7-E278-4AC7-9FF9-D73220847E52}");

		/// <summary>
		/// Permission to execute any custom command.
		/// </summary>
		public static readonly Guid ExecuteAllCustomCommands = new Guid("{BD3422E8-7737-4232-A1A6-B78CAB5FEA2D}");

		/// <summary>
		/// Permission to enroll or disenroll a user.
		/// </summary>
		public static readonly Guid EnrollDisenrollUser = new Guid("{D81B5354-169B-4482-981D-090484B7A328}");

		/// <summary>
		/// Permission to generate password self-service report.
		/// </summary>
		public static readonly Guid GetPasswordSelfServiceReport = new Guid("{649CDC16-A7E3-4D95-AE01-CECD32C79704}");

		/// <summary>
		/// Permission to send an SMS.
		/// </summary>
		public static readonly Guid SendSms = new Guid("{E783B4EC-83FC-4C51-A0C2-9E3A1FFF9E6A}");

		/// <summary>
		/// Permission to move a mailbox.
		/// </summary>
		public static readonly Guid MoveMailbox = new Guid("{299557F6-C974-4696-BC02-17859F1D613B}");

		/// <summary>
		/// Permission to export a mailbox.
		/// </summary>
		public static readonly Guid ExportMailbox = new Guid("D5E7B1E7-C34F-4458-B33B-CEE66C0FBBC6");

		/// <summary>
		/// Permission to create a mailbox.
		/// </summary>
		public static readonly Guid CreateMailbox = new Guid("{F19E8E0A-C601-4234-86A6-4774197A4B99}");

		/// <summary>
		/// Permission to delete a mailbox.
		/// </summary>
		public static readonly Guid DeleteMailbox = new Guid("{DB382E2C-FA7C-499A-85E4-907CFFE3E3E1}");

		/// <summary>
		/// Permission to establish an email address.
		/// </summary>
		public static readonly Guid EstablishEmailAddress = new Guid("{828D990A-5FA7-4F8D-96D5-2C0F9A833EDF}");

		/// <summary>
		/// Permission to delete an email address.
		/// </summary>
		public static readonly Guid DeleteEmailAddress = new Guid("{6F6D257A-A44E-4EE6-9FF6-1BF5A9144F88}");

		/// <summary>
		/// Permission to archive a home directory.
		/// </summary>
		public static readonly Guid ArchiveHomeDirectory = new Guid("{ADBACEA1-0A7A-407C-9535-D3E51B6AC303}");

		/// <summary>
		/// Permission to generate a report.
		/// </summary>
		public static readonly Guid GenerateReport = new Guid("{D8640203-5F31-49C6-9A32-C880FB45EECA}");

		/// <summary>
		/// Permission to convert any mailbox type to regular mailbox.
		/// </summary>
		public static readonly Guid ConvertToRegularMailbox = new Guid("{86908D09-1566-4698-A315-0E2792A5EB73}");

		/// <summary>
		/// Permission to convert any mailbox type to shared.
		/// </summary>
		public static readonly Guid ConvertToSharedMailbox = new Guid("{A813457B-48DE-4821-A22F-253AAB73D5AE}");

		/// <summary>
		/// Permission to convert any mailbox type to room mailbox.
		/// </summary>
		public static readonly Guid ConvertToRoomMailbox = new Guid("{EF132EAC-7E6F-427A-A958-F10ADF235100}");

		/// <summary>
		/// Permission to convert any mailbox type to equipment mailbox.
		/// </summary>
		public static readonly Guid ConvertToEquipmentMailbox = new Guid("{6BF451CB-DB45-4CF2-A820-CBDD0298157A}");

		/// <summary>
		/// Permission to convert mailbox to any mailbox type.
		/// </summary>
		public static readonly Guid ConvertToAnyMailboxType = new Guid("{89876149-313B-4299-9C4A-5EB82348ED65}");

		/// <summary>
		/// Permission to reset multifactor authentication (MFA).
		/// </summary>
		public static readonly Guid ResetMultifactorAuthentication = new Guid("{E9DB7F44-3799-441F-9719-33F32C20CDC3}");
	}
}
