using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
	/// <summary>Sends an SMS message to the target user.</summary>
	[Serializable]
	public class SendSmsAction : TargetObjectAction
	{
		/// <summary>
		/// Stored as given; null or empty text is accepted because the constructor does no
		/// validation.
		/// </summary>
		private readonly string defaultSmsText;
		private readonly bool forceUseDefaultSmsText;

		/// <summary>Initializes a new instance of the <see cref="SendSmsAction"/> class.</summary>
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
		/// <param name="defaultSmsText">Default text of the SMS message.</param>
		/// <param name="forceUseDefaultSmsText">Determines whether the user has no ability to change the text of the SMS message.</param>
		public SendSmsAction(string id, string displayName, bool enabled, string description, string confirmation,
			bool isCustomConfirmationEnabled, int iconIndex, TargetObjectSelection targetObjectSelection,
			string defaultSmsText, bool forceUseDefaultSmsText)
			: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection)
		{
			// No validation: forceUseDefaultSmsText can be true while defaultSmsText is null or
			// empty, and this class does not prevent that combination.
			this.defaultSmsText = defaultSmsText;
			this.forceUseDefaultSmsText = forceUseDefaultSmsText;
		}

		/// <summary>Gets the type of the action.</summary>
		/// <returns>Value from <see cref="ADM_WEBUI_ACTION_TYPE_ENUM"/> enumeration.</returns>
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
		{
			// The type value for SMS actions; the text settings below are only meaningful for this
			// type.
			get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SENDSMS; }
		}

		/// <summary>Gets the  default text of the SMS message.</summary>
		public string DefaultSmsText
		{
			get { return defaultSmsText; }
		}

		/// <summary>Gets the  value indicating whether the user has no ability to change the text of the SMS message.</summary>
		public bool ForceUseDefaultSmsText
		{
			// When true, the user has no ability to change the SMS text, so DefaultSmsText is what
			// gets used.
			get { return forceUseDefaultSmsText; }
		}
	}
}
