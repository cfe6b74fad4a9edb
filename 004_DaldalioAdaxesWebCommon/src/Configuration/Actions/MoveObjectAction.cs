using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Moves the target objects to another container.</summary>
	[Serializable]
	public class MoveObjectAction : TargetObjectContainerAction
	{
		/// <summary>Initializes a new instance of the <see cref="MoveObjectAction"/> class.</summary>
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
		/// <param name="targetContainerSelection">Controls which containers can be selected as a target for the action.</param>
		public MoveObjectAction(string id, string displayName, bool enabled, string description, string confirmation, 
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			TargetContainerSelection targetContainerSelection)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, 
			targetObjectSelection, targetContainerSelection)
		{ }

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// Both target object and target container selections are required by the base classes,
			// so a move always has a container selection to choose the destination from.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVEOBJECT; }
		}
	}
}
