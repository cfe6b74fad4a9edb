using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Removes the target objects from the target group or groups.</summary>
	[Serializable]
	public class RemoveGroupMemberAction : TargetObjectGroupAction
	{
		/// <summary>Initializes a new instance of the <see cref="RemoveGroupMemberAction"/> class.</summary>
		/// <param name="id">The action identifier.</param>
		/// <param name="displayName">Display name of the action.</param>
		/// <param name="enabled">Determines whether the action is enabled and visible in the Management Web UI or is hidden.</param>
		/// <param name="description">The action description (for tooltips).</param>
		/// <param name="confirmation">The action confirmation message.</param>
		/// <param name="isCustomConfirmationEnabled">Determines whether <paramref name="confirmation"/> message is displayed in
		/// Management Web UI when the action is performed on the objects of more than one type. If <c>false</c>, or only one object type
		/// is affected, or the message is empty then the standard confirmation message is displayed.</param>
		/// <param name="iconIndex">Index of action icon in the icons image list.</param>
		/// <param name="targetObjectSelection">Controls which objects can be affected by the action.</param>
		public RemoveGroupMemberAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection, TargetGroupSelection targetGroupSelection)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection, targetGroupSelection)
		{}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// The target group selection is validated in TargetObjectGroupAction; a null value
			// throws before this type is ever used.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVEGROUPMEMBER; }
		}
	}
}
