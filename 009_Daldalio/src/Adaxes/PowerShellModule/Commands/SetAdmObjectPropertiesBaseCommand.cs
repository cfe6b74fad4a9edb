using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary> Provides a base for commands that are responsible for modifying a object attributes in AD.
	/// </summary>
	public abstract class SetAdmObjectPropertiesBaseCommand : OperationReasonCommandBase, IDynamicParameters, ISetAdmObjectPropertiesBaseCommand
	{
		object IIdentityCommand.Identity
		{
			get { return Identity; }
		}

		string IIdentityCommand.Partition
		{
			get { return Partition; }
		}

		/// <summary>
		/// Exposed through the interface so executors read the same lazily built set that
		/// PowerShell bound values into.
		/// </summary>
		PropertyParameterSet ISetAdmObjectPropertiesBaseCommand.DynamicParameters
		{
			get { return DynamicParameters; }
		}

		bool ISetAdmObjectPropertiesBaseCommand.PassThru
		{
			// SwitchParameter converts to bool; an omitted switch reads as false because of the
			// getter default.
			get { return (bool) PassThru; }
		}

		/// <summary> Specify the identity of the object to modify. This can be Distinguished Name of the
		/// object, a Globally Unique Identifier (objectGUID), a Security Identifier (objectSid)
		/// or a User Principal Name (userPrincipalName).
		/// </summary>
		[Parameter(ParameterSetName = "Identity", Position = 0, ValueFromPipeline = true, Mandatory = true)]
		[ValidateNotNull]
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter("Identity", value); }
		}

		/// <summary> Specifies the distinguished name of the Active Directory partition to search
		/// for the given object. This can be set only in conjunction with using one of the GUID,
		/// SID or UPN to identify the object.
		/// </summary>
		[Parameter(ParameterSetName = "Identity")]
		[ValidateNotNullOrEmpty]
		public string Partition
		{
			get { return GetParameter<string>("Partition", null); }
			set { SetParameter("Partition", value); }
		}

		/// <summary> Gets or sets a value indicating whether the object that was modified should be passed along
		/// the pipeline. This parameter defaults to false.
		/// </summary>
		[Parameter]
		[ValidateNotNull]
		public SwitchParameter PassThru
		{
			// Defaults to a false switch so callers never see an unbound value.
			get { return GetParameter("PassThru", new SwitchParameter(false)); }
			set { SetParameter("PassThru", value); }
		}

		/// <summary> Creates the command parameters.
		/// </summary>
		/// <returns> The property parameter set. </returns>
		/// <seealso cref="PropertyParameterSet"/>
		protected abstract PropertyParameterSet CreateDynamicParameters();

		/// <summary> Gets the command dynamic parameters values.
		/// </summary>
		/// <returns> An object containing parameter values. </returns>
		/// <seealso cref="PropertyParameterSet"/>
		public object GetDynamicParameters()
		{
			// PowerShell calls this during binding, so it must return the same instance each time
			// for bound values to stay visible.
			return DynamicParameters;
		}

		protected PropertyParameterSet DynamicParameters
		{
			get
			{
				// Built once on first use; creating it again would drop values already bound.
				if (dynamicParameters == null)
					dynamicParameters = CreateDynamicParameters();
				return dynamicParameters;
			}
		}

		private PropertyParameterSet dynamicParameters;
	}

	/// <summary> Provides a base for commands that are responsible for modifying object attributes in AD.
	/// </summary>
	/// <typeparam name="T"> The command should be implemented ISetAdmObjectBaseCommand interface.</typeparam>
	internal abstract class SetAdmObjectPropertiesBaseCommandExecutor<T> : IdentityCommandExecutor<T>
		where T : class, ISetAdmObjectPropertiesBaseCommand
	{
		/// <summary> Gets the type descriptor instance that describes the type of manipulating object.
		/// </summary>
		/// <seealso cref="ADObjectTypeDescriptor"/>
		protected abstract ADObjectTypeDescriptor ObjectTypeDescriptor { get; }

		/// <summary> Initializes a new instance of the <see cref="SetAdmObjectPropertiesBaseCommandExecutor{T}"/> class.
		/// </summary>
		/// <param name="command"> The command.</param>
		protected SetAdmObjectPropertiesBaseCommandExecutor(T command)
			: base(command)
		{
		}

		#region IIdentityCommandExecutor Members

		/// <summary> Prepares to start processing.
		/// </summary>
		public override void BeginProcessing()
		{
		}

		/// <summary> Processes the command.
		/// </summary>
		public override void ProcessRecord()
		{
			// Nothing to resolve when the Instance parameter set is in use; that path ran in
			// BeginProcessing.
			if (Command.Identity == null)
				return;
			ADObject obj;
			try
			{
				obj = (ADObject)FetchADEntityByIdentity(null, ObjectTypeDescriptor);
			}
			catch (IdentityResolvingException ex)
			{
				ErrorRecord er = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName), ErrorCategory.InvalidArgument, this);
				Command.WriteError(er);
				return;
			}
			// The confirmation prompt shows the distinguished name, and nothing is changed if the
			// user declines.
			if (!Command.ShouldProcess(obj.AdsPath.DN, "Set"))
				return;
			AddModificationsToObject(obj);
			CommitModifications(obj);
		}

		/// <summary> Performs any needed cleanup work after all records have been processed.
		/// </summary>
		public override void EndProcessing()
		{
		}
		#endregion

		/// <summary> Add modifications that represents in &quot;Property@Action:Value hashtable format&quot;
		/// to the specified object.
		/// </summary>
		/// <param name="targetADObject"> An <see cref="ADObject"/> object to which the values should be added.</param>
		protected virtual void AddModificationsToObject(ADObject targetADObject)
		{
			// Hashtable values use the "Property@Action:Value" form: for example @{Add='x'} on a
			// property yields one Add modification for that property.
			Dictionary<string, object> dynamicParams = Command.DynamicParameters.GetProperties();
			List<string> remainingKeys = new List<string>();
			foreach (KeyValuePair<string, object> propNameToParameterValue in dynamicParams)
			{
				Hashtable hashArgs = propNameToParameterValue.Value as Hashtable;
				if (hashArgs == null)
					continue;
				// Every hashtable key is set aside, even an empty table, so it is not later sent
				// as a plain Update with the hashtable as its value.
				remainingKeys.Add(propNameToParameterValue.Key);
				if (hashArgs.Count == 0)
					continue;
				// Only one action per property is allowed; @{Add='a'; Remove='b'} is rejected with
				// the property name.
				if (hashArgs.Count > 1)
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorHashtableValueHamManyItemsTemplate, propNameToParameterValue.Key), propNameToParameterValue.Key);
				foreach (DictionaryEntry kvp in hashArgs)
				{
					ADModificationControlCode operationCode = CreateControlCodeFromKey(kvp.Key, propNameToParameterValue.Key);
					ADModification modification = new ADModification(propNameToParameterValue.Key,
						operationCode, kvp.Value);
					targetADObject.Properties.SetProperty(modification);
				}
			}
			foreach (string key in remainingKeys)
				dynamicParams.Remove(key);
			// Whatever is left is a plain value and replaces the attribute.
			targetADObject.AddModifications(dynamicParams, ADModificationControlCode.Update);
		}

		/// <summary> Commits modifications of the ADObject to Active Directory.
		/// </summary>
		/// <param name="targetADObject"> The ADObject whose modifications should be sent to AD.</param>
		protected virtual void CommitModifications(ADObject targetADObject)
		{
			bool hasModifications = false;
			// Only ADModification entries are changes; if there are none, the directory is not
			// contacted and nothing goes down the pipeline.
			foreach (ADProperty prop in targetADObject.Properties)
			{
				if (prop is ADModification)
				{
					hasModifications = true;
					break;
				}
			}
			if (!hasModifications)
				return;
			using (AdsObjectAdapter obj = Connection.OpenObject(targetADObject.AdsPath.Path))
			{
				// The pending changes are copied onto a freshly opened object, so the commit
				// writes against the object as it is stored now.
				obj.CopyModifications(targetADObject);
				try
				{
					// The reason must be set before SetInfo so that it goes with this commit.
					SetNextOperationReason(obj);
					obj.SetInfo();
					WriteLastOperationExecutionLog(obj);
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					ErrorRecord er = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName), ErrorRecordBuilder.GetErrorCategory(ex), null);
					Command.WriteError(er);
					// The execution log is written on failure too, so the failed operation is
					// reported.
					WriteLastOperationExecutionLog(obj);
					return;
				}
				// Output is written only after a successful commit, because the catch block
				// returns early.
				if (Command.PassThru)
					WriteObject(obj, ObjectTypeDescriptor);
			}
		}

		/// <summary>
		/// Keys are matched without case: "add", "Remove" and "REPLACE" map to Add, Delete and
		/// Update. A key that is not a string, or any other word, throws.
		/// </summary>
		private static ADModificationControlCode CreateControlCodeFromKey(object key, string propertyName)
		{
			string keyAsString = key as string;
			if (keyAsString != null)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(keyAsString, "Add"))
					return ADModificationControlCode.Add;
				if (StringComparer.OrdinalIgnoreCase.Equals(keyAsString, "Remove"))
					return ADModificationControlCode.Delete;
				if (StringComparer.OrdinalIgnoreCase.Equals(keyAsString, "Replace"))
					return ADModificationControlCode.Update;
			}
			throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorHashtableValueInvalidFormatTemplate, propertyName), propertyName);
		}
	}
}
