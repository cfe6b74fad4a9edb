/*
 * Copies legacy brute-force protection and captcha settings from a WebInterfaceSection onto a
 * WebUI settings object. The base Migrate writes defaults first, so any setting whose legacy
 * element is absent keeps its default. Each assignment runs inside a SectionMark named after the
 * target property, so a failure can be reported by that name.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.BruteForceProtection;
using Daldalio.Adaxes.Web.Migration.Exceptions;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class SignInBruteForceProtectionSettingsMigrator : MigratorBase
	{
		/// <summary>
		/// Receives every default and migrated value; never null after construction.
		/// </summary>
		private IAdmWebUISignInBruteForceProtectionSettings target;

		public SignInBruteForceProtectionSettingsMigrator(IAdmWebUISignInBruteForceProtectionSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
		}

		/// <summary>
		/// source must be a WebInterfaceSection or the casts throw. The brute-force block and the
		/// captcha block are independent, and either may be missing while the other is migrated.
		/// </summary>
		protected override void MigrateCore(object source)
		{
			// Input legacy parameters.
			CaptchaConfigurationElement legacyCaptchaSettings = ((WebInterfaceSection)source).CaptchaConfiguration;
			BruteForceProtectionElement legacyBFPconfig = ((WebInterfaceSection)source).BruteForceProtection;

			// Fill in the output parameters, if the section is present.
			if (legacyBFPconfig != null)
			{
				// Written only when the legacy BruteForceProtection element exists; if an
				// assignment throws, the path snapshot still ends with that property's mark.
				using (new SectionMark("Enabled"))
					target.Enabled = legacyBFPconfig.Enabled;

				using (new SectionMark("CaptchaEnabled"))
					target.CaptchaEnabled = legacyBFPconfig.CaptchaInfo.Enabled;

				using (new SectionMark("CaptchaAttemptsCount"))
					target.CaptchaAttemptsCount = legacyBFPconfig.CaptchaInfo.AttemptCount;

				using (new SectionMark("DelayResponseEnabled"))
					target.DelayResponseEnabled = legacyBFPconfig.DelayResponseInfo.Enabled;

				using (new SectionMark("DelayResponseAttemptsCount"))
					target.DelayResponseAttemptsCount = legacyBFPconfig.DelayResponseInfo.AttemptCount;

				using (new SectionMark("SecurityQuestionEnabled"))
					target.SecurityQuestionEnabled = legacyBFPconfig.SecurityQuestionInfo.Enabled;

				using (new SectionMark("SecurityQuestionAttemptsCount"))
					target.SecurityQuestionAttemptsCount = legacyBFPconfig.SecurityQuestionInfo.AttemptCount;

				// The question is converted from the legacy resource string element rather than
				// copied as is.
				using (new SectionMark("SecurityQuestionText"))
					target.SecurityQuestionText = ResourceStringElementConverter.ConvertToNewString(
						legacyBFPconfig.SecurityQuestionInfo.Question);


				using (new SectionMark("SecurityQuestionAnswer"))
					target.SecurityQuestionAnswer = legacyBFPconfig.SecurityQuestionInfo.Answer;

				using (new SectionMark("ShowGenericErrorMessageEnabled"))
					target.ShowGenericErrorMessageEnabled = legacyBFPconfig.ShowGenericErrorMessage;

				using (new SectionMark("InvalidLoginWarningLimit"))
					target.InvalidLoginWarningLimit = legacyBFPconfig.InvalidLoginWarningLimit;
			}

			if (legacyCaptchaSettings != null)
			{
				using (new SectionMark("CaptchaSettings"))
				{
					// Migrate the 'CaptchaSettings' parameter.
					IAdmWebUICaptchaSettings newCaptchaSettings = target.CaptchaSettings;
					// Updates the current captcha settings object, then assigns it back to target;
					// the open 'CaptchaSettings' mark is the prefix of any error path raised
					// inside.
					new Migrators.CaptchaSettingsMigrator(newCaptchaSettings).Migrate(legacyCaptchaSettings);
					target.CaptchaSettings = newCaptchaSettings;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			// No SectionMarks are opened here, so a failed default is not tagged with its property
			// name; captcha settings follow the same read, reset, assign-back order as in
			// MigrateCore.
			target.Enabled = true;
			target.CaptchaEnabled = true;
			target.CaptchaAttemptsCount = 2;
			target.DelayResponseEnabled = true;
			target.DelayResponseAttemptsCount = 2;
			target.SecurityQuestionEnabled = false;
			target.SecurityQuestionAttemptsCount = 5;
			target.SecurityQuestionText = "Configuration.BruteForceProtectionDefaultQuestion";
			target.SecurityQuestionAnswer = "%employeeID%";
			target.ShowGenericErrorMessageEnabled = false;
			target.InvalidLoginWarningLimit = 0;

			IAdmWebUICaptchaSettings captchaSettings = target.CaptchaSettings;
			new Migrators.CaptchaSettingsMigrator(captchaSettings).SetDefaults();
			target.CaptchaSettings = captchaSettings;
		}
	}
}
