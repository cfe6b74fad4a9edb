using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Represents a Management Web UI action that operates on containers and has a form or wizard.</summary>
	public abstract class TargetContainerFormAction : WebUIAction
	{
		/// <summary>
		/// Both selection fields are non-null after construction; the constructor rejects null for
		/// each.
		/// </summary>
		private TargetContainerSelection targetContainerSelection;
		private FormCustomization formCustomization;

		/// <summary>Initializes a new instance of the <see cref="TargetContainerFormAction"/> class.</summary>
		/// <param name="id">The action identifier.</param>
		/// <param name="displayName">Display name of the action.</param>
		/// <param name="enabled">Determines whether the action is enabled and visible in the Management Web UI or is hidden.</param>
		/// <param name="description">The action description (for tooltips).</param>
		/// <param name="confirmation">The action confirmation message.</param>
		/// <param name="isCustomConfirmationEnabled">Determines whether <paramref name="confirmation"/> message is displayed in
		/// Management Web UI when the action is performed on the objects of more than one type. If <c>false</c>, or only one object type
		/// is affected, or the message is empty then the standard confirmation message is displayed.</param>
		/// <param name="iconIndex">Index of action icon in the icons image list.</param>
		/// <param name="targetContainerSelection">Controls which containers can be selected as a target for the action.</param>
		/// <param name="formCustomization">Customization of form or wizard.</param>
		protected TargetContainerFormAction(string id, string displayName, bool enabled, string description, string confirmation, bool isCustomConfirmationEnabled, int iconIndex,
			TargetContainerSelection targetContainerSelection, FormCustomization formCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex)
		{
			// Checks run in parameter order: with both arguments null, the exception names
			// targetContainerSelection.
			if (targetContainerSelection == null)
			{
				throw new ArgumentNullException("targetContainerSelection");
			}
			if (formCustomization == null)
			{
				throw new ArgumentNullException("formCustomization");
			}
			// Assignment follows both checks, so a failed construction leaves neither field set.
			this.targetContainerSelection = targetContainerSelection;
			this.formCustomization = formCustomization;
		}

		/// <summary>Gets customization of form or wizard.</summary>
		/// <returns>Form or wizard customization.</returns>
		public FormCustomization FormCustomization
		{
			// This class derives from WebUIAction directly, so it has no target object selection;
			// only containers are targeted.
			get { return formCustomization; }
		}

		/// <summary>Controls which containers can be selected as a target for the action.</summary>		
		public TargetContainerSelection TargetContainerSelection
		{
            get { return targetContainerSelection; }
		}
	}
}
