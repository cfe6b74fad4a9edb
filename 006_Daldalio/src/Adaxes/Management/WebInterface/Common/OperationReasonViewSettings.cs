using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Settings of the view that asks for an operation reason.
	/// </summary>
	public class OperationReasonViewSettings
	{
		/// <summary>
		/// Is operation reason view enabled.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// Operation reason view title.
		/// </summary>
		[XmlAttribute("title")]        
		public string Title { get; set; }

		private ConfigurableText introText;
		/// <summary>
		/// Gets the operation reason view intro text.
		/// </summary>
		[XmlElement("introText")]
        public ConfigurableText IntroText
        {
			get
			{
                // Created on first read so ToDto and FromDto never meet a null intro text.
                return introText ?? (introText = new ConfigurableText());
            }
            set
            {
                introText = value;
            }
        }

		/// <summary>
		/// Operation reason input label.
		/// </summary>
		[XmlAttribute("reasonLabel")]
		public string ReasonLabel { get; set; }

		/// <summary>
		/// Is operation reason required.
		/// </summary>
		[XmlAttribute("reasonRequired")]
		public bool ReasonRequired { get; set; }

		public OperationReasonViewSettingsDto ToDto()
		{
			return new OperationReasonViewSettingsDto
					{
						Enabled = Enabled,
						Title = Title,
						IntroText = IntroText.ToDto(),
						ReasonLabel = ReasonLabel,
						ReasonRequired = ReasonRequired,
					};
		}

		public void FromDto(OperationReasonViewSettingsDto dto)
		{
			Enabled = dto.Enabled;
			Title = dto.Title;
			// A null intro text in the DTO keeps the current text; the other fields are always
			// overwritten.
			if (dto.IntroText != null)
			{
				IntroText.FromDto(dto.IntroText);
			}
			ReasonLabel = dto.ReasonLabel;
			ReasonRequired = dto.ReasonRequired;
		}
	}
}
