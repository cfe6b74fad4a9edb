/*
 * Migrates the legacy WebInterfaceSection switches for auto-logon, reports, search and the home
 * page onto a WebUI type configuration. SetDefaultsCore first sets the target to enabled with
 * every feature off and empty names, then MigrateCore copies only the values the legacy section
 * carries. Nested settings objects are read from the target, changed and assigned back, each
 * inside a SectionMark naming the property path.
 */
using System;

using Microsoft.Win32;
using Daldalio.Adaxes.Web.Migration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class WebUIConfigurationMigrator : MigratorBase
	{
		/// <summary>
		/// Cast to IAdmWebUIConfiguration for the shared properties; the object must implement that
		/// interface or those casts throw.
		/// </summary>
		private IAdmWebUITypeConfiguration target;
		/// <summary>
		/// Passed to AppConfigSection.IsSelfServiceConfig to decide the header setting; not checked
		/// for null.
		/// </summary>
		private string configurationName;

		public WebUIConfigurationMigrator(IAdmWebUITypeConfiguration target, string configurationName)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
			this.configurationName = configurationName;
		}

		protected override void MigrateCore(object source)
		{
			// The cast throws if source is not a WebInterfaceSection; each null component leaves
			// the default set earlier.
			WebInterfaceSection legacySection = (WebInterfaceSection)source;

			//AutoLogon
			if (legacySection.AutoLogon != null)
			{
				using (new SectionMark("SignInAutoLogonSettings.Enabled"))
				{
					IAdmWebUISignInAutoLogonSettings signInAutoLogonSettings = ((IAdmWebUIConfiguration)target).SignInAutoLogonSettings;
					signInAutoLogonSettings.Enabled = legacySection.AutoLogon.Enabled;
					((IAdmWebUIConfiguration)target).SignInAutoLogonSettings = signInAutoLogonSettings;
				}
			}

			// Reports
			if (legacySection.ReportsComponent != null)
			{
				using (new SectionMark("ReportsEnabled"))
					target.ReportsEnabled = legacySection.ReportsComponent.Enabled;
			}

			// Search
			if (legacySection.SearchComponent != null)
			{
				using (new SectionMark("SearchEnabled"))
					target.SearchEnabled = legacySection.SearchComponent.Enabled;
			}

			// Home
			if (legacySection.HomeComponent != null)
			{
				using (new SectionMark("HomePageEnabled"))
					target.HomePageEnabled = legacySection.HomeComponent.Enabled;
			}

			// Header
			if (AppConfigSection.IsSelfServiceConfig(configurationName))
			{
				// User info display is switched on only when IsSelfServiceConfig accepts the
				// configuration name; otherwise the default false stays.
				using (new SectionMark("HomePageHeaderSettings.DisplayUserInfoEnabled"))
				{
					IAdmWebUIHomePageHeaderSettings homePageHeaderSettings = target.HomePageHeaderSettings;
					homePageHeaderSettings.DisplayUserInfoEnabled = true;
					target.HomePageHeaderSettings = homePageHeaderSettings;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			// Runs before MigrateCore, so these values persist for anything the legacy section
			// lacks.
			using (new SectionMark("Enabled"))
				((IAdmWebUIConfiguration)target).Enabled = true;

			using (new SectionMark("SignInAutoLogonSettings.Enabled"))
			{
				IAdmWebUISignInAutoLogonSettings signInAutoLogonSettings = ((IAdmWebUIConfiguration)target).SignInAutoLogonSettings;
				signInAutoLogonSettings.Enabled = false;
				((IAdmWebUIConfiguration)target).SignInAutoLogonSettings = signInAutoLogonSettings;
			}

			using (new SectionMark("InitialBuiltInConfigurationId"))
				((IAdmWebUIConfiguration)target).InitialBuiltInConfigurationId = String.Empty;

			using (new SectionMark("Priority"))
			{
			}

			using (new SectionMark("DisplayName"))
				target.DisplayName = String.Empty;

			using (new SectionMark("ReportsEnabled"))
				target.ReportsEnabled = false;

			using (new SectionMark("SearchEnabled"))
				target.SearchEnabled = false;

			using (new SectionMark("HomePageEnabled"))
				target.HomePageEnabled = false;

			using (new SectionMark("SignInUseCommonSettingsEnabled"))
				target.SignInUseCommonSettingsEnabled = false;

			// Reset to false here so that only the check in MigrateCore can enable it.
			using (new SectionMark("HomePageHeaderSettings.DisplayUserInfoEnabled"))
			{
				IAdmWebUIHomePageHeaderSettings homePageHeaderSettings = target.HomePageHeaderSettings;
				homePageHeaderSettings.DisplayUserInfoEnabled = false;
				target.HomePageHeaderSettings = homePageHeaderSettings;
			}
		}
	}
}
