using System.Xml.Serialization;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Specifies scope for Home page pane with password reset controls.
	/// </summary>
	public class PasswordSelfServicePaneSettings : HomePagePaneSettings
	{
		private bool disableDisenroll;

		/// <summary>
		/// When set to True, do not allow users to disable Password Self Service.
		/// </summary>
		[XmlAttribute("disableDisenroll")]
		public bool DisableDisenroll
		{
			get { return this.disableDisenroll; }
			set { this.disableDisenroll = value; }
		}

		/// <summary>
		/// Copies both the enabled flag and the disenroll restriction into the card transfer
		/// object; a new setting must be added here and in FromDto.
		/// </summary>
		public PasswordSelfServiceHomePageCardDto ToDto()
		{
			PasswordSelfServiceHomePageCardDto dto = new PasswordSelfServiceHomePageCardDto();
			dto.Enabled = this.Enabled;
			dto.DisableDisenroll = this.DisableDisenroll;
			return dto;
		}

		/// <summary>
		/// Overwrites both values from the transfer object; the caller must pass a non-null object.
		/// </summary>
		public void FromDto(PasswordSelfServiceHomePageCardDto dto)
		{
			this.Enabled = dto.Enabled;
			this.DisableDisenroll = dto.DisableDisenroll;
		}
	}
}
