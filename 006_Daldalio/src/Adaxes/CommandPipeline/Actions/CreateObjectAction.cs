/*
 * Creates a new directory object from a pending target whose only tracked change is its
 * objectClass, and describes that creation for display. ExecuteAction strips entries with no
 * operation code from the target's own property cache, requires that only objectClass remains,
 * copies the action's tracked properties onto the target and commits them with SetInfo, undoing
 * the copy if the commit throws. For display, BuildOperationDisplayData either writes a one-line
 * summary or picks a DisplayDataBuilder by target object type. The builder walks its own property
 * list in titled groups, sharing a processed-attribute set so each attribute is claimed once, and
 * hands each entry to a PropertiesFormatter chosen by attribute name. Operation-type queries
 * report Create and hide a set of types the base class could report for the same properties.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.CloudServices;
	using Daldalio.Adaxes.Adsi.Utils;
	using Daldalio.Adaxes.BusinessUnits;
	using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
	using Daldalio.Adaxes.Directory;
	using Daldalio.Adaxes.Directory.Schema;
	using Daldalio.Adaxes.Directory.Serialization;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.DataTypes;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Models;
	using Daldalio.Adaxes.Models.DisplayData;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.DisplayData;


	/// <summary>
	/// Represents an Action object that is used to create persistent objects in the directory.
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class CreateObjectAction : SetPropertiesAction
	{
		#region Constants

		/// <summary>
		/// Separator placed between a property label and its value in single-line display data;
		/// GetSpacer returns it when SingleLineFormat is set and a tab otherwise, so "Description"
		/// and "x" become "Description: x" or "Description\tx".
		/// </summary>
		internal const string Colon = ": ";

		#endregion


		#region Static fields

		//  XML schema type name.
		private const string xsdType = @"CreateObjectAction";
		//  Current version of XML schema.
		private const string currentVersion = @"1.0";

		//  Xml schema type name.
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);

		/// <summary>
		/// Operation types hidden for a creation: IsOperationOfType answers false for them and
		/// BuildOperationTypes removes them from the list the base class builds. The set compares
		/// names ignoring case, matching the ordinal-ignore-case test against Create, so a caller
		/// passing "setproperties" is treated the same as the canonical name.
		/// </summary>
		private static readonly HashSet<string> operationTypeNamesToIgnore = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			OperationTypeNames.SetProperties,
			OperationTypeNames.EnableAccount,
			OperationTypeNames.DisableAccount,
			OperationTypeNames.ManageAccountState,
			OperationTypeNames.ProcessApprovalRequest,
			OperationTypeNames.ChangeLogonName,
			OperationTypeNames.ManageGroupMembers,
			OperationTypeNames.AddGroupMembers,
			OperationTypeNames.RemoveGroupMembers,
			OperationTypeNames.UnlockAccount,
		};

		#endregion


		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateObjectAction"/> class.
		/// </summary>
		public CreateObjectAction() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateObjectAction"/> class.
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">If set to <see langword="true"/>, indicates that the action is added to a pipeline.</param>
		public CreateObjectAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateObjectAction"/> class.
		/// </summary>
		/// <param name="propertyList">Property list as copied of the client context property list.</param>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">If set to <see langword="true"/>, indicates that the action is added to a pipeline.</param>
		internal CreateObjectAction(AdmPropertyList propertyList, ClientContext clientContext, bool pipelined)
			: base(propertyList, clientContext, pipelined) { }

		#endregion


		#region Public Methods

		/// <summary>
		/// Verifies whether the action is an operation of the specified type.
		/// </summary>
		/// <param name="targetObjectArg">The target object for being compared with.</param>
		/// <param name="typeArg">The type of action. It is one of the <see cref="OperationTypeNames"/> string values.</param>
		/// <returns>
		/// Returns <see langword="true"/> for the <see cref="OperationTypeNames.Create"/> operation type.
		/// Returns <see langword="false"/> for operation types such as <see cref="OperationTypeNames.SetProperties"/>
		/// and <see cref="OperationTypeNames.EnableAccount"/>.
		/// Otherwise returns the result of the base implementation.
		/// </returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// Create is tested first, so it is the one type this action claims outright; the
			// comparison ignores case, so "create" and "CREATE" both return true without
			// consulting the base class.
			if (string.Compare(OperationTypeNames.Create, typeArg, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}

			// Tested before delegating, so the base implementation never sees these types; for
			// example a typeArg equal to the SetProperties name returns false whatever the target
			// object holds.
			if (operationTypeNamesToIgnore.Contains(typeArg))
			{
				return false;
			}


			// Any type that is neither Create nor in the ignore set is decided by the base class
			// with the same target and type name.
			return base.IsOperationOfType(targetObjectArg, typeArg);
		}


		/// <summary>
		/// Returns schema for serialization.
		/// </summary>
		/// <param name="schemas">Applicable schemas.</param>
		/// <returns>XML schema type name.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="schemas"/> is <see langword="null"/>.</exception>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			// GetSchema is the method named by the XmlSchemaProvider attribute on this class; a
			// null set is rejected before anything is added.
			if (schemas == null)
			{
				throw new ArgumentNullException(nameof(schemas));
			}

			// The type returned below is defined in the core schema, so that schema is added to
			// the caller's set before the qualified name is handed back.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeQualifiedName;
		}

		#endregion


		#region Protected properties

		/// <summary>
		/// Gets the <see cref="XmlQualifiedName"/> of XML type that represents XML serialization of this action.
		/// Override this property to switch to new action type name.
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <summary>
		/// Gets the current action version. Override this property to switch to new action version.
		/// </summary>
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// Builds generic name of the <paramref name="format"/> for an operation of the specified <paramref name="objectTypeArg"/>.
		/// </summary>
		/// <param name="objectTypeArg">Object type for which name is being created.</param>
		/// <param name="format">Format of the name: display name or as is (object type descriptor).</param>
		/// <returns>Generic name of operation for specified <paramref name="objectTypeArg"/>.</returns>
		public override string GetOperationNameByType(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			// Generic operation names by object type are not built for creation; every call
			// throws, and display text comes from BuildOperationDisplayData instead.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Builds generic name of the <paramref name="format"/> for an intermediate result operation of the specified <paramref name="objectTypeArg"/>.
		/// </summary>
		/// <param name="objectTypeArg">Object type for which name is being created.</param>
		/// <param name="format">Format of the name: display name or as is (object type descriptor).</param>
		/// <returns>Generic name of operation for specified <paramref name="objectTypeArg"/>.</returns>
		public override string GetOperationNameByTypeXml(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			// Same as the method above for the intermediate-result form: every call throws
			// NotSupportedException.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Populates <paramref name="operationTypes"/> with applicable operation type names.
		/// </summary>
		/// <param name="targetObject">
		/// The target object with which the action has been previously or is being currently processed.
		/// </param>
		/// <param name="operationTypes">List of existing operation types.</param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			// Both arguments are checked before the base class is called, so a null never reaches
			// the base builder.
			if (targetObject == null)
			{
				throw new ArgumentNullException(nameof(targetObject));
			}

			if (operationTypes == null)
			{
				throw new ArgumentNullException(nameof(operationTypes));
			}

			// Order matters: the base class adds its types first, Create is appended, and only
			// then is the list filtered, so every ignored type the base added is removed while
			// Create, which is not in the ignore set, survives.
			base.BuildOperationTypes(targetObject, operationTypes);

			operationTypes.Add(OperationTypeNames.Create);

			// The loop runs from the end so RemoveAt never shifts an index that has not been
			// visited yet. Example: [SetProperties, EnableAccount, Create] visits Create (kept),
			// EnableAccount (removed), SetProperties (removed) and leaves [Create]; duplicates of
			// an ignored name are all removed.
			for (int i = operationTypes.Count - 1; i >= 0; i--)
			{
				if (operationTypeNamesToIgnore.Contains(operationTypes[i]))
				{
					operationTypes.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Performs service specific actions to create a persistent object in the directory.
		/// </summary>
		/// <param name="targetObject">An object the action is applied to.</param>
		/// <param name="propertyListCopy">Contains properties that has to be added to the new object upon its creation.</param>
		/// <returns><see langword="null"/>.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="targetObject"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="propertyListCopy"/> is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">Target object already created in the directory.</exception>
		/// <exception cref="ArgumentException">Property list must contain only object class name.</exception>
		protected override object ExecuteAction(IAdmTop targetObject, AdmPropertyList propertyListCopy)
		{
			// Both arguments are required; the target supplies the directory object and its
			// property cache, and propertyListCopy supplies the tracked properties to write.
			if (targetObject == null)
			{
				throw new ArgumentNullException(nameof(targetObject));
			}
			if (propertyListCopy == null)
			{
				throw new ArgumentNullException(nameof(propertyListCopy));
			}

			// Runs the base check on the target before it is cast to IAdmObject and
			// IAdmPropertyList below.
			CheckTargetObject(targetObject, false);

			// An object that is already bound exists in the directory and cannot be created again,
			// so the action fails with a message naming the object before touching its properties.
			IAdmObject adm = (IAdmObject)targetObject;
			if (adm.ObjectInfo.Bound)
			{
				string name = ObjectNameHelper.GetObjectNameForErrorMessage(targetObject);
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionObjectAlreadyCreatedTemplate, name));
			}

			// The target itself is used as the property list; its cache holds the pending state of
			// the object about to be created.
			IAdmPropertyList pl = (IAdmPropertyList)targetObject;

			// Entries whose control code is the enum default, meaning no operation is set on them,
			// are dropped first, so cached values without a pending change do not count in the
			// single-entry check below.
			RemoveNoneControlCodeEntries(pl);

			// After stripping, exactly one entry must remain. Example: a target holding an
			// objectClass update and a cached cn with no operation code passes (cn is dropped,
			// count is 1); a target with an objectClass update plus a pending description update
			// fails with count 2; an empty cache fails with count 0.
			if (pl.PropertyCount != 1)
			{
				throw new ArgumentException(string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorPropertyListMustContainObjectClassOnlyTemplate,
					FormattedMessageUtils.EnclosePropertyName(DirectoryAttributes.ObjectClass, false)));
			}

			IADsPropertyEntry entry = (IADsPropertyEntry)pl.Item(0);
			// The one remaining entry must be objectClass, compared ignoring case; any other
			// single attribute is rejected with a different message than the count check.
			if (string.Compare(entry.Name, @"objectClass", StringComparison.OrdinalIgnoreCase) != 0)
			{
				throw new ArgumentException(string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorInvalidPropertyListContentsTemplate,
					FormattedMessageUtils.EnclosePropertyName(DirectoryAttributes.ObjectClass, false)));
			}

			// copiing tracked properties
			propertyListCopy.CopyTo(pl);

			// SetInfo commits the target with objectClass and every copied property in one write.
			try
			{
				targetObject.SetInfo();
			}
			catch (Exception)
			{
				// On failure each copied entry now in the target's cache is reset, except
				// objectClass, which was there before the copy. The target returns to holding only
				// objectClass, so a retried ExecuteAction passes the single-entry check again; the
				// original exception is then rethrown with its stack intact.
				for (int i = 0; i < propertyListCopy.PropertyCount; i++)
				{
					IADsPropertyEntry source = (IADsPropertyEntry)propertyListCopy.Item(i);
					if (AdmPropertyList.IsEntryInCache(pl, source.Name) && !StringComparer.OrdinalIgnoreCase.Equals(source.Name, DirectoryAttributes.ObjectClass))
					{
						pl.ResetPropertyItem(source.Name);
					}
				}

				throw;
			}

			// Creation produces no result object; callers always receive null.
			return null;
		}

		/// <summary>
		/// Build the display data for the action.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <exception cref="ArgumentIsNullOrEmptyException">Parameter <paramref name="context"/> is <see langword="null"/>.</exception>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			// A null context is rejected before any formatting starts.
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			// In object-type format the whole description is one primary item from
			// GetShortOperationName: no property groups and no related objects are built.
			if (context.ObjTypeFormat)
			{
				string shortName = GetShortOperationName(context);
				context.ResultBuilder.SetPrimaryItem(shortName);
				return;
			}

			// Otherwise the builder is chosen from context.TargetObjectType, not from the
			// objectClass values in the property list, and it builds the groups and the primary
			// item.
			CreateObjectAction.DisplayDataBuilder.Create(context.TargetObjectType, this).BuildDisplayData(context);
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Builds the one-line summary from three parts: the display form of the target object
		/// type, the enclosed name read through GetObjectName, and the display name of the target's
		/// parent container, filled into the present-tense capitalized create template in that
		/// order.
		/// </summary>
		private string GetShortOperationName(BuildDisplayDataContext context)
		{
			string name = GetObjectName();
			name = context.Formatter.EncloseObjectName(name);

			string objType = BuildDisplayDataContext.GetDisplayObjType(context.TargetObjectType);

			AdsPath parentPath = new AdsPath(context.TargetObject.Parent);
			string container = context.DisplayDataHelper.GetObjectDisplayName(parentPath, ObjectDisplayNameOptions.EncloseAsPropertyValue);

			string shortName = string.Format(
				CultureInfo.CurrentCulture, ActionNameTemplates.CreateObjectExPresentCapitalized,
				objType, name, container);

			return shortName;
		}

		/// <summary>
		/// Adds target object referenced object to diaply data.
		/// </summary>
		/// <param name="context">The context.</param>
		protected override void AddRelatedTargetObjToDisplayData(BuildDisplayDataContext context)
		{
			// The related-object key is a DN holding only the target's leaf RDN, with no parent
			// components. Example: a target DN of CN=NewUser,OU=Staff,DC=corp yields a key of just
			// CN=NewUser, added as an Object relation.
			if (context.RelatedObjectShouldBeAdded)
			{
				// Case [264908PAK].
				// During creation path is not exists even though the operation is complete and succeed.
				// For the moment use dummy path to container ("any container") instead of missing object.
				// Object is not exists. There is nothong to do with it.
				DN relatedPath = new DN();
				relatedPath.AddLeaf(context.TargetObject.ObjectInfo.DN.Leaf);
				context.ResultBuilder.AddRelatedObject(
					new DNDirectoryObjectKey(relatedPath),
					RelatedObjectType.Object);
			}
		}

		/// <summary>
		/// Determines if the operation name can contain additional data, e.g. properties, supposed to be created.
		/// </summary>
		/// <param name="targetObject">The object to create.</param>
		/// <returns>Always <see langword="true"/>.</returns>
		protected override bool CanOperationNameContainAdditionalData(IAdmObject targetObject)
		{
			// Always true, so the properties set on the new object may appear in the operation
			// name.
			return true;
		}

		/// <summary>
		/// Overrides the base implementation to exclude the rename functionality.
		/// </summary>
		/// <param name="targetObject">The target object being checked.</param>
		/// <returns><see langword="false"/>.</returns>
		protected override bool IsRenameType(IAdmTop targetObject)
		{
			// A creation is never reported as a rename, even though the property list carries the
			// naming values of the new object.
			return false;
		}

		/// <summary>
		/// Overrides the base implementation to exclude the set password functionality.
		/// </summary>
		/// <returns><see langword="false"/>.</returns>
		protected override bool IsSetPasswordType()
		{
			// A creation is never reported as a password change, even when an initial password is
			// among the properties.
			return false;
		}

		/// <summary>
		/// Gets object type from the specified properties list.
		/// </summary>
		/// <param name="propertyList">Properties with object type.</param>
		/// <returns><paramref name="propertyList"/> object type value.</returns>
		protected static string GetObjectType(IADsPropertyList propertyList)
		{
			// With no property list the most generic class name, top, is returned.
			if (propertyList == null)
			{
				return "top";
			}

			try
			{
				// The last objectClass value is taken as the most specific class. Example: values
				// [top, person, organizationalPerson, user] return user; an empty array falls
				// through to top.
				string[] objectClasses = AdsPropertyEntry.ExtractRawValues<string>((IADsPropertyEntry)propertyList.Item("objectClass"));
				if (objectClasses.Length > 0)
				{
					return objectClasses[objectClasses.Length - 1];
				}
			}
			catch (COMException)
			{
				// missing object class attribute
			}

			return "top";
		}


		/// <summary>
		/// Returns object name.
		/// </summary>
		/// <returns>Object name.</returns>
		protected string GetObjectName()
		{
			// The name comes from the attribute that names objects of this class in the service
			// schema. A class found in the schema uses its RDN attribute, for example ou for a
			// class whose RDN attribute is ou; an unknown class falls back to cn. A missing or
			// empty value yields the localized not-available text instead of an empty string.
			string objectType = GetObjectType(PropertyList);

			ObjectClass objectClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(objectType);
			string rdnAttributeName = objectClass?.RdnAttribute.ItemName ?? DirectoryAttributes.CN;

			string name = AdsiHelper.GetAttributeValue(PropertyList, rdnAttributeName, string.Empty);

			return string.IsNullOrEmpty(name) ? Strings.NotAvailable : name;
		}

		#endregion


		#region Private static methods

		/// <summary>
		/// Removes all none control code entries.
		/// </summary>
		/// <param name="propertyList">The property list.</param>
		private static void RemoveNoneControlCodeEntries(IADsPropertyList propertyList)
		{
			// Names are collected first and reset in a second loop, because resetting entries
			// while walking the list by index would shift the remaining entries and skip some of
			// them.
			List<string> propNames = new List<string>();
			for (int i = 0; i < propertyList.PropertyCount; i++)
			{
				IADsPropertyEntry mod = (IADsPropertyEntry)propertyList.Item(i);
				if (mod.ControlCode == default(ADS_PROPERTY_OPERATION_ENUM))
				{
					propNames.Add(mod.Name);
				}
			}

			foreach (string propName in propNames)
			{
				propertyList.ResetPropertyItem(propName);
			}
		}

		/// <summary>
		/// Picks the label/value separator: Colon in single-line format, a tab otherwise.
		/// </summary>
		private static string GetSpacer(bool isSingleLine)
		{
			return isSingleLine ? Colon : "\t";
		}

		#endregion


		#region PropertiesFormatter

		/// <summary>
		/// Default formatter for one property entry: it adds a single item whose text is "label,
		/// spacer, values" and, when requested, structured data built from the raw values.
		/// Subclasses override BuildItemGroup or CreateItemDataDefault for attributes that need
		/// special rendering, and many fall back to this implementation when the entry's control
		/// code is not update or append.
		/// </summary>
		internal class PropertiesFormatter
		{
			private readonly IADsPropertyEntry propertyEntry;

			public PropertiesFormatter(IADsPropertyEntry propertyEntry)
			{
				this.propertyEntry = propertyEntry;
			}

			protected IADsPropertyEntry PropertyEntry
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return this.propertyEntry; }
			}

			public virtual void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// The label is resolved against the target object's class; GetObjectClass falls
				// back to top when the class cannot be read.
				string displayText = context.DisplayDataHelper.GetPropertyDisplayName(this.PropertyEntry.Name, GetObjectClass(context.TargetObject));
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry, false);
				// Values are rendered through the display helper with the syntax detector for this
				// property, enclosed as property values.
				string propValues = context.DisplayDataHelper.GetDisplayPropertyValues(
					this.PropertyEntry.Name, GetSyntaxDetector(this.PropertyEntry.Name), values, ObjectDisplayNameOptions.EncloseAsPropertyValue);

				// The item text is label, spacer and values, e.g. "Description: Sales" in
				// single-line format; the property name and raw values go along so CreateItem can
				// attach data.
				itemGroup.AddItem(CreateItem(
					string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", displayText, GetSpacer(context.SingleLineFormat), propValues),
					this.PropertyEntry.Name, values, context));
			}

			/// <summary>
			/// Returns the first value converted to T, or defaultValue when the entry has no
			/// values; EnumFormatter passes 0, so an update with no values is shown as the enum's
			/// zero value.
			/// </summary>
			protected T GetPropertyValue<T>(T defaultValue)
			{
				T[] values = AdsPropertyEntry.ExtractRawValues<T>(this.propertyEntry, false);

				return values.Length == 0 ? defaultValue : values[0];
			}


			/// <summary>
			/// A null target yields top, the same fallback used when the class cannot be read.
			/// </summary>
			protected static string GetObjectClass(IAdmTop targetObject)
			{
				if (targetObject == null)
				{
					return "top";
				}


				try
				{
					return targetObject.Class;
				}
				catch (COMException)
				{   //  Some object classes do not implement IADs interface (i.e. RootDSE)
					return "top";
				}
			}


			/// <summary>
			/// Item data is attached only when the context asks for it and values is neither null
			/// nor empty; TenantCompanyInfoFormatter passes null values and so never gets data.
			/// </summary>
			protected OperationItemDto CreateItem(
				string xml, string propertyName, object[] values, BuildDisplayDataContext context)
			{
				OperationItemDto result = new OperationItemDto
				{
					Xml = xml,
				};

				if (context.ItemDataShouldBeAdded && !values.IsNullOrEmpty())
				{
					result.Data = CreateItemDataDefault(propertyName, values, context);
				}

				return result;
			}

			/// <summary>
			/// Virtual so a subclass can report its data under a different property;
			/// CountryFormatter uses this to report c.
			/// </summary>
			protected virtual OperationItemDataDto CreateItemDataDefault(
				string propertyName, object[] values, BuildDisplayDataContext context)
			{
				return new OperationItemDataDto
				{
					Property = propertyName,
					Value = context.DisplayDataHelper.ConvertValuesToDto(
						propertyName, GetSyntaxDetector(propertyName), values)
				};
			}


			/// <summary>
			/// Names the parameter-attribute helper accepts get their own syntax detector; every
			/// other name is resolved through the service directory schema. A new detector is
			/// created on each call.
			/// </summary>
			protected static IPropertySyntaxDetector GetSyntaxDetector(string propertyName)
			{
				if (AdaxesParameterAttributeOptions.IsAdaxesParameter(propertyName))
				{
					return new AdaxesParameterSyntaxDetector();
				}
				else
				{
					return new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);
				}
			}
		}

		/// <summary>
		/// Merges userAccountControl with two companion entries, the cannot-change-password
		/// property and pwdLastSet, into one flag set and hands it to AccountOptionsValueFormatter.
		/// The builder's factory returns no formatter for those companions, so their effect is
		/// shown only through this formatter, which reads them from the shared property list.
		/// </summary>
		private class UserAccountControlFormatter : PropertiesFormatter
		{
			private readonly AdmPropertyList propertyList;

			public UserAccountControlFormatter(IADsPropertyEntry propertyEntry, AdmPropertyList propertyList)
				: base(propertyEntry)
			{
				this.propertyList = propertyList;
			}


			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// Starts with no flags; each source below can only add bits.
				UserAccountControlFlags uacValue = new UserAccountControlFlags(0);

				IADsPropertyEntry pe = this.PropertyEntry;
				// Only an update or append contributes the entry's own value; any other control
				// code contributes nothing here, and a value that is not an int is ignored.
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
					|| pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					if (AdsPropertyEntry.TryExtractValue<int>(pe, out int val))
					{
						ADS_USER_FLAG_ENUM flagVal = (ADS_USER_FLAG_ENUM)val;
						uacValue = uacValue.Or(flagVal);
					}
				}


				AdmPropertyList pl = this.propertyList;
				// A true cannot-change-password value adds the cannot-change flag; false or an
				// unreadable value adds nothing.
				if (pl.ContainsEntry(DirectoryAttributes.PropertyCanNotChangePassword)
					&& AdsPropertyEntry.TryExtractValue<bool>((IADsPropertyEntry)pl.GetEntryWithoutCloning(DirectoryAttributes.PropertyCanNotChangePassword), out bool canNotChangePwd))
				{
					if (canNotChangePwd)
						uacValue = uacValue.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
				}

				if (pl.ContainsEntry(DirectoryAttributes.PwdLastSet)
					&& AdsPropertyEntry.TryExtractValue<IADsLargeInteger>((IADsPropertyEntry)pl.GetEntryWithoutCloning(DirectoryAttributes.PwdLastSet), out IADsLargeInteger passwordReset))
				{
					// A pwdLastSet of 0 adds the must-change-password-at-logon flag. A value of -1
					// sets the nullable to false and any other value leaves it null; both add
					// nothing.
					long liVal = AdsLargeInteger.ToInt64(passwordReset);

					bool? mustChangePassword = null;
					if (liVal == 0)
					{
						mustChangePassword = true;
					}
					else if (liVal == -1)
					{
						mustChangePassword = false;
					}


					if (mustChangePassword.HasValue && mustChangePassword.Value)
					{
						uacValue = uacValue.Or(ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON);
					}
				}

				// With no flags collected there is nothing to show. Example: an update of
				// userAccountControl to 0 with no companion entries returns without adding items.
				if (uacValue.Flags == 0)
					return;

				// Bits in the skip mask are cleared from the flags passed as uacFlags: the
				// normal-account bit always, and for computers also the workstation-trust-account
				// and password-not-required bits. Example: a computer with
				// workstation-trust-account, password-not-required and account-disabled keeps only
				// account-disabled in uacFlags, while uacValue still holds all three.
				ADS_USER_FLAG_ENUM skipMask = ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;
				if (StringComparer.OrdinalIgnoreCase.Equals(
						context.TargetObjectType,
						ObjectClassNames.Computer))
				{
					// Computer accounts: add workstation trust account and password not required flags into skip list
					skipMask |= ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT |
								ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
				}

				// uacValue keeps every collected bit; uacFlags is the same value with the skip
				// mask cleared, and both are passed to CreateItems below.
				UserAccountControlFlags uacFlags = new UserAccountControlFlags(
					(ADS_USER_FLAG_ENUM)(uacValue.Flags & ~(int)skipMask));

				// In multi-line format, for users and inetOrgPersons, four options are added to
				// uacFlags (three for the AzureAD directory type, which omits
				// cannot-change-password) whether or not they are set in uacValue. Example: an
				// on-premises user created with only account-disabled gets uacValue holding that
				// flag and uacFlags holding four. Since a zero uacValue returned earlier, these
				// additions never appear on their own.
				if (!context.SingleLineFormat)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, ObjectClassNames.User)
						|| StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, ObjectClassNames.InetOrgPerson))
					{
						if (context.TargetObject.DirectoryType == DirectoryType.AzureAD)
						{
							uacFlags = uacFlags.Or(
									ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON
									| ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD
									| ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
						}
						else
						{
							uacFlags = uacFlags.Or(
									ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON
									| ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD
									| ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE
									| ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE
						);
						}
					}
				}

				// Items come from the account-options formatter in create mode with lower-case
				// capitalization; each is added to the group unchanged.
				foreach (OperationItemDto item in AccountOptionsValueFormatter.Create(AccountOptionsValueFormatMode.CreateObject, context).CreateItems(uacValue, uacFlags, CapitalizeMode.LowerCase))
				{
					itemGroup.AddItem(item);
				}




			}
		}

		/// <summary>
		/// Image attributes are not rendered as data: the item text only states how many images are
		/// set.
		/// </summary>
		private class PhotoFormatter : PropertiesFormatter
		{
			public PhotoFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry) { }

			///<inheritdoc />
			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string displayText = context.DisplayDataHelper.GetPropertyDisplayName(this.PropertyEntry.Name, GetObjectClass(context.TargetObject));
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry, false);

				string propValues;
				int imagesCount = values.Length;
				// One value shows the image text in angle brackets; any other count shows the
				// number, the spacer and the plural text. Example: three photos in single-line
				// format give "3: " followed by the plural images text.
				if (imagesCount == 1)
				{
					propValues = @"<" + ActionNameTemplates.ImageString + @">";
				}
				else
				{
					propValues = string.Format(
						CultureInfo.CurrentCulture, @"{0}{1}{2}", imagesCount, GetSpacer(context.SingleLineFormat), ActionNameTemplates.ImagesString);
				}

				// The chosen text is enclosed once as a property value, then joined to the label
				// with the same spacer used elsewhere.
				propValues = context.Formatter.EnclosePropertyValue(propValues);
				var item = new OperationItemDto
				{
					Xml = string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", displayText, GetSpacer(context.SingleLineFormat), propValues),
				};

				// Structured data still carries the full values, converted by the default data
				// builder, when the context asks for it.
				if (context.ItemDataShouldBeAdded && values.Length != 0)
				{
					item.Data = CreateItemDataDefault(this.PropertyEntry.Name, values, context);
				}

				itemGroup.AddItem(item);
			}
		}

		/// <summary>
		/// Handles the three country attributes c, co and countryCode, which describe one country.
		/// When all three are present only co is shown, and its data may be reported under c using
		/// values from CountryModificationsHelper.
		/// </summary>
		private class CountryFormatter : PropertiesFormatter
		{
			private readonly IAdmPropertyList propertyList;

			public CountryFormatter(IADsPropertyEntry propertyEntry, IAdmPropertyList propertyList)
				: base(propertyEntry)
			{
				this.propertyList = propertyList;
			}

			///<inheritdoc />
			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				if (!this.NeedSkip()) // Show only 'co' if 'c', 'co' and 'countryCode' are all specified
					base.BuildItemGroup(context, itemGroup);
			}

			private bool NeedSkip()
			{
				// co is never skipped, so at least one country item survives.
				if (StringComparer.OrdinalIgnoreCase.Equals(this.PropertyEntry.Name, "co"))
				{
					return false;
				}

				// c and countryCode are skipped only when all three attributes are in the cache;
				// with just c and countryCode present, both are shown.
				if (AdmPropertyList.IsEntryInCache(this.propertyList, "c") &&
					AdmPropertyList.IsEntryInCache(this.propertyList, "co") &&
					AdmPropertyList.IsEntryInCache(this.propertyList, "countryCode"))
				{
					return true;
				}

				return false;
			}

			protected override OperationItemDataDto CreateItemDataDefault(string propertyName, object[] values, BuildDisplayDataContext context)
			{
				// When the helper returns an object, the data is reported under c regardless of
				// which of the three entries is being formatted. Example: formatting co while c is
				// specified yields data with Property c and c's value.
				CountryModificationsHelper cmh = CountryModificationsHelper.LoadIfAllSimilar(this.propertyList);
				if (cmh != null)
				{
					if (cmh.CSpecified)
					{
						return new OperationItemDataDto
						{
							Property = "c",
							Value = context.DisplayDataHelper.ConvertValuesToDto(
										"c", GetSyntaxDetector("c"), new object[] { cmh.CValue }
							)
						};
					}

					// For the AzureAD directory type, with only co usable, the country name is
					// resolved to a c value; an unresolved name falls through to the default data.
					if (cmh.CoSpecified && context.TargetObject.DirectoryType == DirectoryType.AzureAD
						&& !String.IsNullOrEmpty(cmh.CoValue))
					{
						if (CountryNameResolver.Instance.TryResolve(cmh.CoValue, out string resolvedCountryValue))
						{
							return new OperationItemDataDto
							{
								Property = "c",
								Value = context.DisplayDataHelper.ConvertValuesToDto(
											"c", GetSyntaxDetector("c"), new object[] { resolvedCountryValue }
								)
							};
						}
					}
				}

				// Without helper data, or when neither branch above applies, the data describes
				// this entry as it is.
				return new OperationItemDataDto
				{
					Property = propertyName,
					Value = context.DisplayDataHelper.ConvertValuesToDto(propertyName, GetSyntaxDetector(propertyName), values)
				};
			}
		}

		/// <summary>
		/// Handles cn and name, which hold the same naming value; when both are present only cn is
		/// shown.
		/// </summary>
		private class NameFormatter : PropertiesFormatter
		{
			private readonly IAdmPropertyList propertyList;

			public NameFormatter(IADsPropertyEntry propertyEntry, IAdmPropertyList propertyList)
				: base(propertyEntry)
			{
				this.propertyList = propertyList;
			}

			///<inheritdoc />
			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				if (!this.NeedSkip()) // To do not add duplicating 'Name' property if RDN = cn
					base.BuildItemGroup(context, itemGroup);
			}

			private bool NeedSkip()
			{
				// cn is never skipped; name is skipped only when cn and name are both in the
				// cache, so name alone is still shown.
				if (StringComparer.OrdinalIgnoreCase.Equals(this.PropertyEntry.Name, DirectoryAttributes.CN))
				{
					return false;
				}

				if (AdmPropertyList.IsEntryInCache(this.propertyList, DirectoryAttributes.CN) && AdmPropertyList.IsEntryInCache(this.propertyList, DirectoryAttributes.Name))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Renders the entry that holds the user or group allowed to join the computer to a domain.
		/// Its value is a SID in bytes, converted to a DN and shown through the display helper
		/// instead of as raw bytes.
		/// </summary>
		private class JoinCompToDomainFormatter : PropertiesFormatter
		{
			public JoinCompToDomainFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry) { }

			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				IADsPropertyEntry pe = this.PropertyEntry;
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
					pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					if (AdsPropertyEntry.TryExtractValue<byte[]>(pe, out byte[] sidValue))
					{
						// The SID is converted to a DN so the display helper can render an object
						// name; that DN is the only value rendered.
						string userDN = AdsiHelper.ConvertSidToDN(sidValue);
						string displayValue = context.DisplayDataHelper.GetDisplayPropertyValues(
							pe.Name, PropertiesFormatter.GetSyntaxDetector(pe.Name),
							new string[] { userDN }, ObjectDisplayNameOptions.EncloseAsPropertyValue);

						BuildItemGroup(displayValue, context, itemGroup);
						return;
					}
				}

				// If values are not updated or appended, or the value is not a byte[],
				// just use default formatter.
				base.BuildItemGroup(context, itemGroup);
			}

			/// <summary>
			/// The label comes from the display name of the join-computer attribute for the
			/// target's class, enclosed as a property name; the raw values go along so item data
			/// can be attached.
			/// </summary>
			private void BuildItemGroup(string displayValue, BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string displayText = PropertyNameHelper.GetDisplayName(
					DirectoryAttributes.UserOrGroupThatCanJoinComputerToDomain, GetObjectClass(context.TargetObject),
					ServiceContext.Instance, null);
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry);

				itemGroup.AddItem(CreateItem(
					string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), displayValue),
					this.PropertyEntry.Name, values, context));
			}
		}

		/// <summary>
		/// Shows the group membership type as assigned or rule-based text; no item data is attached
		/// in that path.
		/// </summary>
		private class GroupMembershipTypeFormatter : PropertiesFormatter
		{
			public GroupMembershipTypeFormatter(IADsPropertyEntry propertyEntry) : base(propertyEntry) { }


			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				int[] values = AdsPropertyEntry.ExtractRawValues<int>(this.PropertyEntry);
				// An entry with no values adds nothing.
				if (values.IsNullOrEmpty())
					return;

				IADsPropertyEntry pe = this.PropertyEntry;
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
					pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					// Only the first value is used as the membership type.
					BuildItemGroup((ADM_GROUPMEMBERSHIPTYPE_ENUM)values[0], context, itemGroup);
				}
				else
				{
					// If values are not updated or appended,
					// just use default formatter.
					base.BuildItemGroup(context, itemGroup);
				}
			}

			private static void BuildItemGroup(ADM_GROUPMEMBERSHIPTYPE_ENUM membershipType, BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string displayText = PropertyNameHelper.GetDisplayName(
					DirectoryAttributes.PropertyGroupMembershipType, GetObjectClass(context.TargetObject),
					ServiceContext.Instance);

				// Every value other than the assigned type is shown as rule-based.
				string displayValue = membershipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED ?
					AdsiStrings.Assigned : AdsiStrings.RuleBased;


				var item = new OperationItemDto
				{
					Xml = string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), context.Formatter.EnclosePropertyValue(displayValue))
				};

				itemGroup.AddItem(item);
			}
		}

		/// <summary>
		/// Shows a group's membership update schedule: the first string value is XML for a
		/// recurrence pattern, rendered as a schedule description.
		/// </summary>
		private class GroupMembershipUpdateScheduleFormatter : PropertiesFormatter
		{
			public GroupMembershipUpdateScheduleFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry) { }


			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string[] values = AdsPropertyEntry.ExtractRawValues<string>(this.PropertyEntry);
				// An entry with no values adds nothing.
				if (values.IsNullOrEmpty())
					return;

				IADsPropertyEntry pe = this.PropertyEntry;
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
					pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					// Only the first value is used as the schedule XML.
					BuildItemGroup(values.First(), context, itemGroup);
				}
				else
				{
					// If values are not updated or appended,
					// just use default formatter.
					base.BuildItemGroup(context, itemGroup);
				}
			}

			private static void BuildItemGroup(string updateScheduleXml, BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string displayText = PropertyNameHelper.GetDisplayName(
					DirectoryAttributes.PropertyGroupMembershipUpdateScheduleXml, GetObjectClass(context.TargetObject),
					ServiceContext.Instance);

				string displayValue;

				// The XML is encoded as UTF-8, deserialized into a recurrence pattern and
				// described; any failure, whether bad XML or a different object type, shows the
				// raw XML instead.
				try
				{
					displayValue = UpdateScheduleDescriptionBuilder.BuildScheduleDescription(
						(IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(System.Text.Encoding.UTF8.GetBytes(updateScheduleXml)));
				}
				catch
				{
					displayValue = updateScheduleXml;
				}


				var item = new OperationItemDto
				{
					Xml = string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), context.Formatter.EnclosePropertyValue(displayValue))
				};

				itemGroup.AddItem(item);
			}
		}

		/// <summary>
		/// Shared rendering for membership rules: subclasses decode the rules from the entry, and
		/// this class turns them into descriptions. A null from GetMembershipRules sends the entry
		/// to the default formatter.
		/// </summary>
		private abstract class MembershipRulesFormatterBase : PropertiesFormatter
		{
			protected MembershipRulesFormatterBase(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }


			/// <summary>
			/// Returns the membership rules to base item group on or <c>null</c> for falling back to default functionality.
			/// The returned member rules MUST be sorted.
			/// </summary>
			protected abstract IAdmBusinessUnitMembershipRules GetMembershipRules(BuildDisplayDataContext context);


			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				IAdmBusinessUnitMembershipRules rules = GetMembershipRules(context);
				if (rules != null)
				{
					BuildItemGroup(rules, context, itemGroup);
				}
				else
				{
					base.BuildItemGroup(context, itemGroup);
				}
			}

			private static void BuildItemGroup(IAdmBusinessUnitMembershipRules rules, BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// Descriptions are built from the sorted rules; an empty or null list adds
				// nothing.
				List<string> ruleDescriptions = MembershipRulesDescriptionBuilder.BuildMembershipRuleDescriptions(rules, context);

				if (ruleDescriptions.IsNullOrEmpty())
					return;


				// For XML output in multi-line format, each rule becomes its own item with no
				// property label.
				if (!context.SingleLineFormat && context.IsXmlFormat)
				{
					// intermediate results:
					//   Add items separately.
					for (int i = 0; i < ruleDescriptions.Count; i++)
					{
						itemGroup.AddItem(new OperationItemDto { Xml = ruleDescriptions[i] });
					}

					return;
				}

				StringBuilder membershipRules = new StringBuilder();

				// Otherwise the rules are joined with " | " under one label. Example: descriptions
				// A, B and C become "A | B | C".
				for (int i = 0; i < ruleDescriptions.Count; i++)
				{
					string rule = ruleDescriptions[i];

					if (i == 0)
					{
						membershipRules.Append(rule);
					}
					else
					{
						membershipRules.Append(string.Format(CultureInfo.CurrentCulture, " | {0}", rule));
					}
				}


				// The label is the display name of the group membership rules attribute for the
				// target's class, even when the business-unit subclass produced the rules.
				string displayText = PropertyNameHelper.GetDisplayName(
					DirectoryAttributes.PropertyGroupMembershipRulesXml, GetObjectClass(context.TargetObject),
					ServiceContext.Instance);


				var item = new OperationItemDto
				{
					Xml = string.Format(
						CultureInfo.CurrentCulture, @"{0}{1}{2}",
						context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), membershipRules.ToString()),
				};

				itemGroup.AddItem(item);
			}
		}

		/// <summary>
		/// Decodes group membership rules from the entry's first string value for update or append;
		/// empty values, other control codes and decoding failures return null, so the entry falls
		/// back to default rendering.
		/// </summary>
		private class GroupMembershipRulesFormatter : MembershipRulesFormatterBase
		{
			public GroupMembershipRulesFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }


			protected override IAdmBusinessUnitMembershipRules GetMembershipRules(BuildDisplayDataContext context)
			{
				string[] values = AdsPropertyEntry.ExtractRawValues<string>(this.PropertyEntry);
				if (values.IsNullOrEmpty())
					return null;

				IADsPropertyEntry pe = this.PropertyEntry;
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
					pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					IAdmBusinessUnitMembershipRules rules;
					try
					{
						// The string is encoded as UTF-8 and deserialized with no container, since
						// the object does not exist yet.
						byte[] rulesXml = System.Text.Encoding.UTF8.GetBytes(values[0]);

						// No container is available for "targetObject" object.
						rules = AdmBusinessUnitHelper.DeserializeMembershipRules(context.TargetObject, null, rulesXml);
					}
					catch
					{
						return null;
					}


					// Rules are sorted in place when needed, meeting the base class requirement
					// that returned rules are sorted.
					if (!rules.Sorted)
						rules.Sort();

					return rules;
				}
				else
				{
					// If values are not updated or appended,
					// just use default formatter.
					return null;
				}
			}
		}

		private class BusinessUnitMembershipRulesFormatter : MembershipRulesFormatterBase
		{
			public BusinessUnitMembershipRulesFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }


			protected override IAdmBusinessUnitMembershipRules GetMembershipRules(BuildDisplayDataContext context)
			{
				byte[][] values = AdsPropertyEntry.ExtractRawValues<byte[]>(this.PropertyEntry);
				if (values.IsNullOrEmpty())
					return null;

				IADsPropertyEntry pe = this.PropertyEntry;
				if (pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
					pe.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					IAdmBusinessUnitMembershipRules rules;
					try
					{
						byte[] rulesXml = values[0];
						// No container is available for "targetObject" object.
						rules = AdmBusinessUnitHelper.DeserializeMembershipRules(context.TargetObject, null, rulesXml);
					}
					catch
					{
						return null;
					}


					// Same in-place sort as the group formatter, meeting the sorted-rules
					// requirement.
					if (!rules.Sorted)
						rules.Sort();

					return rules;
				}
				else
				{
					// If values are not updated or appended,
					// just use default formatter.
					return null;
				}
			}
		}

		/// <summary>
		/// Base for attributes stored as integers with named meanings: subclasses map the integer
		/// to display text.
		/// </summary>
		private abstract class EnumFormatter : PropertiesFormatter
		{
			protected abstract string GetStringRepresentation(int value);

			protected EnumFormatter(IADsPropertyEntry propertyEntry) : base(propertyEntry)
			{ }


			///<inheritdoc />
			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// Only an update is mapped to text, unlike the other formatters, which also accept
				// append; any other control code falls back to default rendering. The first value
				// is read with a default of 0.
				if (this.PropertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				{
					int val = this.GetPropertyValue(0);
					BuildItemGroup(val, context, itemGroup);
				}
				else
				{
					base.BuildItemGroup(context, itemGroup);
				}
			}

			private void BuildItemGroup(int value, BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string displayText = context.DisplayDataHelper.GetPropertyDisplayName(this.PropertyEntry.Name, GetObjectClass(context.TargetObject));
				string displayValue = GetStringRepresentation(value);
				displayValue = context.Formatter.EnclosePropertyValue(displayValue);


				var item = new OperationItemDto
				{
					Xml = string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", displayText, GetSpacer(context.SingleLineFormat), displayValue),
				};

				// Item data is built from the raw values, so the data keeps the integer while the
				// text shows its name.
				object[] values = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry);
				if (context.ItemDataShouldBeAdded && values.Length != 0)
				{
					item.Data = CreateItemDataDefault(this.PropertyEntry.Name, values, context);
				}

				itemGroup.AddItem(item);
			}
		}

		private class SslUsageFormatter : EnumFormatter
		{
			public SslUsageFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }

			/// <summary>
			/// Two named SSL usage values have text; any other value, including 0, shows the
			/// not-available text.
			/// </summary>
			protected override string GetStringRepresentation(int value)
			{
				ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM sslUsage = (ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM)value;
				switch (sslUsage)
				{
					case ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM.ADM_MANAGEDDOMAIN_SSLUSAGE_SENSITIVEOPS:
						return Strings.SslUsagesSecurityOnly;
					case ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM.ADM_MANAGEDDOMAIN_SSLUSAGE_ALWAYS:
						return Strings.SslUsagesAlways;
					default:
						return Strings.NotAvailable;
				}
			}
		}

		private class DomainTypeFormatter : EnumFormatter
		{
			public DomainTypeFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }

			/// <summary>
			/// On-premises and AzureAD directory types have text; any other value shows the
			/// not-available text.
			/// </summary>
			protected override string GetStringRepresentation(int value)
			{
				DirectoryType domainType = (DirectoryType)value;
				switch (domainType)
				{
					case DirectoryType.OnPremise:
						return Strings.DomainTypeOnPremises;
					case DirectoryType.AzureAD:
						return Strings.DomainTypeAzureAd;
					default:
						return Strings.NotAvailable;
				}
			}
		}


		private class DomainNationalCloudFormatter : EnumFormatter
		{
			public DomainNationalCloudFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry) { }

			/// <summary>
			/// The name comes from Enum.ToString, so a value with no matching member is shown as
			/// its number in decimal.
			/// </summary>
			protected override string GetStringRepresentation(int value)
			{
				return ((AzureNationalCloud)value).ToString();
			}
		}


		/// <summary>
		/// Shows the synced-object management options as a description built from all string
		/// values.
		/// </summary>
		private class SyncedObjectManagementFormatter : PropertiesFormatter
		{
			public SyncedObjectManagementFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }

			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				string[] values = AdsPropertyEntry.ExtractRawValues<string>(this.PropertyEntry);

				string displayText = PropertyNameHelper.GetDisplayName(
					DirectoryAttributes.PropertyDomainSyncedObjectManagement, GetObjectClass(context.TargetObject),
					ServiceContext.Instance);

				string displayValue;
				// An empty description or any failure while building it shows the not-available
				// text, so the item is always added.
				try
				{
					displayValue = DomainSyncedObjectsOptionsBuilder.BuildOptionsDescription(
						new AdmDomainSyncedObjectManagementOptions(values), context);

					if (displayValue.IsNullOrEmpty())
					{
						displayValue = Strings.NotAvailable;
					}
				}
				catch
				{
					displayValue = Strings.NotAvailable;
				}

				object[] refValues = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry);

				itemGroup.AddItem(CreateItem(
					string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), context.Formatter.EnclosePropertyValue(displayValue)),
					this.PropertyEntry.Name, refValues, context));
			}
		}

		/// <summary>
		/// For managed-domain targets an empty user principal name is shown as the service-account
		/// text; in every other case the default rendering is used.
		/// </summary>
		private class UserPrincipalNameFormatter : PropertiesFormatter
		{
			public UserPrincipalNameFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }

			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				if (IsTargetObjectManagedDomain(context))
				{
					BuildItemGroupForManagedDomain(context, itemGroup);
				}
				else
				{
					base.BuildItemGroup(context, itemGroup);
				}
			}

			private void BuildItemGroupForManagedDomain(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				var values = AdsPropertyEntry.ExtractRawValues<string>(this.PropertyEntry);

				// Only the first value is checked; when it is empty the label is the UPN display
				// name and the value is replaced by the service-account text, while the raw values
				// still go into item data.
				if (values[0].IsEmpty())
				{
					string displayText = PropertyNameHelper.GetDisplayName(
						DirectoryAttributes.UserPrincipalName, GetObjectClass(context.TargetObject),
						ServiceContext.Instance);

					string hiddenValue = Strings.AdaxesServiceAccount;

					object[] refValues = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry);

					itemGroup.AddItem(CreateItem(
						string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(displayText), GetSpacer(context.SingleLineFormat), context.Formatter.EnclosePropertyValue(hiddenValue)),
						this.PropertyEntry.Name, refValues, context));
				}
				else
				{
					base.BuildItemGroup(context, itemGroup);
				}
			}

			/// <summary>
			/// A null target or any class other than the managed-domain class returns false; the
			/// top fallback from GetObjectClass also returns false.
			/// </summary>
			private static bool IsTargetObjectManagedDomain(BuildDisplayDataContext context)
			{
				if (context.TargetObject == null || !StringComparer.OrdinalIgnoreCase.Equals(GetObjectClass(context.TargetObject), ObjectClassNames.AdmManagedDomain))
				{
					return false;
				}

				return true;
			}

		}

		private class TenantCompanyInfoFormatter : PropertiesFormatter
		{
			public TenantCompanyInfoFormatter(IADsPropertyEntry propertyEntry)
				: base(propertyEntry)
			{ }

			public override void BuildItemGroup(BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// Any exception while reading or deserializing the company info is swallowed,
				// leaving the group without an item.
				try
				{
					this.BuildItemGroupTenantCompanyInfo(context, itemGroup);
				}
				catch (Exception)
				{ }
			}


			private void BuildItemGroupTenantCompanyInfo(
				BuildDisplayDataContext context, OperationItemGroupBuilder itemGroup)
			{
				// An entry whose value cannot be read as a single string adds nothing.
				if (AdsPropertyEntry.TryExtractValue<string>(this.PropertyEntry, out string tenantCompanyInfoData) == false)
					return;

				// The XML is deserialized into company info and only its organization name is
				// shown, under the organization-name label. Null property name and values are
				// passed, so the item never gets data.
				AdmM365TenantCompanyInfo tenantCompanyInfo =
					XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmM365TenantCompanyInfo>(tenantCompanyInfoData);

				string propValue = context.DisplayDataHelper.GetDisplayPropertyValues(
					this.PropertyEntry.Name, GetSyntaxDetector(this.PropertyEntry.Name),
					new string[] { tenantCompanyInfo.OrganizationName }, ObjectDisplayNameOptions.EncloseAsPropertyValue);

				itemGroup.AddItem(CreateItem(
					string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}", context.Formatter.EnclosePropertyName(ActionNameTemplates.OrganizationName), GetSpacer(context.SingleLineFormat), propValue), null, null, context));
			}

		}

		#endregion


		#region DisplayDataBuilder

		/// <summary>
		/// Builds display data for one created object. Each builder fills a list of its own with
		/// the action's entries at construction, and works from it. Subclasses call
		/// BuildPropertiesGroup for titled groups in a fixed order, then usually BuildOtherGroup
		/// for whatever remains, and finally set the primary item. ProcessedAttributes is shared
		/// across these calls, so the first group that lists an attribute claims it.
		/// </summary>
		private abstract class DisplayDataBuilder
		{
			/// <summary>
			/// Seeded with objectClass, so the class value is never shown in any group.
			/// </summary>
			private readonly HashSet<string> processedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { DirectoryAttributes.ObjectClass };
			private readonly CreateObjectAction action;
			private readonly AdmPropertyList propertyList;

			protected DisplayDataBuilder(CreateObjectAction action)
			{
				this.action = action;
				// The list is created by the action and filled from the action's property list;
				// the groups and formatters below read this list.
				this.propertyList = this.action.CreatePropertyList();
				action.PropertyList.CopyTo(this.propertyList);
			}

			protected HashSet<string> ProcessedAttributes
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return this.processedAttributes; }
			}

			protected AdmPropertyList PropertyList
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return this.propertyList; }
			}

			/// <summary>
			/// The builder is chosen by object type, compared ignoring case. Users, inetOrgPersons
			/// and contacts share one builder, two mailbox class names share another, and any
			/// unmatched type gets the general builder.
			/// </summary>
			public static DisplayDataBuilder Create(string objectType, CreateObjectAction action)
			{
				StringComparer cmp = StringComparer.OrdinalIgnoreCase;

				// Users, inetOrgPersons and contacts are formatted in the same manner.
				if (cmp.Equals(ObjectClassNames.User, objectType) ||
					cmp.Equals(ObjectClassNames.InetOrgPerson, objectType) ||
					cmp.Equals(ObjectClassNames.Contact, objectType))
					return new UserDisplayDataBuilder(action);

				if (cmp.Equals(ObjectClassNames.Group, objectType))
					return new GroupDisplayDataBuilder(action);

				if (cmp.Equals(ObjectClassNames.AdmManagedDomain, objectType))
					return new ManagedDomainDisplayDataBuilder(action);

				if (cmp.Equals("adm-O365Tenant", objectType))
					return new M365TenantDisplayDataBuilder(action);

				if (cmp.Equals(ObjectClassNames.Computer, objectType))
					return new ComputerDisplayDataBuilder(action);

				if (cmp.Equals(ObjectClassNames.OrganizationalUnit, objectType))
					return new OrganizationalUnitDisplayDataBuilder(action);

				if (cmp.Equals("adm-RoomMailbox", objectType) ||
					cmp.Equals("adm-EquipmentMailbox", objectType))
					return new ResourceMailboxDisplayDataBuilder(action);


				return new GeneralDisplayDataBuilder(action);
			}

			public abstract void BuildDisplayData(BuildDisplayDataContext context);

			/// <summary>
			/// For each listed name not yet processed, the name is marked processed even if it is
			/// absent or filtered out, so later groups and the Other group skip it. Only entries
			/// with a pending operation other than clear or delete are formatted; a null formatter
			/// adds nothing; the group is attached to its parent only when it holds items.
			/// </summary>
			protected void BuildPropertiesGroup(string title, string[] propertyNames, BuildDisplayDataContext context)
			{
				OperationItemGroupBuilder itemGroup = context.ResultBuilder.CreateItemGroup(title);

				foreach (string propName in propertyNames)
				{
					if (!ProcessedAttributes.Contains(propName))
					{
						// Marking happens before the presence check. Example: pwdLastSet in the
						// Account group is claimed here, gets no formatter, and never reaches
						// Other, while the userAccountControl formatter still reads it.
						ProcessedAttributes.Add(propName);

						IAdmPropertyList properties = this.PropertyList;
						if (AdmPropertyList.IsEntryInCache(properties, propName))
						{
							IADsPropertyEntry pe = (IADsPropertyEntry)properties.Item(propName);
							// Entries with no operation, or being cleared or deleted, are not
							// shown for a creation.
							if (pe.ControlCode != default(ADS_PROPERTY_OPERATION_ENUM) &&
								pe.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR &&
								pe.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
							{
								PropertiesFormatter formatter = this.CreatePropertyEntryFormatter(pe, context);
								formatter?.BuildItemGroup(context, itemGroup);
							}
						}
					}
				}

				// An empty group, for example when every listed attribute was absent or filtered,
				// is not added.
				if (!itemGroup.IsEmpty())
				{
					itemGroup.AddToParent();
				}
			}

			/// <summary>
			/// Collects every unprocessed entry into the Other group. When propsMap has an entry's
			/// name as a key, all names of that group present in the action's list are pulled in
			/// together, keeping related attributes next to each other. Example with group
			/// {ManagedBy, PropertyManagedByList} and entries ordered PropertyManagedByList, X,
			/// ManagedBy: the result is ManagedBy, PropertyManagedByList, X.
			/// </summary>
			protected void BuildOtherGroup(BuildDisplayDataContext context,
				Dictionary<string/*modification property name*/, string[]/*property names to merge and put into the group*/> propsMap = null)
			{
				IAdmPropertyList properties = this.PropertyList;
				HashSet<string> groupedProperties = new HashSet<string>(properties.PropertyCount, StringComparer.OrdinalIgnoreCase);
				List<string> otherProperties = new List<string>(properties.PropertyCount);

				for (int i = 0; i < properties.PropertyCount; i++)
				{
					IADsPropertyEntry pe = (IADsPropertyEntry)properties.Item(i);

					if (!this.ProcessedAttributes.Contains(pe.Name) && !groupedProperties.Contains(pe.Name))
					{
						// groupedProperties stops a name already pulled in by its group from being
						// added a second time when its own entry is reached.
						if (propsMap != null && propsMap.TryGetValue(pe.Name, out string[] groupedNames))
						{
							foreach (string name in groupedNames)
							{
								// Presence of grouped names is checked against the action's
								// AdmPropertyList; names already processed are still skipped later
								// by BuildPropertiesGroup.
								if (this.action.AdmPropertyList.ContainsEntry(name))
								{
									otherProperties.Add(name);
									groupedProperties.Add(name);
								}
							}
						}
						else
						{
							otherProperties.Add(pe.Name);
							groupedProperties.Add(pe.Name);
						}
					}
				}


				// The Other group goes through BuildPropertiesGroup, so the same processed-set
				// marking and control-code filters apply.
				if (otherProperties.Count > 0)
				{
					BuildPropertiesGroup(ActionNameTemplates.Other, otherProperties.ToArray(), context);
				}
			}

			/// <summary>
			/// The primary item names the new object and, in short format when the target has a
			/// parent, also names the container. The container is also added as the NewLocation
			/// related object when requested. With detail items in single-line format a period and
			/// space are appended, so the details read as a following sentence.
			/// </summary>
			protected void SetPrimaryItem(BuildDisplayDataContext context)
			{
				string newObjectDisplayName = this.GetNewObjectDisplayName(context);

				string resultDisplayName;
				AdsPath targetContainer = null;
				// The container is known only when the target has a parent; without one the
				// general template is used and no related object is added.
				if (context.TargetObject?.Parent != null)
				{
					targetContainer = new AdsPath(context.TargetObject.Parent);
				}

				if (context.ObjectNamesInShortFormat && targetContainer != null)
				{
					resultDisplayName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CreateObjectShortFormatCapitalized,
						newObjectDisplayName, context.DisplayDataHelper.GetObjectDisplayName(targetContainer, ObjectDisplayNameOptions.EncloseAsPropertyValue));
				}
				else
				{
					resultDisplayName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CreateObjectPresentGeneralCapitalized, newObjectDisplayName);
				}

				if (context.RelatedObjectShouldBeAdded && targetContainer != null)
				{
					context.ResultBuilder.AddRelatedObject(targetContainer, RelatedObjectType.NewLocation);
				}

				// IsDetailItemsSpecified reflects the groups built before this call, which is why
				// builders set the primary item last.
				if (context.ResultBuilder.IsDetailItemsSpecified && context.SingleLineFormat)
				{
					context.ResultBuilder.SetPrimaryItem(string.Format(CultureInfo.CurrentCulture, @"{0}. ", resultDisplayName));
				}
				else
				{
					context.ResultBuilder.SetPrimaryItem(resultDisplayName);
				}
			}

			/// <summary>
			/// Register wording is used for managed domains and tenants; unlike SetPrimaryItem, it
			/// names no container and adds no related object.
			/// </summary>
			protected void SetPrimaryItemRegisterTemplate(BuildDisplayDataContext context)
			{
				string newObjectDisplayName = this.GetNewObjectDisplayName(context);

				string resultDisplayName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.RegisterTemplate, newObjectDisplayName);

				if (context.ResultBuilder.IsDetailItemsSpecified && context.SingleLineFormat)
				{
					context.ResultBuilder.SetPrimaryItem(string.Format(CultureInfo.CurrentCulture, @"{0}. ", resultDisplayName));
				}
				else
				{
					context.ResultBuilder.SetPrimaryItem(resultDisplayName);
				}
			}

			/// <summary>
			/// Maps each property name to its whole group; when a name appears in two groups the
			/// first one wins. Example: [[a, b], [b, c]] maps a and b to [a, b] and c to [b, c].
			/// </summary>
			protected static Dictionary<string, string[]> BuildPropertiesMap(string[][] groups)
			{
				Dictionary<string, string[]> map = new Dictionary<string, string[]>(groups.Length, StringComparer.OrdinalIgnoreCase);

				foreach (string[] group in groups)
				{
					foreach (string propName in group)
					{
						if (!map.ContainsKey(propName))
						{
							map.Add(propName, group);
						}
					}
				}

				return map;
			}

			/// <summary>
			/// Chooses a formatter by attribute name, ignoring case; the first matching branch
			/// wins, and a null return means the entry is not shown.
			/// </summary>
			private PropertiesFormatter CreatePropertyEntryFormatter(IADsPropertyEntry propertyEntry, BuildDisplayDataContext context)
			{
				StringComparer cmp = StringComparer.OrdinalIgnoreCase;

				if (cmp.Equals(DirectoryAttributes.UserAccountControl, propertyEntry.Name))
				{
					return new UserAccountControlFormatter(propertyEntry, this.PropertyList);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.ThumbnailPhoto)
					|| cmp.Equals(propertyEntry.Name, DirectoryAttributes.Photo)
					|| cmp.Equals(propertyEntry.Name, DirectoryAttributes.JpegPhoto))
				{
					return new PhotoFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyCanNotChangePassword) ||
				         cmp.Equals(propertyEntry.Name, DirectoryAttributes.PwdLastSet) ||
				         cmp.Equals(propertyEntry.Name, DirectoryAttributes.UnicodePwd))
				{
					// Avoid displaying useless modification which can only occur along with userAccountControl modification.
					return null;
				}
				else if (cmp.Equals(propertyEntry.Name, "c") ||
						 cmp.Equals(propertyEntry.Name, "co") ||
						 cmp.Equals(propertyEntry.Name, "countryCode"))
				{
					return new CountryFormatter(propertyEntry, this.PropertyList);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.CN) ||
						 cmp.Equals(propertyEntry.Name, DirectoryAttributes.Name))
				{
					return new NameFormatter(propertyEntry, this.PropertyList);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyGroupMembershipType))
				{
					// The three group-membership attributes are shown only when the action's
					// IsTargetObjectRuleBasedGroup check passes for this context.
					if (!this.action.IsTargetObjectRuleBasedGroup(context))
					{
						return null;
					}

					return new GroupMembershipTypeFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyGroupMembershipUpdateScheduleXml))
				{
					if (!this.action.IsTargetObjectRuleBasedGroup(context))
					{
						return null;
					}

					return new GroupMembershipUpdateScheduleFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyGroupMembershipRulesXml))
				{
					if (!this.action.IsTargetObjectRuleBasedGroup(context))
					{
						return null;
					}

					return new GroupMembershipRulesFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyGroupMembershipUpdateNow))
				{
					// The update-now entry is hidden when the membership rules XML is also being
					// set; otherwise it gets the default formatter.
					if (this.PropertyList.ContainsEntry(DirectoryAttributes.PropertyGroupMembershipRulesXml))
					{
						return null;
					}


					return new PropertiesFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyBusinessUnitMembershipRules))
				{
					return new BusinessUnitMembershipRulesFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertySslUsage))
				{
					return new SslUsageFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyDirectoryType))
				{
					return new DomainTypeFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyDomainNationalCloud))
				{
					return new DomainNationalCloudFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.PropertyDomainSyncedObjectManagement))
				{
					return new SyncedObjectManagementFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.UserPrincipalName))
				{
					return new UserPrincipalNameFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, DirectoryAttributes.UserOrGroupThatCanJoinComputerToDomain))
				{
					return new JoinCompToDomainFormatter(propertyEntry);
				}
				else if (cmp.Equals(propertyEntry.Name, "adm-O365TenantCompanyInfo")
					&& cmp.Equals(context.TargetObjectType, "adm-O365Tenant"))
				{
					// Company info gets its own formatter only when the target is a tenant;
					// elsewhere the entry uses the default formatter.
					return new TenantCompanyInfoFormatter(propertyEntry);
				}
				else
				{
					return new PropertiesFormatter(propertyEntry);
				}
			}

			/// <summary>
			/// Returns false as soon as any entry other than cn, ou and objectClass has a pending
			/// operation other than clear or delete. Example: a list holding only an objectClass
			/// update and a cn update returns true, and in multi-line format the builders then skip
			/// all groups and show only the primary item.
			/// </summary>
			protected bool HasSingleModification()
			{
				for (int i = 0; i < this.PropertyList.PropertyCount; i++)
				{
					IADsPropertyEntry pe = (IADsPropertyEntry)this.PropertyList.Item(i);
					if (!StringComparer.OrdinalIgnoreCase.Equals(pe.Name, DirectoryAttributes.CN)
						&& !StringComparer.OrdinalIgnoreCase.Equals(pe.Name, DirectoryAttributes.OU)
						&& !StringComparer.OrdinalIgnoreCase.Equals(pe.Name, DirectoryAttributes.ObjectClass)
						&& (pe.ControlCode != default(ADS_PROPERTY_OPERATION_ENUM)
							&& pe.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR
							&& pe.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// For a DN-based target, the new RDN value is taken from name, else from the attribute
			/// named by the leaf's RDN type. When that value differs from the current leaf value,
			/// ignoring case, a DN is formed from the parent plus the new RDN on the same server
			/// and displayed with its object type. Example: target CN=Temp,OU=Staff with name
			/// NewName gives CN=NewName,OU=Staff; an equal value, a missing value or a non-DN path
			/// uses the target's own display name.
			/// </summary>
			private string GetNewObjectDisplayName(BuildDisplayDataContext context)
			{
				// Case [264908PAK].
				// The object is not exists. There is nothong to do with it.
				if (context.TargetObject != null && context.TargetObject.ObjectInfo.Path.PathType == AdsPathType.DN)
				{
					DN targetDN = context.TargetObject.ObjectInfo.DN;
					string newRdnValue = null;
					string newRdnType = targetDN.Leaf.Type;

					if (this.PropertyList.ContainsEntry(DirectoryAttributes.Name))
					{
						newRdnValue = AdsiHelper.GetAttributeValue(this.PropertyList, DirectoryAttributes.Name, (string)null);
					}
					else if (this.PropertyList.ContainsEntry(newRdnType))
					{
						newRdnValue = AdsiHelper.GetAttributeValue(this.PropertyList, newRdnType, (string)null);
					}

					if (!string.IsNullOrEmpty(newRdnValue) && !StringComparer.OrdinalIgnoreCase.Equals(newRdnValue, targetDN.Leaf.Value))
					{
						string targetObjectType = context.TargetObjectType;
						DN newDN = targetDN.Parent;
						newDN.AddLeaf(new Rdn(newRdnType, newRdnValue));
						AdsPath newObjectPath = new AdsPath(context.TargetObject.ObjectInfo.Path.Server, newDN.ToString());
						return context.DisplayDataHelper.GetNewObjectDisplayName(newObjectPath, targetObjectType, ObjectDisplayNameOptions.IncludeObjectType | ObjectDisplayNameOptions.OwnAccount);
					}
				}

				//tfs24507
				return context.GetTargetObjectDisplayName();
			}
		}

		/// <summary>
		/// Builds user, inetOrgPerson and contact display data in General, Account, Organization,
		/// Address and Telephones groups, then licenses, then Other. Because each group claims its
		/// attributes, the same attribute never appears twice.
		/// </summary>
		private class UserDisplayDataBuilder : DisplayDataBuilder
		{
			public UserDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.GivenName,
                DirectoryAttributes.SN,
                DirectoryAttributes.Initials,
                DirectoryAttributes.DisplayName,
                DirectoryAttributes.Description,
                DirectoryAttributes.PhysicalDeliveryOfficeName,
                DirectoryAttributes.TelephoneNumber,
                DirectoryAttributes.OtherTelephone,
                DirectoryAttributes.EMail,
                DirectoryAttributes.WwwHomePage,
                DirectoryAttributes.Url,
            };

			/// <summary>
			/// pwdLastSet and the cannot-change-password property are listed here so they are
			/// claimed; they get no formatter of their own and show up only through the
			/// userAccountControl formatter.
			/// </summary>
			private static readonly string[] accountProperties = new string[]
            {
                DirectoryAttributes.UserPrincipalName,
                DirectoryAttributes.SamAccountName,
                DirectoryAttributes.PwdLastSet,
                DirectoryAttributes.PropertyCanNotChangePassword,
                DirectoryAttributes.UserAccountControl,
                DirectoryAttributes.AccountExpires,
                DirectoryAttributes.LogonHours,
            };

			private static readonly string[] organizationProperties = new string[]
            {
                DirectoryAttributes.Title,
                DirectoryAttributes.Department,
                DirectoryAttributes.Company,
                DirectoryAttributes.Manager,
                DirectoryAttributes.Assistant,
                DirectoryAttributes.OU,
                DirectoryAttributes.Secretary,
                DirectoryAttributes.EmployeeType,
                DirectoryAttributes.EmployeeID,
            };

			/// <summary>
			/// Only co of the three country attributes is listed, so c and countryCode land in
			/// Other, where CountryFormatter skips them when all three are present.
			/// </summary>
			private static readonly string[] addressProperties = new string[]
            {
                "streetAddress",
                DirectoryAttributes.PostOfficeBox,
                DirectoryAttributes.L,
                DirectoryAttributes.St,
                DirectoryAttributes.PostalCode,
                DirectoryAttributes.Co,
                DirectoryAttributes.HomePostalAddress,
            };

			private static readonly string[] telephonesProperties = new string[]
            {
                DirectoryAttributes.Mobile,
                DirectoryAttributes.OtherMobile,
                DirectoryAttributes.HomePhone,
                DirectoryAttributes.OtherHomePhone,
                DirectoryAttributes.FacsimileTelephoneNumber,
                DirectoryAttributes.OtherFacsimileTelephoneNumber,
                DirectoryAttributes.Pager,
                DirectoryAttributes.OtherPager,
                DirectoryAttributes.IpPhone, DirectoryAttributes.OtherIpPhone,
            };

			/// <summary>
			/// Groups are always built in single-line format, and in multi-line format only when
			/// more than the naming attributes changed; the primary item is set last because it
			/// reads whether detail items exist.
			/// </summary>
			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Account, accountProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Organization, organizationProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Address, addressProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Telephones, telephonesProperties, context);
					this.BuildM365Group(context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItem(context);
			}

			/// <summary>
			/// The license entry is claimed before Other is built and rendered by the license
			/// formatter from the deserialized account properties; without the entry nothing is
			/// added.
			/// </summary>
			private void BuildM365Group(BuildDisplayDataContext context)
			{
				if (this.PropertyList.ContainsEntry("adm-O365AccountLicenses"))
				{
					this.ProcessedAttributes.Add("adm-O365AccountLicenses");
					ModifyM365LicensesFormatter.BuildDisplayData(ModifyM365AccountAction.DeserializeM365AccountProperties(this.PropertyList, false, false), context);

				}
			}
		}

		/// <summary>
		/// Builds group display data in General, then membership type, then Other; the membership
		/// group's attributes get formatters only for rule-based groups.
		/// </summary>
		private class GroupDisplayDataBuilder : DisplayDataBuilder
		{
			public GroupDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.GivenName,
                DirectoryAttributes.SN,
                DirectoryAttributes.Initials,
                DirectoryAttributes.EMail,

                DirectoryAttributes.Description,
                DirectoryAttributes.GroupType,
                DirectoryAttributes.ManagedBy,
                DirectoryAttributes.PropertyManagedByList,
                "adm-ManagerCanUpdateMembershipViaNativeTools",
            };

			private static readonly string[] groupMembershipProperties = new string[]
            {
                DirectoryAttributes.PropertyGroupMembershipType,
                DirectoryAttributes.PropertyGroupMembershipRulesXml,
                DirectoryAttributes.PropertyGroupMembershipUpdateScheduleXml,
            };

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.MembershipType, groupMembershipProperties, context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItem(context);
			}
		}

		/// <summary>
		/// Builds managed-domain display data: one General group plus Other, with register wording
		/// for the primary item. The UPN listed here is rendered by the managed-domain branch of
		/// UserPrincipalNameFormatter.
		/// </summary>
		private class ManagedDomainDisplayDataBuilder : DisplayDataBuilder
		{
			public ManagedDomainDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
			{
				DirectoryAttributes.PropertyDirectoryType,
                DirectoryAttributes.DC,
                DirectoryAttributes.UserPrincipalName,
                DirectoryAttributes.PropertyDomainTenantId,
				DirectoryAttributes.PropertyDomainNationalCloud,
                DirectoryAttributes.DisplayName,
                DirectoryAttributes.PropertySyncDataIntervalSec,
                DirectoryAttributes.PropertyDefaultLocations,
                DirectoryAttributes.PropertySyncDataOwner,
                DirectoryAttributes.PropertySyncDataOwnerPermanent,

                DirectoryAttributes.PropertyDomainSyncedObjectManagement,
                DirectoryAttributes.PropertySslUsage,
            };

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItemRegisterTemplate(context);
			}
		}

		/// <summary>
		/// Builds tenant display data from the company info and tenant GUID only; no Other group is
		/// built, so attributes outside these two are not shown.
		/// </summary>
		private class M365TenantDisplayDataBuilder : DisplayDataBuilder
		{
			public M365TenantDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
			{
				"adm-O365TenantCompanyInfo",
                "adm-O365TenantGuid",
			};

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
				}

				this.SetPrimaryItemRegisterTemplate(context);
			}
		} 

		/// <summary>
		/// Fallback builder for object types without a dedicated one: a General group, then Other
		/// with the managedBy attributes kept together through propertiesOtherMap.
		/// </summary>
		private class GeneralDisplayDataBuilder : DisplayDataBuilder
		{
			public GeneralDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.OU,
                DirectoryAttributes.SamAccountName,
                DirectoryAttributes.Description,
                DirectoryAttributes.GroupType,
                DirectoryAttributes.TelephoneNumber,
                DirectoryAttributes.FacsimileTelephoneNumber,
            };

			private static readonly Dictionary<string, string[]> propertiesOtherMap = BuildPropertiesMap(new string[][]
            {
                new string[] {
                    DirectoryAttributes.ManagedBy,
                    DirectoryAttributes.PropertyManagedByList,
                },
            });


			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildOtherGroup(context, propertiesOtherMap);
				}

				this.SetPrimaryItem(context);
			}
		}

		/// <summary>
		/// Builds computer display data from a General group and Other; a userAccountControl entry,
		/// not listed here, is shown in Other through the computer branch of its formatter.
		/// </summary>
		private class ComputerDisplayDataBuilder : DisplayDataBuilder
		{
			public ComputerDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.OU,
                DirectoryAttributes.SamAccountName,
                DirectoryAttributes.Description,
                DirectoryAttributes.Location,
                DirectoryAttributes.ManagedBy,
                DirectoryAttributes.PropertyManagedByList,
            };

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItem(context);
			}
		}

		/// <summary>
		/// Builds organizational unit display data from General, Address and Other; the address
		/// group lists street rather than streetAddress.
		/// </summary>
		private class OrganizationalUnitDisplayDataBuilder : DisplayDataBuilder
		{
			public OrganizationalUnitDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.OU,
                DirectoryAttributes.SamAccountName,
                DirectoryAttributes.Description,
                DirectoryAttributes.ManagedBy,
                DirectoryAttributes.PropertyManagedByList,
            };

			private static readonly string[] addressProperties = new string[]
            {
				"street",
                DirectoryAttributes.PostOfficeBox,
                DirectoryAttributes.L,
                DirectoryAttributes.St,
                DirectoryAttributes.PostalCode,
                DirectoryAttributes.Co,
                DirectoryAttributes.HomePostalAddress,
            };

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Address, addressProperties, context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItem(context);
			}
		}

		/// <summary>
		/// Builds room and equipment mailbox display data from General, Address, Organization and
		/// Other, with the same primary item as other created objects.
		/// </summary>
		private class ResourceMailboxDisplayDataBuilder : DisplayDataBuilder
		{
			public ResourceMailboxDisplayDataBuilder(CreateObjectAction action)
				: base(action)
			{ }

			private static readonly string[] generalProperties = new string[]
            {
                DirectoryAttributes.CN,
                DirectoryAttributes.MailNickname,
                DirectoryAttributes.EMail,
                DirectoryAttributes.MSExchResourceCapacity,
                DirectoryAttributes.PhysicalDeliveryOfficeName,
                DirectoryAttributes.TelephoneNumber,
                DirectoryAttributes.Description,
            };

			private static readonly string[] addressProperties = new string[]
            {
                "streetAddress",
                DirectoryAttributes.L,
                DirectoryAttributes.St,
                DirectoryAttributes.PostalCode,
                DirectoryAttributes.Co,
            };

			private static readonly string[] organizationProperties = new string[]
            {
                DirectoryAttributes.Department,
                DirectoryAttributes.Company,
            };

			public override void BuildDisplayData(BuildDisplayDataContext context)
			{
				if (context.SingleLineFormat || !this.HasSingleModification())
				{
					this.BuildPropertiesGroup(ActionNameTemplates.General, generalProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Address, addressProperties, context);
					this.BuildPropertiesGroup(ActionNameTemplates.Organization, organizationProperties, context);
					this.BuildOtherGroup(context);
				}

				this.SetPrimaryItem(context);
			}
		}

		#endregion
	}
}
