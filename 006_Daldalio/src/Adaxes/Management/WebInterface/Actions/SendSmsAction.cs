using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action which sends an SMS message to a user's telephone number.
	/// </summary>
	public class SendSmsAction : TargetObjectAction
	{
		/// <summary>
		/// Both values are XML attributes; the text may be null, and then the attribute is left
		/// out.
		/// </summary>
		private string defaultSmsText;
		private bool forceUseDefaultSmsText;

		/// <summary>
		/// Gets or sets a value containing default SMS text.
		/// </summary>
		[XmlAttribute("defaultSmsText")]
		public string DefaultSmsText
		{
			get { return defaultSmsText; }
			set { defaultSmsText = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to force using a default SMS text.
		/// </summary>
		[XmlAttribute("forceUseDefaultSmsText")]
		public bool ForceUseDefaultSmsText
		{
			get { return forceUseDefaultSmsText; }
			set { forceUseDefaultSmsText = value; }
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.SendSms;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			SendSmsActionDto dto = new SendSmsActionDto();

			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);

			dto.DefaultText = DefaultSmsText;
			dto.ForceDefaultText = ForceUseDefaultSmsText;

			return dto;
		}

		/// <summary>
		/// Unlike the customizations in other actions, a null DefaultText in the dto overwrites the
		/// stored text.
		/// </summary>
		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);

			SendSmsActionDto sendSmsActionDto = (SendSmsActionDto)dto;
			DefaultSmsText = sendSmsActionDto.DefaultText;
			ForceUseDefaultSmsText = sendSmsActionDto.ForceDefaultText;
		}
	}
}
