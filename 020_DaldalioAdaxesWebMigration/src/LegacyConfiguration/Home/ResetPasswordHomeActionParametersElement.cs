/*
 * Sealed extension of the reset password parameters that adds a "default" flag. The flag is true
 * unless the attribute sets it otherwise.
 */
using System.Configuration;

using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ResetPassword;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home {
	public sealed class ResetPasswordHomeActionParametersElement : ResetPasswordParametersElement {
		private const string useDefaultPropName = "default";

		[ConfigurationProperty(useDefaultPropName, IsRequired = false, DefaultValue = true)]
		public bool UseDefault {
			get => (bool)this[useDefaultPropName];
			set => this[useDefaultPropName] = value;
		}
	}
}
