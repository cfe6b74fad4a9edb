/*
 * Extends the target object action with a group selection, for actions that involve an object and
 * groups. The selection lives in one field, exposed through an XmlIgnore getter and through an
 * Internal property for XmlSerializer whose setter replaces null with a new GroupSelection.
 * FromDto reads the object selection first through the base, then the group selection.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the abstract action that can be applied to a target object and groups.
	/// </summary>
	public abstract class TargetObjectGroupAction : TargetObjectAction
	{
		private GroupSelection targetGroupSelection = new GroupSelection();

		protected TargetObjectGroupAction()
		{
		}

		protected TargetObjectGroupAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		[XmlIgnore]
		public GroupSelection TargetGroupSelection
		{
			get
			{
				return targetGroupSelection;
			}
		}

		[XmlElement("targetGroupSelection", Namespace = AdaxesXml.NamespaceUri)]
		public GroupSelection TargetGroupSelectionInternal
		{
			get { return targetGroupSelection; }
			set { targetGroupSelection = value ?? new GroupSelection(); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);
			// The list ends up holding the ActionBase containers, then the object selection, then
			// the group selection.
			children.Add(targetGroupSelection);
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			TargetObjectGroupActionDtoBase targetObjectGroupActionDto = (TargetObjectGroupActionDtoBase)dto;
			// A missing group selection in the DTO keeps the existing one. The cast throws if the
			// DTO is not a TargetObjectGroupActionDtoBase.
			if (targetObjectGroupActionDto.GroupSelection != null)
			{
				targetGroupSelection.FromDto(targetObjectGroupActionDto.GroupSelection);
			}
		}
	}
}
