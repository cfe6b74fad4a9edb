/*
 * Models an unlock-account action that adds nothing to its base except its action type and the
 * unlockAccount XML element name.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	[XmlRoot("unlockAccount", Namespace = "http://daldalio.example/adaxes")]
	public class AdmWebUIUnlockAccountAction : AdmWebUITargetObjectAction, IAdmWebUIUnlockAccountAction, IAdmWebUIAction
	{
		[XmlIgnore]
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT;

		public AdmWebUIUnlockAccountAction()
		{
		}

		/// <summary>
		/// Identity and texts go straight to the base, which stores the given id as is.
		/// </summary>
		public AdmWebUIUnlockAccountAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}
	}
}
