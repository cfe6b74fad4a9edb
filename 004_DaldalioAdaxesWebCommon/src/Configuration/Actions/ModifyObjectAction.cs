using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Displays a modification form for an existing directory object.</summary>
	[Serializable]
	public class ModifyObjectAction : TargetObjectAction
	{
		/// <summary>
		/// May be null or empty; unlike formCustomization, the constructor does not validate it.
		/// </summary>
		private readonly string objectType;
		private FormCustomization formCustomization;

		/// <summary>Initializes a new instance of the <see cref="ModifyObjectAction"/> class.</summary>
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
		/// <param name="formCustomization">Customization of modification form.</param>
		public ModifyObjectAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection, string objectType,
			FormCustomization formCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// Only formCustomization is required; objectType is accepted as given, including null.
			if (formCustomization == null)
			{
				throw new ArgumentNullException("formCustomization");
			}
			this.objectType = objectType;
			this.formCustomization = formCustomization;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// Each concrete action maps to exactly one value of the enumeration; keep this
			// distinct from ViewObjectAction, which has a similar shape.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFYOBJECT; }
		}

		/// <summary>Gets the class name of modified object, e.g. <c>user</c>.</summary>
		public string ObjectType
		{
			get { return objectType; }
		}

		/// <summary>Gets the customization of modification form.</summary>
		/// <returns>Modification form customization.</returns>
		public FormCustomization FormCustomization
		{
			get { return formCustomization; }
		}
	}
}
