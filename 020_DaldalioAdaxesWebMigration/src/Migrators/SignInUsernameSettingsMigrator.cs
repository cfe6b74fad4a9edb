/*
 * Copies sign-in username settings from a legacy SignInOptionsElement onto the
 * IAdmWebUISignInUsernameSettings target given to the constructor. The DefaultDomain,
 * UsernameProperties and ExampleText sub-elements are each copied only when present, so an absent
 * one leaves the target's values unchanged. RememberUsernameEnabled is always written.
 * SetDefaultsCore assigns fixed values without SectionMark scopes.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	/// <summary>
	/// <see cref="IAdmWebUISignInUsernameSettings"/> instance migrator.
	/// </summary>
	internal class SignInUsernameSettingsMigrator : MigratorBase
	{
		/// <summary>
		/// Set once by the constructor and never null afterwards.
		/// </summary>
		private IAdmWebUISignInUsernameSettings target;

		/// <summary>
		/// <see cref="SignInUsernameSettingsMigrator"/> constructor.
		/// </summary>
		public SignInUsernameSettingsMigrator(IAdmWebUISignInUsernameSettings target)
		{
			//
			// Validate parameters
			//
			if (target == null)
				throw new ArgumentNullException("target");

			//
			// Initialize the class
			//
			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			SignInOptionsElement legacySignIn = (SignInOptionsElement)source;

			if (legacySignIn.DefaultDomain != null)
			{
                // A missing Enabled value counts as enabled. For example, Enabled null gives true,
                // while Enabled false gives false.
                using (new SectionMark("DefaultDomainEnabled"))
					this.target.DefaultDomainEnabled = (bool)(legacySignIn.DefaultDomain.Enabled == null ? true : legacySignIn.DefaultDomain.Enabled);

                using (new SectionMark("DefaultDomain"))
					this.target.DefaultDomain = legacySignIn.DefaultDomain.Name;
			}
			if (legacySignIn.UsernameProperties != null)
			{
				using (new SectionMark("UsernameProperties"))
				{
					// Only each entry's PropertyName is kept, in the legacy list's order, and an
					// empty list gives an empty array.
					string[] names = new string[legacySignIn.UsernameProperties.Count];
					for (Int32 i = 0; i < legacySignIn.UsernameProperties.Count; i++)
					{
						names[i] = legacySignIn.UsernameProperties[i].PropertyName;
					}
					this.target.UsernameProperties = names;
				}
			}
			if (legacySignIn.ExampleText != null)
			{
                using (new SectionMark("ExampleTextEnabled"))
					this.target.ExampleTextEnabled = legacySignIn.ExampleText.Enabled;

                using (new SectionMark("ExampleText"))
					this.target.ExampleText = legacySignIn.ExampleText.Text;
			}
            // The value is inverted, so PreventUsernameDisclosure true turns remembering the
            // username off.
            using (new SectionMark("RememberUsernameEnabled"))
				this.target.RememberUsernameEnabled = !legacySignIn.PreventUsernameDisclosure;
		}

		protected override void SetDefaultsCore()
		{
			this.target.DefaultDomainEnabled = true;
			this.target.DefaultDomain = string.Empty;
			this.target.UsernameProperties = null;
			this.target.ExampleTextEnabled = false;
			this.target.ExampleText = string.Empty;
			this.target.RememberUsernameEnabled = true;
		}
	}
}
