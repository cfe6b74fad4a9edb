using System;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Shared parameters for the Get-Adm* object cmdlets. Identity belongs to its own parameter
	/// set, and the filter, paging and search options belong only to the Filter and LdapFilter
	/// sets.
	/// </summary>
	public abstract class GetAdmObjectBaseCommand : BaseCommand, IGetAdmObjectBaseCommand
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
					
		string IGetAdmObjectBaseCommand.Filter
		{
			get
			{
				return Filter;
			}
		}
					
		string IGetAdmObjectBaseCommand.LdapFilter
		{
			get
			{
				return LdapFilter;
			}
		}
					
		System.Collections.Generic.IList<string> IGetAdmObjectBaseCommand.Properties
		{
			get
			{
				return Properties;
			}
		}
					
		int IGetAdmObjectBaseCommand.ResultPageSize
		{
			get
			{
				return ResultPageSize;
			}
		}
					
		Nullable<int> IGetAdmObjectBaseCommand.ResultSetSize
		{
			get
			{
				return ResultSetSize;
			}
		}
					
		string IGetAdmObjectBaseCommand.SearchBase
		{
			get
			{
				return SearchBase;
			}
		}
					
		ADSearchScope IGetAdmObjectBaseCommand.SearchScope
		{
			get
			{
				return SearchScope;
			}
		}

		/// <summary>
		/// The search filter. Accepts only simple filter format.
		/// Required for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.String
		/// </summary>
		[ValidateNotNullOrEmpty]
		[Parameter(ParameterSetName = "Filter", Mandatory = true)]
		public string Filter
		{
			get { return GetParameter<string>("Filter", null); }
			set
			{
				// A bare "*" is rewritten into a filter on objectClass, so it matches every object
				// rather than being passed on as a literal.
				if (value == "*")
				{
					value = "objectClass -like \"*\"";
				}
				SetParameter<string>("Filter", value);
			}
		}

		/// <summary>
		/// Required for the 'GetAdmObjectBaseCommand' command.
		/// Type: object
		/// </summary>
		[Parameter(ValueFromPipeline = true, ParameterSetName = "Identity", Mandatory = true, Position = 0)]
		[ValidateNotNull]		
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter<object>("Identity", value); }
		}

		/// <summary>
		/// The search filter. Accepts only LDAP filter format.
		/// Required for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.String
		/// </summary>
		[ValidateNotNullOrEmpty]
		[Parameter(ParameterSetName = "LdapFilter", Mandatory = true)]
		public string LdapFilter
		{
			get { return GetParameter<string>("LdapFilter", null); }
			set { SetParameter<string>("LdapFilter", value); }
		}

		/// <summary>
		/// Partition in which to lookup the object by identity.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]		
		public string Partition
		{
			get { return GetParameter<string>("Partition", null); }
			set { SetParameter<string>("Partition", value); }
		}

		/// <summary>
		/// Specifies the properties of the output object to retrieve from the server. Use this parameter to retrieve properties that are not included in the default set.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.String[]
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]
		[Alias("Property")]
		public string[] Properties
		{
			get { return GetParameter<string[]>("Properties", null); }
			set { SetParameter<string[]>("Properties", value); }
		}

		/// <summary>
		/// Specifies the maximum number of objects to return in a single page; i.e. in a single low-level search operation.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.Int32
		/// </summary>
		[Parameter(ParameterSetName = "Filter")]
		[Parameter(ParameterSetName = "LdapFilter")]
		[ValidateNotNullOrEmpty]
		[ValidateRange(0, Int32.MaxValue)]		
		public int ResultPageSize
		{
			// Defaults to 256 per page. ValidateRange allows 0, and what 0 means is left to the
			// search code.
			get { return GetParameter<int>("ResultPageSize", 256); }
			set { SetParameter<int>("ResultPageSize", value); }
		}

		/// <summary>
		/// Specifies the maximum number of objects to return.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.Nullable`1
		/// </summary>
		[Parameter(ParameterSetName = "Filter")]
		[Parameter(ParameterSetName = "LdapFilter")]
		public Nullable<int> ResultSetSize
		{
			get { return GetParameter<Nullable<int>>("ResultSetSize", null); }
			set
			{
				// Null means no limit. Zero or a negative value is rejected in the setter, because
				// ValidateRange cannot express a nullable bound.
				if (value.HasValue && value.Value <= 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				SetParameter<Nullable<int>>("ResultSetSize", value);
			}
		}

		/// <summary>
		/// Specifies an Active Directory path to search under.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter(ParameterSetName = "Filter")]
		[Parameter(ParameterSetName = "LdapFilter")]
		[ValidateNotNull]		
		public string SearchBase
		{
			get { return GetParameter<string>("SearchBase", null); }
			set { SetParameter<string>("SearchBase", value); }
		}

		/// <summary>
		/// Specifies the scope of an Active Directory search.
		/// Used for the 'GetAdmObjectBaseCommand' command.
		/// Type: Daldalio.Adaxes.PowerShellModule.Directory.ADSearchScope
		/// </summary>
		[Parameter(ParameterSetName = "Filter")]
		[Parameter(ParameterSetName = "LdapFilter")]
		[ValidateNotNullOrEmpty]
		
		public virtual ADSearchScope SearchScope
		{
			// With no scope given, the search covers the whole subtree under SearchBase.
			get { return GetParameter<ADSearchScope>("SearchScope", ADSearchScope.Subtree); }
			set { SetParameter<ADSearchScope>("SearchScope", value); }
		}
	}

    /// <summary>
    /// Executor shared by the typed Get-Adm* cmdlets; the descriptor it receives decides which
    /// class -Identity resolves to.
    /// </summary>
    internal class GetAdmObjectBaseCommandExecutor<T> : IdentityCommandExecutor<T>
        where T : class, IGetAdmObjectBaseCommand
    {
        private readonly ADEntityTypeDescriptor objectTypeDescriptor;

        public GetAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor objectTypeDescriptor, T command)
            : base(command)
        {
            this.objectTypeDescriptor = objectTypeDescriptor;
        }

		/// <summary>
		/// Only the Identity parameter set is handled here; when Identity is null this method
		/// writes nothing.
		/// </summary>
		public override void ProcessRecord()
		{
            if (Command.Identity != null)
			{
                ADObject adObject;
                try
                {
					adObject = (ADObject)FetchADEntityByIdentity(Command.Properties, ObjectTypeDescriptor);
                }
                catch (Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers.IdentityResolvingException e)
                {
                    // Resolution failures are written as non-terminating errors, so later pipeline
                    // input is still processed.
                    var errorRecord = new ErrorRecord(e, "GetAdmObjectBaseCommandExecutor:ProcessRecord", ErrorCategory.InvalidArgument, this);
                    Command.WriteError(errorRecord);
                    return;
                }

                Command.WriteObject(adObject, false);
			}
		}

        public override void BeginProcessing()
        {
        }

        public override void EndProcessing()
        {
        }

        /// <summary>
        /// Virtual so that subclasses can pick the descriptor per call instead of using the one
        /// passed to the constructor.
        /// </summary>
        protected virtual ADEntityTypeDescriptor ObjectTypeDescriptor
        {
            get { return objectTypeDescriptor; }
        }
    }
}
