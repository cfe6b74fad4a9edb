/*
 * Defines an action that creates a user's home directory and then applies any other queued
 * attribute changes to that user. The path and drive are kept in the inherited property list under
 * "homeDirectory" and "homeDrive". The permission, owner and inheritance options live in fields of
 * this class and round-trip through XML attributes. On execution the target must be a user and the
 * required properties must be present; the target's CreateHomeDirectory call is then made. Both
 * path properties are removed from the copied property list, and the base applies whatever is
 * left. Display text is built by choosing a template from the path kind and the context.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using MsgStr = Daldalio.Adaxes.Resources.Strings;
using Daldalio.Adaxes.Interop.Adsi.Cache;

using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// This class represents a manageNew operation for creating a home directory.
    /// </summary>
    [XmlSchemaProvider("GetSchema")]
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class CreateHomeDirectoryAction: SetPropertiesAction, IAdmCreateHomeDirectoryAction
    {
        #region Fields

        /// <summary>
        /// These defaults initialize the fields, and ReadXmlAttributes falls back to them when an
        /// attribute is absent from the XML.
        /// </summary>
        private const bool defaultInheritParentPermissions = true;
        private const bool defaultSetUserAsOwner = true;
        /// <summary>
        /// Unlike the path and drive, this value is held in a field rather than the property list.
        /// Until set or read from XML, it is the enum's zero value.
        /// </summary>
        private ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;

        /// <summary>
        /// Serves both as the local name of the XSD type and as the source name on execution log
        /// entries.
        /// </summary>
        private const string name = "CreateHomeDirectoryAction";
        private const string currentVersion = "1.0";
        /// <summary>
        /// WriteXml and ReadXmlAttributes both use this attribute name, so changing it breaks
        /// reading XML written with the old value.
        /// </summary>
        private const string attrInheritParrentPermissions = "inheritParentPermissions";
        private const string attrSetUserAsOwner = "setUserAsOwner";
        private const string attrUserAccessPermissions = "userAccessPermissions";

        private bool inheritParentPermissions = defaultInheritParentPermissions;
        private bool setUserAsOwner = defaultSetUserAsOwner;
        /// <summary>
        /// Returned by both GetSchema and XsdTypeQualifiedName, so the two always report the same
        /// type.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(name, XmlSerializationHelper.AdaxesNamespace);

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Keeps the class constructible without arguments, as XmlSerializer requires before it
        /// fills the instance from XML.
        /// </summary>
        public CreateHomeDirectoryAction()
        {
        }

        public CreateHomeDirectoryAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        #endregion Constructors

        #region Properties

        ///<summary>
        /// Specifies the path to create the home directory.
        /// </summary>
        public string HomeDirectory
        {
            get
            {
                // The value lives in the base property list, not in a field. When the entry is
                // absent, the call may raise a COMException, which HomeDirectoryName turns into an
                // empty string.
                return GetValueFromPropertyList<string>("homeDirectory");
            }
            set
            {
                // The value is validated before it is stored, so an invalid path never reaches the
                // property list.
                HomeDirectoryArgumentValidator.CheckHomeDirectoryArg(value, nameof(value), true);
                AddValueToPropertyList("homeDirectory", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, value);
            }
        }

        /// <summary>
        /// Specifies the drive letter to which the home directory is mapped.
        /// </summary>
        public string HomeDrive
        {
            get
            {
                return GetValueFromPropertyList<string>("homeDrive");
            }

            set
            {
                // The drive is validated only when the already stored home directory is a UNC
                // path. If HomeDrive is set before HomeDirectory, the drive is stored without this
                // check.
                if (UncPath.IsUncPath(HomeDirectoryName))
                {
                    HomeDirectoryArgumentValidator.CheckHomeDriveArg(value, nameof(value));
                }
                AddValueToPropertyList("homeDrive", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, value);
            }
        }

        /// <summary>
        /// Specifies the permissions to give the user to his home
        /// directory.
        /// </summary>
        [DirectorySerializableMember("adm-UserAccessPermissions")]
        public ADM_USERACCESSPERMISSION_ENUM UserAccessPermissions
        {
            get
            {
                return userAccessPermissions;
            }

            set
            {
                userAccessPermissions = value;
            }
        }

        /// <summary>
        /// Controls whether the home directory inherits ACLs from its parent directory.
        /// true - inherit default ACLs;
        /// <para/>false - do not apply default ACLs.
        /// </summary>
        public bool InheritParentPermissions
        {
            get
            {
                return inheritParentPermissions;
            }
            set
            {
                inheritParentPermissions = value;
            }
        }

        ///<summary>
        /// Controls whether the user should be set to the home directory as
        /// the owner.
        /// true - user is set as the owner;
        /// <para/>false - user is not set as the owner.
        /// </summary>
        [DirectorySerializableMember("adm-SetUserAsOwner", DefaultValue = true )]
        public bool SetUserAsOwner
        {
            get
            {
                return setUserAsOwner;
            }
            set
            {
                setUserAsOwner = value;
            }
        }
        #endregion Properties

        #region Methods

        public override bool IsOperationOfType(Interop.Adsi.IAdmTop targetObjectArg, string typeArg)
        {
            // Matches the same name that BuildOperationTypes adds, ignoring case; any other type
            // name is left to the base class.
            if (String.Compare("create home directory", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return base.IsOperationOfType(targetObjectArg, typeArg);
        }

        /// <summary>
        /// Serializes object fields to XML
        /// </summary>
        /// <param name="writer">XmlWriter to write to</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));
            // These attributes are written before the base call, so they are emitted while the
            // writer is still on the element's start tag.
            XmlSerializationHelper.WriteBoolAttribute(writer, attrInheritParrentPermissions, null, InheritParentPermissions);
            XmlSerializationHelper.WriteBoolAttribute(writer, attrSetUserAsOwner, null, SetUserAsOwner);
            XmlSerializationHelper.WriteIntAttribute(writer, attrUserAccessPermissions, null, (int) UserAccessPermissions);
            base.WriteXml(writer);
        }

        /// <summary>
        /// Named by the XmlSchemaProvider attribute on the class; it registers the core schema and
        /// returns this action's type name.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException(nameof(schemas));
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        /// <summary>
        /// Reads XML Attributes and sets it object values/properties.
        /// </summary>
        /// <param name="reader">XmlReader with reading from</param>
        /// <param name="state">Passed to the base implementation.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            // The base attributes are read first, then this action's own options. A missing
            // boolean attribute yields the matching default constant.
            base.ReadXmlAttributes(reader, state);
            InheritParentPermissionsAttr = XmlSerializationHelper.ReadBoolAttribute(reader, attrInheritParrentPermissions, null, defaultInheritParentPermissions);
            SetUserAsOwner = XmlSerializationHelper.ReadBoolAttribute(reader, attrSetUserAsOwner, null, defaultSetUserAsOwner);
            int enumValue = XmlSerializationHelper.ReadIntAttribute(reader, attrUserAccessPermissions, null, true);
            // A cast to an enum accepts any integer, so an undefined value is rejected here before
            // the cast.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_USERACCESSPERMISSION_ENUM), enumValue);
            UserAccessPermissions = (ADM_USERACCESSPERMISSION_ENUM)enumValue;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Turns the property-not-found COMException into an empty string, so callers can test for
        /// an unset path with IsNullOrEmpty. Any other COM error is rethrown.
        /// </summary>
        private string HomeDirectoryName
        {
            get
            {
                try
                {
                    return HomeDirectory;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // Check if attribute is not set.
                    if (e.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                    {
                        return string.Empty;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern for the drive. ExecuteAction relies on it so that a missing drive for a
        /// local path becomes an empty string instead of an exception.
        /// </summary>
        private string HomeDriveName
        {
            get
            {
                try
                {
                    return HomeDrive;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // Check if attribute is not set.
                    if (e.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                    {
                        return string.Empty;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Controls whether the home directory inherits ACLs from its parent directory.
        /// true - inherit default ACLs;
        /// <para/>false - do not apply default ACLs.
        /// </summary>
        [DirectorySerializableMember("adm-InheritParentPermissions", DefaultValue = defaultInheritParentPermissions)]
        public bool InheritParentPermissionsAttr
        {
            get
            {
                return inheritParentPermissions;
            }
            set
            {
                inheritParentPermissions = value;
            }
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) throw new ArgumentNullException(nameof(operationTypes));
            // The base types are collected first, and this action's own type name is appended
            // after them.
            base.BuildOperationTypes(targetObject, operationTypes);
            operationTypes.Add("create home directory");
        }

        protected override object ExecuteAction(IAdmTop targetObject, AdmPropertyList propertyListCopy)
        {
            if (targetObject == null)
                throw new ArgumentNullException(nameof(targetObject));

            if (propertyListCopy == null)
                throw new ArgumentNullException(nameof(propertyListCopy));

            // Check if the target object type is right.
            CheckTargetObject(targetObject, true);

            // CheckTargetObject has already run, but the cast can still fail, so a failure is
            // reported as an InvalidCastException naming the expected interface.
            var targetUserObject = targetObject as Interop.Adsi.PersistentObjects.IAdmUser;

            if (targetUserObject == null)
            {
                var msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, MsgStr.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(Interop.Adsi.PersistentObjects.IAdmUser));
                throw new InvalidCastException(msg);
            }

            // When a required property is missing, the error has already been logged and raised as
            // an event. The action then returns without creating anything and without throwing.
            if (!CheckAllRequiredPropertiesSpecified())
            {
                return null;
            }

            // HomeDirectory is read directly because the check above has confirmed it is set. The
            // drive goes through HomeDriveName because for a local path it may be absent.
            targetUserObject.CreateHomeDirectory(
                HomeDirectory, HomeDriveName, UserAccessPermissions, InheritParentPermissions, SetUserAsOwner);
            // CreateHomeDirectory receives the path and drive itself, so they are dropped from the
            // copy to keep the base from writing them a second time.
            if (AdmPropertyList.IsEntryInCache(
                    propertyListCopy, "homeDirectory"))
            {
                // Don't store homeDirectory because it is set by calling the 
                // CreateHomeDirectory() method.
                propertyListCopy.ResetPropertyItem("homeDirectory");
            }

            if (AdmPropertyList.IsEntryInCache(
                    propertyListCopy, "homeDrive"))
            {
                // Don't store homeDrive because it is set by calling the 
                // CreateHomeDirectory() method.
                propertyListCopy.ResetPropertyItem("homeDrive");
            }

            // The base is called only when other entries remain. For example, with homeDirectory,
            // homeDrive and one more attribute queued, only that third attribute reaches
            // base.ExecuteAction.
            if (propertyListCopy.PropertyCount > 0)
            {
                // Set other attributes to the home directory object.
                base.ExecuteAction(targetObject, propertyListCopy);
            }

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            string primaryActionItem;

            // An unset or empty path falls through to the general template, which names only the
            // target object.
            string homeDirectoryName = HomeDirectoryName;
            if (!string.IsNullOrEmpty(homeDirectoryName))
            {
                string homeDriveName = HomeDriveName;
                bool isUncPath;
                // No drive means the path is described as local, whatever its form.
                if (string.IsNullOrEmpty(homeDriveName))
                {
                    isUncPath = false;
                }
                else if (Utils.ValueReferences.ValueReferenceExpression.ContainsValueReferences(homeDirectoryName))
                {
                    isUncPath = true;
                }
                else
                {
                    // Only a literal path with a drive is actually tested with IsUncPath.
                    isUncPath = UncPath.IsUncPath(homeDirectoryName);
                }

                // Own-account wording is used only when the object-type format is off and the
                // target is the caller's own account.
                if (!context.ObjTypeFormat && context.IsTargetObjectOwnAccount)
                {
                    if (isUncPath)
                    {
                        primaryActionItem = string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Resources.ActionNameTemplates.ManageOwnHomeDirectoryActionCreateCapitalized,
                            context.Formatter.EnclosePropertyValue(homeDirectoryName),
                            context.Formatter.EnclosePropertyValue(homeDriveName));
                    }
                    else
                    {
                        primaryActionItem = string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Resources.ActionNameTemplates.CreateOwnHomeDirectoryActionLocalPathCapitalized,
                            context.Formatter.EnclosePropertyValue(homeDirectoryName));
                    }
                }
                else
                {
                    string template;
                    // The object-type format picks the templates that do not name a specific
                    // object, and the present-specific templates are used otherwise.
                    if (context.ObjTypeFormat)
                    {
                        if (isUncPath)
                        {
                            template = Resources.ActionNameTemplates.ManageHomeDirectoryActionCreateNameNotDefinedCapitalized;
                        }
                        else
                        {
                            template = Resources.ActionNameTemplates.CreateHomeDirectoryActionLocalPathNameNotDefinedCapitalized;
                        }
                    }
                    else
                    {
                        if (isUncPath)
                        {
                            template = Resources.ActionNameTemplates.ManageHomeDirectoryActionCreatePresentSpecificCapitalized;
                        }
                        else
                        {
                            template = Resources.ActionNameTemplates.CreateHomeDirectoryActionLocalPathPresentSpecificCapitalized;
                        }
                    }
                    // Every template receives the path, the target name and a drive argument. For
                    // local-path templates the drive is passed as null.
                    primaryActionItem = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        template,
                        context.Formatter.EnclosePropertyValue(homeDirectoryName),
                        context.GetTargetObjectDisplayName(),
                        isUncPath ? context.Formatter.EnclosePropertyValue(homeDriveName) : null);
                }
            }
            else
            {
                primaryActionItem = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Resources.ActionNameTemplates.ManageHomeDirectoryActionCreatePresentGeneralCapitalized,
                    context.GetTargetObjectDisplayName());
            }

            context.ResultBuilder.SetPrimaryItem(primaryActionItem);
        }

        protected override bool CanOperationNameContainAdditionalData(Adsi.IAdmObject targetObject)
        {
            return false;
        }

        protected override bool IsChangeLogonNameType()
        {
            return false;
        }

        /// <summary>
        /// A UNC path requires both the path and the drive. For a local or unset path, only
        /// homeDirectory is required.
        /// </summary>
        private bool CheckAllRequiredPropertiesSpecified()
        {
            string[] requiredProperties;
            // The empty check comes first, so IsUncPath is only asked about a non-empty path; an
            // unset path leaves homeDirectory as the only requirement.
            if (!string.IsNullOrEmpty(HomeDirectoryName) && UncPath.IsUncPath(HomeDirectoryName))
            {
                requiredProperties = new []
                {
                    "homeDirectory",
                    "homeDrive"
                };
            }
            else
            {
                requiredProperties = new[] { "homeDirectory" };
            }

            // A result of -1 means every required property is present. Otherwise it is the index
            // of the first one missing, in the order listed above.
            int indexOfFirstUnspecifiedProperty = IndexOfFirstUnspecifiedProperty(requiredProperties);
            if (indexOfFirstUnspecifiedProperty == -1)
            {
                return true;
            }

            var unspecifiedPropertyName = requiredProperties[indexOfFirstUnspecifiedProperty];
            var formattedAttributeName = FormattedMessageUtils.EnclosePropertyName(unspecifiedPropertyName, false);
            string message = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                MsgStr.ErrorCantCreateHomeDirectoryAttributeNotSpecifiedTemplate,
                formattedAttributeName);
            // The log entry reuses the property-not-found code and carries this action's name as
            // its source. The same formatted attribute name appears in both the event and the
            // logger call.
            AdmExecutionLogEntry executionLogEntry = new AdmExecutionLogEntry(
                Daldalio.Adaxes.Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND,
                MessageType.Error,
                message,
                name);
            OnExecutionEventOccur(new ExecutionEventOccurEventArgs(executionLogEntry));
            Logger.Log(1108, formattedAttributeName);
            // Returning false instead of throwing lets ExecuteAction stop quietly after the error
            // has been reported.
            return false;
        }

        #endregion Methods
    }
}
