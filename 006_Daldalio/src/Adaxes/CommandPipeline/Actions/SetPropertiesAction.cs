using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using Adsi;
	using Adsi.PropertyHandlers;
	using Adsi.Utils;
	using Directory.Serialization;
	using Adsi.Exceptions;
    using Interop;
    using Interop.Adsi.Cache;
	using Interop.Adsi.PersistentObjects;
	using Parameters;
	using Resources;
	using Utils;
	using Utils.Security;
	using Utils.ValueReferences;
	using Directory.Schema;
	using Ldap;
	using System.Runtime.InteropServices;
    using System.Linq;
    using DisplayData;
    using Models.DisplayData;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Implements IAdmSetPropertiesAction interface.
    /// </summary>
    [DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
    public class SetPropertiesAction : ActionBase, IAdmSetPropertiesAction, IPropertyValueRetrievableAction
	{
		private AdmPropertyList propertyList;
		private Interop.Adsi.Parameters.IAdmParameter[] parameters;
		protected const int MinNumberPropertiesForAdditionalData = 4;

		private const ADS_PROPERTY_OPERATION_ENUM PropertyUnmodified = 0;
		private const int E_ADS_PROPERTY_NOT_SET = unchecked((int)0x80005005);
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

        #region _H3 xml serialization constants

		private const string targetNs = "http://daldalio.com/adaxes";

        /// <summary>
        /// <c>XmlQualifiedName</c> for the <c>"SetPropertiesAction"</c> XML Schema type.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName
			= new XmlQualifiedName("SetPropertiesAction", targetNs);

		private const string tagPropertyList = "propertyList";
		private const string xsdType = "SetPropertiesAction";
		private const string currentVersion = "1.0";

        #endregion _H3 xml serialization constants

        #region _H3 Action properties

        #region _H4 PropertyList

        /// <summary>
        /// Gets the attribute value replacement pairs to be applied to the requested target object.
        /// </summary>
        [DirectorySerializableMember("adm-PropertyList")]
		internal AdmPropertyList AdmPropertyList
		{
			get
			{
				if (propertyList == null)
					propertyList = this.CreatePropertyList();
				return propertyList;
			}
			set
			{
				propertyList = value;
			}
		}

        #endregion _H4 PropertyList

        #endregion _H3 Action properties

        #region _H3 Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="SetPropertiesAction"/> class.
        /// </summary>
        public SetPropertiesAction() { }

		/// <summary>
		/// Creates a new instance of the <see cref="SetPropertiesAction"/> class for the specified client context.
		/// </summary>
		public SetPropertiesAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		internal SetPropertiesAction(AdmPropertyList propertyList, ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			this.propertyList = propertyList ?? throw new ArgumentNullException(tagPropertyList);
		}

        #endregion _H3 Constructors

        #region _H3 ActionBase override members

        /// <summary>
        /// Determines whether an action can be performed as a specified operation type.
        /// </summary>
        /// <param name="targetObjectArg">
        /// The target object of the action.
        /// </param>
        /// <param name="typeArg">
        /// The operation type to check.
        /// </param>
        /// <returns>
        /// <c>true</c>, if the action can be performed as the specified operation type; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// A list whose only entry is adm-GroupMembershipUpdateNow asks only for a membership
			// refresh, so it matches no operation type at all, including the catch-all "set
			// properties".
			if (AdmPropertyList.IsEntryInCache(PropertyList, "adm-GroupMembershipUpdateNow") &&
				((IADsPropertyList)this.PropertyList).PropertyCount == 1)
			{
				// IndirectMembers membership update - no real properties specified to modify - do nothing.
				return false;
			}

			// Type names are compared without regard to case. Any name not listed here, "create"
			// included, yields false.
			if (String.Compare(typeArg, "set properties", StringComparison.OrdinalIgnoreCase) == 0)
				return IsSetPropertiesType(targetObjectArg);
			else if (String.Compare(typeArg, "manage group members", StringComparison.OrdinalIgnoreCase) == 0)
				return IsAddRemoveGroupMemberType();
			else if (String.Compare(typeArg, "add group members", StringComparison.OrdinalIgnoreCase) == 0)
				return IsAddGroupMemberType();
			else if (String.Compare(typeArg, "remove group members", StringComparison.OrdinalIgnoreCase) == 0)
				return IsRemoveGroupMemberType();
			else if (String.Compare(typeArg, "modify password", StringComparison.OrdinalIgnoreCase) == 0)
				return IsSetPasswordType();
			else if (String.Compare(typeArg, "reset password", StringComparison.OrdinalIgnoreCase) == 0)
				return IsSetPasswordType();
			else if (String.Compare(typeArg, "manage account state", StringComparison.OrdinalIgnoreCase) == 0)
				return GetUserAccountOperationType(targetObjectArg) != UserAccountOperationType.None;
			else if (String.Compare(typeArg, "enable account", StringComparison.OrdinalIgnoreCase) == 0)
				return GetUserAccountOperationType(targetObjectArg) == UserAccountOperationType.Enable;
			else if (String.Compare(typeArg, "disable account", StringComparison.OrdinalIgnoreCase) == 0)
				return GetUserAccountOperationType(targetObjectArg) == UserAccountOperationType.Disable;
			else if (String.Compare(typeArg, "process approval request", StringComparison.OrdinalIgnoreCase) == 0)
				return IsProcessApprovalRequestType();
			else if (String.Compare(typeArg, "change logon name", StringComparison.OrdinalIgnoreCase) == 0)
				return IsChangeLogonNameType();
			else if (String.Compare(typeArg, "rename", StringComparison.OrdinalIgnoreCase) == 0)
				return IsRenameType(targetObjectArg);
			else if (String.Compare(typeArg, "modify O365 properties", StringComparison.OrdinalIgnoreCase) == 0)
				return IsModifyM365PropertiesOperationType();
			else if (String.Compare(typeArg, "unlock account", StringComparison.OrdinalIgnoreCase) == 0)
				return IsUnlockAccountOperationType();
			else
				return false;
		}

        #endregion _H3 ActionBase override members

        #region _H3 IAdmSetPropertiesAction properties

        /// <summary>
        /// Gets the list of the attribute value replacement pairs to be applied to the requested target object.
        /// </summary>
        public IAdmPropertyList PropertyList => AdmPropertyList;

		#endregion _H3 IAdmSetPropertiesAction properties

		#region _H3 IXmlSerializable implementation

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">
		/// The stream to which the object is serialized.
		/// </param>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException(nameof(writer));

			// The base element content is written before the property list, and ReadXmlSubElement
			// asks the base reader first, so both sides keep this order.
			base.WriteXml(writer);

			// Write 'propertyList' element.
			writer.WriteStartElement(tagPropertyList, targetNs);
			// Save unicodePwd entry.
			IADsPropertyEntry unicodePwdEntry = null;
			// Passwords are never written out as they stand: the live unicodePwd entry is
			// protected in place, the list is serialized, and then the unprotected copy is put
			// back so the action keeps working with the real value.
			if (AdmPropertyList.IsEntryInCache(PropertyList, "unicodePwd"))
			{
				IADsPropertyEntry entry = (IADsPropertyEntry)PropertyList.Item("unicodePwd");

				// Copy entry
				unicodePwdEntry = new AdsPropertyEntry(entry.Name, entry.ADsType, entry.ControlCode, AdsPropertyEntry.ExtractRawValues<object>(entry, false));

				// Inplace encode passwords.
				var values = (object[])entry.Values;
				if (values != null && values.Length > 0)
				{
					foreach (IADsPropertyValue propertyValue in values)
					{
						// Octet-string values already hold password bytes and only need
						// protecting. String values are first turned into unicodePwd bytes and
						// retyped as octet strings, so the reader sees one value type.
						if (propertyValue.ADsType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
						{
							propertyValue.OctetString = DataProtector.ProtectData((byte[])propertyValue.OctetString);
						}
						else if (propertyValue.ADsType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
						{
							var password = AdsiConvert.ConvertPasswordToUnicodePwd(propertyValue.CaseIgnoreString);

							propertyValue.ADsType = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
							propertyValue.OctetString = DataProtector.ProtectData(password);
						}
					}
				}

				// The changed entry is put back so that the WriteXml call below serializes the
				// protected values.
				PropertyList.PutPropertyItem(entry);
			}
			((IXmlSerializable)PropertyList).WriteXml(writer);
			// This restores the caller's values. If WriteXml throws, the list keeps the protected
			// values.
			if (unicodePwdEntry != null)
				PropertyList.PutPropertyItem(unicodePwdEntry);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Gets the qualified name (<c>"SetPropertiesAction"</c>) of the XML Schema type
		/// that corresponds to the <c>SetPropertiesAction</c> class.
		/// </summary>
		/// <param name="schemas">
		/// Set of existing XML Schemas, in which the XML Schema definitions may be included.
		/// </param>
		/// <returns>
		/// The qualified name (<c>"SetPropertiesAction"</c>) of the XML Schema type
		/// that corresponds to the action.
		/// </returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException(nameof(schemas));

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}

		/// <summary>
		/// Reads the next sub-element from an XML stream.
		/// </summary>
		/// <param name="reader">The XML stream to be read.</param>
		/// <param name="state">Deserialization state.</param>
		/// <returns>
		/// <c>true</c> if the method succeeds reading the element or
		/// <c>false</c> if the next element is not recognized.
		/// In the latter case the position of the stream must remain unchanged.
		/// </returns>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (base.ReadXmlSubElement(reader, state))
				return true;

			// The property list reads its own element. Any other element is left in place so the
			// caller can deal with it.
			if (reader.IsStartElement(tagPropertyList, targetNs))
			{
				((IXmlSerializable)PropertyList).ReadXml(reader);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Perfomes additional operations after the whole XML element has been read.
		/// </summary>
		/// <param name="state">Deserialization state.</param>
		protected override void ReadXmlComplete(object state)
		{
			base.ReadXmlComplete(state);

			// This undoes the protection applied in WriteXml. Only octet-string values are
			// unprotected, and those are the only type WriteXml writes for unicodePwd.
			if (AdmPropertyList.IsEntryInCache(PropertyList, "unicodePwd"))
			{
				var entry = (IADsPropertyEntry)PropertyList.Item("unicodePwd");
				// Unprotect value.
				var values = (object[])entry.Values;
				if (values != null && values.Length > 0)
				{
					foreach (IADsPropertyValue value in values)
					{
						if (value.ADsType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
						{
							value.OctetString = DataProtector.UnprotectData((byte[])value.OctetString);
						}
					}
				}

				PropertyList.PutPropertyItem(entry);
			}
		}

        #endregion _H3 IXmlSerializable implementation

        #region _H3 IPropertyValueRetrievableAction members

        /// <summary>
        /// Creates a custom retriever for specified target object which retrieves action's propertylist expected values.
        /// </summary>
        Utils.IPropertyValueRetriever IPropertyValueRetrievableAction.CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
        {
            return this.CreateRetriever(targetObject, options);
        }

		/// <summary>
		/// Creates a retriever for action's propertylist expected values.
		/// </summary>
		internal virtual Utils.IPropertyValueRetriever CreateRetriever(IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
		{
			return ActionPropertyValueRetriever.Create(this, targetObject, options);
		}

		#endregion - IPropertyValueRetrievableAction members

		#region _H3 ActionBase 'protected virtual' members

		/// <summary>
		/// Adds names of operations the action will perform when executed
		/// to the provided list of operation types.
		/// </summary>
		/// <param name="targetObject">
		/// The object the action will be applied to.
		/// </param>
		/// <param name="operationTypes">
		/// A list containing action operation types.
		/// The method adds operation type names to this list.
		/// </param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));
			if (operationTypes == null)
				throw new ArgumentNullException(nameof(operationTypes));

			// This matches IsOperationOfType: a list that only asks for a membership refresh adds
			// no operation types.
			if (AdmPropertyList.IsEntryInCache(PropertyList, "adm-GroupMembershipUpdateNow") &&
				((IADsPropertyList)this.PropertyList).PropertyCount == 1)
			{
				// IndirectMembers membership update - no real properties specified to modify - do nothing.
				return;
			}

			// The checks below are independent, so one action can add several types. For example,
			// a list that changes member and userAccountControl gives "set properties", the group
			// member types and the account state types.
			if (IsSetPropertiesType(targetObject))
				operationTypes.Add("set properties");

			BuildAddRemoveGroupMemberTypes(operationTypes);

			// Password changes are always reported both as "modify password" and as "reset
			// password".
			if (IsSetPasswordType())
			{
				operationTypes.Add("modify password");
				operationTypes.Add("reset password");
			}

			var accountOperationType = GetUserAccountOperationType(targetObject);
			if (accountOperationType == UserAccountOperationType.Enable)
			{
				operationTypes.Add("manage account state");
				operationTypes.Add("enable account");
			}
			else if (accountOperationType == UserAccountOperationType.Disable)
			{
				operationTypes.Add("manage account state");
				operationTypes.Add("disable account");
			}

			if (IsProcessApprovalRequestType())
				operationTypes.Add("process approval request");

			if (IsChangeLogonNameType())
				operationTypes.Add("change logon name");

			if (IsRenameType(targetObject))
				operationTypes.Add("rename");

			if (IsModifyM365PropertiesOperationType())
				operationTypes.Add("modify O365 properties");

			if (IsUnlockAccountOperationType())
				operationTypes.Add("unlock account");
		}

        /// <summary>
        /// Determines whether the operation should be treated as 'changelogonname' operation and prepares result accordingly.
        /// </summary>
        protected virtual bool IsChangeLogonNameType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("sAMAccountName");

			// Only append or replace of sAMAccountName counts. Clear or delete does not count as a
			// logon name change.
			if (entry == null ||
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether the operation should be treated as 'rename' operation and prepares result accordingly.
		/// </summary>
		protected virtual bool IsRenameType(IAdmTop targetObject)
		{
            IADsPropertyEntry entry = this.GetPropertyEntry("name");

            // If "name" is not in the list, the object's own RDN attribute (for example cn) is
            // tried instead. That only works when the target has a relative path; see
            // GetObjectRdnType.
            if (entry == null)
            {
                string rdnType = GetObjectRdnType(targetObject);
                if (string.IsNullOrEmpty(rdnType))
                {
                    return false;
                }

                entry = this.GetPropertyEntry(rdnType);
                if (entry == null)
                {
                    return false;
                }
            }

			// A rename must replace the value with exactly one value. Any other operation or
			// number of values is treated as an ordinary property change.
			if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
				AdsPropertyEntry.ExtractRawValues<object>(entry, false).Length != 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines whether the operation should be treated as 'changepassword' operation and prepares result accordingly.
		/// </summary>
		protected virtual bool IsSetPasswordType()
		{
			IADsPropertyEntry unicodePwdEntry = this.GetPropertyEntry("unicodePwd");

			if (unicodePwdEntry == null ||
				unicodePwdEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
				unicodePwdEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether the operation name can contain additional data for the specified target object.
		/// </summary>
		protected virtual bool CanOperationNameContainAdditionalData(IAdmObject targetObject)
		{
			return this.GetActionFormatter(targetObject).CanOperationNameContainAdditionalData();
		}

		#endregion - ActionBase virtual methods definitions

		#region _H3 ActionBase overridden 'protected' members

		/// <summary>
		/// Queries the action for an operation description suitable
		/// to be returned from the <see cref="IAdmAction.GetOperationNameForObjectTypeXml"/> method.
		/// </summary>
		/// <param name="objectTypeArg">
		/// The type of the target object to query the action for, e.g. <c>"user"</c>.
		/// </param>
		/// <param name="format">
		/// The format options suitable for use either within the <see cref="IAdmAction.GetOperationNameXml"/> or
		/// the <see cref="IAdmAction.GetOperationNameForObjectTypeXml"/> method.
		/// </param>
		/// <returns>
		/// An operation description.
		/// </returns>
		public override string GetOperationNameByTypeXml(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			ExceptionHelper.ThrowIfNull(objectTypeArg, nameof(objectTypeArg));

			// Without the additional-data flag, the base wording is used and no display data is
			// built.
			if ((format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_INADDITIONALDATA) == 0)
				return base.GetOperationNameByTypeXml(objectTypeArg, format);

			// There is no real object, so display data is built for the object type alone, without
			// item data or related objects.
			var options = ActionBase.GetDisplayDataOptions(format, true) |
				BuildDisplayDataOptions.SkipItemData | BuildDisplayDataOptions.SkipRelatedObjects |
				BuildDisplayDataOptions.ObjectTypeFormat;

			using (var context = BuildDisplayDataContext.Create(objectTypeArg, options))
			{
				this.BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				// Detail is added only when ShouldOperationNameContainAdditionalData accepts it;
				// otherwise the call falls back to the base wording.
				if (ShouldOperationNameContainAdditionalData(displayData))
				{
					return displayData.ToOperationNameXml(context.Formatter, true);
				}
			}

			return base.GetOperationNameByTypeXml(objectTypeArg, format);
		}

		/// <summary>
		/// Queries the action for an operation description suitable
		/// to be returned from the <see cref="IAdmAction.GetOperationNameXml"/> method.
		/// </summary>
		/// <param name="targetObjectArg">
		/// The actual target object of the action.
		/// </param>
		/// <param name="format">
		/// The format options suitable for use either within the <see cref="IAdmAction.GetOperationNameXml"/> or
		/// the <see cref="IAdmAction.GetOperationNameForObjectTypeXml"/> method.
		/// </param>
		/// <returns>
		/// An operation description.
		/// </returns>
		public override string GetOperationNameXml(IAdmTop targetObjectArg, ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			if ((format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_INADDITIONALDATA) == 0)
				return base.GetOperationNameXml(targetObjectArg, format);

			// The formatter chosen for this target can refuse detailed names. Display data is then
			// not built at all.
			if (!CanOperationNameContainAdditionalData((IAdmObject)targetObjectArg))
			{
				return base.GetOperationNameXml(targetObjectArg, format);
			}

			var options = ActionBase.GetDisplayDataOptions(format, true) |
				BuildDisplayDataOptions.SkipItemData | BuildDisplayDataOptions.SkipRelatedObjects;

			using (var context = BuildDisplayDataContext.Create((IAdmObject)targetObjectArg, options))
			{
				this.BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				if (ShouldOperationNameContainAdditionalData(displayData))
				{
					return displayData.ToOperationNameXml(context.Formatter, true);
				}
			}

			return base.GetOperationNameXml(targetObjectArg, format);
		}

		/// <summary>
		/// Gets list of old and new value pairs for specified property entry /
		/// </summary>
		/// <param name="entry">Property entry to query</param>
		/// <param name="maskArg">Localization id for messages</param>
		/// <returns>String containing list of old and new value pairs for specified property entry</returns>
		public string GetModificationDescriptionXml(IADsPropertyEntry entry, int maskArg = 0)
		{
			ExceptionHelper.ThrowIfNull(entry, nameof(entry));

			// This always goes through the default formatter, whatever custom formatter would
			// match a target. The cast assumes DefaultFormatter is a
			// SetPropertiesActionDefaultFormatter.
			var reqSetPropertiesFormatter =
				(SetPropertiesActionDefaultFormatter)SetPropertiesActionFormatter.DefaultFormatter;

			var messageContent = reqSetPropertiesFormatter.GetModificationDescriptionXml(entry, maskArg);
			return FormattedMessageXml.BuildDocument(messageContent);
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			this.GetActionFormatter(context.TargetObject).BuildDisplayData(this, context);
		}

		/// <summary>
		/// The name of the XML Schema type that corresponds to the <c>SetPropertiesAction</c> class.
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

		/// <summary>
		/// The version number of the action functionality.
		/// </summary>
		protected override string CurrentVersion => currentVersion;

        #endregion _H3 ActionBase overridden 'protected' members

        #region _H3 Non public methods

        /// <summary>
        /// Gets the display name of the parameter referenced by the specified property name.
        /// </summary>
        internal string TryGetParameterDisplayName(string name)
		{
			// Parameter-style names resolve to the parameter's display name. A missing id or
			// missing parameter gives Strings.NotAvailable, and ordinary property names give null.
			if (AdaxesParameterAttributeOptions.IsAdaxesParameter(name))
			{
				string parameterId = AdaxesParameterAttributeOptions.ExtractParameterId(name);
				if (!string.IsNullOrEmpty(parameterId))
				{
					var parameter = GetParameterById(parameterId, throwOnError: false);
					if (parameter != null)
					{
						return parameter.DisplayName;
					}
				}

				return Strings.NotAvailable;
				// Don't throw. The user does not control the changes to parameters
				// and must always be able to execute the action and see the results.
			}

			return null;
		}

		/// <summary>
		/// Creates an instance of <see cref="AdmPropertyList"/>.
		/// </summary>
		/// <returns>
		/// A reference to the created instance.
		/// </returns>
		protected virtual AdmPropertyList CreatePropertyList()
		{
			return new AdmPropertyList();
		}

		/// <summary>
		/// Puts the specified value to the property list to replace the values of the specified property.
		/// </summary>
		protected void AddValueToPropertyList(string propertyItemName, ADSTYPEENUM type, object value)
		{
			// A null value is rejected here, so an entry added this way always holds exactly one
			// value and replaces the property.
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			IADsPropertyEntry entry = new AdsPropertyEntry(propertyItemName, type,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { value });
			PropertyList.PutPropertyItem(entry);
		}

		#endregion _H3 Non public methods

		#region _H3 ActionBase 'ExecuteAction' implementation

		/// <summary>
		/// Creates a core object of a corresponding action, initializes its action parameters
		/// and executes the operation against a specified directory object.
		/// It is called from the main <see cref="Execute(Interop.Adsi.IAdmTop)"/> method.
		/// </summary>
		/// <param name="targetObject">
		/// Target directory object of the action.
		/// </param>
		/// <returns>
		/// Always returns null.
		/// </returns>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));

			// The action runs on a copy, so that SetInfoEx and the target cache never change the
			// action's own list.
			AdmPropertyList propListCopy = this.CreatePropertyList();

			this.PropertyList.CopyTo(propListCopy);
			// By now value-reference resolution should have replaced every parameter-style entry
			// name with a real property name. Any that remain refer to parameters that could not
			// be found, so the action stops before anything is written.
			for (int i = 0; i < AdmPropertyList.PropertyCount; i++)
			{
				AdsPropertyEntry entry = AdmPropertyList.GetEntryWithoutCloning(i);
				string name = entry?.Name;
				if (!string.IsNullOrEmpty(name) && AdaxesParameterAttributeOptions.IsAdaxesParameter(name))
				{
					throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorGetPropNameFromParamIdNotExistsTemplate, AdaxesParameterAttributeOptions.ExtractParameterId(name)),
						ComHresult.FromWin32(Win32Error.ERROR_NOT_FOUND));
				}
			}
			return ExecuteAction(targetObject, propListCopy);
		}

		/// <summary>
		/// Applies the specified property list to the target directory object.
		/// </summary>
		/// <param name="targetObject">
		/// Target directory object of the action.
		/// </param>
		/// <param name="propertyListCopy">
		/// The property list to apply.
		/// </param>
		/// <returns>
		/// Always returns null.
		/// </returns>
		protected virtual object ExecuteAction(IAdmTop targetObject, AdmPropertyList propertyListCopy)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));
			if (propertyListCopy == null)
				throw new ArgumentNullException(nameof(propertyListCopy));

			CheckTargetObject(targetObject, true);

			// An empty list, for example after every reference failed to resolve, does nothing.
			// The target check above still runs first.
			if (propertyListCopy.PropertyCount == 0)
				return null;

			var targetPropertyList = (IAdmPropertyList)targetObject;
			// Copying into the target's property cache queues the changes. Nothing reaches the
			// directory until SetInfoEx below commits the named properties.
			propertyListCopy.CopyTo(targetPropertyList);

			var propertyNames = new List<string>(propertyListCopy.PropertyCount);
			bool addsMembers = false;
			bool removesMembers = false;
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			for (int i = 0; i < propertyListCopy.PropertyCount; i++)
			{
				AdsPropertyEntry entry = propertyListCopy.GetEntryWithoutCloning(i);
				propertyNames.Add(entry.Name);

				// "member" is matched without regard to case. Replace counts as adding members;
				// delete and clear count as removing them.
				if (comparer.Equals(entry.Name, "member"))
				{
					if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
						entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						addsMembers = true;
					}
					else if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ||
						entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					{
						removesMembers = true;
					}
				}

				// Members of rule-based groups cannot be modified directly.
				if ((addsMembers || removesMembers) &&
					AdmGroupHelper.GetMembershipType((IAdmObject)targetObject) == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
				{
					throw new DirectoryComException(
						addsMembers ? AdsiStrings.ErrorCanNotAddMemberRuleBasedGroup : AdsiStrings.ErrorCanNotRemoveMemberRuleBasedGroup,
						ComHresult.FromWin32(Win32Error.ERROR_DS_UNWILLING_TO_PERFORM));
				}
			}

			try
			{
				targetObject.SetInfoEx(propertyNames.ToArray());
			}
			catch (DirectoryComException ex)
			{
				// Errors are ignored only when IgnoreAlreadyDoneErrors is on and the list changes
				// members. Every other failure is passed on.
				if (!IgnoreAlreadyDoneErrors || !addsMembers && !removesMembers)
					throw;

				// When adding, "already exists" means the member is already there. When removing,
				// "unwilling to perform" is taken to mean it was already gone. Only these pairs
				// count as done.
				bool alreadyMember = ex.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_OBJECT_ALREADY_EXISTS);
				bool notMember = ex.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNWILLING_TO_PERFORM);
				if (!(notMember && removesMembers) && !(alreadyMember && addsMembers))
					throw;
			}

			return null;
		}

        #endregion _H3 ActionBase 'ExecuteAction' implementation

        #region _H3 Value References

        /// <summary>
        /// Resolves non-recursive value references which are not in ref:category:target:property format.
        /// </summary>
        protected override void ResolveContainedValueReferences(
			IAdmTop targetObject, Utils.IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));
			if (warnings == null)
				throw new ArgumentNullException(nameof(warnings));

			// Base references are resolved first, then the %...% references inside property
			// values.
			base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

			// _H3 Process %...% references in value list
			ResolveContainedInPropertyListValueReferences(targetObject, customRetriever, warnings);
		}

		/// <summary>
		/// See <see cref="ActionBase.SetHolderId"/>.
		/// </summary>
		protected override void SetHolderId(string id)
		{
			// The parameter cache belongs to one holder. When the holder id changes (compared
			// without regard to case, null taken as empty), the cache is dropped and read again on
			// next use.
			if (!StringComparer.OrdinalIgnoreCase.Equals(HolderId ?? string.Empty, id ?? string.Empty))
			{
				parameters = null;
			}

			base.SetHolderId(id);
		}

		internal T GetValueFromPropertyList<T>(string propertyItemName)
		{
			// Item throws if the property is absent. A clear, or an entry with no values, is
			// reported as not in cache. Otherwise only the first value is returned.
			var entry = (IADsPropertyEntry)PropertyList.Item(propertyItemName);

			if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				throw new PropertyNotInCacheExceptionBuilder(propertyItemName).CreateException();

			var values = AdsPropertyEntry.ExtractRawValues<T>(entry, false);
			if (values.Length == 0)
				throw new PropertyNotInCacheExceptionBuilder(propertyItemName).CreateException();

			return values[0];
		}

		/// <summary>
		/// Determines whether the target object of the operation is a rule-based group.
		/// </summary>
		internal bool IsTargetObjectRuleBasedGroup(BuildDisplayDataContext context)
		{
			if (context.TargetObject == null)
				return false;

			// Only groups are checked. An adm-GroupMembershipType value in the list comes first,
			// because it is the type the group will have after the action.
			if (!StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, "group"))
				return false;

			if (AdmPropertyList.IsEntryInCache(PropertyList, "adm-GroupMembershipType"))
			{
				return AdmGroupHelper.GetMembershipType(PropertyList) == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
			}

			// An object that is being created has no stored membership type to read, so it does
			// not count as rule-based.
			if (IsOperationOfType(context.TargetObject, "create"))
				return false;

			return AdmGroupHelper.GetMembershipType(context.TargetObject) == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
		}

		#endregion _H3 Value References

		#region _H3 ActionPropertyValueRetriever

		/// <summary>
		/// Retrievers give the values a property will hold once the action is applied. They read
		/// the action's list first, and DefaultValueReferenceRetriever then falls back to the
		/// target object.
		/// </summary>
		private abstract class ActionPropertyValueRetriever : PropertyValueRetriever
		{
			private readonly SetPropertiesAction action;
			private readonly IAdmObject targetObject;

			private ActionPropertyValueRetriever(SetPropertiesAction action, IAdmObject targetObject)
			{
				this.action = action;
				this.targetObject = targetObject;
			}

			public static ActionPropertyValueRetriever Create(SetPropertiesAction action, IAdmObject targetObject, CreatePropertyValueRetrieverOptions options)
			{
				// ActionOnlyPropertyValueRetriever returns only what the list itself specifies.
				// DefaultValueReferenceRetriever also merges in the target's current values.
				if ((options & CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue) != 0)
					return new ActionOnlyPropertyValueRetriever(action, targetObject);

				return new DefaultValueReferenceRetriever(action, targetObject);
			}

			private object[] GetPropertyValueForCountrySpecificProperty(string propertyName)
			{
				// "c" and "co" are derived from each other when only one is in the list. For
				// example, a list that sets only "c" still answers a request for "co" with the
				// English country name for that code.
				var result = this.GetPropertyValuesCore(propertyName);
				if (result != null)
					return result;

				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "c"))
				{
					var countryNames = this.GetPropertyValuesCore("co");
					if (countryNames.IsNullOrEmpty())
						return countryNames;

					// Names with no matching code are dropped rather than returned as null.
					return countryNames.Select(value => Adsi.Utils.CountryPropertyHelper.CountryNameToTwoLetterIsoName(value as string)).Where(value => value != null).ToArray();
				}

				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "co"))
				{
					var countryCodes = this.GetPropertyValuesCore("c");
					if (countryCodes.IsNullOrEmpty())
						return countryCodes;

					var resultList = new List<object>(countryCodes.Length);
					// Non-string values, and codes TwoLetterIsoNameToEnglishName rejects with
					// ArgumentException, are skipped, so the result can be shorter than the input.
					foreach (object countryTwoLetterIsoName in countryCodes)
					{
						if (countryTwoLetterIsoName is string countryTwoLetterIsoNameStr)
						{
							try
							{
								string countryEnglishName = Adsi.Utils.CountryPropertyHelper.TwoLetterIsoNameToEnglishName(countryTwoLetterIsoNameStr);
								resultList.Add(countryEnglishName);
							}
							catch (ArgumentException)
							{
								// Ignore values which does not have valid country two letter ISO code.
							}
						}
					}
					return resultList.ToArray();
				}

				return null;
			}

			protected virtual object[] CalculateExternalObjectProperty(string propertyName)
			{
				// The first handler that maps the name to a property of a linked object wins.
				// Values are then read from the object named by the handler's DN property.
				IEnumerable<DNPropertyCustomPropertiesHandler> propertyHandlers = DNPropertyCustomPropertiesHandler.AllHandlers;

				foreach (DNPropertyCustomPropertiesHandler propertyHandler in propertyHandlers)
				{
					string realPropertyName = propertyHandler.GetReferencedObjectProperty(propertyName);
					if (!string.IsNullOrEmpty(realPropertyName))
					{
						string dnPropertyName = propertyHandler.GetReferencedObjectDNProperty();
						object[] externalObjectPropertyValues = GetPropertyValuesCore(dnPropertyName);

						return GetExternalObjectPropertyValues(externalObjectPropertyValues, realPropertyName);
					}
				}

				return null;
			}

			private object[] GetExternalObjectPropertyValues(object[] externalObjectPropertyValues, string realPropertyName)
			{
				// Null means "not resolved here". An empty array means the linked DN property is
				// known to be empty.
				if (externalObjectPropertyValues == null)
				{
					return null;
				}
				if (externalObjectPropertyValues.Length == 0)
				{
					return new object[0];
				}
				// Only the first DN is followed. Other values are ignored.
				if (!(externalObjectPropertyValues[0] is string))
				{
					return null;
				}
				try
				{
					// If action specifies that a property of an external object needs to be extracted
					// then we get object and its property instead of extracting property of an action object.

					AdsPath mailboxStorePath = new AdsPath((string)null, (string)externalObjectPropertyValues[0]);

					IAdmObject mailboxStore;
					try
					{
						mailboxStore = AdmObjectBinder.BindToObject(mailboxStorePath, targetObject.ObjectInfo.ClientContext, targetObject.Pipelined, new string[] { realPropertyName });
					}
					catch (COMException)
					{
						// 'The path may be invalid or the client may not have access to perform such operation.'
						return null;
					}

					// objectClass is read through IADs.Class instead of from the property list.
					if (StringComparer.OrdinalIgnoreCase.Equals(realPropertyName, "objectClass"))
					{
						// Special case - 'objectClass' may be obtained by calling the IADs::get_Class method.
						return new object[] { ((IADs)mailboxStore).Class };
					}
					else if (Adaxes.Ldap.AttributeNames.AdaxesCalculatedAttributes.Contains(realPropertyName))
					{
                        return AdsiHelper.GetAttributeValues<object>(mailboxStore, realPropertyName, false) ?? Array.Empty<object>();
                    }

					object[] realPropertyValues = AdsiHelper.GetAttributeValues<object>((IADsPropertyList)mailboxStore, realPropertyName);
					if (realPropertyValues != null)
					{
						return realPropertyValues;
					}
					else if (realPropertyValues == null && StringComparer.OrdinalIgnoreCase.Equals("displayName", realPropertyName))
					{
						return new object[] { mailboxStore.ObjectInfo.DN.Leaf.Value };
					}
					else
					{
						return new object[0];
					}
				}
				catch (Exception)
				{
					return null;
				}
			}

			private int ApplyMask(int value, string propertyName)
			{
				try
				{
					// Only the masked bits come from the action; all other bits keep the target's
					// current value. For example, value 0x2 with mask 0x2 and a current value of
					// 0x200 gives 0x202. If there is no mask or no current value, the action value
					// is used as is.
					int mask = action.PropertyList.GetPropertyItemMask(propertyName);
					int fetchedValue = AdsiHelper.GetAttributeValue(targetObject, propertyName, 0, false);
					return value & mask | fetchedValue & ~mask;
				}
				catch (COMException)
				{
					return value;
				}
			}

			private static object[] ExtractPropertyValuesInner(IADsPropertyEntry propertyEntry, bool useCloning)
			{
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, useCloning);
				if (values.Length == 0)
					return values;
				// Only DN-syntax attributes are rewritten. Values given as <GUID=...> or <SID=...>
				// are bound and replaced by the object's DN, so references show readable names. A
				// reference to an object that does not exist is kept as it is.
				var attributeType = ((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).TryGetAttributeType(propertyEntry.Name);
				if (attributeType == null)
					return values;
				if (!attributeType.Syntax.Type.IsDNSyntax())
					return values;
				var resultValues = new object[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					var val = values[i];
					// A single non-string value makes the whole original array be returned
					// unchanged.
					if (!(val is string stringVal))
						return values;
					if (stringVal.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase) ||
						stringVal.StartsWith("<SID=", StringComparison.OrdinalIgnoreCase))
					{
						try
						{
							var referencedObject = AdmObjectBinder.BindToObject(new AdsPath((string)null, stringVal), (ClientContext)null, false, (string[])null);
							var fixedValue = referencedObject.ObjectInfo.DN.ToString();
							resultValues[i] = fixedValue;
						}
						catch (COMException ex)
						{
							if (ex.ErrorCode != ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
								throw;
							resultValues[i] = val;
						}
					}
					else
					{
						resultValues[i] = val;
					}
				}
				return resultValues;
			}

			protected abstract object[] GetPropertyValuesCore(string propertyName);

			private class ActionOnlyPropertyValueRetriever : ActionPropertyValueRetriever
			{
				public ActionOnlyPropertyValueRetriever(SetPropertiesAction action, IAdmObject targetObject)
					: base(action, targetObject) { }

				public override object[] GetPropertyValues(string propertyName)
				{
					// If the list was never created, the action specifies nothing.
					if (action.propertyList == null)
						return null;

					if (((IAdmTop)targetObject).DirectoryType == Directory.DirectoryType.OnPremise &&
						Adsi.Utils.CountryPropertyHelper.IsCountrySpecificProperty(propertyName))
					{
						return this.GetPropertyValueForCountrySpecificProperty(propertyName);
					}
					var result = this.GetPropertyValuesCore(propertyName);
					if (result != null)
						return result;
					return this.CalculateExternalObjectProperty(propertyName);
				}

				protected override object[] GetPropertyValuesCore(string propertyName)
				{
					try
					{
						var entry = (IADsPropertyEntry)action.PropertyList.Item(propertyName);

						// A clear specifies an empty result. Unmodified entries fall through and
						// give null.
						if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
							return new object[0];

						if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
							entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
							entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
						{
							return ExtractPropertyValues(entry);
						}
					}
					catch (COMException)
					{
						// The property is not specified for modification therefore we must go on to the target object.
					}

					return null;
				}

				protected override object[] CalculateExternalObjectProperty(string propertyName)
				{
					object[] extPropResult = base.CalculateExternalObjectProperty(propertyName);
					if (extPropResult != null)
						return extPropResult;

					string mvrPropertyName;
					// adm-Member* names read the property of the first DN in the list's own member
					// values. With no member entry in the list they give null.
					if (IsMemberValueReference(propertyName, out mvrPropertyName))
					{
						object[] externalObjectPropertyValues = GetPropertyValuesCore("member");
						return GetExternalObjectPropertyValues(externalObjectPropertyValues, mvrPropertyName);
					}

					return null;
				}

				private object[] ExtractPropertyValues(IADsPropertyEntry propertyEntry)
				{
					// A cloned copy is taken, because ApplyMask overwrites elements of the array.
					object[] values = ExtractPropertyValuesInner(propertyEntry, useCloning: true);
					if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						// Apply mask to values being replaced - if specified.
						for (int i = 0; i < values.Length; i++)
						{
							object value = values[i];
							if (value is int intVal)
							{
								values[i] = ApplyMask(intVal, propertyEntry.Name);
							}
						}
					}
					return values;
				}

				#region Member Value References

				private static bool IsMemberValueReference(string propertyName, out string memberProperty)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberEmail"))
					{
						memberProperty = "mail";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberFirstName"))
					{
						memberProperty = "givenName";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberLastName"))
					{
						memberProperty = "sn";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberFullName"))
					{
						memberProperty = "cn";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberUserName"))
					{
						memberProperty = "userPrincipalName";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberMobile"))
					{
						memberProperty = GetMobilePropertyName();
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberPhone"))
					{
						memberProperty = "telephoneNumber";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberDisplayName"))
					{
						memberProperty = "displayName";
						return true;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-MemberObjectType"))
					{
						memberProperty = "objectClass";
						return true;
					}
					else
					{
						memberProperty = null;
						return false;
					}
				}

				/// <summary>
				/// The method returns Mobile property name, used for SMS to send. If this property is empty, then returns 'mobile'.
				/// </summary>
				/// <returns>Mobile property name</returns>
				private static string GetMobilePropertyName()
				{
					// The property name comes from SmsSender settings; an empty setting falls back
					// to "mobile".
					var smsSender = new SmsSender();
					var mobilePropertyName = smsSender.MobileNumberPropertyName;
					if (string.IsNullOrEmpty(mobilePropertyName))
					{
						mobilePropertyName = "mobile";
					}

					return mobilePropertyName;
				}

				#endregion Member Value References
			}

			private class DefaultValueReferenceRetriever : ActionPropertyValueRetriever
			{
				public DefaultValueReferenceRetriever(SetPropertiesAction action, IAdmObject targetObject)
					: base(action, targetObject) { }

				public override object[] GetPropertyValues(string propertyName)
				{
					ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

					// If the list was never created, the target's values are returned unchanged.
					if (action.propertyList == null)
						return this.GetTargetObjectValues(propertyName);

					// Countries work specially for defaultRetriever. It can retrieve corresponding country code/name
					// from the directory object itself because there is a special directory property 'c' existing which represent English name of the country.

					if (((IAdmTop)targetObject).DirectoryType == Directory.DirectoryType.OnPremise &&
						Adsi.Utils.CountryPropertyHelper.IsCountrySpecificProperty(propertyName))
					{
						return GetPropertyValueForCountrySpecificProperty(propertyName);
					}

					var result = this.GetPropertyValuesCore(propertyName);
					if (result != null)
						return result;

					result = this.CalculateExternalObjectProperty(propertyName);
					if (result != null)
						return result;
					return this.GetTargetObjectValues(propertyName);
				}

				// Returns null if the property with the given name
				// is not defined in the property list.
				protected override object[] GetPropertyValuesCore(string propertyName)
				{
					try
					{
						var entry = (IADsPropertyEntry)action.PropertyList.Item(propertyName);

						switch (entry.ControlCode)
						{
							// An entry present but unmodified leaves the current value, so the
							// target is read.
							case PropertyUnmodified:
								return this.GetTargetObjectValues(propertyName);

							case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
								return Array.Empty<object>();

							case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
								// This reads without cloning but writes masked values into the
								// array.
								var updatePropValues = ExtractPropertyValuesInner(entry, useCloning: false);
								// Apply mask to values being replaced - if specified.
								for (int i = 0; i < updatePropValues.Length; i++)
								{
									object value = updatePropValues[i];
									if (value is int intVal)
									{
										updatePropValues[i] = ApplyMask(intVal, entry.Name);
									}
								}
								return updatePropValues;

							case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
								object[] valuesToAdd = ExtractPropertyValuesInner(entry, useCloning: false);

								// For append and delete the result is the target's current values
								// with the list's values added or removed.
								return MergeValues(propertyName, valuesToAdd,
									MergeValuesOperation.Add);

							case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
								object[] valuesToRemove = ExtractPropertyValuesInner(entry, useCloning: false);

								return MergeValues(propertyName, valuesToRemove,
									MergeValuesOperation.Remove);
						}
					}
					catch (COMException)
					{
						// The property is not specified for modification.
					}
					return null;
				}

				// Merges values obtained from action's property list with values obtained from directory object.
				// Merge operation (add/remove) is determined by mergeAddRemove argument.
				private object[] MergeValues(string propertyName, object[] propertyListValues, MergeValuesOperation mergeValuesOperation)
				{
					// The property list DOES specify how to modify
					// the property value using values from the directory object.
					object[] objectValues = this.GetTargetObjectValues(propertyName);

					// If there are no values in the directory object
					// then the property list values are all that we have:
					if (objectValues.Length == 0)
						return propertyListValues;

					// Else we need to get a hash containing all the 'objectValues'.

					// Try to get schema syntax, to be able to convert directly any object
					// (even non-string values) in property list to required type.
					Adaxes.Directory.Schema.Syntax syntax = GetPropertySyntax(propertyName);
					// When obtaining the object value, we may get a value of 'object'. We
					// determine the type of object by the first value of objectValues.

					Hashtable hashtable = new Hashtable((syntax?.AdsType ?? AdsType.GetAdsType(objectValues[0])).EqualityComparer);

					// These are the directory object's values:
					foreach (object objectValue in objectValues)
						hashtable.Add(objectValue, null);

					// These are the Modify Property List's values.
					foreach (object propertyListValue in propertyListValues)
					{
						object typedPropertyListValue;
						if (syntax != null)
						{
							// Convert value into a type of object.
							try
							{
								// Values the syntax cannot convert are compared as given, which
								// can miss a match.
								typedPropertyListValue = syntax.FromAny(propertyListValue, LocalizationContext.Current);
							}
							catch (Exception)
							{
								typedPropertyListValue = propertyListValue;
							}
						}
						else
						{
							typedPropertyListValue = propertyListValue;
						}

						if (mergeValuesOperation == MergeValuesOperation.Add)
						{
							// Let it be added if the hashtable does
							// not already contain it:
							if (!hashtable.ContainsKey(typedPropertyListValue))
								hashtable.Add(typedPropertyListValue, null);
						}
						else
						{
							hashtable.Remove(typedPropertyListValue);
						}
					}

					// Hashtable order is not defined, so merged values come back in no fixed
					// order.
					object[] res = new object[hashtable.Count];
					hashtable.Keys.CopyTo(res, 0);
					return res;
				}

				private object[] GetTargetObjectValues(string propertyName)
				{
					// Missing or empty values give an empty array and never null, which
					// MergeValues relies on.
					object[] res = AdsiHelper.GetRangeValue<object>(targetObject, propertyName);
					if (res != null && res.Length != 0)
						return res;
					return Array.Empty<object>();
				}

				private static Adaxes.Directory.Schema.Syntax GetPropertySyntax(string propertyName)
				{
					try
					{
						// A schema lookup failure gives null and the comparer falls back to the
						// value type.
						return ((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).GetAttributeType(propertyName).Syntax;
					}
					catch (Exception)
					{
						// These are rare exceptions, for example when the attribute type is not found in schema.
						// Consider ignoring all exceptions here, for safety. Otherwise caller of the method may fail
						// while this is just conversion optimization.
						return null;
					}
				}

				private enum MergeValuesOperation
				{
					Add,
					Remove
				}
			}
		}

		#endregion _H3 DefaultValueReferenceRetriever

		#region _H3 Constants
		#region _H4 UserAccountOperationType enum

		private enum UserAccountOperationType
		{
			None,
			Disable,
			Enable
		}

		#endregion _H4 UserAccountOperationType enum

		#region _H4 m365AccountRelatedProperties HashSet

		/// <summary>
		/// Properties whose modification is treated as modification of Microsoft 365 properties.
		/// </summary>
		private static readonly HashSet<string> m365AccountRelatedProperties = new(StringComparer.OrdinalIgnoreCase)
		{
			"adm-O365AccountLocation",
			"adm-O365AccountBlocked",
			"adm-O365AccountLicenses",
			"adm-O365AccountInitialPassword"
		};

		#endregion _H4 m365AccountRelatedProperties HashSet

		#endregion _H3 Constants

		#region _H3 Replace value references

		static class ResoleValueReferencesHelper
		{
			public static void ResolveValueReferences(SetPropertiesAction action, IAdmObject targetObjectArg,
				Utils.IPropertyValueRetriever customRetriever, out List<string> warnings)
			{
				if (targetObjectArg == null)
					throw new ArgumentNullException(nameof(targetObjectArg));

				// Warnings stay null if the list is empty or missing.
				warnings = null;
				AdmPropertyList propList = action.AdmPropertyList;
				if (propList == null)
					return;
				if (propList.PropertyCount == 0)
					return;

				// First of all, replace parameter values before we process it with value references.
				ReplaceParametersWithPropertyNames(action, propList, targetObjectArg, customRetriever);

				Dictionary<string, object[]> propertyValuesDictionary =
					new(propList.PropertyCount);
				List<IADsPropertyEntry> referencesPropertyEntries = new();

				for (int i = 0; i < propList.PropertyCount; i++)
				{
					var entry = (IADsPropertyEntry)propList.Item(i);
					// Ignore 'clear' operations and unmodified entries.
					if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR &&
						entry.ControlCode != PropertyUnmodified)
					{
						object[] values = AdsPropertyEntry.ExtractRawValues<object>(entry, false);
						// Add throws on a repeated entry name.
						propertyValuesDictionary.Add(entry.Name, values);
						referencesPropertyEntries.Add(entry);
					}
				}

				var proc = new ValueReferenceProcessor(targetObjectArg, customRetriever);
				IDictionary<string, object[]> wholeValueReplacementDictionary =
					proc.ResovleValueReferences(propertyValuesDictionary);

				// Erase property entries which have unresolved references.
				foreach (IADsPropertyEntry propertyEntry in referencesPropertyEntries)
				{
					// An entry missing from the result had references that did not resolve. A
					// replace becomes a clear, and an append is dropped from the list.
					if (!wholeValueReplacementDictionary.ContainsKey(propertyEntry.Name))
					{
						if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
						{
							propList.PutPropertyItem(
								new AdsPropertyEntry(propertyEntry.Name, propertyEntry.ADsType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, (object[])null));
						}
						else if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
						{
							propList.ResetPropertyItem(propertyEntry.Name);
						}
					}
					else
					{
						if (wholeValueReplacementDictionary.TryGetValue(propertyEntry.Name, out object[] newValues) &&
							newValues != null)
						{
							int? mask;
							try
							{
								mask = propList.GetPropertyItemMask(propertyEntry.Name);
							}
							catch (COMException)
							{
								mask = null;
							}
							// Force update a property entry with a new value.
							ADSTYPEENUM adsType = propertyEntry.ADsType;
							// The type is taken from the first resolved value, because a reference
							// can turn a string into, say, an integer. An empty result keeps the
							// old type.
							if (newValues.Length >= 1)
							{
								// Re-determine property value type.
								// This may be necessary if value reference has been replaced
								// by value which can be interpreted as a different type
								// than the original property entry value type.
								adsType = AdsType.GetAdsType(newValues[0]).Type;
							}
							propList.PutPropertyItem(
								new AdsPropertyEntry(propertyEntry.Name, adsType, propertyEntry.ControlCode,
								newValues));
							if (mask != null)
							{
								// Restore mask, PutPropertyItem resets it to the default.
								propList.PutPropertyItemMask(propertyEntry.Name, (int)mask);
							}
						}
					}
				}

				warnings = new List<string>();

				// Get information only about invalid and circular references.
				foreach (KeyValuePair<string, IDictionary<string, IList<string>>> keyValue in proc.InvalidReferences)
				{
					foreach (KeyValuePair<string, IList<string>> ks in keyValue.Value)
					{
						string message = BuildInvalidReferenceErrorMessage(ks.Key, ks.Value, keyValue.Key);
						warnings.Add(message);
					}
				}

				foreach (KeyValuePair<string, IDictionary<string, IList<string>>> keyValue in proc.CircularReferences)
				{
					foreach (KeyValuePair<string, IList<string>> ks in keyValue.Value)
					{
						string message = BuildCyclicalReferenceErrorMessage(ks.Key, ks.Value, keyValue.Key);
						warnings.Add(message);
					}
				}
			}

			static void ReplaceParametersWithPropertyNames(SetPropertiesAction action, AdmPropertyList propertyList,
				IAdmObject targetObjectArg, Utils.IPropertyValueRetriever customRetriever)
			{
				if (action == null)
					throw new ArgumentNullException(nameof(action));
				ValueReferenceProcessor adProc = null;

				for (int i = 0; i < propertyList.PropertyCount; i++)
				{
					AdsPropertyEntry entry = propertyList.GetEntryWithoutCloning(i);
					string name = entry?.Name;
					if (!string.IsNullOrEmpty(name) && AdaxesParameterAttributeOptions.IsAdaxesParameter(name))
					{
						string parameterId = AdaxesParameterAttributeOptions.ExtractParameterId(name);
						var actionParam = action.GetParameterById(parameterId, throwOnError: false);
						// A parameter that cannot be found leaves the name unchanged, and
						// ExecuteAction will later reject it.
						if (string.IsNullOrEmpty(actionParam?.Name))
						{
							continue;
						}

						// The parameter is resolved as the reference %Name% against the target.
						// Only the first string value is used as the new property name.
						var valuesBefore = new Dictionary<string, object[]>
						{
							{ actionParam.Name, new object[]{ $"%{actionParam.Name}%" } }
						};
						if (adProc == null)
							adProc = new ValueReferenceProcessor(targetObjectArg, customRetriever);
						var resolvedValues = adProc.ResovleValueReferences(valuesBefore);

						string valueToUse = null;
						if (!resolvedValues.IsNullOrEmpty())
						{
							if (resolvedValues.TryGetValue(actionParam.Name, out object[] values) && !values.IsNullOrEmpty())
							{
								valueToUse = values[0] as string;
							}
						}
						// An empty result renames the entry to Strings.NotAvailable.
						entry.Name = string.IsNullOrEmpty(valueToUse) ? Strings.NotAvailable : valueToUse;
					}
				}
			}

			private static string BuildInvalidReferenceErrorMessage(string value, IList<string> invalidReferences, string propertyName)
			{
				if (invalidReferences.Count == 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidReferenceTemplate,
						FormattedMessageUtils.EnclosePropertyValue(invalidReferences[0], false), FormattedMessageUtils.EnclosePropertyValue(value, false), FormattedMessageUtils.EnclosePropertyName(propertyName, false));
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					// All references but the last are joined with ", ". For example, a, b, c gives
					// "a, b" and then c is passed on its own.
					for (int i = 0; i < invalidReferences.Count - 1; i++)
					{
						sb.Append(FormattedMessageUtils.EnclosePropertyValue(invalidReferences[i], false));
						if (i < invalidReferences.Count - 2)
						{
							sb.Append(", ");
						}
					}
					return string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidReferencesTemplate, sb, FormattedMessageUtils.EnclosePropertyValue(invalidReferences[invalidReferences.Count - 1], false), FormattedMessageUtils.EnclosePropertyValue(value, false), FormattedMessageUtils.EnclosePropertyName(propertyName, false));
				}
			}

			private static string BuildCyclicalReferenceErrorMessage(string value, IList<string> invalidReferences, string propertyName)
			{
				if (invalidReferences.Count == 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Strings.ErrorCyclicalReferenceTemplate,
						FormattedMessageUtils.EnclosePropertyValue(invalidReferences[0], false), FormattedMessageUtils.EnclosePropertyValue(value, false), FormattedMessageUtils.EnclosePropertyName(propertyName, false));
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < invalidReferences.Count - 1; i++)
					{
						sb.Append(FormattedMessageUtils.EnclosePropertyValue(invalidReferences[i], false));
						if (i < invalidReferences.Count - 2)
						{
							sb.Append(", ");
						}
					}
					return string.Format(CultureInfo.CurrentCulture, Strings.ErrorCyclicalReferencesTemplate, sb, FormattedMessageUtils.EnclosePropertyValue(invalidReferences[invalidReferences.Count - 1], false), FormattedMessageUtils.EnclosePropertyValue(value, false), FormattedMessageUtils.EnclosePropertyName(propertyName, false));
				}
			}
		}

		protected virtual void ResolveContainedInPropertyListValueReferences(IAdmTop targetObject,
			Utils.IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));
			if (warnings == null)
				throw new ArgumentNullException(nameof(warnings));

			int propertyCountBefore = ((IADsPropertyList)PropertyList).PropertyCount;

			List<string> valueReferenceWarnings;
			ResoleValueReferencesHelper.ResolveValueReferences(this, (IAdmObject)targetObject, customRetriever, out valueReferenceWarnings);
			if (valueReferenceWarnings != null)
				warnings.AddRange(valueReferenceWarnings);

			// If resolution emptied a list that had entries, the caller is warned that nothing
			// will change.
			if (propertyCountBefore > 0 && ((IADsPropertyList)PropertyList).PropertyCount == 0)
				warnings.Add(Strings.WarningNoModificationAfterResolvingValRefs);
		}

		#endregion - Replace value references

		#region ActionTypes implementation

		private void BuildAddRemoveGroupMemberTypes(IList<string> operationTypes)
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("member");

			// An absent or unmodified member entry gives no member types.
			if (entry == null || entry.ControlCode == PropertyUnmodified)
				return;

			// If the Member property is modified in the Modify Property List
			// then "ManageGroupMembers" and other related action
			// types are applicable.

			operationTypes.Add("manage group members");

			switch (entry.ControlCode)
			{
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
					operationTypes.Add("add group members");
					break;

				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
					operationTypes.Add("remove group members");
					break;

				// A replace can both add and remove members, so it counts as both.
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
					operationTypes.Add("add group members");
					operationTypes.Add("remove group members");
					break;

				// Any other control code is not supported.
				default:
					throw new NotSupportedException();
			}
		}

		private bool IsSetPropertiesType(IAdmTop targetObject)
		{
			// A list that only renames the object (a one-value replace of "name" or of the RDN
			// attribute) is not "set properties". Any other modified entry makes it one.
			if (this.IsRenameType(targetObject))
			{
				// If the action renames the target object (and MODIFIES NOTHING ELSE!) then
				// we must not treat it as 'SetProperties' action: return 'false'.

				// Extract possible values of RDN property name.
				var rdnType = GetObjectRdnType(targetObject);

				IADsPropertyList propList = this.PropertyList;
				for (int i = 0; i < propList.PropertyCount; i++)
				{
					var entry = (IADsPropertyEntry)propList.Item(i);
					if (entry.ControlCode != PropertyUnmodified)
					{
						bool renameProp = false;
						if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
						{
							if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "name"))
							{
								renameProp = true;
							}

							if (!string.IsNullOrEmpty(rdnType) && StringComparer.OrdinalIgnoreCase.Equals(entry.Name, rdnType))
							{
								renameProp = true;
							}
						}

						if (!renameProp)
						{
							return true;
						}
					}
				}
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool IsAddRemoveGroupMemberType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("member");

			if (entry == null || entry.ControlCode == PropertyUnmodified)
				return false;

			return true;
		}

		private bool IsAddGroupMemberType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("member");

			if (entry == null ||
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		private bool IsRemoveGroupMemberType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("member");

			if (entry == null ||
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR &&
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE &&
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		private bool IsModifyM365PropertiesOperationType()
		{
			foreach (var propertyName in m365AccountRelatedProperties)
			{
				var entry = this.GetPropertyEntry(propertyName);
				if (entry != null && entry.ControlCode != PropertyUnmodified)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether account operation affecting whether the account is enabled or disabled
		/// is performed, also specifying account state (enabled or disabled).
		/// </summary>
		private UserAccountOperationType GetUserAccountOperationType(IAdmTop targetObject)
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("userAccountControl");

			if (entry == null ||
				entry.ControlCode == PropertyUnmodified ||
				entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
				entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
			{
				return UserAccountOperationType.None;
			}
			object[] uacValues = (object[])entry.Values;

			// An entry with no values is not treated as an account change.
			if (uacValues.Length < 1)
			{
				return UserAccountOperationType.None;
			}
			bool accountDisabled = (((IADsPropertyValue)uacValues[0]).Integer & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;

			// Potential UserAccountControl mask
			int? uacMask = null;
			// Only a replace can carry a mask. E_ADS_PROPERTY_NOT_SET means that no mask is set.
			if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				try
				{
					uacMask = this.PropertyList.GetPropertyItemMask("userAccountControl");
				}
				catch (COMException ex)
				{
					// No mask is specified for the Property List item.
					if (ex.ErrorCode != E_ADS_PROPERTY_NOT_SET)
					{
						throw;
					}
				}
			}

			// With a mask, the disabled bit counts only if the mask covers it; the current state
			// is not consulted.
			if (uacMask != null)
			{
				// The mask covers the 'account disabled' flag.
				if ((uacMask.Value & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
				{
					return accountDisabled ? UserAccountOperationType.Disable : UserAccountOperationType.Enable;
				}
			}
			else if (targetObject != null)
			{
				// Without a mask, it counts only if the disabled state actually changes. A missing
				// object or attribute is read as 0, meaning enabled.
				int uac = SetPropertiesAction.FetchIntAttribute(targetObject, "userAccountControl", defaultValue: 0);
				bool currentState = (uac & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;

				// If the account should become enabled/disabled the action represents enabling/disabling.
				// Otherwise, the action is neither 'enable' nor 'disable'.
				if (accountDisabled != currentState)
				{
					return accountDisabled ? UserAccountOperationType.Disable : UserAccountOperationType.Enable;
				}
			}
			else
			{
				// No information about targetObject is supplied, may still return something useful e.g. for display name or display description.
				return accountDisabled ? UserAccountOperationType.Disable : UserAccountOperationType.Enable;
			}

			return UserAccountOperationType.None;
		}

		private bool IsProcessApprovalRequestType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("adm-ApprovalState");

			if (entry == null)
				return false;

			if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
				entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		private bool IsUnlockAccountOperationType()
		{
			IADsPropertyEntry entry = this.GetPropertyEntry("lockoutTime");

			if (entry == null || entry.ControlCode == PropertyUnmodified)
				return false;

			return true;
		}

		private IADsPropertyEntry GetPropertyEntry(string propertyName)
		{
			try
			{
				return (IADsPropertyEntry)PropertyList.Item(propertyName);
			}
			catch (COMException ex)
			{
				// 'The specified entry does not exist'.
				if (ex.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
					return null;
				throw;
			}
		}
		protected int IndexOfFirstUnspecifiedProperty(string[] expectedProperties)
		{
			if (expectedProperties == null)
				throw new ArgumentNullException(nameof(expectedProperties));

			for (int i = 0; i < expectedProperties.Length; i++)
			{
				if (!AdmPropertyList.IsEntryInCache(PropertyList, expectedProperties[i]))
					return i;
			}

			return -1;
		}

		private static int FetchIntAttribute(IAdmTop targetObject, string attributeName, int defaultValue)
		{
			// An object that is not bound yet has no stored value to read.
			IAdmObject AdmObject = AdsiHelper.GetPipelined((IAdmObject)targetObject, false);

			if (!AdmObject.ObjectInfo.Bound)
				return defaultValue;

			try
			{
				IADs ADs = (IADs)AdmObjectBinder.BindToObject(AdmObject.ObjectInfo.Path, (ClientContext)null, false, new string[] { attributeName });

				return (int)ADs.Get(attributeName);
			}
			catch (COMException e)
			{
				// 'There is no such object on the server.'
				// 'The directory property cannot be found in the cache.'
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT) ||
					e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
				{
					return defaultValue;
				}
				else
					throw;
			}
		}
		/// <summary>
		/// Tries to obtain the RDN type of the specified directory object
		/// - the attribute name of the RDN.
		/// </summary>
		/// <param name="admObject">
		/// The directory object.
		/// </param>
		/// <returns>
		/// The attribute NAME of the RDN, e.g. "cn",
		/// or <c>null</c> if the directory object does not have the RDN.
		/// </returns>
		private static string GetObjectRdnType(IAdmTop admObject)
		{
			if (admObject == null)
				return null;

			IAdmObject candidateAdmObject =
				(IAdmObject)admObject;

			// Only relative paths carry a DN leaf whose type names the RDN attribute.
			if (candidateAdmObject.ObjectInfo.Path.PathType != AdsPathType.DN)
				return null;

			return candidateAdmObject.ObjectInfo.DN.Leaf.Type;
		}

		private Interop.Adsi.Parameters.IAdmParameter[] GetParameters(bool throwOnError)
		{
			// The parameters are read once per holder id; SetHolderId clears the cache.
			return parameters ?? (parameters = AdmParameterQueries.GetParametersByHolderId(HolderId, throwOnError));
		}

		private Interop.Adsi.Parameters.IAdmParameter GetParameterById(string parameterId, bool throwOnError)
		{
			if (string.IsNullOrEmpty(parameterId))
			{
				if (throwOnError)
					ExceptionHelper.ThrowIfNullOrEmpty(parameterId, nameof(parameterId));
				return null;
			}

			var actionParameters = this.GetParameters(throwOnError);
			if (!actionParameters.IsNullOrEmpty())
			{
				foreach (var aParam in actionParameters)
				{
					// IDs are compared without regard to case; a null parameter or id never
					// matches.
					if (StringComparer.OrdinalIgnoreCase.Equals(aParam?.ID ?? string.Empty, parameterId))
					{
						return aParam;
					}
				}
			}

			if (throwOnError)
			{
				throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorGetPropNameFromParamIdNotExistsTemplate, parameterId), ComHresult.FromWin32(Win32Error.ERROR_NOT_FOUND));
			}

			return null;
		}

		private SetPropertiesActionFormatter GetActionFormatter(Adsi.IAdmObject targetObj)
		{
			// The first custom formatter that accepts this action and target is used; otherwise
			// the default one.
			foreach (var customFormatter in SetPropertiesActionFormatter.CustomFormatters)
			{
				if (customFormatter.CanFormat(this, targetObj))
				{
					return customFormatter;
				}
			}

			return SetPropertiesActionFormatter.DefaultFormatter;
		}

		private static bool ShouldOperationNameContainAdditionalData(OperationDisplayDataDto displayData)
		{
			// If there isn't a least one valid detail item, we don't need to return additional data.
			if (displayData.DetailItems == null || displayData.DetailItems.Length == 0)
			{
				return false;
			}

			int detailItemsCutOffSize = 0;
			foreach (OperationItemGroupDto group in displayData.DetailItems)
			{
				// If the group title contains at least one valid title, we need to return additional data
				// because the additional data contains the group title.
				if (group.Items != null && group.Items.Length != 0)
				{
					if (!string.IsNullOrEmpty(group.Title))
					{
						return true;
					}

					detailItemsCutOffSize += group.Items.Length;
				}
			}

			// With no titled group, at least MinNumberPropertiesForAdditionalData (4) items are
			// needed. For example, 3 untitled items give the short name.
			if (detailItemsCutOffSize < MinNumberPropertiesForAdditionalData)
				return false;

			return true;
		}

        #endregion _H3 ActionTypes implementation
    }
}
