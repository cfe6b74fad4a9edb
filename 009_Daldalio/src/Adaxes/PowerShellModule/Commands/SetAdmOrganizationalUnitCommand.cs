using System.Collections;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary> Represents the Set-AdmOrganizationalUnit PowerShell cmdlet.
	/// </summary>
	/// <remarks><para> The Set-AdmOrganizationalUnit cmdlet modifies an organizational unit in Active Directory. This cmdlet
	/// allows you to add, remove, clear, or replace the values of an attribute of an object in Active Directory.</para>
	/// <para> Before you run this cmdlet, you have to generate the Adaxes dynamic parameters. </para></remarks>
	[Cmdlet(VerbsCommon.Set, "AdmOrganizationalUnit", SupportsShouldProcess = true)]
	public class SetAdmOrganizationalUnitCommand : SetAdmObjectBaseCommand<ADOrganizationalUnit>
	{
		protected override CommandExecutor CreateExecutor()
		{
			return new SetAdmObjectBaseCommandExecutor((ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADOrganizationalUnit)), this);
		}

		/// <summary> Create the set of parameters used by this cmdlet.
		/// </summary>
		/// <returns> The new set of parameters. </returns>
		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmOrganizationalUnitParameterSet();
		}
	}

	public class SetAdmOrganizationalUnitParameterSet : PropertyParameterSet
	{
		/// <summary>Specifies the city where the organizational unit is located.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string City
		{
			get { return GetPropertyValue<string>("City"); }
			set { SetPropertyValue("City", value); }
		}

		/// <summary>Specifies the country in which the organizational unit is located.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string Country
		{
			get { return GetPropertyValue<string>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		/// <summary>Sets the description for an organizational unit.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>Specifies the friendly name for the organizational unit.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string DisplayName
		{
			get { return GetPropertyValue<string>("DisplayName"); }
			set { SetPropertyValue("DisplayName", value); }
		}

		/// <summary>Indicates whether an organizational unit should be protected from accidental deletion.
		/// This parameter corresponds the "Protect object from accidental deletion" checkbox on the Object tab.</summary>
		[Parameter(ParameterSetName="Identity")]
		public bool? ProtectedFromAccidentalDeletion
		{
			get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
			set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
		}

		/// <summary>Specifies a user or group that will be associated with the managedBy
		/// property of this organizational unit.</summary>
		/// <value> An object to be associated with the organizational unit' as its manager.
		/// The value of this parameter may be a string specifying the manager SID, a string specifying
		/// its Distinguished Name, an instance of ADPrincipal that returned by Get-AdmPrincipal cmdlet
		/// or an AccountManagement.Principal.</value>
		[Parameter(ParameterSetName="Identity")]
		public object ManagedBy
		{
			get { return GetPropertyValue<object>("ManagedBy"); }
			set { SetPropertyValue("ManagedBy", value); }
		}

		/// <summary>Specifies list of users or groups that will be associated with the managedBy
		/// property of this organizational unit.</summary>
		[Parameter(ParameterSetName="Identity")]
		public Hashtable ManagedByList
		{
			get { return GetPropertyValue<Hashtable>("ManagedByList"); }
			set { SetPropertyValue("ManagedByList", value); }
		}

		/// <summary>Specifies the postal code for the organizational unit's business office.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string PostalCode
		{
			get { return GetPropertyValue<string>("PostalCode"); }
			set { SetPropertyValue("PostalCode", value); }
		}

		/// <summary>Indicates state of an organizational unit.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string State
		{
			get { return GetPropertyValue<string>("State"); }
			set { SetPropertyValue("State", value); }
		}

		/// <summary>Indicates the street address of an organizational unit.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string StreetAddress
		{
			get { return GetPropertyValue<string>("StreetAddress"); }
			set { SetPropertyValue("StreetAddress", value); }
		}
	}
}
