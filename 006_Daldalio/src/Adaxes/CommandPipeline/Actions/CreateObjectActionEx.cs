/*
 * Builds a pipeline action that creates a directory object of a given class under a parent
 * container, and that can be written to and read from XML and shown as a readable operation name.
 * The parent is held as an object reference. Its identifier round-trips through the "location" XML
 * attribute and the adm-Location member, and its template may first be resolved against a target
 * object. The private ToCommand checks the type, parent and name, binds to the parent and creates
 * the child from its RDN value. It then copies the other properties, filtered by directory type,
 * and passes the object to a create-object operation whose action yields the final command. For
 * user and inetOrgPerson classes, account flags are first rewritten into pwdLastSet and a
 * cannot-change-password entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
// Implements action interface.
#pragma warning disable 618
    [DirectorySerializable]
    [XmlSchemaProvider("GetSchema")]
    [ComVisible(true)]
    public class CreateObjectActionEx : CreateObjectAction, IAdmCreateObjectAction
    {
        #region Constants

        /// <summary>
        /// Returned both by XsdTypeQualifiedName and by GetSchema, so the schema provider and the
        /// serializer report the same type name.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName
            = new XmlQualifiedName(xsdType, "http://schemas.example/core");

        private const string attrLocation = "location";

        private const string currentVersion = "1.0";
        private const string xsdType = "CreateObjectActionEx";

        private const int hresultBadParameter = -2147463160;

        /// <summary>
        /// The sign bit of the user flags. FixAccountOptions reads it as a request to force a
        /// password change and clears it before the flags are stored.
        /// </summary>
        private const ADS_USER_FLAG_ENUM mustChangePasswordFlag = (ADS_USER_FLAG_ENUM)int.MinValue;
        #endregion

        /// <summary>
        /// Parent container reference, shared by Location, LocationIdentifier, the XML code and the
        /// display code. ResolveContainedValueReferences and ToCommand may replace it, and null
        /// makes ToCommand fail.
        /// </summary>
        private IAdmObjectReference location;

        protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;
        protected override string CurrentVersion => currentVersion;

        #region Constructors

        public CreateObjectActionEx() {}

        public CreateObjectActionEx(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined) { }

        #endregion

        #region IAdmNewObjectAction Members

        /// <summary>
        /// Gets the type of the object to be created.
        /// </summary>
        /// <value>The type of the object to be created.</value>
        public string ObjectType
        {
            get
            {
                // A class of "top" counts as no class, so ObjectType returns null and ToCommand
                // rejects it.
                string type = GetObjectType(PropertyList);
                return string.IsNullOrEmpty(type) || StringComparer.OrdinalIgnoreCase.Equals(type, "top")
                    ? null
                    : type;
            }
        }

        /// <summary>
        /// Gets or sets reference to a parent container where the
        /// object should be created.
        /// </summary>
        /// <value>The location.</value>
        public IAdmObjectReference Location
        {
            get => location;
            set => location = value;
        }

        #endregion

        #region IADmAction Members

        /// <summary>
        /// Any failure of the private ToCommand, such as a missing type, parent or name, falls back
        /// to the base command here. ExecuteAction calls the private overload directly, so there
        /// the same errors propagate.
        /// </summary>
        public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
        {
            try
            {
                return ToCommand(sender, context);
            }
            catch (Exception)
            {
                return base.ToCommand(targetObject, sender, context);
            }
        }

        #endregion

        #region XML schema serialization  support

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // With no parent, the attribute is omitted, and reading it back leaves the location
            // null.
            if (location != null)
            {
                writer.WriteAttributeString(attrLocation, LocationIdentifier);
            }

            base.WriteXml(writer);
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException(nameof(schemas));
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            string locationStr = XmlSerializationHelper.ReadStringAttribute(
                reader,
                attrLocation, null, false);
            // A missing or empty attribute becomes null, and the LocationIdentifier setter then
            // clears the reference rather than creating one with an empty identifier.
            LocationIdentifier = string.IsNullOrEmpty(locationStr)
                ? null
                : locationStr;
        }

        #endregion

        public override string GetOperationNameByType(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM format)
        {
            // Differs from GetOperationNameByTypeXml only in the flag passed here and in the final
            // conversion to plain text rather than XML.
            Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions options = GetDisplayDataOptions(format, false);

            // Add default options for operation names.
            options |= Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SkipItemData
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SkipRelatedObjects
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SingleLineFormat
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.ObjectTypeFormat;

            using (Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataContext context =
                Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataContext.Create(objectTypeArg, options))
            {
                // Sets the primary item on the context's result builder, which the next call turns
                // into the name.
                BuildOperationDisplayData(context);

                return Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.Extensions.ToOperationName(
                    context.ResultBuilder.GetResult(),
                    context.Formatter
                );
            }
        }

        public override string GetOperationNameByTypeXml(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM format)
        {
            Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions options = GetDisplayDataOptions(format, true);

            // Add default options for operation names.
            options |= Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SkipItemData
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SkipRelatedObjects
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.SingleLineFormat
                       | Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataOptions.ObjectTypeFormat;

            using (Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataContext context =
                Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataContext.Create(objectTypeArg, options))
            {
                BuildOperationDisplayData(context);

                return Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.Extensions.ToOperationNameXml(
                    context.ResultBuilder.GetResult(), 
                    context.Formatter, 
                    false
                );
            }
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ClientContext effectiveClientContext = ClientContext;
            // If both the action and the target lack a client context, null reaches ToCommand,
            // which throws ArgumentNullException.
            if (effectiveClientContext == null && targetObject != null)
            {
                effectiveClientContext = ((IAdmObject)targetObject).ObjectInfo.ClientContext;
            }

            // Validation, binding and creation errors from ToCommand surface here. When it
            // succeeds, its command is discarded and the method still throws below.
            ToCommand(CommandSender.Service, effectiveClientContext);

            // New objects cannot be loaded from the directory and
            // can be used only with their target objects.
            throw new ComExceptionBuilder(ComHresult.FromWin32(8240), null).CreateException();
        }

        protected override void ResolveContainedValueReferences(
            IAdmTop targetObject,
            IPropertyValueRetriever customRetriever,
            List<string> warnings)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }

            if (warnings == null)
            {
                throw new ArgumentNullException(nameof(warnings));
            }

            // Only a template is resolved. A reference set by identifier alone is left untouched.
            if (location != null && !string.IsNullOrEmpty(location.Template))
            {
                var referencesHelper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInDnTemplate,
                    Strings.ErrorInvalidReferencesInDnTemplate,
                    Strings.ErrorEmptyDnAfterResolvingReferencesTemplate);

                string resultValue = referencesHelper.ResolveValueReference(
                    location.Template, targetObject, customRetriever);
                // Resolution warnings are appended to the caller's list instead of thrown, so the
                // caller decides how to report them.
                if (referencesHelper.Warnings.Length != 0)
                {
                    warnings.AddRange(referencesHelper.Warnings);
                }

                if (string.IsNullOrEmpty(resultValue))
                {
                    // An empty resolved DN drops the parent, so ToCommand later fails with the
                    // parent-not-specified error and the display shows not available.
                    location = null;
                }
                else
                {
                    // Updates the shared reference object in place, so Location callers see the
                    // resolved DN instead of the template.
                    location.Template = resultValue;
                }
            }

            // The base resolves the remaining references after the location has been handled.
            base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);
        }

        protected override void BuildOperationDisplayData(
            Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string objectTypeName = this.GetObjectTypeDisplayName();
            string objectName = this.GetObjectName();

            string location = null;
            if (this.location != null)
            {
                if (!string.IsNullOrEmpty(this.location.Template))
                    location = context.Formatter.EnclosePropertyValue(this.location.Template);
                else
                {
                    // Without a template, the reference is turned into a path and its display name
                    // is looked up through the context helper.
                    Daldalio.Adaxes.Adsi.AdsPath locationPath = 
                        Daldalio.Adaxes.Adsi.AdmObjectReference.ToAdsPath(this.location);
                    location = context.DisplayDataHelper.GetObjectDisplayName(
                        locationPath, 
                        Daldalio.Adaxes.CommandPipeline.Actions.DisplayData.ObjectDisplayNameOptions.EncloseAsPropertyValue
                    );
                }
            }
            // Covers both a missing parent and a lookup that returned no name.
            if (string.IsNullOrEmpty(location))
                location = context.Formatter.EnclosePropertyValue(Daldalio.Adaxes.Resources.Strings.NotAvailable);

            // Only the type name needs XML encoding here, because the object name and location
            // have already passed through the formatter's enclose methods.
            string operationName = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Daldalio.Adaxes.Resources.ActionNameTemplates.CreateObjectExPresentCapitalized,
                context.IsXmlFormat
                    ? Daldalio.Adaxes.Utils.FormattedMessageUtils.XmlEncode(objectTypeName, null)
                    : objectTypeName,
                context.Formatter.EncloseObjectName(objectName),
                location
                );

            context.ResultBuilder.SetPrimaryItem(operationName, null);
        }

        #region Property Resolution Implementation

        [DirectorySerializableMember("adm-Location")]
        public string LocationIdentifier
        {
            get { return location?.Identifier; }
            set
            {
                // Any value replaces the whole reference. An empty value leaves null, and
                // otherwise the new reference carries only the identifier, dropping any previous
                // template.
                location = null;
                if (!string.IsNullOrEmpty(value))
                {
                    location = new AdmObjectReference {Identifier = value};
                }
            }
        }

        #endregion

        private ICommand ToCommand(CommandSender sender, ClientContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Check action parameters.
            string objectType = ObjectType;
            if (string.IsNullOrEmpty(objectType))
            {
                throw new DirectoryComException(Strings.ErrorObjectTypeNotSpecified, hresultBadParameter);
            }

            if (location == null)
            {
                throw new DirectoryComException(Strings.ErrorParentContainerNotSpecified, hresultBadParameter);
            }

            // A resolved template is treated as a DN and replaces the field with a DN-based
            // reference, so later calls and serialization see that reference.
            if (!string.IsNullOrEmpty(location.Template))
            {
                this.location = AdmObjectReference.CreateFromDN(location.Template);
            }

            AdsPath locationPath = AdmObjectReference.ToAdsPath(location);

            IAdmObject parentObj;

            if (locationPath.PathType == AdsPathType.DN)
            {
                // The context is cloned so that adding ADS_FAST_BIND for DN binds leaves the
                // caller's authentication options unchanged.
                ClientContext localContext = context.Clone();
                localContext.AuthOptions |= ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;

                parentObj = AdmObjectBinder.BindToObject(locationPath, localContext, false);
            }
            else
            {
                parentObj = AdmObjectBinder.BindToObject(locationPath, context, false);
            }

            // A bound parent whose path has no server is reported as a missing object.
            if (string.IsNullOrEmpty(parentObj.ObjectInfo.Path.Server))
            {
                throw new NoSuchObjectExceptionBuilder(parentObj.ObjectInfo.Path).CreateException();
            }

            // Works on a copy, so removing the RDN and rewriting account flags never change this
            // action's own PropertyList.
            var propList = new AdmPropertyList();
            AdmPropertyList.CopyPropertyList(PropertyList, propList);

            var schema = ServiceDirectorySchemaProvider.Schema;
            ObjectClass objectClass = schema.GetObjectClass(objectType);
            string objectName;

            // The name must come from the class's RDN attribute. With a class whose RDN is cn, a
            // list without cn fails here with the name-not-specified error.
            if (!propList.ContainsEntry(objectClass.RdnAttribute.ItemName))
            {
                throw new DirectoryComException(Strings.ErrorObjectNameNotSpecified, hresultBadParameter);
            }

            object[] rdnValues = AdsPropertyEntry.ExtractRawValues<string>(
                propList.GetEntryWithoutCloning(objectClass.RdnAttribute.ItemName));
            if (rdnValues.Length == 0)
            {
                throw new DirectoryComException(Strings.ErrorObjectNameNotSpecified, hresultBadParameter);
            }

            // Only the first value is used. With cn values "Jo" and "Al", the new object is named
            // "Jo".
            objectName = (string)rdnValues[0];
            // The RDN entry is reset because the name is passed to Create through the RDN rather
            // than as an ordinary property.
            propList.ResetPropertyItem(objectClass.RdnAttribute.ItemName);

            FixAccountOptions(objectType, propList);
            var rdn = new Rdn(objectClass.RdnAttribute.ItemName, objectName);
            var newObj = (AdmObject)((IADsContainer)parentObj).Create(objectType, rdn.ToString());

            var pipelinedObj = (AdmObjectPipelined)newObj.AsPipelined();
            var objDirectoryType = pipelinedObj.DirectoryType;

            // An entry is copied when the schema does not know its attribute or when the
            // attribute's directory types overlap the new object's. Known attributes of other
            // directory types are skipped.
            for (int k = 0; k < propList.PropertyCount; k++)
            {
                var entry = (IADsPropertyEntry)propList.Item(k);
                var attrType = schema.TryGetAttributeType(entry.Name);
                if (attrType == null
                    || (attrType.DirectoryType & (Directory.DirectoryTypes)objDirectoryType) != 0)
                {
                    pipelinedObj.PutPropertyItem(entry);
                }
            }

            // The final command comes from the create-object operation's own action, which
            // receives this action's custom description and ignore-already-done setting.
            var op = new CreateObjectOperation(pipelinedObj, null);
            var action = op.CreateAction();

            action.CustomDescription = this.CustomDescription;
            action.IgnoreAlreadyDoneErrors = this.IgnoreAlreadyDoneErrors;

            return action.ToCommand(newObj, sender, context);
        }

        private string GetObjectTypeDisplayName()
        {
            string objectTypeName = this.ObjectType;
            // Without a class, the display falls back to a generic object-type string instead of a
            // schema lookup.
            if (string.IsNullOrEmpty(objectTypeName))
            {
                return Strings.GetObjectNameObjectTypeIfNoClass;
            }

            return ObjectClassNameHelper.GetObjectClassDisplayName(
                objectTypeName, 
                ServiceDirectorySchemaProvider.Schema, 
                true);
        }

        /// <summary>
        /// Inverts some flags for account objects.
        /// Restores user password option as needed.
        /// </summary>
        private static void FixAccountOptions(string objectType, AdmPropertyList propList)
        {
            // Only user and inetOrgPerson, compared case-insensitively, are adjusted. Other
            // classes keep their flags unchanged.
            if (!StringComparer.OrdinalIgnoreCase.Equals(objectType, "user")
                && !StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson"))
            {
                return;
            }

            if (!propList.ContainsEntry("userAccountControl"))
            {
                return;
            }

            IADsPropertyEntry userAccountControlProperty = propList.GetEntryWithoutCloning(
                "userAccountControl");

            // Only an update entry with exactly one value is rewritten. Any other operation or
            // value count is left as it is.
            if (userAccountControlProperty.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                return;
            }

            ADS_USER_FLAG_ENUM[] rawValues
                = AdsPropertyEntry.ExtractRawValues<ADS_USER_FLAG_ENUM>(userAccountControlProperty);

            if (rawValues.Length != 1)
            {
                return;
            }

            ADS_USER_FLAG_ENUM userFlags = rawValues[0];

            // Example: flags = mustChangePasswordFlag | ADS_UF_PASSWD_CANT_CHANGE | X. The stored
            // flags become X, pwdLastSet becomes 0, and adm-CanNotChangePassword becomes true.
            bool passwordFlag = ((userFlags & mustChangePasswordFlag) != 0);
            bool cannotChangePassword = ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0);

            userFlags = userFlags & ~mustChangePasswordFlag &
                        ~ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;

#pragma warning disable 612
            // The new entry keeps the old name, type and control code and replaces the old entry
            // in the copied list.
            userAccountControlProperty = new AdsPropertyEntry(
                userAccountControlProperty.Name,
                userAccountControlProperty.ADsType,
                userAccountControlProperty.ControlCode,
                (int)userFlags
            );
#pragma warning restore 612
            propList.PutPropertyItem(userAccountControlProperty);

            // Always written once this point is reached. In Active Directory, 0 forces a password
            // change at next logon and -1 sets the value to the current time.
            var pwdLastSetEntry = new AdsPropertyEntry(
                "pwdLastSet",
                ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                new AdsLargeInteger(passwordFlag ? 0 : -1L)
            );
            propList.PutPropertyItem(pwdLastSetEntry);

            // The entry is written only when the flag was set, so a cleared flag produces no false
            // value.
            if (cannotChangePassword)
            {
                var cannotChangePasswordEntry = new AdsPropertyEntry(
                    "adm-CanNotChangePassword",
                    ADSTYPEENUM.ADSTYPE_BOOLEAN,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    true
                );
                propList.PutPropertyItem(cannotChangePasswordEntry);
            }
        }
    }
#pragma warning restore 618
}
