using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Represents Management Web UI action that operates on directory objects and has a form or wizard.</summary>
	[Serializable]
	public abstract class TargetObjectContainerFormAction : TargetObjectContainerAction
	{
		/// <summary>
		/// Non-null after construction; all three selection and customization arguments are
		/// required along this hierarchy.
		/// </summary>
		private FormCustomization formCustomization;

		/// <summary>Initializes a new instance of the <see cref="TargetObjectContainerFormAction"/> class.</summary>
		/// <param name="id">The action identifier.</param>
		/// <param name="displayName">Display name of the action.</param>
		/// <param name="enabled">Determines whether the action is enabled and visible in the Management Web UI
		/// or is hidden.</param>
		/// <param name="description">The action description (for tooltips).</param>
		/// <param name="confirmation">The action confirmation message.</param>
		/// <param name="isCustomConfirmationEnabled">Determines whether <paramref name="confirmation"/> message is displayed in
		/// Management Web UI when the action is performed on the objects of more than one types. If <c>false</c>, or only one object type
		/// is affected, or the message is empty then the standard confirmation message is displayed.</param>
		/// <param name="iconIndex">Index of action icon in the icons image list.</param>
		/// <param name="targetObjectSelection">Controls which objects can be affected by the action.</param>
		/// <param name="targetContainerSelection">Controls which containers can be selected as a target for the action.</param>
		/// <param name="formCustomization">Customization of form or wizard.</param>
		protected TargetObjectContainerFormAction(string id, string displayName, bool enabled, string description,
			string confirmation, bool isCustomConfirmationEnabled, int iconIndex,
			TargetObjectSelection targetObjectSelection, TargetContainerSelection targetContainerSelection,
			FormCustomization formCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, 
			targetObjectSelection, targetContainerSelection)
		{
			// Checked last, after the target object check and the target container check in the
			// base constructors. It is reported only if those both pass.
			if (formCustomization == null)
			{
				throw new ArgumentNullException("formCustomization");
			}
			// Stored by reference; a FormCustomization's predefined fields are already wrapped
			// read-only.
			this.formCustomization = formCustomization;
		}

		/// <summary>Gets customization of form.</summary>
		/// <returns>Form customization.</returns>
		public FormCustomization FormCustomization
		{
			get { return formCustomization; }
		}
	}
}
