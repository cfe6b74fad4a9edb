/*
 * Action that adds objects to groups, combining the shared action fields with two target
 * selections inherited from TargetObjectGroupAction: which objects to add and which groups receive
 * them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Contains all a Add Members to Group action data. 
	/// </summary>
	public class AddGroupMemberAction : TargetObjectGroupAction
	{
		#region ActionBase Members

		/// <summary>
		/// Gets the type of the action. <seealso cref="ActionInfo.ActionType"/>
		/// </summary>
		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return ActionType.AddGroupMember; }
		}

        /// <summary>
        /// FillDtoCore sets the shared fields first, and then the object and group selections are
        /// converted with the same options.
        /// </summary>
        public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
        {
            var dto = new AddGroupMemberActionDto();
            FillDtoCore(dto, options);
            dto.ObjectSelection = this.TargetObjectSelection.ToDto(options);
            dto.GroupSelection = this.TargetGroupSelection.ToDto(options);
            return dto;
        }
        #endregion
    }
}
