/*
 * Base for actions applied to a target object. It owns the ObjectSelection that subclasses put
 * into their DTOs and read back through FromDto, and registers it as a child settings container
 * after the ActionBase ones.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the abstract action that can be applied to the target object.
	/// </summary>
	public abstract class TargetObjectAction  : ActionBase
	{
		private ObjectSelection targetObjectSelection = new ObjectSelection();

		protected TargetObjectAction()
		{
		}

		protected TargetObjectAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		/// <summary>
		/// Gets the target object selection.
		/// </summary>
		[XmlElement("targetObjectSelection", Namespace = AdaxesXml.NamespaceUri)]
		public virtual ObjectSelection TargetObjectSelection
		{
			get
			{
				return targetObjectSelection;
			}
			set
			{
				// Null becomes a new empty selection, so subclasses can call
				// TargetObjectSelection.ToDto without checking.
				targetObjectSelection = value ?? new ObjectSelection();
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);
			children.Add(targetObjectSelection);
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			TargetObjectActionDtoBase targetObjectActionDto = (TargetObjectActionDtoBase)dto;
			if (targetObjectActionDto.ObjectSelection != null)
			{
				// Updates the current selection in place, not through the virtual setter, and only
				// when the DTO carries one. The cast throws for DTOs not derived from
				// TargetObjectActionDtoBase.
				targetObjectSelection.FromDto(targetObjectActionDto.ObjectSelection);
			}
		}
	}
}
