/*
 * Adds a principal to, or removes it from, a set of groups given once per command. BeginProcessing
 * resolves each MemberOf identity to a group, opens it on a connection to the group's own domain
 * and keeps these adapters in parentGroups. ProcessRecord then resolves each incoming principal,
 * requires its SID, asks ShouldProcess and writes a member append or delete to every kept group,
 * committing each group separately. EndProcessing disposes the kept adapters, so BeginProcessing
 * must run before any ProcessRecord call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.Utils;
using DN = Daldalio.Adaxes.Ldap.DN;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	internal class SetAdmPrincipalGroupMembershipCommandExecutor : IdentityCommandExecutor<ISetAdmPrincipalGroupMembershipCommand>
	{
		/// <summary>
		/// Chooses the ADSI control code and the message templates once from the operation, so
		/// ProcessRecord needs no branching of its own.
		/// </summary>
		class ChangeGroupMembershipOperationInfo
		{
			public ChangeGroupMembershipOperationInfo(ChangeGroupMembershipOperation operation)
			{
				switch (operation)
				{
					case ChangeGroupMembershipOperation.Add:
						operationControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;
						sidUnavailableErrorMessage = Resources.Strings.ErrorAddObjectToGroupNoSidTemplate;
						shouldProcessCaption = Resources.Strings.AddMemberShouldProcessCaption;
						shouldProcessVerboseDescription = Resources.Strings.AddMemberSchouldProcessDescriptionTemplate;
						shouldProcessVerboseWarning = Resources.Strings.AddMemberShouldProcessWarningTemplate;
						break;
					// Any operation other than Add, not only a remove value, gets the delete code
					// and the removal messages.
					default:
						operationControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
						sidUnavailableErrorMessage = Resources.Strings.ErrorRemoveObjectFromGroupNoSidTemplate;
						shouldProcessCaption = Resources.Strings.RemoveMemberShouldProcessCaption;
						shouldProcessVerboseDescription = Resources.Strings.RemoveMemberShouldProcessDescriptionTemplate;
						shouldProcessVerboseWarning = Resources.Strings.RemoveMemberShouldProcessWarningTemplate;
						break;
				}
			}

			public string SidUnavailableErrorMessage
			{
				get { return sidUnavailableErrorMessage; }
			}

			public ADS_PROPERTY_OPERATION_ENUM OperationControlCode
			{
				get { return operationControlCode; }
			}

			public string ShouldProcessVerboseDescription
			{
				get { return shouldProcessVerboseDescription; }
			}

			public string ShouldProcessVerboseWarning
			{
				get { return shouldProcessVerboseWarning; }
			}

			public string ShouldProcessCaption
			{
				get { return shouldProcessCaption; }
			}

			readonly string sidUnavailableErrorMessage;
			readonly ADS_PROPERTY_OPERATION_ENUM operationControlCode;
			readonly string shouldProcessVerboseDescription;
			readonly string shouldProcessVerboseWarning;
			readonly string shouldProcessCaption;
		}

		private readonly ChangeGroupMembershipOperationInfo operationInfo;
		/// <summary>
		/// Stays null when MemberOf was not given. It is shared by every ProcessRecord call and its
		/// adapters are disposed only in EndProcessing.
		/// </summary>
		private List<AdsObjectAdapter> parentGroups;

		public SetAdmPrincipalGroupMembershipCommandExecutor(ChangeGroupMembershipOperation operation, ISetAdmPrincipalGroupMembershipCommand command)
			: base(command)
		{
			operationInfo = new ChangeGroupMembershipOperationInfo(operation);
		}

		public override void BeginProcessing()
		{
			if (Command.MemberOf != null)
			{
				parentGroups = new List<AdsObjectAdapter>(Command.MemberOf.Count);
				foreach (object identity in Command.MemberOf)
				{
					// A group that fails to resolve is reported and skipped, so the list may hold
					// fewer groups than MemberOf and the command still goes on with the rest.
					try
					{
						IdentityResolvingContext ctx = new IdentityResolvingContext(Connection, identity, 
							ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADGroup)));
						// Allows a group to be found outside the current connection's partition,
						// which is why the connection is chosen per group below.
						ctx.CanUseGlobalSearch = true;
						ADGroup adGroup = (ADGroup) FetchADEntityByIdentity(ctx);
						AdsConnection connToUse;
						// The domain taken from the group's DN is compared with the connection's
						// server, ignoring case. For example, a group whose domain differs from
						// Connection.Server is opened through a new connection to that domain.
						string domainName = Transform.ExtractDomainNameFromDN(new DN(adGroup.AdsPath.DN));
						if (StringComparer.OrdinalIgnoreCase.Equals(domainName, Connection.Server))
							connToUse = Connection;
						else
							connToUse = Connection.CreateConnectionToAnotherServer(domainName);
						AdsObjectAdapter group = connToUse.OpenObject(adGroup.AdsPath.Path);
						parentGroups.Add(group);
					}
					catch (IdentityResolvingException ex)
					{
						ErrorRecord er = ErrorRecordBuilder.Build(ex, GetType(), BeginProcessOperationName, "MemberOfIdentityNotResolved");
						Command.WriteError(er);
					}
				}
			}
		}

		public override void ProcessRecord()
		{
			// If MemberOf was not given, no principal is resolved at all. If it was given but no
			// group resolved, the list is empty, the loop below does nothing and only PassThru
			// output remains.
			if (parentGroups == null)
				return;
			ADPrincipal principal;
			ADEntityTypeDescriptor objectTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal));

			try
			{
				principal = (ADPrincipal)FetchADEntityByIdentity(null, objectTypeDescriptor);
			}
			catch (Directory.IdentityResolvers.IdentityResolvingException ex)
			{
				ErrorRecord er = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
					ErrorCategory.InvalidArgument, this);
				Command.WriteError(er);
				return;
			}
			// The member value is built from the SID, so a principal without one is reported and
			// skipped while later pipeline records still run.
			if (principal.Sid == null)
			{
				ErrorRecord er = ErrorRecordBuilder.Build(new CommandExecutingException(
						string.Format(CultureInfo.CurrentCulture, operationInfo.SidUnavailableErrorMessage, principal.AdsPath.Path)),
						GetType(), ProcessRecordOperationName, "SidUnavailable");
				Command.WriteError(er);
				return;
			}
			string vebose = string.Format(CultureInfo.CurrentCulture, operationInfo.ShouldProcessVerboseDescription, principal.AdsPath.Path);
			string warning = string.Format(CultureInfo.CurrentCulture, operationInfo.ShouldProcessVerboseWarning, principal.AdsPath.Path);
			if (!Command.ShouldProcess(vebose, warning, operationInfo.ShouldProcessCaption))
				return;
			string principalSidPath = AdsiUtils.ConvertSidToObjectPath(principal.Sid);
			foreach (AdsObjectAdapter group in parentGroups)
			{
				// PutEx only stages the change, and SetInfo commits it for this group alone. A COM
				// failure on one group is reported, the remaining groups are still processed, and
				// the execution log is written either way.
				group.PutEx(operationInfo.OperationControlCode, "member", new object[] { principalSidPath });
				try
				{
					SetNextOperationReason(group);
					group.SetInfo();
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					ErrorRecord er = ErrorRecordBuilder.Build(ex, GetType(), ProcessRecordOperationName, "SetGroupInfo");
					Command.WriteError(er);
				}
				WriteLastOperationExecutionLog(group);
			}
			// Reopens the principal so the object written reflects its state after the membership
			// changes.
			if (Command.PassThru)
			{
				using (AdsObjectAdapter adsObject = Connection.OpenObject(principal.AdsPath.Path))
					WriteObject(adsObject, objectTypeDescriptor);
			}
		}

		public override void EndProcessing()
		{
			if (parentGroups != null)
			{
				foreach (AdsObjectAdapter group in parentGroups)
					group.Dispose();
			}
		}
	}
}
