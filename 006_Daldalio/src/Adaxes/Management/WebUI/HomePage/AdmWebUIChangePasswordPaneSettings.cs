using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents Change password pane settings.
	/// </summary>
	public class AdmWebUIChangePasswordPaneSettings : AdmWebUIHomePagePaneSettings, IAdmWebUIChangePasswordPaneSettings
	{
		/// <summary>
		/// The day counts and their Enabled flags are stored separately, so a count is kept even
		/// while its flag is false.
		/// </summary>
		private int timePeriodOfPasswordExpiration;
		private bool timePeriodOfPasswordExpirationEnabled;
		/// <summary>
		/// The accent threshold is independent of the expiration threshold, and neither setter
		/// checks it against the other. For example, an expiration value of 14 with an accent value
		/// of 3 marks passwords due within 14 days and accents those due within 3.
		/// </summary>
		private int accentTimePeriodOfPasswordExpiration;
		private bool accentTimePeriodOfPasswordExpirationEnabled;

		/// <summary>
		/// Gets or sets if 'time period of password expiration' property should be calculated.
		/// </summary>
		/// <value>
		/// true if the property is enabled, otherwise false.
		/// </value>
		[XmlAttribute("timePeriodOfPasswordExpirationEnabled")]
		public bool TimePeriodOfPasswordExpirationEnabled
		{
			get
			{
				return timePeriodOfPasswordExpirationEnabled;
			}
			set
			{
				timePeriodOfPasswordExpirationEnabled = value;
			}
		}

		/// <summary>
		/// Specifies count of days after which user password is going to expire.
		/// User password is going to expire if the 'days until password changes' property is less than
		/// or equal to the specified value.
		/// </summary>
		/// <value>
		/// Count of days.
		/// </value>
		[XmlAttribute("timePeriodOfPasswordExpiration")]
		public int TimePeriodOfPasswordExpiration
		{
			get
			{
				return timePeriodOfPasswordExpiration;
			}
			set
			{
				timePeriodOfPasswordExpiration = value;
			}
		}

		/// <summary>
		/// Gets or sets if 'accent period of password expiration' property should be calculated.
		/// </summary>
		/// <value>
		/// true if the property is enabled, otherwise false.
		/// </value>
		[XmlAttribute("accentTimePeriodOfPasswordExpirationEnabled")]
		public bool AccentTimePeriodOfPasswordExpirationEnabled
		{
			get
			{
				return accentTimePeriodOfPasswordExpirationEnabled;
			}
			set
			{
				accentTimePeriodOfPasswordExpirationEnabled = value;
			}
		}

		/// <summary>
		/// Specifies count of days after which changing of user password is highlighted with accent color.
		/// User password is going to expire with accent color if the 'days until password changes' property
		/// is less than or equal to the specified value.
		/// </summary>
		/// <value>
		/// Number of days.
		/// </value>
		[XmlAttribute("accentTimePeriodOfPasswordExpiration")]
		public int AccentTimePeriodOfPasswordExpiration
		{
			get
			{
				return accentTimePeriodOfPasswordExpiration;
			}
			set
			{
				accentTimePeriodOfPasswordExpiration = value;
			}
		}
	}
}
