/*
 * Models a restore-object action that maps to a restoreObject element with one settings
 * customization part. Callers see the part through an interface, while XmlSerializer uses the
 * concrete-typed property below.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	[XmlRoot("restoreObject", Namespace = "http://daldalio.example/adaxes")]
	public class AdmWebUIRestoreObjectAction : AdmWebUITargetObjectAction, IAdmWebUIRestoreObjectAction, IAdmWebUIAction
	{
		[XmlIgnore]
		public IAdmWebUIRestoreObjectSettingsCustomization RestoreObjectSettingsCustomization => parametersCustomization;

		[XmlIgnore]
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT;

		/// <summary>
		/// A null from deserialization becomes a new default part, so
		/// RestoreObjectSettingsCustomization never returns null.
		/// </summary>
		[XmlElement("parametersCustomization", Namespace = "http://daldalio.example/adaxes")]
		public AdmWebUIRestoreObjectSettingsCustomization RestoreObjectSettingsCustomizationInternal
		{
			get
			{
				return parametersCustomization;
			}
			set
			{
				parametersCustomization = value ?? new AdmWebUIRestoreObjectSettingsCustomization();
			}
		}

		private AdmWebUIRestoreObjectSettingsCustomization parametersCustomization = new AdmWebUIRestoreObjectSettingsCustomization();

		public AdmWebUIRestoreObjectAction()
		{
		}
	}
}
