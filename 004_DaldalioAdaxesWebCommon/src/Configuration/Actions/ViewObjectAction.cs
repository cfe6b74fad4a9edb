using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Displays a read-only form for an existing directory object.</summary>
	[Serializable]
	public class ViewObjectAction : TargetObjectAction
	{
		/// <summary>
		/// May be null; only viewCustomization is validated.
		/// </summary>
		private readonly string objectType;
		private ViewCustomization viewCustomization;
		/// <summary>
		/// Plain value flag with no dependency on the other fields; any combination is accepted.
		/// </summary>
		private bool isViewInWizard;

		/// <summary>Initializes a new instance of the <see cref="ViewObjectAction"/> class.</summary>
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
		/// <param name="objectType">The class name of modified object, e.g. <c>user</c>.</param>
		/// <param name="viewCustomization">Customization of read-only form.</param>
		/// <param name="isViewInWizard">Specifies whether to display the form as a step in a wizard</param>
		public ViewObjectAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection, string objectType,
			ViewCustomization viewCustomization, bool isViewInWizard)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// A FormCustomization instance is also a ViewCustomization and can be passed here,
			// since it derives from it.
			if (viewCustomization == null)
			{
				throw new ArgumentNullException("viewCustomization");
			}
			this.objectType = objectType;
			this.viewCustomization = viewCustomization;
			this.isViewInWizard = isViewInWizard;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// Distinct from MODIFYOBJECT even though both carry an object type and a form
			// customization.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEWOBJECT; }
		}

		/// <summary>Gets the class name of modified object, e.g. <c>user</c>.</summary>
		public string ObjectType
		{
			get { return objectType; }
		}

		/// <summary>Gets the customization of read-only form.</summary>
		/// <returns>Read-only form customization.</returns>
		public ViewCustomization ViewCustomization
		{
			get { return viewCustomization; }
		}

		/// <summary>Gets the value that specifies whether to display the form as a step in a wizard.</summary>
		public bool IsViewInWizard
		{
			get { return isViewInWizard; }
		}
	}
}
