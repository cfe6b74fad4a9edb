/*
 * Holds the configuration of a web interface action that moves a target object into a container.
 * The object and container selections come from TargetObjectContainerAction, and ToDto copies both
 * into a MoveObjectActionDto after FillDtoCore runs.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
	using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
	using Models.WebApp.WebInterfaceConfiguration.Actions;
	using ActionType = Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

	public class MoveObjectAction : TargetObjectContainerAction
	{
		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.Move; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new MoveObjectActionDto();
			FillDtoCore(dto, options);
			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.LocationSelection = TargetContainerSelection.ToDto(options);
			return dto;
		}
	}
}
