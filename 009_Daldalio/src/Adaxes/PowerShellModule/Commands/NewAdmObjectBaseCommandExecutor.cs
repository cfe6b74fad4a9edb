namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    /// <summary>
    /// Executor shared by the New-Adm* cmdlets: creates one object per pipeline record under -Path
    /// (or the default container of the object kind), from the -Instance template, the dynamic
    /// parameters and -OtherAttributes, in this order, so a later source wins.
    /// </summary>
    internal class NewAdmObjectBaseCommandExecutor : BaseCommandExecutor<INewAdmObjectBaseCommand>
    {
        /// <summary>
        /// Well-known GUIDs of the default users and computers containers of a domain.
        /// </summary>
        private const string UsersContainerWellKnownGuid = "a9d1ca15768811d1aded00c04fd8d5cd";
        private const string ComputersContainerWellKnownGuid = "aa312825768811d1aded00c04fd8d5cd";

        private readonly ADEntityTypeDescriptor objectTypeDescriptor;

        public NewAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor objectTypeDescriptor, INewAdmObjectBaseCommand command)
            : base(command)
        {
            this.objectTypeDescriptor = objectTypeDescriptor;
        }

        protected ADEntityTypeDescriptor ObjectTypeDescriptor
        {
            get { return objectTypeDescriptor; }
        }

        /// <summary>
        /// The distinguished name of the default users container of the connected domain.
        /// </summary>
        protected string DefaultUsersContainerDN
        {
            get { return GetWellKnownContainerDN(UsersContainerWellKnownGuid); }
        }

        /// <summary>
        /// The distinguished name of the default computers container of the connected domain.
        /// </summary>
        protected string DefaultComputersContainerDN
        {
            get { return GetWellKnownContainerDN(ComputersContainerWellKnownGuid); }
        }

        public override void BeginProcessing()
        {
        }

        public override void ProcessRecord()
        {
            ValidateParameters();

            string parentPath = Command.Path ?? GetDefaultParentContainerPath();
            if (string.IsNullOrEmpty(parentPath))
            {
                Command.WriteError(new ErrorRecord(new ArgumentException(null, "Path"),
                    BuildErrorId(ProcessRecordOperationName), ErrorCategory.InvalidArgument, null));
                return;
            }

            string objectType = GetNewObjectType();
            string relativeName = new Rdn(GetNamingAttribute(objectType), Command.DynamicParameters.Name).ToString();
            if (!Command.ShouldProcess(relativeName + "," + parentPath, "New"))
                return;

            ADEntity target = (ADEntity)Activator.CreateInstance(ObjectTypeDescriptor.ADEntityType);
            CopyPropertiesFromInstance(target);
            CopyPropertiesFromDynamicParameters(target);

            using (AdsObjectAdapter parentAdapter = Connection.OpenObject(parentPath))
            using (AdsObjectAdapter newObject = (AdsObjectAdapter)parentAdapter.Create(objectType, relativeName))
            {
                try
                {
                    newObject.CopyModifications(target);
                    SetNextOperationReason(newObject);
                    newObject.SetInfo();
                    WriteLastOperationExecutionLog(newObject);
                }
                catch (COMException ex)
                {
                    ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                        ErrorRecordBuilder.GetErrorCategory(ex), null);
                    Command.WriteError(errorRecord);
                    WriteLastOperationExecutionLog(newObject);
                    return;
                }

                if (Command.PassThru)
                    WriteObject(newObject, ObjectTypeDescriptor);
            }
        }

        public override void EndProcessing()
        {
        }

        /// <summary>
        /// Without -Path the object goes to the current location of the provider.
        /// </summary>
        protected virtual string GetDefaultParentContainerPath()
        {
            return GetDefaultPathFromCurrentPSPath();
        }

        /// <summary>
        /// The class of the new object; by default the structural class of the descriptor.
        /// </summary>
        protected virtual string GetNewObjectType()
        {
            return ObjectTypeDescriptor.StructuralObjectClass;
        }

        /// <summary>
        /// Copies the dynamic parameters, then -OtherAttributes, onto the new object as updates.
        /// </summary>
        protected virtual void CopyPropertiesFromDynamicParameters(ADEntity target)
        {
            target.AddModifications(Command.DynamicParameters.GetProperties(), ADModificationControlCode.Update);
            if (Command.OtherAttributes != null)
                target.AddModifications(Command.OtherAttributes, ADModificationControlCode.Update);
        }

        /// <summary>
        /// Checks the parameters before anything is created; throws when they contradict each other.
        /// </summary>
        protected virtual void ValidateParameters()
        {
        }

        /// <summary>
        /// Only the writable properties of the template are copied.
        /// </summary>
        private void CopyPropertiesFromInstance(ADEntity target)
        {
            if (Command.Instance == null)
                return;

            ADEntityTypeDescriptor instanceDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(Command.Instance.GetType());
            foreach (ADProperty property in Command.Instance.Properties)
            {
                if (instanceDescriptor.GetPropertyDescriptor(property.Name).HasSetter)
                    target.Properties.SetProperty(new ADModification(property.Name, ADModificationControlCode.Update, property.Values.Value));
            }
        }

        /// <summary>
        /// Organizational units are named by "OU", everything else by "CN".
        /// </summary>
        private static string GetNamingAttribute(string objectType)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "organizationalUnit") ? "OU" : "CN";
        }

        private string GetWellKnownContainerDN(string wellKnownGuid)
        {
            string wellKnownPath = "<WKGUID=" + wellKnownGuid + "," + Connection.RootDse.DefaultNamingContext + ">";
            using (AdsObjectAdapter container = Connection.OpenObject(wellKnownPath))
            {
                return (string)container.Get("distinguishedName");
            }
        }
    }
}
