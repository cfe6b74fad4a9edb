/*
 * Extends the generic object executor for computers with one step: after the base modifications,
 * ChangePasswordAtLogon is turned into a pwdLastSet update on the target.
 */
using System;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    internal class SetAdmComputerCommandExecutor : SetAdmObjectBaseCommandExecutor
    {
        #region Lifetime
        public SetAdmComputerCommandExecutor(ISetAdmObjectBaseCommand command)
            : base((ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer)), command)
        {
        }
        #endregion

        #region Methods
        protected override void AddModificationsToObject(ADObject targetADObject)
        {
            if (targetADObject == null)
            {
                throw new ArgumentNullException("targetADObject");
            }

            base.AddModificationsToObject(targetADObject);

            SetAdmComputerParameterSet parameterSet = (SetAdmComputerParameterSet)Command.DynamicParameters;

            // Null means the parameter was not given, and pwdLastSet is left alone. $true writes
            // 0, the Active Directory value that forces a password change at next logon. $false
            // writes -1, which removes that requirement.
            if (parameterSet.ChangePasswordAtLogon != null)
            {
                int pwdLastSet = parameterSet.ChangePasswordAtLogon.Value ? 0 : -1;
                ADModification pwdLastSetModification = new ADModification("pwdLastSet", ADModificationControlCode.Update, pwdLastSet);
                targetADObject.Properties.SetProperty(pwdLastSetModification);
            }
        }
        #endregion
    }
}
