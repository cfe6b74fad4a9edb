using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Where a user may reset MFA; all three flags are copied as they are.
	/// </summary>
	public class ResetMfaSettings
	{
		/// <summary>
		/// Can user reset in M365.
		/// </summary>
		[XmlAttribute("canResetInM365")]
		public bool CanResetInM365 { get; set; }

		/// <summary>
		/// Can user reset in Adaxes.
		/// </summary>
		[XmlAttribute("canResetInAdaxes")]
		public bool CanResetInAdaxes { get; set; }

		/// <summary>
		/// Can user choose where to reset.
		/// </summary>
        [XmlAttribute("allowChoose")]
        public bool AllowChoose { get; set; }

        public ResetMfaSettingsDto ToDto()
		{
			return new ResetMfaSettingsDto
					{
						CanResetInM365 = CanResetInM365,
						CanResetInAdaxes = CanResetInAdaxes,
						AllowChoose = AllowChoose,
					};
		}

		public void FromDto(ResetMfaSettingsDto dto)
		{
			CanResetInM365 = dto.CanResetInM365;
			CanResetInAdaxes = dto.CanResetInAdaxes;
			AllowChoose = dto.AllowChoose;
		}

	}
}
