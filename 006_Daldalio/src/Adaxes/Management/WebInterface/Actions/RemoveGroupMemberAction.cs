/*
 * Defines the web interface action that removes an object from a group. It uses the object and
 * group selections inherited from TargetObjectGroupAction, and ToDto copies both into a
 * RemoveGroupMemberActionDto after FillDtoCore runs.
 */
using Daldalio.Adaxes.Adsi;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using ActionType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
    /// <summary>
    /// Action for removing an object (group member) from a group.
    /// </summary>
    public class RemoveGroupMemberAction : TargetObjectGroupAction
    {
		/// <summary>
		/// Kept alongside the full constructor because XmlSerializer needs a public parameterless
		/// one.
		/// </summary>
		public RemoveGroupMemberAction() {}

		public RemoveGroupMemberAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled) {}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.RemoveGroupMember; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new RemoveGroupMemberActionDto();
			FillDtoCore(dto, options);
			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.GroupSelection = TargetGroupSelection.ToDto(options);
			return dto;
		}

	}
}
