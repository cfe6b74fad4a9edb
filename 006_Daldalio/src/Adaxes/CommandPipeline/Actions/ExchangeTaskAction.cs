/*
 * Stores the settings for one of five Exchange recipient tasks, chosen by TaskType: create
 * mailbox, delete mailbox, mail-enable, mail-disable and create linked mailbox. ExecuteAction
 * checks that the target object supports the needed Exchange operations interface and that the
 * required fields are set, then calls the matching operation. The mailbox database and the
 * administrative group are each held either as a GUID or as a bound ADSI object; the GUID form is
 * bound lazily when the object is first read. WriteXml and the ReadXml overrides convert the
 * settings to and from XML attributes and child elements. The remaining overrides replace
 * value-reference templates, make names unique before a command is built, and compose the
 * localized description text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	///<summary>
	///The action that is used for task requests using Exchange API.
    ///</summary>
    [ComVisible(true)]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	[DirectorySerializable]
	[XmlSchemaProvider("GetSchema")]
	public class ExchangeTaskAction : ActionBase, IAdmExchangeMailboxAction, IAdmExchangeTaskAction, IAdmAction, IAdmExchangeRecipientAction, IAdmExchangeLinkedMailboxAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeTaskAction"/> class.
		/// </summary>
		public ExchangeTaskAction()
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeTaskAction"/> class.
        /// </summary>
        /// <param name="clientContext">An execution context.</param>
        /// <param name="pipelined">Whether to create the object pipelined or not.</param>
        public ExchangeTaskAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
		{
		}

		#endregion

		#region Init data

		private const string currentVersion = "1.0";
		private const string xsdType = "ExchangeTaskAction";
		private const string xmlNamespace = "http://schemas.example/adaxes";

		/// <summary>
		/// Names starting with "attr" are written as XML attributes with no namespace, and names
		/// starting with "tag" are written as child elements in xmlNamespace.
		/// </summary>
		private const string attrTaskType = "taskType";
		private const string tagAlias = "mailAlias";
		private const string attrNeedBuildUniqueNames = "needBuildUniqueNames";
		private const string attrMailboxSelectionType = "mailboxSelectionType";
		private const string tagAllowedMailboxStorages = "allowedMailboxStorages";
		private const string tagTargetMailboxStorage = "targetMailboxStorage";
		private const string tagMailAddress = "mailAddress";
		private const string tagMailAddressType = "mailAddressType";
		private const string tagAdminGroup = "adminGroup";
		private const string tagUserName = "userName";
		private const string tagUserLogonName = "userLogonName";
		private const string tagMailboxDomain = "mailboxDomain";
		private const string tagOrganizationalUnit = "organizationalUnit";
		private const string tagAddressBookPolicy = "addressBookPolicy";
		#endregion

		#region Fields

		/// <summary>
		/// Selects the operation. It drives IsOperationOfType, BuildOperationTypes, ExecuteAction,
		/// the display text, and whether the selection-type attribute is written.
		/// </summary>
		private ADM_EXCHANGETASKTYPE_ENUM taskType;
		
		private string alias = String.Empty;
		private string mailAddress = String.Empty;
		private string mailAddressType = String.Empty;
		/// <summary>
		/// Each GUID field and its object field hold one value between them: a GUID comes from
		/// deserialization and is bound on demand, while an assigned object clears the GUID.
		/// Guid.Empty means no GUID is stored.
		/// </summary>
		private Guid targetAdminGroupGuid = Guid.Empty;
		private Guid targetMailboxStorageGuid = Guid.Empty;
		private IADs targetAdminGroup;
		private IADs targetMailboxStorage;
		private ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxSelectionType;
		/// <summary>
		/// Holds GUID strings in "B" form (32 hex digits in hyphenated groups, enclosed in braces),
		/// because ReadXmlSubElement and the Guid[] setter both normalize to that form.
		/// </summary>
		private List<string> allowedMailboxStorageGuids = new List<string>();
		private string name;
		private string userLogonName;
		private string mailboxDomain;
		private IAdmObjectReference organizationalUnit;
		private IAdmObjectReference addressBookPolicy;
		/// <summary>
		/// Starts as true to match DefaultValue = true on the NeedBuildUniqueNames serialization
		/// attribute.
		/// </summary>
		private bool needBuildUniqueNames = true;

        #endregion Fields

		#region Static properties

		/// <summary>
		/// Shared by GetSchema and XsdTypeQualifiedName, so the schema provider and the instance
		/// report the same type name.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, xmlNamespace);

		#endregion Static properties

		#region Properties

		/// <exclude/>
		/// <summary>
		/// Gets the type of the Exchange task request.
		/// </summary>
		[DirectorySerializableMember("adm-ExchangeTaskType")]
		public ADM_EXCHANGETASKTYPE_ENUM TaskType
		{
			get { return taskType; }
			set { taskType = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the mail alias.
		/// </summary>
		/// <value>The mail alias.</value>
		/// <remarks>
		/// String value describing a mail alias to be used in the requested Exchange operation.
		/// </remarks>
		[DirectorySerializableMember("adm-ExchangeAlias")]
		public string MailAlias
		{
			get { return alias; }
			set { alias = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the mailbox storage selection type.
		/// </summary>
		/// <remarks>
		/// Integer value which describes how a storage server will be assigned to the created mailbox.
		/// </remarks>
		[DirectorySerializableMember("adm-ExchangeMailboxSelectionType")]
		public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType
		{
			get { return mailboxSelectionType; }
			set { mailboxSelectionType = value; }
		}

		/// <summary>
		/// Specifies a set of mailbox storages' by their <see cref="Guid"/>s. Actions using this property will select mailbox sotrage only from the specified set.
		/// </summary>
		/// <exclude/>
		[SuppressMessage("Microsoft.Performance", "CA1819")]
		public object AllowedMailboxStorageDatabases
		{
			// Returns a new array on every read, so a caller that changes the array does not
			// change the stored list.
			get { return allowedMailboxStorageGuids.ToArray(); }
			// The value must be a string[]; any other type throws InvalidCastException, and null
			// makes the List constructor throw ArgumentNullException.
			set { allowedMailboxStorageGuids = new List<string>((string[])value); }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the mailbox storage database for the new mailbox.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification=Justifications.ArgumentChecksInGetAndSetCauseExceptions)]
		public IADs MailboxStorageDatabase
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get
			{
				// Binds on first read only when a GUID is stored and no object has been cached;
				// the bound object is then kept so later reads do not bind again.
				if (targetMailboxStorage == null && targetMailboxStorageGuid != Guid.Empty)
				{
					targetMailboxStorage = AdmObjectBinder.BindToObject(targetMailboxStorageGuid, ClientContext, Pipelined);
				}
				return AdsiHelper.GetPipelined(targetMailboxStorage, Pipelined);
			}
			set
			{
				// Clearing the GUID makes the assigned object the only source, so the getter never
				// rebinds to an older GUID.
				targetMailboxStorage = AdsiHelper.GetPipelined(value, Pipelined);
				targetMailboxStorageGuid = Guid.Empty;
			}
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the target mail address for the requested mail operation.
		/// </summary>
		/// <remarks>
		/// String value describing the target mail address.
		/// It's used for MailEnable and CreateLinkedMailbox operations.
		/// </remarks>
		[DirectorySerializableMember("adm-ExchangeTargetMail")]
		public string TargetMailAddress
		{
			get { return mailAddress; }
			set { mailAddress = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the target mail address type name for the mail operation.
		/// </summary>
		/// <remarks>
		/// String value describing the target mail address type.
		/// It's used for MailEnable and CreateLinkedMailbox operations.
		/// </remarks>
		[DirectorySerializableMember("adm-ExchangeTargetMailType")]
		public string TargetMailAddressType
		{
			get { return mailAddressType; }
			set { mailAddressType = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets administrative group where the target mailbox will be mail-enabled.
		/// </summary>
		/// <remarks>
		/// It's used for MailEnable operation.
		/// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = Justifications.ArgumentChecksInGetAndSetCauseExceptions)]
		public IADs AdministrativeGroup
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get
			{
				// Lazily binds the administrative group from its stored GUID and caches it, in the
				// same way as MailboxStorageDatabase.
				if (targetAdminGroup == null && targetAdminGroupGuid != Guid.Empty)
				{
					targetAdminGroup = AdmObjectBinder.BindToObject(targetAdminGroupGuid, ClientContext, Pipelined);
				}
                return AdsiHelper.GetPipelined(targetAdminGroup, Pipelined);
            }
            set
			{
                targetAdminGroup = AdsiHelper.GetPipelined(value, Pipelined);
				// Clearing the GUID keeps the assigned group from being replaced by a bind to an
				// earlier GUID.
				targetAdminGroupGuid = Guid.Empty;
			}
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the domain name of the account for which the requested action is performed.
		/// </summary>
		/// <remarks>
		/// String value describing a domain.
		/// </remarks>
		[DirectorySerializableMember("adm-MailboxDomain")]
		public string MailboxDomain
		{
			get { return mailboxDomain; }
			set { mailboxDomain = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the value of the name for the account for specified
		/// domain for which the requested action is performed.
		/// </summary>
		/// <remarks>
		/// This value will set E-mail alias attribute for this account.
		/// </remarks>
		[DirectorySerializableMember("adm-MailboxName")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the value of userPrincipalName for the account for specified
		/// domain for which the requested action is performed.
		/// </summary>
		/// <remarks>
		/// The UPN associated with the account that the requested Exchange operation should be performed for. 
		/// It's used for DeleteMailbox.
		/// </remarks>
		[DirectorySerializableMember("adm-MailboxUserLogonName")]
		public string UserLogonName
		{
			get { return userLogonName; }
			set { userLogonName = value; }
		}

		/// <exclude/>
		/// <summary>
		/// Gets or sets the value of Link to organizational unit object in AD.
		/// </summary>
		/// <remarks>Used in CreateLinkedMailbox operation.</remarks>
		public IAdmObjectReference OrganizationalUnit
		{
			get { return organizationalUnit; }
			set { organizationalUnit = value; }
		}

		/// <summary>
		/// Passed to CreateLinkedMailbox, and serialized through AddressBookPolicyIdentifier, which
		/// keeps only the reference's identifier.
		/// </summary>
		public IAdmObjectReference AddressBookPolicy
		{
			get { return addressBookPolicy; }
			set { addressBookPolicy = value; }
		}

		/// <exclude/>
		/// <remarks>Used in CreateLinkedMailbox operation.</remarks>
		[DirectorySerializableMember("adm-NeedBuildUniqueNames", DefaultValue = true)]
		public bool NeedBuildUniqueNames
		{
			get { return needBuildUniqueNames; }
			set { needBuildUniqueNames = value; }
		}
		#endregion

		#region ActionBase overrides

		/// <exclude/>
		/// <summary>
		/// Checks whether action is applicable to specified <paramref name="targetObject"/>.
		/// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1303")]
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The comparisons ignore case. "exchange task" matches for every task type, and each
			// specific name matches only its own task type; for example "MAIL-ENABLE" returns true
			// only when TaskType is MailEnable. Any other string returns false.
			if (String.Compare("exchange task", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}

			if (String.Compare("mailbox-enable", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX);
			}

			if (String.Compare("mailbox-disable", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX);
			}

			if (String.Compare("mail-enable", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE);
			}

			if (String.Compare("mail-disable", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE);
			}

			if (String.Compare("create linked mailbox", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX);
			}

			return false;
		}

		/// <exclude/>
		/// <summary>
		/// Writes XML representation of object to the specified <paramref name="writer"/>.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The attributes are written before base.WriteXml so that they come before any child
			// elements. The selection type is written only for CreateMailbox, which is why
			// ReadXmlAttributes reads it as optional.
			XmlSerializationHelper.WriteIntAttribute(writer, attrTaskType, null, (int)TaskType);
			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX)
			{
				XmlSerializationHelper.WriteIntAttribute(writer, attrMailboxSelectionType, null, (int)MailboxStorageSelectionType);
			}

			XmlSerializationHelper.WriteBoolAttribute(writer, attrNeedBuildUniqueNames, null, NeedBuildUniqueNames);

			base.WriteXml(writer);

			// Empty or null string values are not written. The matching elements are then missing
			// when the XML is read back.
			if (!String.IsNullOrEmpty(MailAlias))
			{
				writer.WriteElementString(tagAlias, xmlNamespace, MailAlias);
			}

			// This cast cannot fail, because the getter always returns a string[] built from the
			// list.
			foreach (string directionStr in (string[])AllowedMailboxStorageDatabases)
			{
				writer.WriteElementString(tagAllowedMailboxStorages, xmlNamespace, directionStr);
			}

            // Reads the GUID property, so a database that was assigned as a bound object is still
            // written by its object GUID. Guid.Empty means neither a GUID nor an object is set,
            // and no element is written.
            Guid storageGuid = MailboxStorageDatabaseGuid;
            if (storageGuid != Guid.Empty)
            {
                writer.WriteElementString(tagTargetMailboxStorage, xmlNamespace, storageGuid.ToString("B", CultureInfo.InvariantCulture));
            }

			if (!String.IsNullOrEmpty(TargetMailAddress))
			{
				writer.WriteElementString(tagMailAddress, xmlNamespace, TargetMailAddress);
			}
			if (!String.IsNullOrEmpty(TargetMailAddressType))
			{
				writer.WriteElementString(tagMailAddressType, xmlNamespace, TargetMailAddressType);
			}

            // Follows the same rules as the storage GUID: a stored GUID is used, otherwise the
            // bound group's GUID, and nothing is written when neither is set.
            Guid admGuid = AdministrativeGroupGuid;
            if (admGuid != Guid.Empty)
			{
                writer.WriteElementString(tagAdminGroup, xmlNamespace, admGuid.ToString("B", CultureInfo.InvariantCulture));
			}

			if (!String.IsNullOrEmpty(Name))
			{
				writer.WriteElementString(tagUserName, xmlNamespace, Name);
			}

			if (!String.IsNullOrEmpty(UserLogonName))
			{
				writer.WriteElementString(tagUserLogonName, xmlNamespace, UserLogonName);
			}

			if (!String.IsNullOrEmpty(MailboxDomain))
			{
				writer.WriteElementString(tagMailboxDomain, xmlNamespace, MailboxDomain);
			}
			if (!String.IsNullOrEmpty(OrganizationalUnitIdentifier))
			{
				writer.WriteElementString(tagOrganizationalUnit, xmlNamespace, OrganizationalUnitIdentifier);
			}
			if (!String.IsNullOrEmpty(AddressBookPolicyIdentifier))
			{
				writer.WriteElementString(tagAddressBookPolicy, xmlNamespace, AddressBookPolicyIdentifier);
			}
		}

		///<summary>
		///Gets XSD type qualified name specific for action.
		///</summary>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <summary>
		/// Adds the schema of the action to the specified schema set and returns the XSD type name of the action.
		/// </summary>
		/// <param name="schemas">The schema set to be populated.</param>
		[SuppressMessage(SuppressMessageStrings.Category.MSDesign, SuppressMessageStrings.CheckId.CA1062)]
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeQualifiedName;
		}

		/// <summary>
		/// Resets the action data before reading it from XML.
		/// </summary>
		protected override void ReadXmlPrepare(out object state)
		{
			// Resets the allowed-storage list, alias, database GUID, target address, address type
			// and administrative group GUID before reading. Values left from earlier reads
			// therefore do not survive when the XML omits those elements.
			base.ReadXmlPrepare(out state);
			AllowedMailboxStorageDatabases = Array.Empty<string>();
			MailAlias = String.Empty;
			MailboxStorageDatabaseGuid = Guid.Empty;
			TargetMailAddress = String.Empty;
			TargetMailAddressType = String.Empty;
			AdministrativeGroupGuid = Guid.Empty;
		}

		/// <summary>
		/// Reads the XML attributes specific for the action.
		/// </summary>
		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			// The task type is read with the last flag set and the selection type without it. Each
			// integer is checked against its enum before the cast, so an out-of-range value throws
			// instead of producing an undefined enum member.
			int taskTypeValue = XmlSerializationHelper.ReadIntAttribute(reader, attrTaskType, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_EXCHANGETASKTYPE_ENUM), taskTypeValue);
			TaskType = (ADM_EXCHANGETASKTYPE_ENUM)taskTypeValue;

			int selectionTypeValue = XmlSerializationHelper.ReadIntAttribute(reader, attrMailboxSelectionType, null, false);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM), selectionTypeValue);
			MailboxStorageSelectionType = (ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)selectionTypeValue;

			// Read with the flag cleared, in the same way as the optional selection type.
			NeedBuildUniqueNames = XmlSerializationHelper.ReadBoolAttribute(reader, attrNeedBuildUniqueNames, null, false);
		}

		/// <summary>
		/// Reads a sub-element specific for the action.
		/// </summary>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			// Elements the base class recognizes are handled first. Each branch returns true after
			// consuming its element, and false at the end leaves unknown elements to the caller.
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}

			if (reader.IsStartElement(tagAlias, xmlNamespace))
			{
				MailAlias = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagAllowedMailboxStorages, xmlNamespace))
			{
				// Parsing and reformatting normalizes each entry to "B" form; a malformed GUID
				// string makes the Guid constructor throw FormatException.
				Guid storageGuid = new Guid(reader.ReadString());
				string storageStr = storageGuid.ToString("B", CultureInfo.InvariantCulture);
				if (allowedMailboxStorageGuids == null)
				{
					allowedMailboxStorageGuids = new List<string>();
				}
				allowedMailboxStorageGuids.Add(storageStr);
				return true;
			}

			if (reader.IsStartElement(tagTargetMailboxStorage, xmlNamespace))
			{
				// Assigning through the property setter drops any cached database object, so the
				// parsed GUID is bound on the next read.
				MailboxStorageDatabaseGuid = new Guid(reader.ReadString());
				return true;
			}

			if (reader.IsStartElement(tagMailAddress, xmlNamespace))
			{
				TargetMailAddress = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagMailAddressType, xmlNamespace))
			{
				TargetMailAddressType = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagAdminGroup, xmlNamespace))
			{
				AdministrativeGroupGuid = new Guid(reader.ReadString());
				return true;
			}

			if (reader.IsStartElement(tagUserName, xmlNamespace))
			{
				Name = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagUserLogonName, xmlNamespace))
			{
				UserLogonName = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagMailboxDomain, xmlNamespace))
			{
				MailboxDomain = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagOrganizationalUnit, xmlNamespace))
			{
				// A null or empty string leaves the reference null; otherwise a reference holding
				// only this identifier is created.
				OrganizationalUnitIdentifier = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagAddressBookPolicy, xmlNamespace))
			{
				AddressBookPolicyIdentifier = reader.ReadString();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds the operation types the action belongs to.
		/// </summary>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException("operationTypes");
			}

			// Always adds "exchange task" and then at most one task-specific name. A task type
			// outside the five cases adds only the general entry, which matches the strings that
			// IsOperationOfType accepts.
			operationTypes.Add("exchange task");
			switch (TaskType)
			{
				case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX:
					operationTypes.Add("mailbox-enable");
					break;
				case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX:
					operationTypes.Add("mailbox-disable");
					break;
				case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE:
					operationTypes.Add("mail-enable");
					break;
				case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE:
					operationTypes.Add("mail-disable");
					break;
				case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX:
					operationTypes.Add("create linked mailbox");
					break;
			}
		}

		/// <summary>
		/// Performs the Exchange task on the target object.
		/// </summary>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			// Runs the base target check before dispatching. Every branch below returns null, so
			// the action yields no result object.
			CheckTargetObject(targetObject, true);

			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX)
			{
				CreateMailbox(targetObject);
				return null;
			}

			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX)
			{
				DeleteMailbox(targetObject);
				return null;
			}

			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE)
			{
				MailEnable(targetObject);
				return null;
			}

			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE)
			{
				MailDisable(targetObject);
				return null;
			}

			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX)
			{
				CreateLinkedMailbox(targetObject);
				return null;
			}

			// Reached only when TaskType is none of the five known values, for example after
			// setting an unchecked integer through the property.
			throw new InvalidOperationException(Strings.ErrorUnexpectedExchangeTaskType);
		}

		/// <summary>
		/// Gets current version as string.
		/// </summary>
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		/// <summary>
		/// Makes a command object from the specified operation instance.
		/// </summary>
		/// <param name="targetObject">Target object.</param>
		/// <param name="sender">A command sender object.</param>
		/// <param name="context">The execution context.</param>
		public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
		{
			// For linked mailboxes that need unique names, Name and UserLogonName are overwritten
			// on this instance, based on the OU and domain, before the base builds the command.
			// The rewritten values remain in the properties afterward, and empty values are left
			// as they are.
			if ((taskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX)
				&& (NeedBuildUniqueNames == true))
			{
				if (!String.IsNullOrEmpty(Name))
				{
					Name = AdmUserHelper.PrepareUniqueObjectName(Name, this.OrganizationalUnit, this.MailboxDomain);	
				}

				if (!String.IsNullOrEmpty(UserLogonName))
				{
					UserLogonName = AdmUserHelper.PrepareUniqueUserPrincipalName(UserLogonName, this.MailboxDomain);	
				}
			}

			return base.ToCommand(targetObject, sender, context);
		}

		/// <exclude/>
		/// <summary>
		/// Builds the operation display data.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2204:Literals should be spelled correctly", Justification = Justifications.LiteralInASeparateLine)]
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			// get a prepared display name of the target object
			string targetObjectName = context.GetTargetObjectDisplayName();
			string operationDescription;

			// For each task type, the text is built from a template chosen by
			// context.ObjTypeFormat or by a helper method. Any other task type shows the "not
			// available" string as the primary item.
			if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX)
			{
				// format an alias with highlighting
				string aliasStr = context.Formatter.EnclosePropertyValue(this.MailAlias);

				// get a name of the target Mailbox storage for the new Mailbox
				string storageNameStr = this.GetMailboxStorageNameForActionName(context);

				string templateKey;
				if (context.ObjTypeFormat)
				{
					templateKey = ActionNameTemplates.ExchangeCreateMailboxPresentSpecificCapitalized;
				}
				else
				{
					templateKey = ActionNameTemplates.ExchangeCreateMailboxTargetObjectDefinedCapitalized;
				}

				// The template receives the target object's name, the enclosed alias and the
				// storage text as arguments 0, 1 and 2.
				operationDescription = string.Format(
					CultureInfo.CurrentCulture, templateKey,
					targetObjectName, aliasStr, storageNameStr);
			}
			else if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX)
			{
				if (context.ObjTypeFormat)
				{
					operationDescription = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeDeleteMailboxPresentCapitalized, targetObjectName);
				}
				else
				{
					operationDescription = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeDeleteMailboxTargetObjectDefinedCapitalized, targetObjectName);
				}
			}
			else if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE)
			{
				operationDescription = this.GetMailEnableOperationName(targetObjectName, context);
			}
			else if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE)
			{
				operationDescription = string.Format(
					CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeMailDisablePresentCapitalized,
					targetObjectName);
			}
			else if (TaskType == ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX)
			{
				operationDescription = this.GetCreateLinkedMailboxOperationName(targetObjectName, context);
			}
			else
			{
				operationDescription = Strings.NotAvailable;
			}

			context.ResultBuilder.SetPrimaryItem(operationDescription);
		}

		#endregion

		#region Properties

        /// <summary>
		/// Gets or sets the GUID of the mailbox storage database.
		/// </summary>
		[DirectorySerializableMember("adm-ExchangeStorageDatabaseGuid")]
		internal Guid MailboxStorageDatabaseGuid
		{
			get
			{ 
				// A stored GUID is returned without binding. Otherwise MailboxStorageDatabase
				// returns only an already assigned object, and its GUID is read through the
				// non-pipelined view.
				if (targetMailboxStorageGuid != Guid.Empty)
				{
					return targetMailboxStorageGuid;
				}

				if (MailboxStorageDatabase == null)
				{
					return Guid.Empty;
				}

				return ((IAdmObject)AdsiHelper.GetPipelined(MailboxStorageDatabase, false)).ObjectInfo.ObjectGuid;
			}
			set
			{
				// The order matters: the MailboxStorageDatabase setter clears
				// targetMailboxStorageGuid, so the GUID must be assigned after it.
				MailboxStorageDatabase = null;
				targetMailboxStorageGuid = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the GUID of the administrative group.
		/// </summary>
		[DirectorySerializableMember("adm-ExchangeAdminGroupGuid")]
		internal Guid AdministrativeGroupGuid
        {
            get
            {
                // Returns the stored GUID, otherwise the GUID of the assigned group object,
                // otherwise Guid.Empty.
                if (targetAdminGroupGuid != Guid.Empty)
				{
					return targetAdminGroupGuid;
				}

                if (AdministrativeGroup == null)
				{
					return Guid.Empty;
				}

				return ((IAdmObject)AdsiHelper.GetPipelined(AdministrativeGroup, false)).ObjectInfo.ObjectGuid;
			}
			set
			{
				// As with the storage GUID, the object is cleared first because the
				// AdministrativeGroup setter resets the GUID field.
				AdministrativeGroup = null;
				targetAdminGroupGuid = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the GUIDs of the allowed Exchange mailbox storage databases.
		/// </summary>
		[DirectorySerializableMember("adm-ExchangeAllowedMailboxStorageGuids")]
		[SuppressMessage("Microsoft.Performance", "CA1819")]
		public Guid[] AllowedMailboxStorageDatabaseGuids
		{
			get
			{
				// The string[] from the getter is read as object[] through array covariance. An
				// empty list returns null rather than an empty array, so CreateMailbox passes null
				// to the storage selector when no set of storages is given.
				object[] tmp = (object[])AllowedMailboxStorageDatabases;
				if (tmp == null || tmp.Length == 0)
				{
					return null;
				}

				List<Guid> allowedBaseDns = new List<Guid>(tmp.Length);
				foreach (string storageStr in tmp)
				{
					allowedBaseDns.Add(new Guid(storageStr));
				}

				return allowedBaseDns.ToArray();
			}
			set
			{
				Guid[] storages = value;
				// A null value clears the list, and each GUID is stored in "B" form so that it
				// matches entries read from XML.
				if (storages == null)
				{
                    AllowedMailboxStorageDatabases = Array.Empty<string>();
				}
				else
				{
					List<string> allowedBaseDns = new List<string>(storages.Length);
					foreach (Guid sd in storages)
					{
						string directionStr = sd.ToString("B", CultureInfo.InvariantCulture);
						allowedBaseDns.Add(directionStr);
					}

					AllowedMailboxStorageDatabases = allowedBaseDns.ToArray();
				}
			}
		}

        [DirectorySerializableMember("adm-MailboxOrganizationalUnitIdentifier")]
		public string OrganizationalUnitIdentifier
		{
			get
			{
				if (organizationalUnit == null)
				{
					return null;
				}
				
				return organizationalUnit.Identifier;
			}
			set 
			{ 
				// The old reference is always dropped. A null or empty value leaves no OU, and any
				// other value becomes a new reference that holds only the identifier.
				organizationalUnit = null;
				if (!String.IsNullOrEmpty(value))
				{
					AdmObjectReference newObjectReference = new AdmObjectReference();
					newObjectReference.Identifier = value;
					organizationalUnit = newObjectReference;
				}
			}
		}

		[DirectorySerializableMember("adm-MailboxAddressBookPolicyIdentifier")]
		public string AddressBookPolicyIdentifier
		{
			get
			{
				if (addressBookPolicy == null)
				{
					return null;
				}

				return addressBookPolicy.Identifier;
			}
			set
			{
				// Replaces or clears the policy reference following the same rules as
				// OrganizationalUnitIdentifier.
				addressBookPolicy = null;
				if (!String.IsNullOrEmpty(value))
				{
					AdmObjectReference newObjectReference = new AdmObjectReference();
					newObjectReference.Identifier = value;
					addressBookPolicy = newObjectReference;
				}
			}
		}
		#endregion

		#region Overridable methods

		/// <summary>
		/// Resolves value references in the mail alias, the external e-mail address, the name, the logon name and the organizational unit.
		/// </summary>
		protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
			if (warnings == null)
			{
				throw new ArgumentNullException("warnings");
			}

			// The alias and the external address use their own warning templates, including one
			// for an empty result. Name and UserLogonName use the general templates with no
			// empty-result warning.
			base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);
			if (!String.IsNullOrEmpty(MailAlias))
			{
				MailAlias = ResolveValueReference(MailAlias, targetObject, customRetriever,
					Strings.ErrorInvalidReferenceInMailAliasTemplate,
					Strings.ErrorInvalidReferencesInMailAliasTemplate,
					Strings.ErrorEmptyMailAliasAfterResolvingReferencesTemplate,
					warnings);

				// Characters not allowed in an alias are stripped after resolution, so references
				// that expand to such characters still give a usable alias.
				MailAlias = Adsi.Exchange.AliasValidator.RemoveInvalidCharsFromAlias(MailAlias);//trim all invalid chars in mail alias
			}

			if (!String.IsNullOrEmpty(TargetMailAddress))
			{
				TargetMailAddress = ResolveValueReference(TargetMailAddress, targetObject, customRetriever,
					Strings.ErrorInvalidReferenceInExternalEMailTemplate,
					Strings.ErrorInvalidReferencesInExternalEMailTemplate,
					Strings.ErrorEmptyExternalEMailAfterResolvingReferencesTemplate,
					warnings);
			}

			// Only null is skipped here. An empty Name still goes through resolution, which
			// returns null for empty input, so "" becomes null.
			if (Name != null)
			{
				Name = ResolveValueReference(Name, targetObject, customRetriever, warnings);
			}

			if (UserLogonName != null)
			{
				UserLogonName = ResolveValueReference(UserLogonName, targetObject, customRetriever, warnings);
			}

			// Only an OU given as a template is resolved. A resolved, valid DN replaces the
			// reference; an invalid or empty result leaves an empty reference, which later makes
			// CreateLinkedMailbox throw and the description show "not available".
			if ((this.OrganizationalUnit != null) && (!String.IsNullOrEmpty(this.OrganizationalUnit.Template)))
			{
				string dn = ResolveValueReference(this.OrganizationalUnit.Template, targetObject, customRetriever,
					Strings.ErrorInvalidReferenceInDnTemplate,
					Strings.ErrorInvalidReferencesInDnTemplate,
					Strings.ErrorEmptyDnAfterResolvingReferencesTemplate,
					warnings);
				if (!String.IsNullOrEmpty(dn))
				{
					if (DN.IsValid(dn))
					{
						this.OrganizationalUnit = AdmObjectReference.CreateFromDN(dn);
					}
					else
					{
						// The warning includes both the original template and the invalid DN it
						// resolved to.
						warnings.Add(string.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorInvalidDnAfterResolvingReferencesTemplate,
							this.OrganizationalUnit.Template, dn));
						this.OrganizationalUnit = new AdmObjectReference();
					}
				}
				else
				{
					this.OrganizationalUnit = new AdmObjectReference();
				}
			}
		}

		private void CreateMailbox(IAdmTop targetObject)
		{
			IAdmExchangeMailboxOps op = targetObject as IAdmExchangeMailboxOps;
			if (op == null)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailboxOps)));
			}
			if (string.IsNullOrEmpty(MailAlias))
			{
				throw new InvalidOperationException(Strings.InvalidExchangeAliasEmpty);
			}

			string storageDN;
			// An explicit database wins. Without one, selection type None passes a null path to
			// CreateMailbox, and any other type asks a selector for a database.
			if (MailboxStorageDatabase != null)
			{
				// mailbox storage database has been explicitly declared
				storageDN = MailboxStorageDatabase.ADsPath;
			}
			else
			{
				storageDN = null;
				if (MailboxStorageSelectionType != ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_NONE)
				{
					// selection type of storage is not auto, select storage automatically
					Adsi.Exchange.ExchangeMailboxStorageSelector selector;
					try
					{
						// An unrecognized selection type from GetSelector comes out as
						// ArgumentOutOfRangeException, which is rethrown as
						// InvalidOperationException with a message for the user.
						selector = Adsi.Exchange.ExchangeMailboxStorageSelector.GetSelector(MailboxStorageSelectionType);
					}
					catch (ArgumentOutOfRangeException)
					{
						throw new InvalidOperationException(Strings.ErrorCantCreateMailboxUnknownStoreSelectionType);
					}

					// AllowedMailboxStorageDatabaseGuids is null when no set is configured. The
					// selector is then told which database was chosen, using the same allowed set.
					IAdmExchangeStorageDatabase storage = selector.SelectMailboxStorage(targetObject, AllowedMailboxStorageDatabaseGuids);
					storageDN = ((IADs)storage).ADsPath;
					selector.NotifyMailboxStorageIsUsed(targetObject, AllowedMailboxStorageDatabaseGuids, storage);
				}
			}

			op.CreateMailbox(MailAlias, storageDN);
		}

		private void MailEnable(IAdmTop targetObject)
		{
			IAdmExchangeMailOps op = targetObject as IAdmExchangeMailOps;
			if (op == null)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailOps)));
			}
			if (string.IsNullOrEmpty(MailAlias))
			{
				throw new InvalidOperationException(Strings.InvalidExchangeAliasEmpty);
			}

			// Groups are mail-enabled with only an alias. Any other class must have both an
			// external address and an address type, or the method throws before calling the
			// target.
			if (string.Compare(targetObject.Class, "group", StringComparison.OrdinalIgnoreCase) != 0)
			{
				if (string.IsNullOrEmpty(TargetMailAddress))
				{
					throw new InvalidOperationException(Strings.ErrorCantMailEnableTargetMailIsEmpty);
				}
				if (string.IsNullOrEmpty(TargetMailAddressType))
				{
					throw new InvalidOperationException(Strings.ErrorCantMailEnableTargetMailTypeIsEmpty);
				}
			}
            // The administrative group is passed as its ADsPath, or null when none is set; reading
            // the property may bind it from the stored GUID.
            op.MailEnable(MailAlias, TargetMailAddress, TargetMailAddressType, AdministrativeGroup != null ? AdministrativeGroup.ADsPath : null);
		}

		private static void MailDisable(IAdmTop targetObject)
		{
			IAdmExchangeMailOps op = targetObject as IAdmExchangeMailOps;
			if (op == null)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailOps)));
			}
			
			op.MailDisable();
		}

		private static void DeleteMailbox(IAdmTop targetObject)
		{
			IAdmExchangeMailboxOps op = targetObject as IAdmExchangeMailboxOps;
			if (op == null)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailboxOps)));
			}

			op.DeleteMailbox();
		}

		private void CreateLinkedMailbox(IAdmTop targetObject)
		{
			IAdmExchangeMailboxOps2 op = targetObject as IAdmExchangeMailboxOps2;
			if (op == null)
			{
				throw new InvalidCastException(string.Format(
					CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmExchangeMailboxOps2)));
			}

			// The name, logon name and domain are each required. A null OU is accepted, but an OU
			// reference that exists and is empty, as left by failed template resolution, raises a
			// COM-style directory error.
			if (string.IsNullOrEmpty(Name))
			{
				throw new InvalidOperationException(Strings.ErrorNameForMailboxIsNotSpecified);
			}

			if (string.IsNullOrEmpty(UserLogonName))
			{
				throw new InvalidOperationException(Strings.ErrorUserLogonNameForLinkedMailboxIsNotSpecified);
			}

			if (string.IsNullOrEmpty(MailboxDomain))
			{
				throw new InvalidOperationException(Strings.ErrorMalboxDomainForMailboxIsNotSpecified);
			}

			if ((OrganizationalUnit != null) && AdmObjectReference.IsEmpty(OrganizationalUnit))
			{
				throw new DirectoryComException(Strings.ErrorFailedToGetLocationWhereCreateLinkedMailbox, unchecked((int)0x80005008));
			}

			// NeedBuildUniqueNames is passed as well, although ToCommand may already have made the
			// names unique.
			op.CreateLinkedMailbox(MailboxDomain, UserLogonName, Name, OrganizationalUnit,
				MailAlias, MailboxStorageDatabase, AddressBookPolicy, NeedBuildUniqueNames);
		}

		private string GetMailEnableOperationName(string targetObjectName, BuildDisplayDataContext context)
		{
			// Builds the ", "-separated detail list: alias, then the external address for
			// non-groups, then the administrative group if it has a name. The list becomes
			// argument 1 of the outer template.
			StringBuilder operationDescription = new StringBuilder();

			string aliasStr = context.Formatter.EnclosePropertyValue(MailAlias);
			operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.AliasTemplate, aliasStr);

			// TargetMail should be specified only for non-group objects
			if (!StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, "group"))
			{
				// format an external mail address
				string mailStr = GetTargetMailForActionName(context.Formatter);
				// A non-group with no target address still shows the entry, with the enclosed "not
				// available" text in place of the address.
				if (String.IsNullOrEmpty(mailStr))
				{
					mailStr = context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
				}
				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.ExternalEmailAddressTemplate, mailStr);
			}

			// get an administrative group name
			string adminGroupNameStr = GetAdminGroupNameForActionName(context);
			if (!string.IsNullOrEmpty(adminGroupNameStr))
			{
				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.AdministrativeGroupTemplate, adminGroupNameStr);
			}

			return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeMailEnablePresentSpecificCapitalized,
				targetObjectName, operationDescription);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = Justifications.SerializationActionValidatesAllIncomingParameters)]
		private string GetCreateLinkedMailboxOperationName(string targetObjectName, BuildDisplayDataContext context)
		{
			StringBuilder operationDescription = new StringBuilder();

			// The domain entry is always first, using the display name that the provider returns
			// for MailboxDomain.
			string domainNameStr = context.Formatter.EnclosePropertyValue(
				Directory.Configuration.DomainDisplayNameProvider.GetDomainDisplayName(Adsi.Utils.ServiceContext.Instance, this.MailboxDomain));
			operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.MailboxDomainTemplate, domainNameStr);

			// this can be empty (if OU == null)
			string organizationalUnitName;

			// The OU entry appears only when a reference exists. An unresolved template shows the
			// template text, an empty reference shows "not available", and any other reference
			// shows the object's display name and may be recorded as the new location.
			if (this.OrganizationalUnit != null)
			{
				if (!string.IsNullOrEmpty(this.OrganizationalUnit.Template))
				{
					// containing references
					organizationalUnitName = context.Formatter.EnclosePropertyValue(this.OrganizationalUnit.Template);
				}
				else if (AdmObjectReference.IsEmpty(this.OrganizationalUnit))
				{
					// empty reference
					organizationalUnitName = context.Formatter.EnclosePropertyValue(Strings.NotAvailable);
				}
				else
				{
					AdsPath admPath = AdmObjectReference.ToAdsPath(this.OrganizationalUnit);
					organizationalUnitName = context.DisplayDataHelper.GetObjectDisplayName(
						admPath,
						ObjectDisplayNameOptions.EncloseAsPropertyValue);
					if (context.RelatedObjectShouldBeAdded)
					{
						context.ResultBuilder.AddRelatedObject(admPath, Models.DisplayData.RelatedObjectType.NewLocation);
					}
				}

				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.OrganizationalUnitTemplate, organizationalUnitName);
			}

			// A COM failure while binding the database is ignored, so the description is still
			// built without a database entry.
			IADs storage = null;
			try
			{
				storage = this.MailboxStorageDatabase;
			}
			catch (COMException)
			{
			}

			if (storage != null)
			{
				string storageName = GetMailboxStorageNameForActionName(storage, context.Formatter, context.ObjectNamesInShortFormat);
				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.MailboxDatabaseTemplate, storageName);
			}

			if (this.AddressBookPolicy != null)
			{
				// The policy name is the leaf RDN value of its DN. The DN is taken from the stored
				// DN, then from a DN-type search result, and otherwise by binding; for example, a
				// DN whose first RDN is "CN=P1" gives "P1".
				AdmObjectReference reference = AdmObjectReference.ToAdmObjectReference(this.AddressBookPolicy);

				string name;
				try
				{
					DN dn;
					if(!string.IsNullOrEmpty(reference.ObjectDN))
					{
						dn = new DN(reference.ObjectDN);
					}
					else if (reference.SearchResult != null && reference.SearchResult.AdsPath.PathType == AdsPathType.DN)
					{
						dn = new DN(reference.SearchResult.AdsPath.DN);
					}
					else
					{
						dn = AdmObjectBinder.BindToObject(reference, null, false).ObjectInfo.DN;
					}

					name = dn.Leaf.Value;
				}
				catch (InvalidDomainException)
				{
					// When the domain is invalid or binding fails, the reference's own string form
					// is shown instead of a leaf name.
					name = reference.ToString();
				}
				catch (DirectoryComException)
				{
					name = reference.ToString();
				}

				string nameStr = context.Formatter.EnclosePropertyValue(name);
				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.AddressBookPolicyTemplate, nameStr);
			}

			// Name and logon name are always added, even when empty, whereas the alias is added
			// only when it is set.
			string cnStr = context.Formatter.EnclosePropertyValue(this.Name);
			operationDescription.Append(", ");
			operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.NameTemplate, cnStr);

			string userLogonNameStr = context.Formatter.EnclosePropertyValue(this.UserLogonName);
			operationDescription.Append(", ");
			operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.UsernameTemplate, userLogonNameStr);

			if (!String.IsNullOrEmpty(this.MailAlias))
			{
				string aliasStr = context.Formatter.EnclosePropertyValue(this.MailAlias);
				operationDescription.Append(", ");
				operationDescription.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.AliasTemplate, aliasStr);
			}

			string templateKey;
			if (context.ObjTypeFormat)
			{
				templateKey = ActionNameTemplates.ExchangeCreateLinkedMailboxPresentSpecificCapitalized;
			}
			else
			{
				templateKey = ActionNameTemplates.ExchangeCreateLinkedMailboxTargetObjectDefinedCapitalized;
			}

			return string.Format(
				CultureInfo.CurrentCulture, templateKey,
				targetObjectName, operationDescription);
		}

		/// <summary>
		/// Returns "type:address" when both are set, for example type "T" and address "A" give
		/// "T:A". Returns the bare address when there is no type, and null or empty, without
		/// enclosing, when there is no address.
		/// </summary>
		private string GetTargetMailForActionName(OperationNameFormatter formatter)
		{
			// build an external mail string

			string mail = String.IsNullOrEmpty(TargetMailAddress)
				? null
				: (String.IsNullOrEmpty(TargetMailAddressType)
					? TargetMailAddress
					: TargetMailAddressType + ":" + TargetMailAddress);

			if (String.IsNullOrEmpty(mail))
			{
				return mail;
			}

			return formatter.EnclosePropertyValue(mail);
		}

		private string GetMailboxStorageNameForActionName(BuildDisplayDataContext context)
		{
			// A COM failure while binding yields an empty storage text instead of an error.
			IADs storage;
			try
			{
				storage = this.MailboxStorageDatabase;
			}
			catch (COMException)
			{
				return string.Empty;
			}

			// With no database set, the text names the selection method: round robin, least
			// mailboxes or auto. Any other value gives "not available". These strings are returned
			// without EnclosePropertyValue.
			if (storage == null)
			{
				// if no storage is specified, check selection type

				if (this.MailboxStorageSelectionType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN)
				{
					return Strings.ExchangeMailboxSelectionTypeRoundRobin;
				}

				if (this.MailboxStorageSelectionType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER)
				{
					return Strings.ExchangeMailboxSelectionTypeLeastNumberOfMailboxes;
				}
				
				if (this.MailboxStorageSelectionType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_NONE)
				{
					return Strings.ExchangeMailboxSelectionTypeAuto;
				}

				return Strings.NotAvailable;
			}

			return GetMailboxStorageNameForActionName(storage, context.Formatter, context.ObjectNamesInShortFormat);
		}

		private static string GetMailboxStorageNameForActionName(IADs storage, OperationNameFormatter formatter, bool objectNamesInShortFormat)
		{
			try
			{
				// The Exchange database name is preferred. Any exception falls through to the
				// generic object name.
				string name = ((IAdmExchangeStorageDatabase)storage).DatabaseName;
				return formatter.EnclosePropertyValue(name);
			}
			catch (Exception)
			{
				// The Exchange DB name is not available (the Exchange schema was not
				// extended or the necessary objects were not created.
			}

			// The fallback name includes the parent path unless short names are requested. Either
			// way it is enclosed as a property value.
			ObjectNameFormattingOptions flags = (ObjectNameFormattingOptions)0;
			if (!objectNamesInShortFormat)
				flags |= ObjectNameFormattingOptions.IncludeParentPath;

			string displayItemName = ObjectNameHelper.GetObjectName(storage, flags);
			displayItemName = formatter.EnclosePropertyValue(displayItemName);
			return displayItemName;
		}

		private string GetAdminGroupNameForActionName(BuildDisplayDataContext context)
		{
			IADs adminGroup;
			try
			{
				adminGroup = this.AdministrativeGroup;
			}
			catch (COMException e)
			{
				// Only this specific COM error code is turned into an empty name; any other
				// COMException is rethrown to the caller.
				if (e.ErrorCode == ComHresult.FromWin32(8240))
				{
					return string.Empty;
				}
				throw;
			}

			if (adminGroup == null)
			{
				return string.Empty;
			}

			try
			{
				// The group name is enclosed as an object name. If reading it throws, the
				// directory display name of the group object is used instead.
				string name = ((IAdmExchangeAdministrativeGroup)adminGroup).GroupName;
				return context.Formatter.EncloseObjectName(name);
			}
			catch (Exception)
			{
				// The exchange administrativegroup name is not available:
				// e.g. in case when the schema was not extended
			}

			if (adminGroup == null)
			{
				return string.Empty;
			}

			return context.DisplayDataHelper.GetObjectDisplayName((IAdmObject)adminGroup, ObjectDisplayNameOptions.None);
		}

		private static string ResolveValueReference(string value, IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			return ResolveValueReference(value, targetObject, customRetriever,
				Strings.ErrorInvalidReferenceGeneralTemplate, Strings.ErrorInvalidReferencesGeneralTemplate, null,
				warnings);
		}

		private static string ResolveValueReference(string value, IAdmTop targetObject, IPropertyValueRetriever customRetriever,
			string strWarningTemplateForSingleReference, string strWarningTemplateForMultiReferences,
			string strWarningTemplateForEmptyResult, List<string> warnings)
		{
			// Null or empty input returns null without creating a helper or adding warnings.
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			ValueReferencesHelper valueReferenceHelper = new ValueReferencesHelper(
				strWarningTemplateForSingleReference,
				strWarningTemplateForMultiReferences,
				strWarningTemplateForEmptyResult);

			String valueReference = valueReferenceHelper.ResolveValueReference(value, targetObject, customRetriever);

			// The helper collects warnings during resolution, and they are appended to the
			// caller's list so they are reported with the resolved value.
			if (!valueReferenceHelper.Warnings.IsNullOrEmpty())
			{
				warnings.AddRange(valueReferenceHelper.Warnings);
			}

			return valueReference;
		}
		#endregion Overridable methods
	}
}
