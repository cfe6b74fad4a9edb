/*
 * Describes an action that opens a link, storing the URL and a new-window flag as XML attributes.
 * ToDto maps them to UrlActionDto's Url and NewWindow, and FromDto maps them back. It derives from
 * ActionBase directly, so it has no target object selection.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action navigationg to an URL.
	/// </summary>
	public class UrlAction : ActionBase
	{
		private bool openInNew;
		private string linkUrl;

		[XmlAttribute("openInNew")]
		public bool OpenInNew
		{
			get 
			{
				return openInNew; 
			}
			set 
			{
				openInNew = value; 
			}
		}

		[XmlAttribute("linkUrl")]
		public string LinkUrl
		{
			get 
			{
				return linkUrl; 
			}
			set
			{
				linkUrl = value;
			}
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.Url;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			UrlActionDto dto = new UrlActionDto();

			FillDtoCore(dto, options);
			dto.Url = LinkUrl;
			dto.NewWindow = OpenInNew;

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);

			// The common fields have already been applied by base.FromDto. This cast throws for
			// any DTO other than UrlActionDto.
			UrlActionDto urlActionDto = (UrlActionDto) dto;
			OpenInNew = urlActionDto.NewWindow;
			LinkUrl = urlActionDto.Url;
		}
	}
}
