/*
 * Creates user objects on top of the shared new-object executor. It chooses the parent container
 * and object class, and turns password parameters into directory attribute changes. Each override
 * casts the command's dynamic parameters to NewAdmUserParameterSet, so a different parameter set
 * type would throw InvalidCastException.
 */
using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    internal class NewAdmUserCommandExecutor : NewAdmObjectBaseCommandExecutor
    {
        public NewAdmUserCommandExecutor(INewAdmObjectBaseCommand command)
			: base(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser)), command)
		{
		}

        protected override string GetDefaultParentContainerPath()
        {
			// On a global catalog connection no default container is returned; otherwise the users
			// container DN is used.
			return Connection.IsServerGlobalCatalog ? null : DefaultUsersContainerDN;
        }
        
        protected override string GetNewObjectType()
        {
            var parameters = (NewAdmUserParameterSet) Command.DynamicParameters;	
            // An explicit Type such as "inetOrgPerson" is used as given; a null or empty Type
            // falls back to "user".
            if (!String.IsNullOrEmpty(parameters.Type))
            {
                return parameters.Type;
            }
            return "user";
        }

        protected override void CopyPropertiesFromDynamicParameters(ADEntity target)
        {
			base.CopyPropertiesFromDynamicParameters(target);

	        var parameters = (NewAdmUserParameterSet) Command.DynamicParameters;	
            if (parameters.AccountPassword != null)
            {
	            // The password is converted and written to unicodePwd, the directory attribute
	            // that holds account passwords.
	            var modification = new ADModification(
					"unicodePwd",
					ADModificationControlCode.Update,
					Daldalio.Adaxes.Adsi.Utils.AdsiConvert.ConvertPasswordToUnicodePwd(parameters.AccountPassword));
				target.Properties.SetProperty(modification);
            }
            // pwdLastSet 0 forces a password change at next logon, and -1 marks the password as
            // just set. Only an explicit $true gives 0; null and $false both write -1, so
            // pwdLastSet is always set.
            if (parameters.ChangePasswordAtLogon != null && parameters.ChangePasswordAtLogon.Value)
            {
				var modification = new ADModification(
					"pwdLastSet",
					ADModificationControlCode.Update,
					0);
				target.Properties.SetProperty(modification);
            }
            else
            {
				var modification = new ADModification(
					"pwdLastSet",
					ADModificationControlCode.Update,
					-1);
				target.Properties.SetProperty(modification);
			}
       }

		protected override void ValidateParameters()
		{
			var parameters = (NewAdmUserParameterSet) Command.DynamicParameters;	
			// Rejects only the case where both are explicitly $true; a null or $false in either
			// one passes.
			if (parameters.ChangePasswordAtLogon != null 
			    && parameters.ChangePasswordAtLogon.Value)
			{
				if (parameters.PasswordNeverExpires != null
					&& parameters.PasswordNeverExpires.Value)
				{
					throw new ArgumentException(
						String.Format(
							System.Globalization.CultureInfo.CurrentCulture,
							Strings.ErrorPropertyCanNotSetAnotherPropTemplate,
							"ChangePasswordAtLogon",
							"PasswordNeverExpires"));
				}
			}
		}
	}
}
