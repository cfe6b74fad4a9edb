using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Resets the target user's password.</summary>
	[Serializable]
	public class ResetPasswordAction : TargetObjectAction
	{
		/// <summary>
		/// Both customizations are required; a reset password action cannot exist without password
		/// settings and message settings.
		/// </summary>
		private ResetPasswordSettingsCustomization parametersCustomization;
		private CustomMessageCustomization customMessageCustomization;

		/// <summary>Initializes a new instance of the <see cref="ResetPasswordAction"/> class.</summary>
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
		/// <param name="customMessageCustomization">Customization of custom message settings.</param>
		public ResetPasswordAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			ResetPasswordSettingsCustomization parametersCustomization, CustomMessageCustomization customMessageCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// The checks run in parameter order, so when both are null the exception names
			// parametersCustomization.
			if (parametersCustomization == null)
			{
				throw new ArgumentNullException("parametersCustomization");
			}
			if (customMessageCustomization == null)
			{
				throw new ArgumentNullException("customMessageCustomization");
			}
			// The fields are assigned only after both checks pass, so a failed construction leaves
			// no partially initialised action.
			this.parametersCustomization = parametersCustomization;
			this.customMessageCustomization = customMessageCustomization;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// The type value for password resets; paired with the two customizations exposed
			// below.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESETPASSWORD; }
		}

		/// <summary>Gets the settings of the action.</summary>
		/// <returns>Parameters and settings.</returns>
		public ResetPasswordSettingsCustomization ParametersCustomization
		{
			get { return parametersCustomization; }
		}

		/// <summary>Gets the settings of custom message.</summary>
		/// <value>Custom message settings.</value>
		public CustomMessageCustomization CustomMessageCustomization
		{
			get { return customMessageCustomization; }
		}
	}
}
