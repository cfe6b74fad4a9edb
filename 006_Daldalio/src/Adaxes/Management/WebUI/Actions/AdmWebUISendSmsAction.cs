/*
 * Models a send-SMS action whose only state beyond the base action is a default SMS text and a
 * flag, both stored as attributes of a sendSms element.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	[XmlRoot("sendSms", Namespace = "http://daldalio.example/adaxes")]
	public class AdmWebUISendSmsAction : AdmWebUITargetObjectAction, IAdmWebUISendSmsAction, IAdmWebUIAction
	{
		[XmlIgnore]
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS;

		[XmlAttribute("defaultSmsText")]
		public string DefaultSmsText
		{
			get
			{
				return defaultSmsText;
			}
			set
			{
				defaultSmsText = value;
			}
		}

		/// <summary>
		/// This stays null until it is set, and XmlSerializer writes no attribute for a null
		/// string.
		/// </summary>
		private string defaultSmsText;

		[XmlAttribute("forceUseDefaultSmsText")]
		public bool ForceUseDefaultSmsText
		{
			get
			{
				return forceUseDefaultSmsText;
			}
			set
			{
				forceUseDefaultSmsText = value;
			}
		}

		private bool forceUseDefaultSmsText;
	}
}
