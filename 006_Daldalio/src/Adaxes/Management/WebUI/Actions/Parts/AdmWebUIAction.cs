/*
 * Base for web interface actions. It holds the identity, display texts, confirmation settings,
 * enabled flag and icon index that XmlSerializer maps to attributes, while each subclass reports
 * its own ActionType. The identity is a nullable GUID that is generated on first read when none
 * was assigned, and Id exposes it as text. Virtual setters let a subclass, such as the
 * unknown-action wrapper, mirror every change elsewhere.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	public abstract class AdmWebUIAction : AdmWebUIConfigurationSettingsContainer, IAdmWebUIAction
	{
		[XmlIgnore]
		public string Id
		{
			get
			{
				// The "D" format gives 32 hex digits in five hyphen-separated groups of 8, 4, 4, 4
				// and 12.
				return IdInternal.ToString("D", CultureInfo.InvariantCulture);
			}
			// Guid.Parse throws for null or for non-GUID text, and the stored id is then left
			// unchanged.
			set
			{
				IdInternal = Guid.Parse(value);
			}
		}

		[XmlAttribute("displayName")]
		public virtual string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		[XmlAttribute("description")]
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		[XmlAttribute("confirmation")]
		public virtual string Confirmation
		{
			get
			{
				return confirmation;
			}
			set
			{
				confirmation = value;
			}
		}

		[XmlIgnore]
		public abstract ADM_WEBUI_ACTION_TYPE_ENUM ActionType { get; }

		[XmlAttribute("isCustomConfirmationEnabled")]
		public virtual bool IsCustomConfirmationEnabled
		{
			get
			{
				return isCustomConfirmationEnabled;
			}
			set
			{
				isCustomConfirmationEnabled = value;
			}
		}

		[XmlAttribute("enabled")]
		public virtual bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		[XmlAttribute("iconIndex")]
		public virtual int IconIndex
		{
			get
			{
				return iconIndex;
			}
			set
			{
				iconIndex = value;
			}
		}

		/// <summary>
		/// These are element names. For example, resetPassword, restoreObject, sendSms,
		/// unlockAccount and viewObject equal the XmlRoot names on those action classes.
		/// </summary>
		internal const string CreateObjectActionName = "createObject";

		internal const string DisableAccountActionName = "disableAccount";

		internal const string EnableAccountActionName = "enableAccount";

		internal const string UnlockAccountActionName = "unlockAccount";

		internal const string AddGroupMemberActionName = "addGroupMember";

		internal const string RemoveGroupMemberActionName = "removeGroupMember";

		internal const string ManageGroupMembershipActionName = "manageGroupMembership";

		internal const string ModifyObjectActionName = "modifyObject";

		internal const string ResetPasswordActionName = "resetPassword";

		internal const string ChangePasswordActionName = "changePassword";

		internal const string DeleteObjectActionName = "deleteObject";

		internal const string CustomCommandActionName = "customCommand";

		internal const string CreateExchangeMailboxActionName = "createExchangeMailbox";

		internal const string MoveExchangeMailboxActionName = "moveExchangeMailbox";

		internal const string ModifyExchangePropertiesActionName = "modifyExchangeProperties";

		internal const string RestoreObjectActionName = "restoreObject";

		internal const string MoveObjectActionName = "moveObject";

		internal const string CopyObjectActionName = "copyObject";

		internal const string ExternalLinkActionName = "externalLink";

		internal const string SendSmsActionName = "sendSms";

		internal const string ViewObjectActionName = "viewObject";

		internal const string ModifyO365PropertiesActionName = "modifyO365Properties";

		internal const string ConvertMailboxActionName = "convertMailbox";

		internal const string ResetMultifactorAuthenticationName = "resetMultifactorAuthentication";

		/// <summary>
		/// These attribute names equal the XmlAttribute names in this class and the literals that
		/// AdmWebUIUnknownAction reads and writes.
		/// </summary>
		internal const string IdAttrName = "id";

		internal const string DisplayNameAttrName = "displayName";

		internal const string DescriptionAttrName = "description";

		internal const string ConfirmationAttrName = "confirmation";

		internal const string IsCustomConfirmationEnabledAttrName = "isCustomConfirmationEnabled";

		internal const string EnabledAttrName = "enabled";

		internal const string IconIndexAttrName = "iconIndex";

		[XmlAttribute("id")]
		public Guid IdInternal
		{
			get
			{
				// The id is created lazily. An action built by the parameterless constructor gets
				// a random GUID the first time Id or IdInternal is read, for example when
				// XmlSerializer writes the id attribute, and keeps it afterwards. An action built
				// with an id never regenerates it.
				if (!id.HasValue)
				{
					id = Guid.NewGuid();
				}
				return id.Value;
			}
			set
			{
				id = value;
			}
		}

		private Guid? id;

		private string displayName;

		private string description;

		private string confirmation;

		private bool isCustomConfirmationEnabled;

		private bool enabled;

		/// <summary>
		/// The value stays -1 until set, and AdmWebUIUnknownAction.Create keeps it when the
		/// iconIndex attribute does not parse.
		/// </summary>
		private int iconIndex = -1;

		protected AdmWebUIAction()
		{
		}

		/// <summary>
		/// Fields are assigned directly rather than through the virtual setters, so overrides that
		/// mirror values elsewhere are not called during construction.
		/// </summary>
		protected AdmWebUIAction(Guid id, string displayName, string description, string confirmation, bool enabled)
		{
			this.id = id;
			this.displayName = displayName;
			this.description = description;
			this.confirmation = confirmation;
			this.enabled = enabled;
		}

		public override string ToString()
		{
			// Returns the enum member name, for example ADM_WEBUI_ACTION_TYPE_SEND_SMS for a
			// send-SMS action.
			return ActionType.ToString("G");
		}
	}
}
