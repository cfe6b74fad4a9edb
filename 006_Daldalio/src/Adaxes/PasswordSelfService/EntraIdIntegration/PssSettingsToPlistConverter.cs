/*
 * Turns a self-service client settings object into UTF-8 bytes holding a fragment of Apple
 * property-list XML. The fragment is a flat run of key elements, each followed by its value
 * element: an empty true/false element, a string element or an integer element. Convert decides
 * which settings are written. The Write overloads emit each pair and skip null or empty strings
 * and null integers. GetPropertyValueOrDefault wraps the property reads that may throw
 * COMException, so a failed read falls back to a default. The output has no root, dict wrapper or
 * declaration, so the caller must embed it in a full document.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Interop.Adsi.Management;
using static Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration.PssSettingsToPlistConverter.UtilsAdsi;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration
{
    /// <summary>
    /// Stateless converter: every working member is static and the key texts come from the nested
    /// Keys classes.
    /// </summary>
    internal class PssSettingsToPlistConverter
    {
        /// <summary>
        /// Writes two independent sections, login-screen reset first and enrollment reminder
        /// second. A null settings object writes only the two disabled flags:
        /// AllowLoginScreenPasswordReset false and EnrollReminder.Enable false.
        /// </summary>
        public static byte[] Convert(IAdmSelfServiceClientSettings6 v)
        {
            // Fragment conformance is needed because the output has many top-level elements and no
            // root. UTF8Encoding(false) writes no byte-order mark, so the returned bytes start
            // directly with the first key element.
            var xmlWriterSettings = new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                Encoding = new UTF8Encoding(false),
                Indent = true,
                OmitXmlDeclaration = true
            };
            MemoryStream stream = new();
            // The writer buffers its output, and only the Flush near the end pushes the text into
            // the stream before ToArray copies it.
            XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings);
            // Enabled is read through the COMException guard, so a failed read counts as disabled
            // and only the false flag in the else branch is written.
            if (v is not null
                && GetPropertyValueOrDefault(() => v.Enabled, false) == true)
            {
                // Unlike string values, boolean pairs are always written, so the enabled flag
                // appears even when every text below is empty.
                Write(writer, Keys.AllowLoginScreenPasswordReset.Name, true);

                // LinkText, WebInterfaceUrl and the position are read without the guard, so a
                // COMException from these reads propagates out of Convert.
                Write(writer, Keys.ResetPasswordButton.Text, v.LinkText);
                Write(writer, Keys.ResetPasswordButton.Position, MapPositionOnLoginScreen(v.PositionOnLoginScreen));
                // A failed read gives null, and a null or empty text writes neither the key nor
                // the value.
                Write(writer, Keys.ResetPasswordButton.OptionalText, GetPropertyValueOrDefault(() => v.Text, (string?)null));
                Write(writer, Keys.WebInterface.Url, v.WebInterfaceUrl);

                // Both flags are read once and reused. The cached-credentials error and the
                // offline section both depend on them.
                bool updateCredentialsCacheEnabled = GetPropertyValueOrDefault(() => v.UpdateCredentialsCacheEnabled, false);
                bool offlineResetEnabled = GetPropertyValueOrDefault(() => v.OfflinePasswordResetEnabled, false);

                Write(writer, Keys.UpdateCredentialsCache.Enabled, updateCredentialsCacheEnabled);

                // The error text is written when either feature is on and its own flag is set. For
                // example, update cache false, offline reset true and error enabled true still
                // writes UpdateCredentialsCache.Error.
                if ((updateCredentialsCacheEnabled || offlineResetEnabled)
                    && GetPropertyValueOrDefault(() => v.UpdateCredentialsCacheErrorEnabled, false) == true)
                {
                    Write(writer, Keys.UpdateCredentialsCache.Error, v.UpdateCredentialsCacheError);
                }

                // ---> offline password reset

                Write(writer, Keys.OfflinePasswordReset.Enabled, offlineResetEnabled);

                // The dialog texts are written only when offline reset is enabled, and each empty
                // text is skipped on its own.
                if (offlineResetEnabled)
                {
                    // This settings object is read directly with no null check, so its members are
                    // dereferenced as soon as offline reset is on.
                    IAdmOfflinePasswordResetSettings offlineSettings = v.OfflinePasswordResetSettings;

                    Write(writer, Keys.OfflinePasswordResetIntroDialog.Title, offlineSettings.IntroDialogTitle);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.Text1, offlineSettings.IntroDialogText1);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.Text2, offlineSettings.IntroDialogText2);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.Error, offlineSettings.IntroDialogError);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.CancelButtonText, offlineSettings.IntroDialogCancelButtonText);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.RetryButtonText, offlineSettings.IntroDialogRetryButtonText);
                    Write(writer, Keys.OfflinePasswordResetIntroDialog.ResetOfflineButtonText, offlineSettings.IntroDialogResetOfflineButtonText);

                    Write(writer, Keys.OfflinePasswordResetStepsDialog.Title, offlineSettings.StepsDialogTitle);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.HeaderText, offlineSettings.StepsDialogHeaderText);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.Step1Text, offlineSettings.StepsDialogStep1Text);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.Step2Text, offlineSettings.StepsDialogStep2Text);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.Step3Text, offlineSettings.StepsDialogStep3Text);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.Step4Text, offlineSettings.StepsDialogStep4Text);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.CancelButtonText, offlineSettings.StepsDialogCancelButtonText);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.ResetPasswordButtonText, offlineSettings.StepsDialogResetPasswordButtonText);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.NewPasswordLabel, offlineSettings.StepsDialogNewPasswordLabel);
                    Write(writer, Keys.OfflinePasswordResetStepsDialog.ResponseKeyLabel, offlineSettings.StepsDialogResponseKeyLabel);

                    // The error text is read through the guard with a null default, so a failed
                    // read leaves this key out.
                    Write(writer, Keys.OfflinePasswordReset.InvalidResponseKeyError, GetPropertyValueOrDefault(() => v.OfflinePasswordResetInvalidResponseKeyError, (string?)null));
                }

                // ---> filevault

                Write(writer, Keys.FileVaultSyncPrompt.Enabled, v.FileVaultSyncPromptEnabled);

                // The prompt and dialog texts are written only while the sync prompt is enabled.
                // The enabled flag itself was already written unconditionally just above.
                if (v is not null
                    && v.FileVaultSyncPromptEnabled == true)
                {
                    // The settings come from a method call rather than a property, and this call
                    // is not guarded.
                    IAdmFileVaultSyncPromptSettings filevaultSettings = v.GetFileVaultSyncPromptSettings();

                    Write(writer, Keys.FileVaultSyncPrompt.Title, filevaultSettings.Title);
                    Write(writer, Keys.FileVaultSyncPrompt.Text, filevaultSettings.Text);
                    Write(writer, Keys.FileVaultSyncPrompt.SkipButtonText, filevaultSettings.SkipButtonText);
                    Write(writer, Keys.FileVaultSyncPrompt.RemindLaterButtonText, filevaultSettings.RemindLaterButtonText);
                    Write(writer, Keys.FileVaultSyncPrompt.RemindLaterIntervalMins, filevaultSettings.RemindLaterIntervalMins);

                    Write(writer, Keys.FileVaultSyncDialog.Text1, filevaultSettings.DialogText1);
                    Write(writer, Keys.FileVaultSyncDialog.Text2, filevaultSettings.DialogText2);
                    Write(writer, Keys.FileVaultSyncDialog.UsernameLabel, filevaultSettings.DialogUsernameLabel);
                    Write(writer, Keys.FileVaultSyncDialog.PasswordLabel, filevaultSettings.DialogPasswordLabel);
                    Write(writer, Keys.FileVaultSyncDialog.CancelButtonText, filevaultSettings.DialogCancelButtonText);
                    Write(writer, Keys.FileVaultSyncDialog.SkipButtonText, filevaultSettings.DialogSkipButtonText);
                    Write(writer, Keys.FileVaultSyncDialog.ContinueButtonText, filevaultSettings.DialogContinueButtonText);
                    Write(writer, Keys.FileVaultSyncDialog.NotSecureTokenEnabledError, filevaultSettings.DialogNotSecureTokenEnabledError);
                    Write(writer, Keys.FileVaultSyncDialog.PasswordNotInSyncError, filevaultSettings.DialogFileVaultPasswordNotInSyncError);

                    Write(writer, Keys.FileVaultSyncNewPasswordDialog.Text, filevaultSettings.PasswordDialogText);
                    Write(writer, Keys.FileVaultSyncNewPasswordDialog.PasswordLabel, filevaultSettings.PasswordDialogPasswordLabel);
                    Write(writer, Keys.FileVaultSyncNewPasswordDialog.CancelButtonText, filevaultSettings.PasswordDialogCancelButtonText);
                    Write(writer, Keys.FileVaultSyncNewPasswordDialog.OkButtonText, filevaultSettings.PasswordDialogOkButtonText);
                    Write(writer, Keys.FileVaultSyncNewPasswordDialog.InvalidPasswordError, filevaultSettings.PasswordDialogInvalidPasswordError);
                }
            }
            else
            {
                // Disabled or unreadable settings produce only this flag, with none of the button,
                // cache, offline or FileVault keys.
                Write(writer, Keys.AllowLoginScreenPasswordReset.Name, false);
            }

            // ---> Notification

            if (v is not null
                && GetPropertyValueOrDefault(() => v.NotificationEnabled, false) == true)
            {
                // This section does not depend on the login-screen section, so the reminder keys
                // are written even when login-screen reset is disabled.
                Write(writer, Keys.EnrollReminder.Enable, true);
                Write(writer, Keys.EnrollReminder.Title, GetPropertyValueOrDefault(() => v.NotificationTitle, (string?)null));
                Write(writer, Keys.EnrollReminder.Text, v.NotificationText);
                Write(writer, Keys.EnrollReminder.Url, v.EnrollWebInterfaceUrl);
                Write(writer, Keys.EnrollReminder.Proxy, GetPropertyValueOrDefault(() => v.EnrollConnectionProxy, (string?)null));
                // The cast to int? inside the lambda lets null act as the fallback and selects the
                // int? Write overload, so a failed read writes no interval pair.
                Write(writer, Keys.EnrollReminder.IntervalMins, GetPropertyValueOrDefault(() => (int?)v.NotificationIntervalMins, (int?)null));
                Write(writer, Keys.EnrollReminder.MenuEnrollText, GetPropertyValueOrDefault(() => v.NotificationMenuEnroll, (string?)null));
                Write(writer, Keys.EnrollReminder.MenuExitText, GetPropertyValueOrDefault(() => v.NotificationMenuExit, (string?)null));
            }
            else
            {
                // With notifications off or unreadable, only the disabled flag is written.
                Write(writer, Keys.EnrollReminder.Enable, false);
            }

            // Without this flush, buffered text would be missing from the stream when it is
            // copied.
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// A boolean is written as an empty element named after its value. For example, key "X" and
        /// true produce &lt;key&gt;X&lt;/key&gt;&lt;true /&gt;.
        /// </summary>
        private static void Write(XmlWriter writer, string key, bool value)
        {
            writer.WriteElementString("key", key);
            writer.WriteStartElement(value ? "true" : "false");
            writer.WriteEndElement();
        }

        /// <summary>
        /// The key and the value are written together or not at all, so a key never appears without
        /// its value.
        /// </summary>
        private static void Write(XmlWriter writer, string key, string? value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteElementString("key", key);
                writer.WriteElementString("string", value);
            }
        }

        /// <summary>
        /// The number is formatted by ToString with the current culture. For example, 30 becomes
        /// &lt;key&gt;…&lt;/key&gt;&lt;integer&gt;30&lt;/integer&gt;, and a null value writes
        /// nothing.
        /// </summary>
        private static void Write(XmlWriter writer, string key, int? value)
        {
            if (!value.HasValue)
                return;

            writer.WriteElementString("key", key);
            writer.WriteElementString("integer", value.Value.ToString());
        }





        /// <summary>
        /// Maps the enum to lowercase, hyphenated position names.
        /// </summary>
        private static string MapPositionOnLoginScreen(ADM_LOGINSCREENPOSITION_ENUM value)
        {
            switch (value)
            {
                case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_BOTTOMRIGHT:
                    return "bottom-right";
                case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_BOTTOMLEFT:
                    return "bottom-left";
                case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_TOPRIGHT:
                    return "top-right";
                case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_TOPLEFT:
                    return "top-left";
                // Any value not listed above falls back to the same text as BOTTOMRIGHT.
                default:
                    return "bottom-right";
            }
        }

        /// <summary>
        /// This class is imported through the using static directive at the top, which is why
        /// Convert calls GetPropertyValueOrDefault without qualifying it.
        /// </summary>
        internal static class UtilsAdsi
        {
            /// <summary>
            /// The delegate delays the property read so that it happens inside the try. Only
            /// COMException is turned into the default; any other exception propagates to the
            /// caller.
            /// </summary>
            public static T GetPropertyValueOrDefault<T>(Func<T> predicate, T defaultValue)
            {
                try
                {
                    return predicate.Invoke();
                }
                catch (COMException)
                {
                    return defaultValue;
                }
            }
        }


        public PssSettingsToPlistConverter() { }


        /// <summary>
        /// Each constant holds the full literal text written into a key element. Changing one
        /// changes the key that readers of the generated plist see.
        /// </summary>
        internal static class Keys
        {
            public static class AllowLoginScreenPasswordReset
            {
                public const string Name = "AllowLoginScreenPasswordReset";
            }

            public static class EnrollReminder
            {
                private const string prefix = "EnrollReminder.";


                public const string Enable = "EnrollReminder.Enable";
                public const string Title = "EnrollReminder.Title";
                public const string Text = "EnrollReminder.Text";
                public const string Url = "EnrollReminder.Url";
                public const string Proxy = "EnrollReminder.Proxy";
                public const string IntervalMins = "EnrollReminder.IntervalMins";
                public const string MenuEnrollText = "EnrollReminder.MenuEnrollText";
                public const string MenuExitText = "EnrollReminder.MenuExitText";
            }

            public static class FileVaultSyncDialog
            {
                public const string Text1 = "FileVaultSyncDialog.Text1";
                public const string Text2 = "FileVaultSyncDialog.Text2";
                public const string UsernameLabel = "FileVaultSyncDialog.UsernameLabel";
                public const string PasswordLabel = "FileVaultSyncDialog.PasswordLabel";
                public const string CancelButtonText = "FileVaultSyncDialog.CancelButtonText";
                public const string SkipButtonText = "FileVaultSyncDialog.SkipButtonText";
                public const string ContinueButtonText = "FileVaultSyncDialog.ContinueButtonText";
                public const string NotSecureTokenEnabledError = "FileVaultSyncDialog.NotSecureTokenEnabledError";
                public const string PasswordNotInSyncError = "FileVaultSyncDialog.PasswordNotInSyncError";
            }

            public static class FileVaultSyncNewPasswordDialog
            {
                public const string Text = "FileVaultSyncNewPasswordDialog.Text";
                public const string PasswordLabel = "FileVaultSyncNewPasswordDialog.PasswordLabel";
                public const string CancelButtonText = "FileVaultSyncNewPasswordDialog.CancelButtonText";
                public const string OkButtonText = "FileVaultSyncNewPasswordDialog.OkButtonText";
                public const string InvalidPasswordError = "FileVaultSyncNewPasswordDialog.InvalidPasswordError";
            }

            public static class FileVaultSyncPrompt
            {
                public const string Enabled = "FileVaultSyncPrompt.Enabled";
                public const string Title = "FileVaultSyncPrompt.Title";
                public const string Text = "FileVaultSyncPrompt.Text";
                public const string SkipButtonText = "FileVaultSyncPrompt.SkipButtonText";
                public const string RemindLaterButtonText = "FileVaultSyncPrompt.RemindLaterButtonText";
                public const string RemindLaterIntervalMins = "FileVaultSyncPrompt.RemindLaterIntervalMins";
            }

            public static class OfflinePasswordReset
            {
                private const string prefix = "OfflinePasswordReset.";


                public const string Enabled = "OfflinePasswordReset.Enabled";
                public const string InvalidResponseKeyError = "OfflinePasswordReset.InvalidResponseKeyError";
            }

            /// <summary>
            /// These intro dialog keys share the "OfflinePasswordReset." namespace with the
            /// OfflinePasswordReset class and carry "IntroDialog" inside the key name.
            /// </summary>
            public static class OfflinePasswordResetIntroDialog
            {
                private const string prefix = "OfflinePasswordReset.";


                public const string Title = "OfflinePasswordReset.IntroDialogTitle";
                public const string Text1 = "OfflinePasswordReset.IntroDialogText1";
                public const string Text2 = "OfflinePasswordReset.IntroDialogText2";
                public const string Error = "OfflinePasswordReset.IntroDialogError";
                public const string CancelButtonText = "OfflinePasswordReset.IntroDialogCancelButtonText";
                public const string RetryButtonText = "OfflinePasswordReset.IntroDialogRetryButtonText";
                public const string ResetOfflineButtonText = "OfflinePasswordReset.IntroDialogResetOfflineButtonText";
            }

            /// <summary>
            /// The steps dialog keys follow the same pattern, with "StepsDialog" embedded after the
            /// shared "OfflinePasswordReset." namespace.
            /// </summary>
            public static class OfflinePasswordResetStepsDialog
            {
                private const string prefix = "OfflinePasswordReset.";


                public const string Title = "OfflinePasswordReset.StepsDialogTitle";
                public const string HeaderText = "OfflinePasswordReset.StepsDialogHeaderText";
                public const string Step1Text = "OfflinePasswordReset.StepsDialogStep1Text";
                public const string Step2Text = "OfflinePasswordReset.StepsDialogStep2Text";
                public const string Step3Text = "OfflinePasswordReset.StepsDialogStep3Text";
                public const string Step4Text = "OfflinePasswordReset.StepsDialogStep4Text";
                public const string CancelButtonText = "OfflinePasswordReset.StepsDialogCancelButtonText";
                public const string ResetPasswordButtonText = "OfflinePasswordReset.StepsDialogResetPasswordButtonText";
                public const string NewPasswordLabel = "OfflinePasswordReset.StepsDialogNewPasswordLabel";
                public const string ResponseKeyLabel = "OfflinePasswordReset.StepsDialogResponseKeyLabel";
            }

            public static class ResetPasswordButton
            {
                private const string prefix = "ResetPasswordButton.";


                public const string OptionalText = "ResetPasswordButton.OptionalText";
                public const string Text = "ResetPasswordButton.Text";
                public const string Position = "ResetPasswordButton.Position";
            }

            public static class UpdateCredentialsCache
            {
                private const string prefix = "UpdateCredentialsCache.";


                public const string Enabled = "UpdateCredentialsCache.Enabled";
                public const string Error = "UpdateCredentialsCache.Error";
            }

            public static class WebInterface
            {
                /// <summary>
                /// Unlike the other keys, this one has no dotted section part and spells URL in
                /// capitals.
                /// </summary>
                public const string Url = "WebInterfaceURL";
            }
        }
    }
}
