using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Reset MFA view settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ResetMfaSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether it is allowed to reset MFA in Microsoft 365.
		/// </summary>
		[DataMember]
		public bool CanResetInM365 { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether it is allowed to reset MFA in Adaxes.
		/// </summary>
		[DataMember]
		public bool CanResetInAdaxes { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether it is allowed to choose MFA reset method.
		/// </summary>
		[DataMember]
		public bool AllowChoose { get; set; }

		/// <summary>
		/// Creates a new instance of <see cref="ResetMfaSettingsDto"/> that is identical to this instance.
		/// </summary>
		/// <returns>A created instance.</returns>
		public ResetMfaSettingsDto Clone()
		{
			// All three members are bool, so this member-wise copy is a full, independent copy.
			return new ResetMfaSettingsDto()
			{
				CanResetInM365 = CanResetInM365,
				CanResetInAdaxes = CanResetInAdaxes,
				AllowChoose = AllowChoose
			};
		}

		/// <summary>
		/// Creates a new settings instance considering MFA settings chosen by old versions of Adaxes.
		/// </summary>
		public static ResetMfaSettingsDto CreateLegacy()
		{
			// CanResetInM365 keeps its default of false, so settings saved by older versions allow
			// only the Adaxes reset, with the choice of method left open.
			return new ResetMfaSettingsDto()
			{
				CanResetInAdaxes = true,
				AllowChoose = true,
			};
		}
	}
}
