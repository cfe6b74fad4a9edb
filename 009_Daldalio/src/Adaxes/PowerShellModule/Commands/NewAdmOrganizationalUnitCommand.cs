/*
 * Defines the New-AdmOrganizationalUnit cmdlet, which pairs the shared new-object executor with a
 * parameter set of address, description, management and protection fields. The executor is
 * configured with the organizational-unit type descriptor. Every parameter except Name reads and
 * writes through the inherited property store, keyed by the parameter's own name. Name keeps the
 * base field and only gains binding attributes here.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet("New", "AdmOrganizationalUnit", SupportsShouldProcess = true)]
    public class NewAdmOrganizationalUnitCommand : NewAdmObjectBaseCommand<ADOrganizationalUnit>
	{
		protected override CommandExecutor CreateExecutor()
		{
			// No executor subclass is used here; the base executor receives the
			// organizational-unit type descriptor directly, whereas the user cmdlet uses a
			// subclass.
			return new NewAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADOrganizationalUnit)), this);
		}

		protected override NewAdmObjectBaseParameterSet CreateDynamicParameters()
		{
			return new NewAdmOrganizationalUnitParameterSet();
		}
	}

	public class NewAdmOrganizationalUnitParameterSet : NewAdmObjectBaseParameterSet
	{

		[Parameter(
			ValueFromPipelineByPropertyName = true
		)]
		public string City
		{
			get
			{
				return GetPropertyValue<string>("City");
			}
			set
			{
				SetPropertyValue("City", value);
			}
		}

		[Parameter(
			ValueFromPipelineByPropertyName = true
		)]
		public string Country
		{
			get
			{
				return GetPropertyValue<string>("Country");
			}
			set
			{
				SetPropertyValue("Country", value);
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true)]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true)]
		public string DisplayName
		{
			get
			{
				return GetPropertyValue<string>("DisplayName");
			}
			set
			{
				SetPropertyValue("DisplayName", value);
			}
		}

		/// <summary>
		/// Nullable, so the parameter can hold a state that is neither $true nor $false.
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true
		)]
		public bool? ProtectedFromAccidentalDeletion
		{
			get
			{
				return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion");
			}
			set
			{
				SetPropertyValue("ProtectedFromAccidentalDeletion", value);
			}
		}

		#region ManagedBy, ManagedByList

		/// <summary>
		/// Typed as object, so the binder accepts any value here, such as a string or a directory
		/// object, without conversion.
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true
		)]
		public object ManagedBy
		{
			get
			{
				return GetPropertyValue<object>("ManagedBy");
			}
			set
			{
				SetPropertyValue("ManagedBy", value);
			}
		}

		/// <summary>
		/// Unlike the other parameters, this one belongs only to the "Identity" parameter set and
		/// does not bind from the pipeline.
		/// </summary>
		[Parameter(
			ParameterSetName="Identity"
		)]
		public string[] ManagedByList
		{
			get
			{
				return GetPropertyValue<string[]>("ManagedByList");
			}
			set
			{
				SetPropertyValue("ManagedByList", value);
			}
		}

		#endregion



		/// <summary>
		/// Redeclared to add Position 1 and pipeline binding by property name; the value is still
		/// held in the base class field.
		/// </summary>
		[Parameter(
			Position = 1,
			ValueFromPipelineByPropertyName = true
		)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true
		)]
		public string PostalCode
		{
			get
			{
				return GetPropertyValue<string>("PostalCode");
			}
			set
			{
				SetPropertyValue("PostalCode", value);
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true
		)]
		public string State
		{
			get
			{
				return GetPropertyValue<string>("State");
			}
			set
			{
				SetPropertyValue("State", value);
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true
		)]
		public string StreetAddress
		{
			get
			{
				return GetPropertyValue<string>("StreetAddress");
			}
			set
			{
				SetPropertyValue("StreetAddress", value);
			}
		}
	}
}
