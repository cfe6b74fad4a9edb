namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

    /// <summary>
    /// Executor of New-AdmComputer: the object goes to the default computers container unless
    /// -Path is given, and the password parameters are written as the directory expects them.
    /// </summary>
    internal class NewAdmComputerCommandExecutor : NewAdmObjectBaseCommandExecutor
    {
        public NewAdmComputerCommandExecutor(INewAdmObjectBaseCommand command)
            : base(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer)), command)
        {
        }

        /// <summary>
        /// A global catalog has no default container, so the parent must come from -Path.
        /// </summary>
        protected override string GetDefaultParentContainerPath()
        {
            return Connection.IsServerGlobalCatalog ? null : DefaultComputersContainerDN;
        }

        protected override void CopyPropertiesFromDynamicParameters(ADEntity target)
        {
            base.CopyPropertiesFromDynamicParameters(target);

            var parameters = (NewAdmComputerParameterSet)Command.DynamicParameters;
            if (parameters.AccountPassword != null)
            {
                target.Properties.SetProperty(new ADModification(
                    "unicodePwd",
                    ADModificationControlCode.Update,
                    AdsiConvert.ConvertPasswordToUnicodePwd(parameters.AccountPassword)));
            }
            // A pwdLastSet of 0 means the password must be changed at next logon; -1 clears that.
            if (parameters.ChangePasswordAtLogon != null)
            {
                target.Properties.SetProperty(new ADModification(
                    "pwdLastSet",
                    ADModificationControlCode.Update,
                    parameters.ChangePasswordAtLogon.Value ? 0 : -1));
            }
        }
    }
}
