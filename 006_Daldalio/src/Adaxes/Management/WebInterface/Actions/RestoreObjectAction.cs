/*
 * Describes an action that restores a deleted object, combining the inherited target object
 * selection with a single restore settings part. Every non-null selection assigned through
 * TargetObjectSelection is switched to tombstone parsing of its criteria before the base stores
 * it. ToDto builds a RestoreDeletedObjectActionDto from the common fields, the selection and the
 * settings. FromDto reads the settings back, and AddChildContainers appends them after the base
 * containers.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action which restores a deleted object.
	/// </summary>
	public class RestoreObjectAction : TargetObjectAction
	{
		private RestoreObjectSettingsCustomization parametersCustomization = new RestoreObjectSettingsCustomization();

		/// <summary>
		/// Creates a new instance of the action.
		/// </summary>
		public RestoreObjectAction()
		{
		}

		/// <summary>
		/// Gets target object selection value
		/// </summary>
		[XmlElement("targetObjectSelection", Namespace = AdaxesXml.NamespaceUri)]
		public override ObjectSelection TargetObjectSelection
		{
			get
			{
				return base.TargetObjectSelection;
			}
			set
			{
				// Only non-null selections get ParseCriteriaForTombstone set here. A null is
				// passed on so that the base setter can replace it with a new ObjectSelection.
				if (value != null)
				{
					value.ParseCriteriaForTombstone = true;
				}
				base.TargetObjectSelection = value;
			}
		}

		/// <summary>
		/// Gets the settings customization value.
		/// </summary>
		[XmlIgnore]
		public RestoreObjectSettingsCustomization RestoreObjectSettingsCustomization
		{
			get { return parametersCustomization; }
		}

		/// <summary>
		/// Xml serialization purposes only.
		/// </summary>
		[XmlElement("parametersCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public RestoreObjectSettingsCustomization RestoreObjectSettingsCustomizationInternal
		{
			get { return parametersCustomization; }
			// A null from XmlSerializer or a caller is replaced with an empty settings object, so
			// the field is never null.
			set { parametersCustomization = value ?? new RestoreObjectSettingsCustomization(); }
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.RestoreDeletedObject;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
			WebInterfaceConvertToDtoOptions options)
		{
			RestoreDeletedObjectActionDto dto = new RestoreDeletedObjectActionDto();

			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);

			dto.SettingsCustomization = RestoreObjectSettingsCustomization.ToDto(options);

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);

			RestoreDeletedObjectActionDto restoreObjectActionDto = (RestoreDeletedObjectActionDto) dto;

			// Settings absent from the DTO leave the current ones as they are. Otherwise they are
			// copied into the existing instance, not swapped for a new one.
			if (restoreObjectActionDto.SettingsCustomization != null)
			{
				RestoreObjectSettingsCustomization.FromDto(restoreObjectActionDto.SettingsCustomization);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			children.Add(RestoreObjectSettingsCustomization);
		}
	}
}
