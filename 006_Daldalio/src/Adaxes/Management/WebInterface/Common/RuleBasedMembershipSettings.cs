using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Options shown for dynamic group or OU membership.
	/// </summary>
	public class RuleBasedMembershipSettings
	{
		private bool isDisplayUpdatedTime;
		private bool isAllowTriggeringUpdateManually;

		/// <summary>
		/// Parameterless constructor for XmlSerializer.
		/// </summary>
		public RuleBasedMembershipSettings(){}

		public RuleBasedMembershipSettings(bool isDisplayUpdatedTime, bool isAllowTriggeringUpdateManually)
		{
			this.isDisplayUpdatedTime = isDisplayUpdatedTime;
			this.isAllowTriggeringUpdateManually = isAllowTriggeringUpdateManually;
		}

		/// <summary>
		/// Gets or sets value that indicates whether last update time should be displayed for dynamic group/ou.
		/// </summary>
		[XmlAttribute("isDisplayUpdatedTime")]
		public bool IsDisplayUpdatedTime
		{
			get
			{
				return isDisplayUpdatedTime;
			}
			set
			{
				isDisplayUpdatedTime = value;
			}
		}

		/// <summary>
		/// Gets or sets value that indicates whether update dynamic group/ou button should be displayed.
		/// </summary>
		[XmlAttribute("isAllowTriggeringUpdateManually")]
		public bool IsAllowTriggeringUpdateManually
		{
			get
			{
				return isAllowTriggeringUpdateManually;
			}
			set
			{
				isAllowTriggeringUpdateManually = value;
			}
		}

		public RuleBasedMembershipSettingsDto ToDto()
		{
			return new RuleBasedMembershipSettingsDto
					{
						DisplayLastUpdateTime = IsDisplayUpdatedTime,
						AllowManualUpdate = IsAllowTriggeringUpdateManually,
					};
		}

		/// <summary>
		/// Both flags are always overwritten from the DTO.
		/// </summary>
		public void FromDto(RuleBasedMembershipSettingsDto dto)
		{
			IsDisplayUpdatedTime = dto.DisplayLastUpdateTime;
			IsAllowTriggeringUpdateManually = dto.AllowManualUpdate;
		}
	}
}
