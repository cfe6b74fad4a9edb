using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary> Represents the Set-AdmObject PowerShell cmdlet.
	/// </summary>
	/// <remarks><para> The Set-AdmObject cmdlet modifies an object in Active Directory. This cmdlet allows
	/// you to add, remove, clear, or replace the values of a property of an object in Active Directory.</para>
	/// <para> Before you run this cmdlet, you have to generate the Adaxes dynamic parameters. </para></remarks>
	[Cmdlet(VerbsCommon.Set, "AdmObject", SupportsShouldProcess = true)]
	public class SetAdmObjectCommand : SetAdmObjectBaseCommand<ADObject>
	{
		protected override CommandExecutor CreateExecutor()
		{
			// The descriptor is looked up for ADObject, so the object is resolved and passed on as
			// a generic directory object.
			return new SetAdmObjectBaseCommandExecutor((ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADObject)), this);
		}

		/// <summary> Create the set of parameters used by this cmdlet.
		/// </summary>
		/// <returns> The new set of parameters. </returns>
		protected override PropertyParameterSet CreateDynamicParameters()
		{
			// A fresh set per command instance, since the base command caches it and binds values
			// into it.
			return new SetAdmObjectParameterSet();
		}
	}

	/// <summary>
	/// Each property stores its value under the property name; a value left unset is not sent to
	/// the directory.
	/// </summary>
	public class SetAdmObjectParameterSet : PropertyParameterSet
	{
		/// <summary>Sets the description for an object.</summary>
		[Parameter(ParameterSetName="Identity")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>Sets the friendly name for an object.</summary>
		[Parameter(ParameterSetName = "Identity")]
		public string DisplayName
		{
			get { return GetPropertyValue<string>("DisplayName"); }
			set { SetPropertyValue("DisplayName", value); }
		}

		/// <summary>Indicates whether an object should be protected from accidental deletion.
		/// This parameter corresponds the "Protect object from accidental deletion" checkbox on the Object tab.</summary>
		[Parameter(ParameterSetName="Identity")]
		public bool? ProtectedFromAccidentalDeletion
		{
			// Nullable so that an omitted switch differs from an explicit false and leaves the
			// current setting alone.
			get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
			set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
		}
	}
}
