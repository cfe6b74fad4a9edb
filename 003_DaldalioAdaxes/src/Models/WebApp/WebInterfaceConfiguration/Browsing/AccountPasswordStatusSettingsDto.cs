using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Account and password status display settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class AccountPasswordStatusSettingsDto
	{
		/// <summary>
		/// Gets or sets the value indicating whether account statuses are enabled.
		/// </summary>
		[DataMember]
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the account and password statuses to show in object views.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public AccountPasswordStatuses? Statuses { get; set; }

		/// <summary>
		/// Gets or sets the number of days before account expiration to display the relevant status.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20183))]
		public int? AccountExpirationDays { get; set; }

		/// <summary>
		/// Gets or sets the number of days before password expiration to display the relevant status.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20183))]
		public int? PasswordExpirationDays { get; set; }
	}
}
