/*
 * Changes or resets an account password. BeginProcessing rejects Reset combined with OldPassword.
 * ProcessRecord then resolves the identity, asks ShouldProcess and opens the object as IADsUser.
 * It either resets the password with SetPassword or changes it with ChangePassword. Any password
 * not given as a parameter is read from the host, and a new one is read twice until both entries
 * match. The operation reason is set before the change, and the execution log is written after a
 * change is made or after a COM failure.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;
using System.Security;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;

namespace Daldalio.Adaxes.PowerShellModule.Commands 
{
    /// <summary>
    /// Inherits the ADAccount type descriptor, so identities resolve as accounts. Every method
    /// casts Command.DynamicParameters to SetAdmAccountPasswordParameterSet, so the command must
    /// supply that type.
    /// </summary>
    internal class SetAdmAccountPasswordCommandExecutor : SetAdmAccountPropertiesCommandExecutor
    {
        #region Lifetime
        public SetAdmAccountPasswordCommandExecutor(ISetAdmObjectPropertiesBaseCommand command)
            :base(command)
        {
        }
        #endregion

        #region Overrides
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", 
            MessageId="System.Management.Automation.RuntimeException.#ctor(System.String)", 
            Justification="Final")]
        public override void BeginProcessing()
        {
            // Runs once, before any pipeline record, so the conflict stops the command before any
            // password is touched. A reset takes no old password, so passing both is a binding
            // error rather than one value being silently ignored.
            SetAdmAccountPasswordParameterSet parameterSet = (SetAdmAccountPasswordParameterSet)Command.DynamicParameters;
            if (parameterSet.Reset == true && parameterSet.OldPassword != null)
            {
                string msg = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorBothParamsCanNotSpecifiedTemplate,
                    "OldPassword", "Reset");
                throw new ParameterBindingException(msg);
            }
        }

        public override void ProcessRecord()
        {
            // With no identity there is nothing to act on, and the record is skipped without an
            // error.
            if (Command.Identity == null)
            {
                return;
            }

            ADObject targetADObject;
            try
            {
                targetADObject = (ADObject)FetchADEntityByIdentity(null, ObjectTypeDescriptor);
            }
            catch (IdentityResolvingException ex)
            {
                // An unresolvable identity becomes a non-terminating error, so the remaining
                // pipeline records are still processed.
                ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName), ErrorCategory.InvalidArgument, 
                    this);
                Command.WriteError(errorRecord);
                return;
            }

            // Honours -WhatIf and -Confirm, showing the distinguished name as the target.
            if (!Command.ShouldProcess(targetADObject.AdsPath.DN, "Set"))
            {
                return;
            }

            using (AdsObjectAdapter adsObject = Connection.OpenObject(targetADObject.AdsPath.Path))
            {
                IADsUser adsUser = adsObject.AdsObject as IADsUser;
                // Only objects exposing IADsUser can take a password. Anything else ends the
                // command with a terminating NotSupportedException, unlike the per-record
                // resolution error above.
                if (adsUser == null)
                {
                    string msg = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorDirectoryObjectNotSupportPwdSetTemplate, targetADObject.AdsPath.Path);
                    throw new NotSupportedException(msg);
                }

                SetAdmAccountPasswordParameterSet parameterSet = (SetAdmAccountPasswordParameterSet)Command.DynamicParameters;
                try
                {
                    // Called on the adapter before the password call, which is the next operation
                    // made through it.
                    SetNextOperationReason(adsObject);

                    bool setPassword = false;
                    string targetPath = targetADObject.AdsPath.Path;
                    // Reset uses the administrative SetPassword, which needs no old password.
                    // Otherwise ChangePassword requires the current one and prompts for it when it
                    // is missing.
                    if (parameterSet.Reset == true)
                    {
                        setPassword = SetPassword(adsUser, targetPath);
                    }
                    else
                    {
                        setPassword = ChangePassword(adsUser, targetPath);
                    }
                    // The log is written only when a password was actually sent. Both helpers
                    // return false when no password could be obtained.
                    if(setPassword)
                    {
                        WriteLastOperationExecutionLog(adsObject);
                    }
                }
                catch (COMException ex)
                {
                    // A COM failure is reported for this record and still logged. The record then
                    // ends without PassThru output.
                    ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName), 
                        ErrorRecordBuilder.GetErrorCategory(ex),
                        null);
                    Command.WriteError(errorRecord);
                    WriteLastOperationExecutionLog(adsObject);
                    return;
                }

                if (Command.PassThru)
                {
                    WriteObject(adsObject, ObjectTypeDescriptor);
                }
            }
        }
        #endregion Overrides

        #region Methods
        /// <summary>
        /// Shows a prompt naming the object, then reads the current password masked. No
        /// confirmation entry is asked for the old password.
        /// </summary>
        private SecureString PromptOldPassword(string distinguishedName)
        {
            Command.WriteHost(string.Format(CultureInfo.CurrentCulture, Strings.PromptForCurrentPassword, distinguishedName));
            Command.WriteHost(Strings.Password);
            return Command.ReadHostPassword();
        }

        /// <summary>
        /// Repeats both prompts until MatchPassword reports equal entries. The loop only leaves on
        /// a match and returns the first entry.
        /// </summary>
        private SecureString PromptNewPassword(string distinguishedName)
        {
            SecureString newPassword;
            while (true)
            {
                Command.WriteHost(string.Format(CultureInfo.CurrentCulture, Strings.PromptForNewPassword, distinguishedName));
                Command.WriteHost(Strings.Password);
                newPassword = Command.ReadHostPassword();
                Command.WriteHost(Strings.RepeatPassword);
                SecureString repeatPassword = Command.ReadHostPassword();

                if (MatchPassword(newPassword, repeatPassword))
                {
                    break;
                }
                Command.WriteHost(Strings.PasswordsDidNotMatch);
            }
            return newPassword;
        }

        /// <summary>
        /// Takes NewPassword or, when it is null, the prompted one. The SecureString is converted
        /// to a string because IADsUser.SetPassword takes a string.
        /// </summary>
        private bool SetPassword(IADsUser adsUser, string distinguishedName)
        {
            SecureString password = ((SetAdmAccountPasswordParameterSet)(Command.DynamicParameters)).NewPassword;
            if (password == null)
            {
                password = PromptNewPassword(distinguishedName);
            }
            if (password != null)
            {
                adsUser.SetPassword(AdsiConvert.ConvertToString(password));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The old password is gathered before the new one, each from the parameters first and the
        /// prompt second. A null at either step returns false without calling ChangePassword.
        /// </summary>
        private bool ChangePassword(IADsUser adsUser, string distinguishedName)
        {
            SetAdmAccountPasswordParameterSet parameterset = (SetAdmAccountPasswordParameterSet)(Command.DynamicParameters);
            SecureString oldPassword = parameterset.OldPassword;
            if (oldPassword == null)
            {
                oldPassword = PromptOldPassword(distinguishedName);
            }
            if (oldPassword == null)
            {
                return false;
            }
            SecureString newPassword = parameterset.NewPassword;
            if (newPassword == null)
            {
                newPassword = PromptNewPassword(distinguishedName);
            }
            if (newPassword == null)
            {
                return false;
            }
            adsUser.ChangePassword(AdsiConvert.ConvertToString(oldPassword), AdsiConvert.ConvertToString(newPassword));
            return true;
        }

        /// <summary>
        /// Compares two SecureStrings without creating managed strings. It checks lengths first,
        /// then walks the unmanaged BSTR copies two bytes (one UTF-16 character) at a time up to
        /// the terminating null character. For example, "ab" against "ac": both lengths are 2, the
        /// first character matches, the second differs, and false is returned.
        /// </summary>
        private static bool MatchPassword(SecureString s1, SecureString s2)
        {
            // Equal lengths also ensure the second buffer reaches its terminator at the same
            // position as the first.
            if (s1.Length != s2.Length)
            {
                return false;
            }
            
            IntPtr p1 = IntPtr.Zero;
            IntPtr p2 = IntPtr.Zero;
            try
            {
                p1 = Marshal.SecureStringToBSTR(s1);
                p2 = Marshal.SecureStringToBSTR(s2);

                int pos = 0;
                byte c1, c2;
                do
                {
                    c1 = Marshal.ReadByte(p1, pos + 1);
                    byte d1 = Marshal.ReadByte(p2, pos + 1);
                    c2 = Marshal.ReadByte(p1, pos);
                    byte d2 = Marshal.ReadByte(p2, pos);
                    pos += 2;
                    if (c1 != d1 || c2 != d2)
                    {
                        return false;
                    }
                }
                while (c1 != 0 || c2 != 0);
            }
            finally
            {
                // Zeroes and frees both unmanaged copies, including after the early return inside
                // the loop. A pointer still at zero means its conversion never happened.
                if (IntPtr.Zero != p1)
                {
                    Marshal.ZeroFreeBSTR(p1);
                }
                if (IntPtr.Zero != p2)
                {
                    Marshal.ZeroFreeBSTR(p2);
                }
            }
            return true;
        }

        #endregion Methods
    }

    // Class does not override Equals because it does not use due to reference implementation 
    [SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification = "Reference implementation")]
    public class SetAdmAccountPasswordParameterSet : PropertyParameterSet
    {
        #region Public properties
        /// <summary>
        /// Used by both reset and change. When omitted, it is prompted for and confirmed.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SecureString NewPassword
        {
            get { return newPassword; }
            set { newPassword = value; }
        }
        private SecureString newPassword;

        /// <summary>
        /// Read only when Reset is not set.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SecureString OldPassword
        {
            get { return oldPassword; }
            set { oldPassword = value; }
        }
        private SecureString oldPassword;

        /// <summary>
        /// Selects a reset through SetPassword instead of a change through ChangePassword.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter Reset
        {
            get { return reset; }
            set { reset = value; }
        }
        private SwitchParameter reset;
        #endregion
    }
}
