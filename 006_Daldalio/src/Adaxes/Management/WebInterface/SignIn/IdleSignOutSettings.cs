using Daldalio.Adaxes.Management.WebInterface.Common;
using AdaxesModels = Daldalio.Adaxes.Models;
using ModelsDom = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml.Serialization;

	/// <summary>
	/// Idle sign-out settings
	/// </summary>
	[XmlRoot("idleSignOutSettings", Namespace = ns)]
	public class IdleSignOutSettings : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Fallback in minutes that ToDto reports when the stored period is zero or negative.
		/// </summary>
		public const int IdlePeriodDefault = 60;
		private const string ns = "http://daldalio.com/adaxes";

		private bool enabled;
		private int idlePeriod;

		/// <summary>
		/// Specifies whether signing out idle users is enabled.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled { get => enabled; set => enabled = value; }

		/// <summary>
		/// Specifies idle period in minutes before signing out.
		/// </summary>
		[XmlAttribute("idlePeriod")]
		public int IdlePeriod { get => idlePeriod; set => idlePeriod = value; }

		public ModelsDom.IdleSignOutSettingsDto ToDto()
		{
			return new ModelsDom.IdleSignOutSettingsDto
			{
				Enabled = Enabled,
				IdlePeriod = IdlePeriod > 0 ? idlePeriod : IdlePeriodDefault,
			};
		}

		public void FromDto(ModelsDom.IdleSignOutSettingsDto dto)
		{
			Enabled = dto.Enabled;
			// A missing period keeps the stored one.
			if (dto.IdlePeriod.HasValue) IdlePeriod = dto.IdlePeriod.Value;
		}
	}
}
