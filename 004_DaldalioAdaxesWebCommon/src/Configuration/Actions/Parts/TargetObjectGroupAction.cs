using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Represents Management Web UI action that operates on objects and target groups.</summary>
	public abstract class TargetObjectGroupAction : TargetObjectAction
	{
		/// <summary>
		/// Non-null after construction; the group selection is required alongside the target object
		/// selection.
		/// </summary>
		private TargetGroupSelection targetGroupSelection;

		/// <summary>Initializes a new instance of the <see cref="TargetObjectGroupAction"/> class.</summary>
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
		/// <param name="targetGroupSelection">Controls which groups can be selected as a target for the action.</param>
		protected TargetObjectGroupAction(string id, string displayName, bool enabled, string description,
			string confirmation, bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			TargetGroupSelection targetGroupSelection)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// Runs after the base check on targetObjectSelection; with both arguments null, that
			// one is reported.
			if (targetGroupSelection == null)
			{
				throw new ArgumentNullException("targetGroupSelection");
			}
			this.targetGroupSelection = targetGroupSelection;
		}

		/// <summary>Controls which groups can be selected as a target for the action.</summary>		
		public TargetGroupSelection TargetGroupSelection
		{
			get { return targetGroupSelection; }
		}
	}
}
