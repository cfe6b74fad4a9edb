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
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Gets groups of which the specified principal (user, group, foreign security principal) is a member.
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "AdmPrincipalGroupMembership", DefaultParameterSetName = "Identity")]
	public class GetAdmPrincipalGroupMembershipCommand : BaseCommand, IGetAdmPrincipalGroupMembershipCommand
	{
   		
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
		
		bool IGetAdmPrincipalGroupMembershipCommand.Recursive
		{
			get
			{
				return Recursive;
			}
		}
					
		string IGetAdmPrincipalGroupMembershipCommand.ResourceContextServer
		{
			get
			{
				return ResourceContextServer;
			}
		}
			
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmPrincipalGroupMembershipCommandExecutor(this);
		}

		/// <summary>
		/// The identity (DN, GUID, object SID, distinguished name, pre-Windows 2000 logon name, or user principal name) of the user, foreign security principal, or group whose membership to get.
		/// Required for the 'GetAdmPrincipalGroupMembershipCommand' command.
		/// Type: object
		/// </summary>
		[Parameter(ValueFromPipeline = true, Mandatory = true, Position = 0)]
		[ValidateNotNull]		
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter<object>("Identity", value); }
		}

		/// <summary>
		/// Partition in which to lookup the object by identity.
		/// Used for the 'GetAdmPrincipalGroupMembershipCommand' command.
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
		/// If set, then the cmdlet returns groups to which the group or principal belongs as a member and to which its parent groups belong as a member.
		/// Used for the 'GetAdmPrincipalGroupMembershipCommand' command.
		/// Type: System.Management.Automation.SwitchParameter
		/// </summary>
		[Parameter]
		[ValidateNotNull]		
		public SwitchParameter Recursive
		{
			get { return GetParameter<SwitchParameter>("Recursive", new SwitchParameter(false)); }
			set { SetParameter<SwitchParameter>("Recursive", value); }
		}

		/// <summary>
		/// The server name. If specified, the group SID mapping is done on the specified server.
		/// Used for the 'GetAdmPrincipalGroupMembershipCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter]
		[ValidateNotNull]		
		public string ResourceContextServer
		{
			get { return GetParameter<string>("ResourceContextServer", null); }
			set { SetParameter<string>("ResourceContextServer", value); }
		}
	}

    internal class GetAdmPrincipalGroupMembershipCommandExecutor : IdentityCommandExecutor<IGetAdmPrincipalGroupMembershipCommand>
    {
		public GetAdmPrincipalGroupMembershipCommandExecutor(IGetAdmPrincipalGroupMembershipCommand command) : base(command) {}

		/// <summary>
		/// Domain name of Resource Context Server.
		/// </summary>
		private string targetDomainName;

		/// <summary>
		/// Resolves the resource context domain once, since every record is filtered against the
		/// same domain.
		/// </summary>
		public override void BeginProcessing()
        {

			if (!string.IsNullOrEmpty(Command.ResourceContextServer))
			{
				AdsConnection connection;
				// Reuses the current connection when it already targets that server, so no second
				// connection is opened.
				if (StringComparer.OrdinalIgnoreCase.Equals(Command.ResourceContextServer, Connection.Server))
				{
					connection = Connection;
				}
				else
				{
					connection = Connection.CreateConnectionToAnotherServer(Command.ResourceContextServer);
				}

				// Only the domain name is kept, taken from the server's default naming context.
				targetDomainName = new DN(connection.RootDse.DefaultNamingContext).ExtractDomainNameFromDN();
			}
        }

		public override void ProcessRecord()
		{
			ADPrincipal adPrincipal;
			try
			{
				adPrincipal = (ADPrincipal)FetchADEntityByIdentity(null, ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal)) 
	            );

			}
			catch (IdentityResolvingException e)
			{
				var errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "ResolveIdentity",
						ErrorCategory.InvalidArgument, null);
				Command.WriteError(errorRecord);
				return;
			}

			// Without -ResourceContextServer, groups are matched against the principal's own
			// domain, taken from its DN.
			string adPrincipalDomain = targetDomainName ?? new DN(adPrincipal.AdsPath.DN).ExtractDomainNameFromDN();

			var adEntityTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup));

			// Perform membership request.
			AdsMembershipManager membershipManager = Connection.CreateMembershipManager();
			try
			{
				IEnumerable<AdmSearchResult> searchResults = membershipManager.GetParentGroups(adPrincipal.AdsPath.Path, Command.Recursive, adEntityTypeDescriptor.ConvertToDirectoryProperties(null));
				var createADEntityContext = new CreateADEntityContext(null, Connection);
				foreach (AdmSearchResult groupSearchResult in searchResults)
				{
					try
					{
						var group = (ADGroup)adEntityTypeDescriptor.ObjectFactory.Create(groupSearchResult, createADEntityContext);
						
						// Check group scope and domain.
						if (group.GroupScope.HasValue)
						{
							// Universal groups are always written; domain local and global groups
							// only when their domain equals the chosen domain, case-insensitively.
							if (group.GroupScope.Value != ADGroupScope.Universal)
							{
								string groupDomainName = new DN(group.AdsPath.DN).ExtractDomainNameFromDN();
								if (!StringComparer.OrdinalIgnoreCase.Equals(groupDomainName, adPrincipalDomain))
								{
									// Skips the group silently, without writing a warning or
									// error.
									continue;
								}
							}
						}

						Command.WriteObject(group, false);
					}
					catch (InvalidSearchResultException e)
					{
						var errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "CreateFromSearchResult");
						Command.WriteError(errorRecord);
					}
				}
			}
			catch (COMException e)
			{
				ErrorRecord errorRecord = ErrorRecordBuilder.Build(e, GetType(), ProcessRecordOperationName, "FetchParentGroups"
						, ErrorRecordBuilder.GetErrorCategory(e), adPrincipal.AdsPath.Path);
				Command.WriteError(errorRecord);
			}
		}

		public override void EndProcessing()
        {
        }
    }
}
