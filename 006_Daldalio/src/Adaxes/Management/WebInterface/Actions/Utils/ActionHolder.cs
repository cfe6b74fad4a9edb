using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	/// <summary>
	/// ActionHolder is a class that allows to serialize and deserialize
	/// actions to and from xml while preserving their order in action
	/// group. The problem is that standard xml serialization always
	/// serializes different object types in different array which makes
	/// it impossible to restore their order after deserialization.
	/// In order to solve this problem ActionHolder exposes only one
	/// property - Action. This property is declared to be implementation
	/// of ActionBase class. Because of this standard xml serialization
	/// will always serializies this object to the same array. Since
	/// ActionHolder can be serialized to different element in the
	/// array using XmlArrayItem attribute serializer will be able to
	/// restore actual type of the object.
	/// </summary>
	public class ActionHolder
	{
		/// <summary>
		/// Parameterless constructor for XmlSerializer; the action stays null until an element is
		/// read.
		/// </summary>
		public ActionHolder()
		{ }

		public ActionHolder(ActionBase action)
		{
			this.action = action
				?? throw new ArgumentNullException(nameof(action));
		}

		[XmlIgnore]
		public ActionBase Action { get { return this.action; } }

		/// <summary>
		/// Each action type has its own element name, so the type is recovered from the name when
		/// reading; a new action type needs an entry here.
		/// </summary>
		[XmlElement("addGroupMember", typeof(AddGroupMemberAction))]
		[XmlElement("changePassword", typeof(ChangePasswordAction))]
		[XmlElement("copyObject", typeof(CopyObjectAction))]
		[XmlElement("createExchangeMailbox", typeof(CreateExchangeMailboxAction))]
		[XmlElement("createObject", typeof(CreateObjectAction))]
		[XmlElement("customCommand", typeof(CustomCommandAction))]
		[XmlElement("deleteObject", typeof(DeleteObjectAction))]
		[XmlElement("disableAccount", typeof(DisableAccountAction))]
		[XmlElement("enableAccount", typeof(EnableAccountAction))]
		[XmlElement("externalLink", typeof(UrlAction))]
		[XmlElement("manageGroupMembership", typeof(ManageGroupMembersAction))]
		[XmlElement("modifyO365Properties", typeof(ModifyM365PropertiesAction))]
		[XmlElement("modifyObject", typeof(ModifyObjectAction))]
		[XmlElement("moveExchangeMailbox", typeof(MoveExchangeMailboxAction))]
		[XmlElement("restoreObject", typeof(RestoreObjectAction))]
		[XmlElement("moveObject", typeof(MoveObjectAction))]
		[XmlElement("removeGroupMember", typeof(RemoveGroupMemberAction))]
		[XmlElement("resetPassword", typeof(ResetPasswordAction))]
		[XmlElement("sendSms", typeof(SendSmsAction))]
		[XmlElement("unlockAccount", typeof(UnlockAccountAction))]
		[XmlElement("viewObject", typeof(ViewObjectAction))]
		[XmlElement("convertMailbox", typeof(ConvertMailboxAction))]
		[XmlElement("modifyExchangeProperties", typeof(ModifyExchangePropertiesAction))]
		[XmlElement("resetMultifactorAuthentication", typeof(ResetMfaAction))]
		public ActionBase SupportedAction
		{
			get
			{
				// An unknown entry is written through UknownElements instead, so it is not also
				// written here.
				if (this.action is UnknownAction)
					return null;

				return this.action;
			}
			set
			{
				// A null value leaves the current action unchanged.
				if (value != null)
					this.action = value;
			}
		}

		/// <summary>
		/// Catches any element that matches none of the names above, so entries this build does not
		/// know are kept and written back.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] UknownElements
		{
			get
			{
				UnknownAction unknown = this.action as UnknownAction;
				if (unknown == null)
					return null;

				// Only one element is kept per holder; a holder holds a single action.
				return new XmlElement[] { unknown.XmlElement };
			}
			set
			{
				// Of several unmatched elements only the first is kept, and it becomes the action
				// even if one was set before.
				if (value != null && value.Length > 0)
					this.action = UnknownAction.Create(value[0]);
			}
		}

		private ActionBase action;
	}
}
