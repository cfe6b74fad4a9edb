/*
 * Resolves a group from the pipeline or -Identity and writes each of its members to the pipeline,
 * following nested groups when -Recursive is set. The cmdlet keeps parameter values through
 * GetParameter/SetParameter and hands them to the executor built in CreateExecutor through
 * explicit interface members. ProcessRecord runs once per input identity. It resolves the group,
 * asks a membership manager for its members, and builds an output object from each search result.
 * Failures are written as non-terminating errors, so the remaining inputs are still processed.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Gets members of the specified group.
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "AdmGroupMember")]
	public class GetAdmGroupMemberCommand : BaseCommand, IGetAdmGroupMemberCommand
	{
   		
		/// <summary>
		/// The executor reads parameters only through IIdentityCommand and
		/// IGetAdmGroupMemberCommand, so these explicit members forward the cmdlet's parameter
		/// values to it.
		/// </summary>
		object IIdentityCommand.Identity
		{
			get
			{
				return Identity;
			}
		}

        string IIdentityCommand.Partition
        {
            get
            {
                return Partition;
            }
        }
		
		/// <summary>
		/// SwitchParameter converts implicitly to bool, giving true only when -Recursive was
		/// passed.
		/// </summary>
		bool IGetAdmGroupMemberCommand.Recursive
		{
			get
			{
				return Recursive;
			}
		}
					
  		/// <summary>
  		/// Passing this lets the executor read parameters and write output and errors through the
  		/// cmdlet.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmGroupMemberCommandExecutor(this);
		}

		/// <summary>
		/// The identity (DN, GUID, object SID, distinguished name, pre-Windows 2000 logon name, or user principal name) of the object whose members to fetch.
		/// Required for the 'GetAdmGroupMemberCommand' command.
		/// Type: object
		/// </summary>
		[Parameter(ValueFromPipeline = true, Mandatory = true, Position = 0)]
		[ValidateNotNull]		
		public object Identity
		{
			// Null is only the fallback before binding; Mandatory plus ValidateNotNull make
			// PowerShell supply a non-null value before processing.
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter<object>("Identity", value); }
		}

		/// <summary>
		/// Partition in which to lookup the object by identity.
		/// Used for the 'GetAdmGroupMemberCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]		
		public string Partition
		{
			get { return GetParameter<string>("Partition", null); }
			set { SetParameter<string>("Partition", value); }
		}

		/// <summary>
		/// If set, then the cmdlet returns members of all nested AD groups within the current group.
		/// Used for the 'GetAdmGroupMemberCommand' command.
		/// Type: System.Management.Automation.SwitchParameter
		/// </summary>
		[Parameter]
		[ValidateNotNull]		
		public SwitchParameter Recursive
		{
			// The default SwitchParameter(false) makes an omitted -Recursive read as false.
			get { return GetParameter<SwitchParameter>("Recursive", new SwitchParameter(false)); }
			set { SetParameter<SwitchParameter>("Recursive", value); }
		}
	}

    internal class GetAdmGroupMemberCommandExecutor : IdentityCommandExecutor<IGetAdmGroupMemberCommand>
    {
		public GetAdmGroupMemberCommandExecutor(IGetAdmGroupMemberCommand command) : base(command) {}

		public override void BeginProcessing()
        {
        }

		public override void ProcessRecord()
		{
			ADGroup group;
			try
			{
				// Null properties requests only the default property set; the cast assumes the
				// resolver returns an ADGroup for the ADGroup descriptor.
				group = (ADGroup)FetchADEntityByIdentity(null, ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup)));
			}
			catch (IdentityResolvingException e)
			{
				// A failed lookup becomes an InvalidArgument error and this input is skipped,
				// while later pipeline inputs still run.
				var errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "ResolveIdentity",
						ErrorCategory.InvalidArgument, null);
				Command.WriteError(errorRecord);
				return;
			}

			// The ADPrincipal descriptor supplies the property list for the member search and
			// builds non-contact members; contacts are built with the ADObject descriptor instead.
			var adEntityTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal));
            var adObjectTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADObject));
			AdsMembershipManager membershipManager = Connection.CreateMembershipManager();
			try
			{
				// The group is addressed by its ADS path. Because the loop sits inside this try, a
				// COMException raised during enumeration ends output for this group after the
				// members already written.
				IEnumerable<AdmSearchResult> searchResults = membershipManager.GetGroupMembers(group.AdsPath.Path, Command.Recursive, adEntityTypeDescriptor.ConvertToDirectoryProperties(null));
				var createADEntityContext = new CreateADEntityContext(null, Connection);
				foreach (AdmSearchResult adMemberSearchResult in searchResults)
				{
					try
					{
                        // The comparison ignores case, so an ObjectType of "Contact" also takes
                        // the ADObject branch.
                        if (adMemberSearchResult.ObjectType.Equals("contact", StringComparison.OrdinalIgnoreCase))
                        {
                            ADObject adObjectCreated = (ADObject)adObjectTypeDescriptor.ObjectFactory.Create(
                                adMemberSearchResult, createADEntityContext);
                            Command.WriteObject(adObjectCreated, false);
                        }
                        else
                        {
                            ADPrincipal adEntity = (ADPrincipal)adEntityTypeDescriptor.ObjectFactory.Create(
                                adMemberSearchResult, createADEntityContext);
                            Command.WriteObject(adEntity, false);
                        }
					}
					catch (InvalidSearchResultException e)
					{
						// One bad search result is reported and the loop moves on to the next
						// member.
						var errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "CreateFromSearchResult");
						Command.WriteError(errorRecord);
					}
				}
			}
			catch (COMException e)
			{
				// The error category is derived from the COM exception, and the group's path is
				// recorded as the error's target.
				ErrorRecord errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "FetchMembers", 
					ErrorRecordBuilder.GetErrorCategory(e), group.AdsPath.Path);
				Command.WriteError(errorRecord);
			}
		}

		public override void EndProcessing()
        {
        }
    }
}
