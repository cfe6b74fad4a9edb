/*
 * Holds the password-page settings (custom messages for reset and change, and whether passwords
 * are encrypted) in one static instance. That instance is read from the web interface
 * configuration section the first time the type is used. The class also creates an RSA provider
 * tied to a fixed key container in the machine key store. Values cannot change after construction
 * because the class exposes only getters.
 */
using System;
using System.Security.Cryptography;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    internal sealed class PasswordManagementInfo
    {
        #region Fields

        /// <summary>
        /// Built from configuration when the type is first used and never reassigned, so every
        /// Instance call returns the same values. A configuration read failure here surfaces as a
        /// TypeInitializationException.
        /// </summary>
        private static PasswordManagementInfo instance = CreateFromConfig();

        private const string keyContainerName = "Daldalio.Adaxes.WebUI.PwdKeys";

        private string resetPasswordCustomMessage;
        private string changePasswordCustomMessage;
        private bool encryptPasswords;

        #endregion

        #region Constructor

        public PasswordManagementInfo(string resetPasswordCustomMessage,
            string changePasswordCustomMessage, bool encryptPasswords)
        {
            this.resetPasswordCustomMessage = resetPasswordCustomMessage;
            this.changePasswordCustomMessage = changePasswordCustomMessage;
            this.encryptPasswords = encryptPasswords;
        }

        #endregion

        #region Instance Property

        public static PasswordManagementInfo Instance
        {
            get { return instance; }
        }

        #endregion

        #region Properties

        public string ResetPasswordCustomMessage
        {
            get { return resetPasswordCustomMessage; }
        }

        public string ChangePasswordCustomMessage
        {
            get { return changePasswordCustomMessage; }
        }

        public bool EncryptPasswords
        {
            get { return encryptPasswords; }
        }

        #endregion

        #region Static members

        /// <summary>
        /// Each call returns a new provider over the same named machine-store container, so all
        /// callers work with one persisted key pair rather than one tied to a user profile. Callers
        /// are responsible for disposing it.
        /// </summary>
        public static RSACryptoServiceProvider CreateRsaAlgorithm()
        {
            return new RSACryptoServiceProvider(
                new CspParameters()
                {
                    Flags = CspProviderFlags.UseMachineKeyStore,
                    KeyContainerName = keyContainerName
                });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies the message texts and the encryption flag out of the configuration element once;
        /// later edits to that element are not reflected in the instance.
        /// </summary>
        private static PasswordManagementInfo CreateFromConfig()
        {
            Configuration.PasswordManagementElement config =
                Configuration.WebInterfaceSection.ReadOnlyInstance.PasswordManagementSettings;
            return new PasswordManagementInfo(
                config.ResetPasswordCustomMessage.Text,
                config.ChangePasswordCustomMessage.Text,
                config.EncryptPasswords);
        }

        #endregion
    }
}
