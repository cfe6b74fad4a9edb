/*
 * Implements Set-AdmUser, which handles user objects the same way as the generic set command but
 * adds rules for the password flags. Before the shared modifications are built, the executor makes
 * ChangePasswordAtLogon agree with CannotChangePassword and PasswordNeverExpires. Afterwards it
 * writes pwdLastSet from ChangePasswordAtLogon.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>Cmdlet that modifies an user in Active Directory. This cmdlet allows you
	/// to add, remove, clear, or replace the values of a property of an object in Active Directory.</summary>
	[Cmdlet(VerbsCommon.Set, "AdmUser", SupportsShouldProcess = true)]
	public class SetAdmUserCommand : SetAdmObjectBaseCommand<ADUser>
	{
		protected override CommandExecutor CreateExecutor()
		{
			return new SetAdmUserCommandExecutor(this);
		}

		/// <summary> Create the set of parameters used by this cmdlet.
		/// </summary>
		/// <returns> The new set of parameters. </returns>
		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmUserParameterSet();
		}
	}

	internal class SetAdmUserCommandExecutor : SetAdmObjectBaseCommandExecutor
	{
		public SetAdmUserCommandExecutor(ISetAdmObjectBaseCommand command)
			: base((ADObjectTypeDescriptor) ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser)), command)
		{
		}

		protected override void AddModificationsToObject(ADObject targetADObject)
		{
			SetAdmUserParameterSet p = (SetAdmUserParameterSet)Command.DynamicParameters;
			// A true ChangePasswordAtLogon conflicts with either other flag being true, and that
			// case throws. Otherwise both flags are forced to false so they are also written.
			if (p.ChangePasswordAtLogon.HasValue && p.ChangePasswordAtLogon.Value)
			{
				if (p.CannotChangePassword.HasValue)
				{
					if (p.CannotChangePassword.Value)
						throw new ArgumentException(string.Format(
							CultureInfo.CurrentCulture, Resources.Strings.ErrorBothParamTrueTemplate,
							"ChangePasswordAtLogon", "CannotChangePassword"));
				}
				if (p.PasswordNeverExpires.HasValue)
				{
					if (p.PasswordNeverExpires.Value)
						throw new ArgumentException(string.Format(
							CultureInfo.CurrentCulture, Resources.Strings.ErrorBothParamTrueTemplate,
							"ChangePasswordAtLogon", "PasswordNeverExpires"));
				}
				p.PasswordNeverExpires = false;
				p.CannotChangePassword = false;
			}
			else
			{
				// If either flag is true, ChangePasswordAtLogon is forced to false, which leads to
				// pwdLastSet being set to -1 below.
				if ((p.PasswordNeverExpires.HasValue && p.PasswordNeverExpires.Value)
					|| (p.CannotChangePassword.HasValue && p.CannotChangePassword.Value))
				{
					p.ChangePasswordAtLogon = false;
				}
			}

			// Runs only after the flags are reconciled, because the base reads the same dynamic
			// parameter object.
			base.AddModificationsToObject(targetADObject);

			if (p.ChangePasswordAtLogon.HasValue)
			{
				if (targetADObject == null)
					throw new ArgumentNullException("targetADObject");
				// Maps true to 0 and false to -1. In Active Directory, 0 forces a password change
				// at next logon and -1 sets the value to the current time.
				int value = p.ChangePasswordAtLogon.Value ? 0 : -1;
				ADModification modification = new ADModification("pwdLastSet",
					 ADModificationControlCode.Update, value);
				targetADObject.Properties.SetProperty(modification);
			}
		}
	}
}
