using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Represents Management Web UI action that operates on objects of a container.</summary>
	public abstract class TargetObjectContainerAction : TargetObjectAction
	{
		/// <summary>
		/// Non-null after construction, together with the inherited target object selection.
		/// </summary>
		private TargetContainerSelection targetContainerSelection;

		/// <summary>Initializes a new instance of the <see cref="TargetObjectContainerAction"/> class.</summary>
		/// <param name="id">The action identifier.</param>
		/// <param name="displayName">Display name of the action.</param>
		/// <param name="enabled">Determines whether the action is enabled and visible in the Management Web UI
		/// or is hidden.</param>
		/// <param name="description">The action description (for tooltips).</param>
		/// <param name="confirmation">The action confirmation message.</param>
		/// <param name="isCustomConfirmationEnabled">Determines whether <paramref name="confirmation"/> message is displayed in
		/// Management Web UI when the action is performed on the objects of more than one types. If <c>false</c>, or only one object  type
		/// is affected, or the message is empty then the standard confirmation message is displayed.</param>
		/// <param name="iconIndex">Index of action icon in the icons image list.</param>
		/// <param name="targetObjectSelection">Controls which objects can be affected by the action.</param>
		/// <param name="targetContainerSelection">Controls which containers can be selected as a target for the action.</param>
		protected TargetObjectContainerAction(string id, string displayName, bool enabled, string description,
			string confirmation, bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			TargetContainerSelection targetContainerSelection)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// Runs after the targetObjectSelection check in the base class, so a null
			// targetObjectSelection is reported first.
			if (targetContainerSelection == null)
			{
				throw new ArgumentNullException("targetContainerSelection");
			}
			this.targetContainerSelection = targetContainerSelection;
		}

		/// <summary>Controls which containers can be selected as a target for the action.</summary>		
		public TargetContainerSelection TargetContainerSelection
		{
			get { return targetContainerSelection; }
		}
	}
}
