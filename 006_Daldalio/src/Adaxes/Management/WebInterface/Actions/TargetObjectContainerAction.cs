/*
 * Extends the target object action with a container location selection, for actions that need both
 * an object and a place. FromDto runs the chain ActionBase, then TargetObjectAction, then this
 * class, so the object selection is read before the location. AddChildContainers likewise lists
 * the object selection before the container selection.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the abstract action that can be applied to a target object and container.
	/// </summary>
	public abstract class TargetObjectContainerAction : TargetObjectAction
	{
		private LocationSelection targetContainerSelection = new LocationSelection();

		protected TargetObjectContainerAction()
		{
		}

		protected TargetObjectContainerAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		[XmlIgnore]
		public LocationSelection TargetContainerSelection
		{
			get
			{
				return targetContainerSelection;
			}
		}

		[XmlElement("targetContainerSelection", Namespace = AdaxesXml.NamespaceUri)]
		public LocationSelection TargetContainerSelectionInternal
		{
			get { return targetContainerSelection; }
			// A null from XmlSerializer or a caller becomes a new LocationSelection, keeping the
			// field usable by AddChildContainers and FromDto.
			set { targetContainerSelection = value ?? new LocationSelection(); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);
			children.Add(targetContainerSelection);
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			TargetObjectContainerActionDtoBase targetObjectContainerActionDto = (TargetObjectContainerActionDtoBase)dto;
			// A DTO without a location selection leaves the current one unchanged. Otherwise the
			// DTO's selection is copied into the existing instance.
			if (targetObjectContainerActionDto.LocationSelection != null)
			{
				targetContainerSelection.FromDto(targetObjectContainerActionDto.LocationSelection);
			}
		}
	}
}
