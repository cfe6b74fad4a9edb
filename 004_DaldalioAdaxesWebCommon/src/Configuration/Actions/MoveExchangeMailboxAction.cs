using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Moves mailbox of the target user to another Exchange store.</summary>
	[Serializable]
	public class MoveExchangeMailboxAction : TargetObjectAction
	{
		/// <summary>
		/// Guaranteed non-null by the constructor, so consumers can read OverrideDefaults and
		/// CustomizedValue directly.
		/// </summary>
		private MoveExchangeMailboxSettingsCustomization parametersCustomization;
		
		/// <summary>Initializes a new instance of the <see cref="MoveExchangeMailboxAction"/> class.</summary>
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
		public MoveExchangeMailboxAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			MoveExchangeMailboxSettingsCustomization parametersCustomization)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// Base checks on targetObjectSelection run before this one, so the first null argument
			// in constructor order is the one reported.
			if (parametersCustomization == null)
			{
				throw new ArgumentNullException("parametersCustomization");
			}
			this.parametersCustomization = parametersCustomization;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// The type value for mailbox moves; consumers switch on ActionType rather than the CLR
			// type.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVEEXCHANGEMAILBOX; }
		}

		/// <summary>Gets the customization of action parameters.</summary>
		/// <returns>Parameters and settings.</returns>
		public MoveExchangeMailboxSettingsCustomization ParametersCustomization
		{
			get { return parametersCustomization; }
		}
	}
}
