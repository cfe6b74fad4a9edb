using System;
using System.Collections;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary> Provides a base for commands that are responsible for modifying a AD object.
	/// </summary>
	public abstract class SetAdmObjectBaseCommand<T> : SetAdmObjectPropertiesBaseCommand, ISetAdmObjectBaseCommand
		where T : ADEntity
	{
		/// <summary>
		/// Explicit interface members let the non-generic executor read the parameters without
		/// knowing the entity type T.
		/// </summary>
		ADEntity ISetAdmObjectBaseCommand.Instance
		{
			get { return Instance; }
		}

		Hashtable ISetAdmObjectBaseCommand.Add
		{
			get { return Add; }
		}

		string[] ISetAdmObjectBaseCommand.Clear
		{
			get { return Clear; }
		}

		Hashtable ISetAdmObjectBaseCommand.Replace
		{
			get { return Replace; }
		}

		Hashtable ISetAdmObjectBaseCommand.Remove
		{
			get { return Remove; }
		}

		/// <summary> Gets or sets an object to which information should be set.
		/// </summary>
		/// <value> The object that should be modified. </value>
		[Parameter(ParameterSetName = "Instance", Mandatory = true)]
		[ValidateNotNull]
		public virtual T Instance
		{
			// Returns default(T) when the Instance parameter was never bound, which the executor
			// treats as the Identity parameter set.
			get { return GetParameter<T>("Instance", default(T)); }
			set { SetParameter("Instance", value); }
		}

		/// <summary> Gets or sets the attributes to append to the existing values.
		/// </summary>
		/// <value> Hashtable containing pairs - LDAPDisplayName:Value of the attributes that should
		/// be appended to the existing values.
		/// </value>
		/// <seealso cref="Replace"/><seealso cref="Clear"/><seealso cref="Remove"/>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]
		public virtual Hashtable Add
		{
			get { return GetParameter<Hashtable>("Add", null); }
			set
			{
				// Checked on top of ValidateNotNullOrEmpty before the table is stored, so a bad
				// value fails at binding time.
				ValidateParameter(value, "Add");
				SetParameter("Add", value);
			}
		}

		/// <summary> Gets or sets the attributes that should be cleared.
		/// </summary>
		/// <value> An array of attribute names that should be cleared. </value>
		/// <seealso cref="Add"/><seealso cref="Replace"/><seealso cref="Remove"/>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]
		public virtual string[] Clear
		{
			// Each name listed here is cleared by setting its value to null on the target object.
			get { return GetParameter<string[]>("Clear", null); }
			set { SetParameter("Clear", value); }
		}

		/// <summary> Gets or sets the attributes that specify the value to delete.
		/// </summary>
		/// <value> Hashtable containing pairs - LDAPDisplayName:Value of the attributes that should
		/// be deleted. The specified values are deleted from the existing
		/// attribute value set. </value>
		/// <seealso cref="Add"/><seealso cref="Replace"/><seealso cref="Clear"/>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]
		public virtual Hashtable Remove
		{
			get { return GetParameter<Hashtable>("Remove", null); }
			set
			{
				ValidateParameter(value, "Remove");
				SetParameter("Remove", value);
			}
		}

		/// <summary> Gets or sets the attributes value are to be replaced.
		/// </summary>
		/// <value> Hashtable containing pairs - LDAPDisplayName:Value of the attributes
		/// that should be replaced. </value>
		/// <seealso cref="Add"/><seealso cref="Clear"/><seealso cref="Remove"/>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]
		public virtual Hashtable Replace
		{
			get { return GetParameter<Hashtable>("Replace", null); }
			set
			{
				ValidateParameter(value, "Replace");
				SetParameter("Replace", value);
			}
		}
	}

	/// <summary>
	/// Shared executor for Set-AdmObject, Set-AdmOrganizationalUnit and Set-AdmUser; the type
	/// descriptor decides which kind of object is fetched and written to the pipeline.
	/// </summary>
	internal class SetAdmObjectBaseCommandExecutor : SetAdmObjectPropertiesBaseCommandExecutor<ISetAdmObjectBaseCommand>
	{
		readonly ADObjectTypeDescriptor objectTypeDescriptor;
		public SetAdmObjectBaseCommandExecutor(ADObjectTypeDescriptor objectTypeDescriptor, ISetAdmObjectBaseCommand command)
			: base(command)
		{
			this.objectTypeDescriptor = objectTypeDescriptor;
		}

		public override void BeginProcessing()
		{
			// With the Identity parameter set, Instance is null and the work happens per record in
			// ProcessRecord instead.
			if (Command.Instance == null)
				return;
			ADObject instance = (ADObject)Command.Instance;
			// An instance without a path cannot be reopened for writing, so it is rejected rather
			// than skipped.
			if (instance.AdsPath == null)
				throw new ArgumentException(Resources.Strings.ErrorInstanceValueIsIvalid);
			if (!Command.ShouldProcess(instance.AdsPath.DN, "Set"))
				return;
			// The Instance path commits without calling AddModificationsToObject, so only changes
			// already held by the instance are sent; Add, Replace, Remove, Clear and dynamic
			// parameters belong to the Identity set.
			CommitModifications(instance);
		}

		protected override ADObjectTypeDescriptor ObjectTypeDescriptor
		{
			get { return objectTypeDescriptor; }
		}

		protected override void AddModificationsToObject(ADObject targetADObject)
		{
			// Dynamic parameters go first, then Add, Clear, Remove and Replace, so for the same
			// attribute the later step is the one left on the object.
			base.AddModificationsToObject(targetADObject);
			if (Command.Add != null)
				targetADObject.AddModifications(Command.Add, ADModificationControlCode.Add);
			if (Command.Clear != null)
			{
				foreach (string attrName in Command.Clear)
					targetADObject.SetPropertyValue(attrName, null);
			}
			if (Command.Remove != null)
				targetADObject.AddModifications(Command.Remove, ADModificationControlCode.Delete);
			if (Command.Replace != null)
				targetADObject.AddModifications(Command.Replace, ADModificationControlCode.Update);
		}
	}
}
