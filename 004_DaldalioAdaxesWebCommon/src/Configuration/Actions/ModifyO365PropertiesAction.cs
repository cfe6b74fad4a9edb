using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Switches an Office 365 property to another value.</summary>
	[Serializable]
	public class ModifyO365PropertiesAction : TargetObjectAction
	{		
		/// <summary>
		/// Never null after construction, because the constructor rejects a null value. Callers can
		/// read ParametersCustomization without a null check.
		/// </summary>
		private O365PropertiesSettingsCustomization parametersCustomization;

		/// <summary>Initializes a new instance of the <see cref="ModifyO365PropertiesAction"/> class.</summary>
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
		/// <param name="parametersCustomization">Customization of action parameters and settings.</param>
		public ModifyO365PropertiesAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection, O365PropertiesSettingsCustomization parametersCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// The base constructor runs first, so a null targetObjectSelection is reported before
			// this check. If both are null, the exception names targetObjectSelection.
			if (parametersCustomization == null)
			{
				throw new ArgumentNullException("parametersCustomization");
			}
			// The customization instance is stored by reference. Changes made to it by its creator
			// are seen through ParametersCustomization.
			this.parametersCustomization = parametersCustomization;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// Fixed per class; the enumeration value identifies which action this configuration
			// describes, so it must stay unique among action classes.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFYO365; }
		}

		/// <summary>Gets the parameter customization.</summary>
		/// <returns>O365 property parameter customization.</returns>
		public O365PropertiesSettingsCustomization ParametersCustomization
		{
			get { return parametersCustomization; }
		}
	}

}
