using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Represents Management Web UI action that operates on objects.</summary>
	public abstract class TargetObjectAction : WebUIAction
	{
		/// <summary>
		/// Non-null after construction; every derived action relies on this check rather than
		/// repeating it.
		/// </summary>
		private TargetObjectSelection targetObjectSelection;

		/// <summary>Initializes a new instance of the <see cref="TargetObjectAction"/> class.</summary>
		/// <param name="id">The action identifier.</param>
		/// <param name="displayName">Display name of the action.</param>
		/// <param name="enabled">Determines whether the action is enabled and visible in the Management Web UI
		/// or is hidden.</param>
		/// <param name="description">The action description (for tooltips).</param>
		/// <param name="confirmation">The action confirmation message.</param>
		/// <param name="isCustomConfirmationEnabled">Determines whether <paramref name="confirmation"/> message is displayed in
		/// Management Web UI when the action is performed on the objects of more than one type. If <c>false</c>, or only one object type
		/// is affected, or the message is empty then the standard confirmation message is displayed.</param>
		/// <param name="iconIndex">Index of action icon in the icons image list.</param>
		/// <param name="targetObjectSelection">Controls which objects can be affected by the action.</param>		
		protected TargetObjectAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex)
		{
			// Runs after the WebUIAction base constructor. This check is inherited by every
			// TargetObjectAction subclass.
			if (targetObjectSelection == null)
			{
				throw new ArgumentNullException("targetObjectSelection");
			}
			// Stored by reference; the selection object is shared with the caller that passed it.
			this.targetObjectSelection = targetObjectSelection;
		}
		
		/// <summary>Controls which objects can be affected by the action.</summary>		
		public TargetObjectSelection TargetObjectSelection
		{
			get { return targetObjectSelection; }
		}
	}
}
