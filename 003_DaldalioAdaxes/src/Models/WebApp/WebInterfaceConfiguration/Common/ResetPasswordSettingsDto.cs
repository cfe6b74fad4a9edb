using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings used for Reset Password action.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ResetPasswordSettingsDto
	{
		/// <summary>
		/// Specifies the template used to generate new password.
		/// </summary>
		[DataMember]
		public string Template { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether the field is read-only.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether password generation is enabled.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public bool GenerateEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether user can choose to view password in a spellable form.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public bool SpelloutEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether unlock account option is enabled.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public bool UnlockAccountEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether SMS-verification options are enabled.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20193))]
		public bool SmsVerificationEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether account options such as 'must change password at next logon' can be modified.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20211))]
		public bool ModifyAccountOptionsEnabled { get; set; }

		/// <summary>
		/// Gets or sets the mode in which account options are managed when <see cref="ModifyAccountOptionsEnabled"/> is true.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20211))]
		public ResetPasswordAccountOptionsMode Mode { get; set; }

		/// <summary>
		/// Gets or sets the settings used for Must change password at next logon option.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20231))]
		public MustChangePasswordOptionsDto MustChangePasswordOptions { get; set; }

		/// <summary>
		/// Gets or sets the settings used for all password-related options.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20231))]
		public AllPasswordRelatedOptionsDto AllPasswordRelatedOptions { get; set; }
	}
}
