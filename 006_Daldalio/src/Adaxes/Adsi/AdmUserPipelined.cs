/*
 * Exposes a directory user to COM clients by wrapping a non-pipelined AdmUser, which is handed to
 * the base class and reached later through NonPipelinedObject. Plain attribute properties read and
 * write through the inherited Get, GetEx and Put under the attribute names mapped here. Most
 * changing operations (home directory, passwords, mailboxes, conferencing, MFA, tokens,
 * enrollment) are wrapped in nested PipelinedObjectOperation subclasses. Each subclass builds a
 * display name and an action-based command, is run by ExecuteOperation, and may store the command
 * result in ProcessResult for the public method to read back afterwards. The own-properties
 * members share the userPropertiesContainer state and need ReadProperties before any other call.
 * The remote-session properties rewrite the whole userParameters value on every set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Resources;
using AdmLyncHelper = Daldalio.Adaxes.Adsi.Utils.AdmLyncHelper;
using AdsiHResult = Daldalio.Adaxes.Interop.ComHresult;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Class to represent an ADM User.
    /// </summary>
    [ComVisible(true)]
    public class AdmUserPipelined : AdmPersonPipelined,
                                   Interop.Adsi.PersistentObjects.IAdmUser4,
                                   Interop.Adsi.PersistentObjects.IAdmUserOwnProperties2,
                                   IAdmPasswordSelfServiceOps2, IActionLogAwareObject,
                                   IAdmExchangeMailboxOps3, IAdmMoveExchangeMailboxOps,
                                   IAdmExportExchangeMailboxOps,
                                   IAdmLyncOps3,
                                   IAdmM365Account,
                                   IExchangeMailboxParametersLoader,
                                   IExchangeParametersLoader,
                                   IAdmTotpEnrollmentOps,
                                   IAdmCopyUserOps,
                                   IAdmCopyObjectOps,
                                   IChangePassword,
                                   IAdmResetMfa,
                                   IAccountTokenOps,
                                   IUserFavorites
    {
        /// <summary>
        /// HRESULT raised, through ComExceptionBuilder, by the interface members this class does
        /// not support: BadLoginAddress, the grace-login pair, MaxLogins, PasswordMinimumLength,
        /// RequireUniquePassword, Languages and the PasswordExpirationDate setter.
        /// </summary>
        private const int PropertyNotSupportedHResult = unchecked((int)0x80005006);
        /// <summary>
        /// Win32 error code that GetEnrollmentParameters turns into an HRESULT with
        /// ComHresult.FromWin32 when the command returns no enrollment parameters.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;
        /// <summary>
        /// Win32 error code that DeleteMailbox converts the same way when it refuses to act on a
        /// recipient located at the master account.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Created on the first GetFavorites call, after the access check passes, and then reused
        /// by this instance for every later storage id.
        /// </summary>
        private UserFavoritesProvider favoritesProvider;

        /// <summary>
        /// Holds the user's own name/value properties and converts them to and from XML: a
        /// "properties" root in the core namespace with one "property" child per entry, the name in
        /// its propertyName attribute and the value as its text. XmlSchemaProvider points the
        /// serializer at the static GetSchema below.
        /// </summary>
        [XmlRoot("properties", Namespace = XmlSerializationHelper.AdaxesCoreNamespace)]
        [XmlSchemaProvider("GetSchema")]
        private class UserPropertiesContainer : IXmlSerializable
        {
            /// <summary>
            /// Uses the default string comparer, which is ordinal and case-sensitive, so "Title"
            /// and "title" are kept as two separate entries.
            /// </summary>
            private Dictionary<string, string> propertiesDictionary = new Dictionary<string, string>();
            /// <summary>
            /// The xsi:type name that WriteXml writes and the static GetSchema returns, so both
            /// places describe the same schema type.
            /// </summary>
            private const string xsdTypeUserProperties = "UserOwnProperties";
            private const string version = "1.0";
            private const string elementProperty = "property";
            private const string attrPropertyName = "propertyName";

            /// <summary>
            /// IXmlSerializable expects null from this instance method. The schema is supplied by
            /// the static GetSchema named in the XmlSchemaProvider attribute instead.
            /// </summary>
            public XmlSchema GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Replaces the current contents with the property elements found under the element the
            /// reader is on, and leaves the reader on the first node after them.
            /// </summary>
            public void ReadXml(XmlReader reader)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader");
                }
                // The reader must sit on the container's start tag. Otherwise ReadStartElement
                // would step into the wrong node.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
                }

                // Cleared first so that names absent from the new XML do not survive from an
                // earlier read on the same instance.
                propertiesDictionary.Clear();

                // Moves past the container's start tag, then skips whitespace and comments so the
                // loop test sees the first child element.
                reader.ReadStartElement();
                reader.MoveToContent();

                // Reads consecutive "property" elements in the core namespace. The loop stops at
                // the first node that is anything else, such as the container's end tag or an
                // element from a different namespace.
                while (reader.NodeType == XmlNodeType.Element &&
                       reader.LocalName == elementProperty &&
                       reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
                {
                    // The name has to be read here, while the reader is still on the start tag.
                    // After ReadStartElement the attributes can no longer be reached.
                    string propertyName = XmlSerializationHelper.ReadStringAttribute(reader, attrPropertyName, null, true);
                    reader.ReadStartElement();
                    // The element's text becomes the value. For example, <property
                    // propertyName="a">1</property> stores "a" → "1".
                    string propertyValue = reader.ReadString();
                    reader.ReadEndElement();

                    // Uses indexer assignment rather than Add, so a repeated name does not throw.
                    // If "a" appears twice, first with 1 and then with 2, the entry ends as "2".
                    propertiesDictionary[propertyName] = propertyValue;
                }
            }

            /// <summary>
            /// Writes the contents in the same shape that ReadXml consumes, so a
            /// serialize/deserialize round trip returns the same pairs.
            /// </summary>
            public void WriteXml(XmlWriter writer)
            {
                if (writer == null)
                {
                    throw new ArgumentNullException("writer");
                }

                // XmlWriter accepts attributes only before any child content, so xsi:type and
                // version must be written before the first property element.
                XmlSerializationHelper.WriteXsiTypeAttribute(
                    writer, new XmlQualifiedName(xsdTypeUserProperties, XmlSerializationHelper.AdaxesCoreNamespace));

                XmlSerializationHelper.WriteVersionAttribute(writer, version);

                // Writes one element per pair in dictionary enumeration order. The order carries
                // no meaning, because ReadXml keys entries by name.
                foreach (KeyValuePair<string, string> pair in propertiesDictionary)
                {
                    writer.WriteStartElement(elementProperty, XmlSerializationHelper.AdaxesCoreNamespace);
                    writer.WriteAttributeString(attrPropertyName, pair.Key);
                    writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Static schema provider called by XmlSerializer. It registers the core schema in the
            /// set and returns the qualified type name that matches the xsi:type written by
            /// WriteXml.
            /// </summary>
            public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
            {
                if (schemas == null)
                {
                    throw new ArgumentNullException("schemas");
                }

                schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
                return new XmlQualifiedName(xsdTypeUserProperties, XmlSerializationHelper.AdaxesCoreNamespace);
            }

            /// <summary>
            /// The getter throws KeyNotFoundException for an absent name, which is why GetProperty
            /// checks Contains before using it. The setter adds a new name or replaces an existing
            /// value.
            /// </summary>
            public string this[string propertyName]
            {
                get
                {
                    return propertiesDictionary[propertyName];
                }
                set
                {
                    propertiesDictionary[propertyName] = value;
                }
            }

            public bool Contains(string propertyName)
            {
                return propertiesDictionary.ContainsKey(propertyName);
            }

            /// <summary>
            /// Removing an absent name does nothing, because Dictionary.Remove just returns false
            /// in that case.
            /// </summary>
            public void Remove(string propertyName)
            {
                propertiesDictionary.Remove(propertyName);
            }

            /// <summary>
            /// Returns a copy of the current keys. Later SetProperty calls do not change an array
            /// already handed out.
            /// </summary>
            public string[] GetNames()
            {
                return propertiesDictionary.Keys.ToArray();
            }
        }

        /// <summary>
        /// Null until ReadProperties runs. GetProperty, SetProperty, WriteProperties and
        /// GetAllPropertyNames throw InvalidOperationException while it is null.
        /// </summary>
        private UserPropertiesContainer userPropertiesContainer;

        /// <summary>
        /// The wrapped AdmUser goes to the base constructor. Members below reach it through
        /// NonPipelinedObject, casting it either to AdmUser or to one of the interfaces it
        /// implements.
        /// </summary>
        public AdmUserPipelined(AdmUser nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        /// <summary>
        /// Shortcut to GetFavorites for the Webui storage, so it goes through the same access check
        /// and the same cached provider.
        /// </summary>
        public IAdmFavorites Favorites
        {
            get { return GetFavorites(FavoritesStorageId.Webui); }
        }

        public IAdmActionLog GetActionLog()
        {
            return AdmUserHelper.GetActionLog(this);
        }

        /// <summary>
        /// Passes null for both date bounds. GetRequestsForApproval2 takes the bounds from its
        /// caller.
        /// </summary>
        public object GetRequestsForApproval(ADM_APPROVALSTATE_ENUM requestState)
        {
            return ApprovalsHelper.GetRequestsForApproval(this, requestState, null, null);
        }

        /// <summary>
        /// Same as GetRequestsForApproval, but lists approvals instead of requests, again with no
        /// date bounds.
        /// </summary>
        public object GetApprovals(ADM_APPROVALSTATE_ENUM requestState)
        {
            return ApprovalsHelper.GetApprovals(this, requestState, null, null);
        }

        #region IAdmUser2 Members

        /// <summary>
        /// Captures the home-directory creation arguments. Validation is deferred to CreateCommand,
        /// so bad arguments only fail when the pipeline asks for the command, not when the
        /// operation is constructed.
        /// </summary>
        class CreateHomeDirectoryOperation : PipelinedObjectOperation
        {
            private readonly string directoryPath;
            private readonly string driveLetter;
            private readonly Interop.Adsi.ADM_USERACCESSPERMISSION_ENUM permissionsForAccess;
            private readonly bool inheritPermissionsFromParent;
            private readonly bool setUserAsOwner;
            
            public CreateHomeDirectoryOperation(
                AdmObjectPipelined parentObject, string directoryPath, string driveLetter,
                ADM_USERACCESSPERMISSION_ENUM permissionsForAccess,
                bool inheritPermissionsFromParent, bool setUserAsOwner)
                : base(parentObject)
            {
                this.directoryPath = directoryPath;
                this.driveLetter = driveLetter;
                this.permissionsForAccess = permissionsForAccess;
                this.inheritPermissionsFromParent = inheritPermissionsFromParent;
                this.setUserAsOwner = setUserAsOwner;
            }

            /// <summary>
            /// Builds the display name by filling the create template with the name the base class
            /// supplies for this object.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ManageHomeDirectoryActionCreatePresentGeneralCapitalized,
                    ObjectNameForOperationName);
            }

            /// <summary>
            /// resolveValueRefs is passed to the path validator, so the same path may be checked
            /// differently depending on whether value references are to be resolved.
            /// </summary>
            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                HomeDirectoryArgumentValidator.CheckHomeDirectoryArg(directoryPath, "directoryPath", resolveValueRefs);

                if (UncPath.IsUncPath(directoryPath, false))
                {
                    HomeDirectoryArgumentValidator.CheckHomeDriveArg(driveLetter, "driveLetter");
                }

                // Copies every captured argument onto the action. ToCommand then binds the action
                // to the wrapped user with the client as sender.
                var action = new CreateHomeDirectoryAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    HomeDirectory = directoryPath,
                    HomeDrive = driveLetter,
                    UserAccessPermissions = permissionsForAccess,
                    InheritParentPermissions = inheritPermissionsFromParent,
                    SetUserAsOwner = setUserAsOwner
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Does no checking itself; the arguments are validated when the operation builds its
        /// command inside ExecuteOperation.
        /// </summary>
        public void CreateHomeDirectory(string directoryPath, string driveLetter, ADM_USERACCESSPERMISSION_ENUM permissionsForAccess, bool inheritPermissionsFromParent, bool setUserAsOwnerArg)
        {
            var operation = new CreateHomeDirectoryOperation(
                this, directoryPath, driveLetter,
                permissionsForAccess, inheritPermissionsFromParent, setUserAsOwnerArg);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Carries the destination folder and an optional share name. An empty or null share name
        /// selects a different display name, but both values are still passed to the action.
        /// </summary>
        class MoveHomeDirectoryOperation : PipelinedObjectOperation
        {
            private readonly string destinationFolderPath;
            private readonly string nameOfShare;

            public MoveHomeDirectoryOperation(
                AdmObjectPipelined parentObject, string destinationFolderPath, string nameOfShare)
                : base(parentObject)
            {
                this.destinationFolderPath = destinationFolderPath;
                this.nameOfShare = nameOfShare;
            }

            /// <summary>
            /// With no share name, e.g. null or "", the plain move template is used. With a share
            /// name such as "home$" the rename template is used instead.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                if (string.IsNullOrEmpty(nameOfShare))
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.ManageHomeDirectoryActionMovePresentGeneralCapitalized,
                        ObjectNameForOperationName);
                }
                else
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.ManageMoveHomeDirectoryActionRenameTargetObjectDefinedCapitalized,
                        ObjectNameForOperationName);
                }
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // Only the destination folder is validated; the share name reaches the action
                // unchecked.
                HomeDirectoryArgumentValidator.CheckDestinationFolderPathArg(destinationFolderPath, "destinationFolderPath", resolveValueRefs);

                var action = new MoveHomeDirectoryAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    DestinationFolder = destinationFolderPath,
                    ShareName = nameOfShare
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Builds the move operation and hands it to ExecuteOperation, which runs it through the
        /// pipeline like the other home-directory calls.
        /// </summary>
        public void MoveHomeDirectory(string destinationFolderPath, string nameOfShare)
        {
            var operation = new MoveHomeDirectoryOperation(this, destinationFolderPath, nameOfShare);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Carries the condition under which the home directory is deleted; the action receives it
        /// unchanged.
        /// </summary>
        class DeleteHomeDirectoryOperation : PipelinedObjectOperation
        {
            private readonly ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition;

            public DeleteHomeDirectoryOperation(AdmObjectPipelined parentObject,
                ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition)
                : base(parentObject)
            {
                this.homeDirectoryDeleteCondition = homeDirectoryDeleteCondition;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ManageHomeDirectoryActionDeleteTargetObjectDefinedCapitalized,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // No validation is needed here, since the only argument is an enum value copied
                // straight onto the action.
                var action = new DeleteHomeDirectoryAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    DeleteCondition = homeDirectoryDeleteCondition
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }
        /// <summary>
        /// Deletion is subject to the given condition; evaluating that condition is left to the
        /// action.
        /// </summary>
        public void DeleteHomeDirectory(ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition)
        {
            var operation = new DeleteHomeDirectoryOperation(this, homeDirectoryDeleteCondition);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Carries the share settings: the name, comment, connection limit, and access for everyone
        /// and for the user.
        /// </summary>
        class ShareHomeDirectoryOperation : PipelinedObjectOperation
        {
            private readonly string nameOfShare;
            private readonly string shareComment;
            private readonly int concurrentConnectionsLimit;
            private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone;
            private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForUser;
            
            public ShareHomeDirectoryOperation(AdmObjectPipelined parentObject,
                                               string nameOfShare, string shareComment, int concurrentConnectionsLimit,
                                               ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone,
                                               ADM_USERACCESSPERMISSION_ENUM permissionsForUser)
                : base(parentObject)
            {
                this.nameOfShare = nameOfShare;
                this.shareComment = shareComment;
                this.concurrentConnectionsLimit = concurrentConnectionsLimit;
                this.permissionsForEveryone = permissionsForEveryone;
                this.permissionsForUser = permissionsForUser;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ShareHomeDirectoryTargetObjectDefinedCapitalized,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // The share name and the connection limit are validated before the action is
                // built. The comment and both permission values are passed through unchecked.
                HomeDirectoryArgumentValidator.CheckShareNameArg(nameOfShare, "nameOfShare", resolveValueRefs);
                HomeDirectoryArgumentValidator.CheckUserLimitArg(concurrentConnectionsLimit, "concurrentConnectionsLimit");

                var action = new ShareHomeDirectoryAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    ShareName = nameOfShare,
                    Comment = shareComment,
                    UserLimit = concurrentConnectionsLimit,
                    EveryoneAccessPermissions = permissionsForEveryone,
                    UserAccessPermissions = permissionsForUser
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Arguments are validated later, inside CreateCommand, when ExecuteOperation runs the
        /// operation.
        /// </summary>
        public void ShareHomeDirectory(string nameOfShare, string shareComment, int concurrentConnectionsLimit,
                                       ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone,
                                       ADM_USERACCESSPERMISSION_ENUM permissionsForUser)
        {
            var operation = new ShareHomeDirectoryOperation(
                this, nameOfShare, shareComment, concurrentConnectionsLimit, permissionsForEveryone, permissionsForUser);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Has no parameters. It builds an action that stops sharing the user's home directory.
        /// </summary>
        class DeleteShareOperation : PipelinedObjectOperation
        {
            public DeleteShareOperation(AdmObjectPipelined parentObject)
                : base(parentObject)
            {
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.StopSharingTargetObjectDefinedCapitalized,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new DeleteHomeDirectoryShareAction(
                    ParentObject.ObjectInfo.ClientContext, false);
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Builds the stop-sharing operation for this user and runs it through ExecuteOperation.
        /// </summary>
        public void DeleteShare()
        {
            var operation = new DeleteShareOperation(this);
            ExecuteOperation(operation, false);
        }

        #endregion

        #region IAdmUser3 Members

        /// <summary>
        /// Same as GetRequestsForApproval, but restricted to the caller's date range instead of
        /// passing null bounds.
        /// </summary>
        public object GetRequestsForApproval2([In] Interop.Adsi.ApprovalRequests.ADM_APPROVALSTATE_ENUM requestStateArg, DateTime dateFromArg, DateTime dateToArg)
        {
            return ApprovalsHelper.GetRequestsForApproval(this, requestStateArg, dateFromArg, dateToArg);
        }

        /// <summary>
        /// Date-bounded version of GetApprovals.
        /// </summary>
        public object GetApprovals2([In] Interop.Adsi.ApprovalRequests.ADM_APPROVALSTATE_ENUM requestStateArg, DateTime dateFromArg, DateTime dateToArg)
        {
            return ApprovalsHelper.GetApprovals(this, requestStateArg, dateFromArg, dateToArg);
        }

        public void PingIAdmUser2()
        {
        }

        /// <summary>
        /// Carries the archive target path and compression level. The public method validates both
        /// before this operation is created.
        /// </summary>
        class ArchiveHomeDirectoryOperation : PipelinedObjectOperation
        {
            private readonly string archiveFilePath;
            private readonly int compressionLevel;

            public ArchiveHomeDirectoryOperation(AdmUserPipelined parentObject,
                string archiveFilePath, int compressionLevel)
                : base(parentObject)
            {
                this.archiveFilePath = archiveFilePath;
                this.compressionLevel = compressionLevel;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ArchiveHomeDirectoryPresentGeneralCapitalizedTemplate,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ArchiveHomeDirectoryAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    ArchiveFilePath = archiveFilePath,
                    CompressionLevel = compressionLevel
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Unlike the other home-directory calls, validation happens here, before the operation
        /// exists. An empty path or an out-of-range level therefore fails before ExecuteOperation
        /// is reached.
        /// </summary>
        public void ArchiveHomeDirectory(string archiveFilePathArg, int compressionLevelArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(archiveFilePathArg, "archiveFilePathArg");
            AdmUserHelper.ValidateArchiveCompressionLevel(compressionLevelArg, "compressionLevelArg");

            var operation = new ArchiveHomeDirectoryOperation(this, archiveFilePathArg, compressionLevelArg);
            ExecuteOperation(operation, false);
        }

        public void PingIAdmUser3()
        {
        }

        /// <summary>
        /// Keeps both time bounds typed as object so that a string or a DateTime, as CancelMeetings
        /// allows, reaches the action unchanged.
        /// </summary>
        class CancelMeetingsPipelinedOperation : PipelinedObjectOperation
        {
            private readonly object startTime;
            private readonly object endTime;

            public CancelMeetingsPipelinedOperation(
                AdmObjectPipelined parentObject, object startTime, object endTime)
                : base(parentObject)
            {
                this.startTime = startTime;
                this.endTime = endTime;
            }

            /// <summary>
            /// The display name uses the template without times, whatever bounds were supplied.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.CancelMeetingsWithoutTimePresentCapitalized,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new CancelMeetingsAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    StartTime = startTime,
                    EndTime = endTime
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Each bound must be a string or a DateTime, as enforced by ThrowIfNotStringAndNotTypeOf.
        /// The operation is then run with true, where most calls in this class pass false.
        /// </summary>
        public void CancelMeetings(object startTimeArg, object endTimeArg)
        {
            ExceptionHelper.ThrowIfNotStringAndNotTypeOf<DateTime>(startTimeArg, false);
            ExceptionHelper.ThrowIfNotStringAndNotTypeOf<DateTime>(endTimeArg, false);

            var operation = new CancelMeetingsPipelinedOperation(this, startTimeArg, endTimeArg);
            ExecuteOperation(operation, true);
        }

        #endregion
        
        #region IAdmUser4 Members

        public void PingIAdmUser4()
        {
        }

        /// <summary>
        /// Checks access first, creates the provider on the first call only, and returns the
        /// favorites for the requested storage id.
        /// </summary>
        public IAdmFavorites GetFavorites(FavoritesStorageId storageId)
        {
            // Only a configuration-set administrator or the user this object represents passes;
            // anyone else gets the COM exception raised by the check.
            EnsureCurrentUserIsBoundUserOrServiceAdmin();

            if (favoritesProvider == null)
            {
                favoritesProvider = new UserFavoritesProvider(this);
            }

            return favoritesProvider.GetFavorites(storageId);
        }

        #endregion

        #region IADsUser Members

        /// <summary>
        /// Not supported: the getter always throws the PropertyNotSupportedHResult COM exception.
        /// </summary>
        public string BadLoginAddress
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        /// <summary>
        /// Reads badPwdCount through Get and casts the value to int.
        /// </summary>
        public int BadLoginCount
        {
            get
            {
                return (int)Get("badPwdCount");
            }
        }

        /// <summary>
        /// The logon, logoff, failed-login and password-set times below share
        /// AdmUserHelper.GetDateTimeProperty and differ only in the attribute name passed.
        /// </summary>
        public DateTime LastLogin
        {
            get
            {
                return AdmUserHelper.GetDateTimeProperty(this, "lastLogon");
            }
        }

        public DateTime LastLogoff
        {
            get
            {
                return AdmUserHelper.GetDateTimeProperty(this, "lastLogoff");
            }
        }

        public DateTime LastFailedLogin
        {
            get
            {
                return AdmUserHelper.GetDateTimeProperty(this, "badPasswordTime");
            }
        }

        public DateTime PasswordLastChanged
        {
            get
            {
                return AdmUserHelper.GetDateTimeProperty(this, "pwdLastSet");
            }
        }

        #endregion

        #region IADsPerson Members

        /// <summary>
        /// The person properties in this region are read with Get and written with Put under LDAP
        /// attribute names that do not always match the property names.
        /// </summary>
        public string Description
        {
            get
            {
                return (string)Get("description");
            }
            set
            {
                Put("description", value);
            }
        }

        public string Division
        {
            get
            {
                return (string)Get("division");
            }
            set
            {
                Put("division", value);
            }
        }

        public string Department
        {
            get
            {
                return (string)Get("department");
            }
            set
            {
                Put("department", value);
            }
        }

        public string EmployeeID
        {
            get
            {
                return (string)Get("employeeID");
            }
            set
            {
                Put("employeeID", value);
            }
        }

        /// <summary>
        /// FullName maps to displayName, not to cn or name.
        /// </summary>
        public string FullName
        {
            get
            {
                return (string)Get("displayName");
            }
            set
            {
                Put("displayName", value);
            }
        }

        /// <summary>
        /// FirstName maps to givenName.
        /// </summary>
        public string FirstName
        {
            get
            {
                return (string)Get("givenName");
            }
            set
            {
                Put("givenName", value);
            }
        }

        /// <summary>
        /// LastName maps to the short attribute sn.
        /// </summary>
        public string LastName
        {
            get
            {
                return (string)Get("sn");
            }
            set
            {
                Put("sn", value);
            }
        }

        /// <summary>
        /// OtherName maps to middleName.
        /// </summary>
        public string OtherName
        {
            get
            {
                return (string)Get("middleName");
            }
            set
            {
                Put("middleName", value);
            }
        }

        /// <summary>
        /// NamePrefix maps to personalTitle.
        /// </summary>
        public string NamePrefix
        {
            get
            {
                return (string)Get("personalTitle");
            }
            set
            {
                Put("personalTitle", value);
            }
        }

        /// <summary>
        /// NameSuffix maps to generationQualifier.
        /// </summary>
        public string NameSuffix
        {
            get
            {
                return (string)Get("generationQualifier");
            }
            set
            {
                Put("generationQualifier", value);
            }
        }

        public string Title
        {
            get
            {
                return (string)Get("title");
            }
            set
            {
                Put("title", value);
            }
        }

        /// <summary>
        /// Manager is read and written as a plain string.
        /// </summary>
        public string Manager
        {
            get
            {
                return (string)Get("manager");
            }
            set
            {
                Put("manager", value);
            }
        }

        /// <summary>
        /// The phone, fax and seeAlso getters return GetEx's raw multi-valued result, while the
        /// office, postal and workstation getters below convert theirs to string arrays.
        /// </summary>
        public object TelephoneHome
        {
            get
            {
                return GetEx("homePhone");
            }
            set
            {
                Put("homePhone", value);
            }
        }

        public object TelephoneMobile
        {
            get
            {
                return GetEx("mobile");
            }
            set
            {
                Put("mobile", value);
            }
        }

        public object TelephoneNumber
        {
            get
            {
                return GetEx("telephoneNumber");
            }
            set
            {
                Put("telephoneNumber", value);
            }
        }

        public object TelephonePager
        {
            get
            {
                return GetEx("pager");
            }
            set
            {
                Put("pager", value);
            }
        }

        /// <summary>
        /// FaxNumber maps to facsimileTelephoneNumber.
        /// </summary>
        public object FaxNumber
        {
            get
            {
                return GetEx("facsimileTelephoneNumber");
            }
            set
            {
                Put("facsimileTelephoneNumber", value);
            }
        }

        /// <summary>
        /// GetEx returns the multi-valued attribute and AdsiConvert.ToArray&lt;string&gt; converts
        /// it into a string array for COM callers. The setter passes the caller's value to Put
        /// unchanged.
        /// </summary>
        public object OfficeLocations
        {
            get
            {
                return AdsiConvert.ToArray<string>(GetEx("physicalDeliveryOfficeName"));
            }
            set
            {
                Put("physicalDeliveryOfficeName", value);
            }
        }

        public object PostalAddresses
        {
            get
            {
                return AdsiConvert.ToArray<string>(GetEx("postalAddress"));
            }
            set
            {
                Put("postalAddress", value);
            }
        }

        public object PostalCodes
        {
            get
            {
                return AdsiConvert.ToArray<string>(GetEx("postalCode"));
            }
            set
            {
                Put("postalCode", value);
            }
        }

        public object SeeAlso
        {
            get
            {
                return GetEx("seeAlso");
            }
            set
            {
                Put("seeAlso", value);
            }
        }

        #endregion

        #region IADsUser Members

        /// <summary>
        /// Reads or sets the account-disable bit of the user-account-control flags through
        /// AdmUserHelper, leaving the other bits to the helper.
        /// </summary>
        public bool AccountDisabled
        {
            get
            {
                return AdmUserHelper.GetUserAccountControlFlag(this, ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
            }
            set
            {
                AdmUserHelper.SetUserAccountControlFlag(this, value, ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
            }
        }

        /// <summary>
        /// Expiration is read and written through AdmUserHelper rather than through a direct
        /// Get/Put of an attribute.
        /// </summary>
        public DateTime AccountExpirationDate
        {
            get
            {
                return AdmUserHelper.GetAccountExpirationDate(this);
            }
            set
            {
                AdmUserHelper.SetAccountExpirationDate(this, value);
            }
        }

        /// <summary>
        /// Not supported: both the getter and the setter throw the same COM exception.
        /// </summary>
        public int GraceLoginsAllowed
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        public int GraceLoginsRemaining
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        /// <summary>
        /// The lock state is read and changed through AdmUserHelper instead of a raw attribute.
        /// </summary>
        public bool IsAccountLocked
        {
            get
            {
                return AdmUserHelper.GetIsAccountLocked(this);
            }
            set
            {
                AdmUserHelper.SetIsAccountLocked(this, value);
            }
        }

        /// <summary>
        /// Returns the logonHours value exactly as Get returns it, without any conversion.
        /// </summary>
        public object LoginHours
        {
            get
            {
                return Get("logonHours");
            }
            set
            {
                Put("logonHours", value);
            }
        }

        /// <summary>
        /// LoginWorkstations maps to userWorkstations and is converted to a string array on read.
        /// </summary>
        public object LoginWorkstations
        {
            get
            {
                return AdsiConvert.ToArray<string>(GetEx("userWorkstations"));
            }
            set
            {
                Put("userWorkstations", value);
            }
        }

        public int MaxLogins
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        /// <summary>
        /// Reads maxStorage and casts it to int; the setter writes the int value back.
        /// </summary>
        public int MaxStorage
        {
            get
            {
                return (int)Get("maxStorage");
            }
            set
            {
                Put("maxStorage", value);
            }
        }

        /// <summary>
        /// The getter is computed by AdmUserHelper. Setting it is not supported and throws.
        /// </summary>
        public DateTime PasswordExpirationDate
        {
            get
            {
                return AdmUserHelper.GetPasswordExpirationDate(this);
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        public int PasswordMinimumLength
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        /// <summary>
        /// The stored flag means "not required", so the value is inverted. With the flag set,
        /// PasswordRequired is false, and setting true clears the flag.
        /// </summary>
        public bool PasswordRequired
        {
            get
            {
                return !AdmUserHelper.GetUserAccountControlFlag(
                                        this, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);
            }
            set
            {
                AdmUserHelper.SetUserAccountControlFlag(
                    this, !value, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);
            }
        }

        public bool RequireUniquePassword
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        #endregion

        #region IADsUser2 Members

        /// <summary>
        /// EmailAddress maps to mail.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return (string)Get("mail");
            }
            set
            {
                Put("mail", value);
            }
        }

        /// <summary>
        /// HomeDirectory maps to homeDirectory and is written with a plain Put, not through
        /// CreateHomeDirectory.
        /// </summary>
        public string HomeDirectory
        {
            get
            {
                return (string)Get("homeDirectory");
            }
            set
            {
                Put("homeDirectory", value);
            }
        }

        public object Languages
        {
            get
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
            set
            {
                throw new ComExceptionBuilder(PropertyNotSupportedHResult).CreateException();
            }
        }

        /// <summary>
        /// Profile maps to profilePath.
        /// </summary>
        public string Profile
        {
            get
            {
                return (string)Get("profilePath");
            }
            set
            {
                Put("profilePath", value);
            }
        }

        #endregion

        #region IADsUser3 Members

        /// <summary>
        /// LoginScript maps to scriptPath.
        /// </summary>
        public string LoginScript
        {
            get
            {
                return (string)Get("scriptPath");
            }
            set
            {
                Put("scriptPath", value);
            }
        }

        /// <summary>
        /// Picture is read and written as the raw thumbnailPhoto value.
        /// </summary>
        public object Picture
        {
            get
            {
                return Get("thumbnailPhoto");
            }
            set
            {
                Put("thumbnailPhoto", value);
            }
        }

        /// <summary>
        /// HomePage maps to wWWHomePage; the capitalisation is part of the attribute name.
        /// </summary>
        public string HomePage
        {
            get
            {
                return (string)Get("wWWHomePage");
            }
            set
            {
                Put("wWWHomePage", value);
            }
        }

        #endregion

        #region IADsUser Members

        /// <summary>
        /// Returns a membership view built over this user's memberOf attribute.
        /// </summary>
        public IADsMembers Groups()
        {
            return new AdsMembers(this, "memberOf");
        }

        /// <summary>
        /// Sets a new password without the old one, using ResetPasswordAction rather than
        /// ChangePasswordAction.
        /// </summary>
        class SetPasswordOperation : PipelinedObjectOperation
        {
            private readonly string newPassword;
            
            public SetPasswordOperation(AdmObjectPipelined parentObject, string newPassword)
                : base(parentObject)
            {
                this.newPassword = newPassword;                
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetPasswordPresentSpecificCapitalized,
                        ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ResetPasswordAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    Password = newPassword
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Only null is rejected here; an empty string is passed on to the operation.
        /// </summary>
        public void SetPassword(string newPassword)
        {
            if (newPassword == null)
            {
                throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, "newPassword");
            }

            var operation = new SetPasswordOperation(this, newPassword);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Carries both the old and the new password, which ChangePasswordAction needs.
        /// </summary>
        class ChangePasswordOperation : PipelinedObjectOperation
        {
            private readonly string newPassword;
            private readonly string oldPassword;

            public ChangePasswordOperation(AdmObjectPipelined parentObject,
                                           string newPassword, string oldPassword)
                : base(parentObject)
            {
                this.newPassword = newPassword;
                this.oldPassword = oldPassword;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ChangePasswordPresentSpecificCapitalized,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ChangePasswordAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    Password = newPassword,
                    OldPassword = oldPassword
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// The old password is checked before the new one, so if both are null the error names
        /// oldPassword.
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword)
        {
            if (oldPassword == null)
            {
                throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, "oldPassword");
            }
            if (newPassword == null)
            {
                throw new ArgumentException(Strings.ErrorPasswordCannotBeNull, "newPassword");
            }

            var operation = new ChangePasswordOperation(this, newPassword, oldPassword);
            ExecuteOperation(operation, false);
        }

        #endregion

        #region IAdmUserOwnProperties Members

        /// <summary>
        /// Reads the raw userParameters value and parses it. A missing attribute and a value that
        /// cannot be parsed both produce a default UserParamsValue, so the remote-session getters
        /// return default values rather than throwing.
        /// </summary>
        private UserParamsValue GetUserParametersValue()
        {
            object userParametersValue = null;
            try
            {
                userParametersValue = Get("userParameters");
            }
            catch (COMException ex)
            {
                // Only the property-not-found error is tolerated. The value then stays null and is
                // passed to CreateFromLdapValue as null.
                if (ex.ErrorCode != (int)AdsiHResult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
            }

            // Any exception from parsing, whatever its type, is replaced by a new default
            // UserParamsValue.
            try
            {
                return UserParamsValue.CreateFromLdapValue(userParametersValue);
            }
            catch (Exception)
            {
                return new UserParamsValue();
            }
        }

        /// <summary>
        /// The remote-session properties below share one pattern. The getter parses userParameters,
        /// and the setter parses it, changes one field and Puts the whole re-encoded value back.
        /// </summary>
        public string TerminalServicesProfilePath
        {
            get
            {
                return GetUserParametersValue().ProfilePath;
            }
            set
            {
                // Read, change, write. Because the full value is rewritten, an unparsable stored
                // value is replaced by defaults plus the one field being set.
                UserParamsValue userParams = GetUserParametersValue();
                userParams.ProfilePath = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public string TerminalServicesHomeDirectory
        {
            get
            {
                return GetUserParametersValue().HomeDirectory;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.HomeDirectory = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        /// <summary>
        /// The drive is read through AdmUserHelper.GetTerminalServicesHomeDrive instead of the
        /// HomeDrive field directly, while the setter writes HomeDrive as the other setters do.
        /// </summary>
        public string TerminalServicesHomeDrive
        {
            get
            {
                return AdmUserHelper.GetTerminalServicesHomeDrive(GetUserParametersValue());
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.HomeDrive = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        /// <summary>
        /// Integer settings such as AllowLogon are copied to and from UserParamsValue without range
        /// checks in this class.
        /// </summary>
        public int AllowLogon
        {
            get
            {
                return GetUserParametersValue().AllowLogon;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.AllowLogon = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int EnableRemoteControl
        {
            get
            {
                return GetUserParametersValue().EnableRemoteControl;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.EnableRemoteControl = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int MaxDisconnectionTime
        {
            get
            {
                return GetUserParametersValue().MaxDisconnectionTime;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.MaxDisconnectionTime = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int MaxConnectionTime
        {
            get
            {
                return GetUserParametersValue().MaxConnectionTime;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.MaxConnectionTime = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int MaxIdleTime
        {
            get
            {
                return GetUserParametersValue().MaxIdleTime;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.MaxIdleTime = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int ReconnectionAction
        {
            get
            {
                return GetUserParametersValue().ReconnectionAction;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.ReconnectionAction = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int BrokenConnectionAction
        {
            get
            {
                return GetUserParametersValue().BrokenConnectionAction;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.BrokenConnectionAction = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int ConnectClientDrivesAtLogon
        {
            get
            {
                return GetUserParametersValue().ConnectClientDrivesAtLogon;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.ConnectClientDrivesAtLogon = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int ConnectClientPrintersAtLogon
        {
            get
            {
                return GetUserParametersValue().ConnectClientPrintersAtLogon;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.ConnectClientPrintersAtLogon = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public int DefaultToMainPrinter
        {
            get
            {
                return GetUserParametersValue().DefaultToMainPrinter;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.DefaultToMainPrinter = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public string TerminalServicesWorkDirectory
        {
            get
            {
                return GetUserParametersValue().WorkDirectory;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.WorkDirectory = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        public string TerminalServicesInitialProgram
        {
            get
            {
                return GetUserParametersValue().InitialProgram;
            }
            set
            {
                UserParamsValue userParams = GetUserParametersValue();
                userParams.InitialProgram = value;
                Put("userParameters", userParams.ToLdapValue());
            }
        }

        /// <summary>
        /// Requires an earlier ReadProperties. A name not held in the container raises the
        /// property-not-in-cache COM exception rather than KeyNotFoundException.
        /// </summary>
        public string GetProperty(string propertyNameArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

            if (userPropertiesContainer == null)
            {
                throw new InvalidOperationException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorCallReadPropertiesTemplate,
                                                  "IAdmUserOwnProperties.GetProperty"));
            }
            // Checked first because the container's indexer would throw KeyNotFoundException for
            // the missing name.
            if (!userPropertiesContainer.Contains(propertyNameArg))
            {
                throw ((ComExceptionBuilder)new PropertyNotInCacheExceptionBuilder(propertyNameArg)).CreateException();
            }
            return userPropertiesContainer[propertyNameArg];
        }

        /// <summary>
        /// Changes only the in-memory container. Nothing is stored until WriteProperties runs.
        /// </summary>
        public void SetProperty(string propertyNameArg, string propertyValueArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

            if (userPropertiesContainer == null)
            {
                throw new InvalidOperationException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorCallReadPropertiesTemplate,
                                                  "IAdmUserOwnProperties.SetProperty"));
            }
            // A null value removes the name. SetProperty("x", null) followed by GetProperty("x")
            // raises the not-in-cache exception.
            if (propertyValueArg == null)
            {
                userPropertiesContainer.Remove(propertyNameArg);
            }
            else
            {
                userPropertiesContainer[propertyNameArg] = propertyValueArg;
            }
        }

        /// <summary>
        /// Loads the own-properties XML from the wrapped object into userPropertiesContainer,
        /// replacing any container from an earlier call.
        /// </summary>
        public void ReadProperties()
        {
            EnsureCurrentUserIsBoundUserOrServiceAdmin();

            byte[] data;
            try
            {
                // Read straight from the wrapped object, not through this object's Get, as the
                // byte array holding the serialized XML.
                data = (byte[])NonPipelinedObject.Get("adm-UserOwnProperties");
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != (int)AdsiHResult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
                // A user with no stored properties gets an empty container, so SetProperty and
                // WriteProperties work afterwards instead of failing.
                userPropertiesContainer = new UserPropertiesContainer();
                return;
            }

            // Deserializes the bytes with the type described by the XmlRoot and XmlSchemaProvider
            // attributes on the container class.
            userPropertiesContainer = (UserPropertiesContainer)
                XmlSerializationHelper.DeserializeObject(data);
        }

        /// <summary>
        /// Checks that ReadProperties has run before checking access, so a call without a read
        /// fails with InvalidOperationException whatever the caller's rights are.
        /// </summary>
        public void WriteProperties()
        {
            if (userPropertiesContainer == null)
            {
                throw new InvalidOperationException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorCallReadPropertiesTemplate,
                                                  "IAdmUserOwnProperties.WriteProperties"));
            }
            EnsureCurrentUserIsBoundUserOrServiceAdmin();

            // The container is serialized, Put on the wrapped object, and then committed with
            // SetInfoEx limited to this one attribute.
            byte[] data = XmlSerializationHelper.SerializeObject(userPropertiesContainer);
            NonPipelinedObject.Put("adm-UserOwnProperties", data);
            NonPipelinedObject.SetInfoEx("adm-UserOwnProperties");
        }

        /// <summary>
        /// Requires an earlier ReadProperties and returns a copy of the names currently held.
        /// </summary>
        public string[] GetAllPropertyNames()
        {
            if (userPropertiesContainer == null)
            {
                throw new InvalidOperationException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorCallReadPropertiesTemplate,
                                                  "GetAllPropertyNames"));
            }
            return userPropertiesContainer.GetNames();
        }

        public void PingIAdmUserOwnProperties2()
        {
        }

        #endregion

        #region IAdmExchangeMailboxOps2 Members

        /// <summary>
        /// Runs a generic mailbox task operation of the create-mailbox type, passing the alias and
        /// database path through without checking them here.
        /// </summary>
        public void CreateMailbox(string aliasArg, string storageDatabasePathArg)
        {
            var operation = new ExchangeTaskPipelinedOperation(
                this,
                ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX,
                aliasArg,
                storageDatabasePathArg);
            ExecuteOperation(operation, false);
        }

        public void DeleteMailbox()
        {
            // Refused before any operation is built when the recipient is at the master account.
            // The error carries ErrorDsUnwillingToPerform converted to an HRESULT.
            if (RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
            {
                throw new DirectoryComException(
                    AdsiStrings.ErrorDeleteMailboxOperationNotSupportedMasterAccount,
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }

            var operation = new ExchangeTaskPipelinedOperation(
                this,
                ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Same as CreateMoveMailboxRequest with no archive target and both item limits set to 0.
        /// </summary>
        public void MoveMailbox(string targetStorageDatabasePathArg)
        {
            CreateMoveMailboxRequest(targetStorageDatabasePathArg, null, 0, 0);
        }

        /// <summary>
        /// Read from the wrapped object after casting it to AdmUser.
        /// </summary>
        public ADM_EXCHANGE_MAILBOXTYPE_ENUM MailboxType
        {
            get
            {
                return ((AdmUser)NonPipelinedObject).MailboxType;
            }
        }

        #endregion

        #region IAdmExchangeMailboxOps3 Members

        /// <summary>
        /// Only the domain, logon name and name are checked for null or empty. The other arguments
        /// go to the task operation as given.
        /// </summary>
        public void CreateLinkedMailbox(
            string mailboxDomainArg, string userLogonNameArg,
            string nameArg, IAdmObjectReference organizationalUnitArg,
            string aliasArg, IADs storageDatabasePathArg,
            IAdmObjectReference addressBookPolicyArg, bool needBuildUniqueNamesArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(mailboxDomainArg, "mailboxDomainArg");
            ExceptionHelper.ThrowIfNullOrEmpty(userLogonNameArg, "userLogonNameArg");
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "nameArg");

            var operation = new ExchangeTaskPipelinedOperation(
                this,
                ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX,
                nameArg,
                userLogonNameArg,
                organizationalUnitArg,
                aliasArg,
                storageDatabasePathArg,
                mailboxDomainArg,
                addressBookPolicyArg,
                needBuildUniqueNamesArg);
            // Run with true, unlike most operations here, which pass false.
            ExecuteOperation(operation, true);
        }

        public void PingIAdmExchangeMailboxOps2()
        {
        }

        #endregion

        #region IAdmExchangeMailboxOps Members

        /// <summary>
        /// Converts the mailbox to the requested type. If the mailbox already has that type, no
        /// command is produced.
        /// </summary>
        class ConvertMailboxPipelinedOperation : PipelinedObjectOperation
        {
            private readonly ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;
            
            public ConvertMailboxPipelinedOperation(
                AdmObjectPipelined parentObject, ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType)
                : base(parentObject)
            {
                this.mailboxType = mailboxType;
            }

            /// <summary>
            /// Picks the display template matching the target type.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                string template;
                switch (mailboxType)
                {
                    case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                        template = ActionNameTemplates.ConvertToRegularMailboxPresentCapitalized;
                        break;

                    case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                        template = ActionNameTemplates.ConvertToSharedMailboxPresentCapitalized;
                        break;

                    case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                        template = ActionNameTemplates.ConvertToRoomMailboxPresentCapitalized;
                        break;

                    case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                        template = ActionNameTemplates.ConvertToEquipmentrMailboxPresentCapitalized;
                        break;

                    // A value outside the four known types yields a null name, not NotAvailable as
                    // in the move and export operations.
                    default:
                        return null;
                }

                return string.Format(CultureInfo.CurrentCulture, template, ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // The current type is read from the wrapped object through the mailbox-ops
                // interfaces when the command is built, not when the operation is constructed.
                ADM_EXCHANGE_MAILBOXTYPE_ENUM currentMailboxType =
                    ((IAdmExchangeMailboxOps2)(IAdmExchangeMailboxOps3)ParentObject.NonPipelinedObject).MailboxType;

                // Each of the four checks returns null when source and target match. For example,
                // a shared mailbox asked to become shared gets no command, while a room mailbox
                // asked to become shared does.
                if (currentMailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_USER &&
                    mailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR)
                {
                    return null;
                }

                if (currentMailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_SHARED &&
                    mailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED)
                {
                    return null;
                }

                if (currentMailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_ROOM &&
                    mailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM)
                {
                    return null;
                }

                if (currentMailboxType == ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_EQUIPMENT &&
                    mailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT)
                {
                    return null;
                }

                // Reached only when the current type differs from the target, or is a type none of
                // the checks above compare.
                var convertAction = new ConvertMailboxAction(ParentObject.ObjectInfo.ClientContext, false)
                {
                    MailboxType = mailboxType
                };
                return convertAction.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Wrapper that converts to the regular type through ConvertMailboxTo.
        /// </summary>
        public void ConvertToRegularMailbox()
        {
            ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR);
        }

        public void ConvertToSharedMailbox()
        {
            ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED);
        }

        /// <summary>
        /// Builds the conversion operation and runs it with ExecuteOperation.
        /// </summary>
        public void ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxTypeArg)
        {
            var operation = new ConvertMailboxPipelinedOperation(this, mailboxTypeArg);
            ExecuteOperation(operation, false);
        }

        #endregion

        #region IAdmMoveExchangeMailboxOps2 Members

        /// <summary>
        /// One operation class for the four move-request modes: create, get, cancel and delete.
        /// Each constructor fixes the mode and sets only the fields that mode uses; the others keep
        /// their defaults.
        /// </summary>
        class MoveExchangeMailboxOperation : PipelinedObjectOperation
        {
            private readonly ADM_MOVEMAILBOXACTION_MODE_ENUM mode;
            private readonly string primaryMailboxTargetDatabasePath;
            private readonly string archiveMailboxTargetDatabasePath;
            private readonly int badItemLimit;
            private readonly int largeItemLimit;
            private readonly bool includeReport;
            /// <summary>
            /// Filled by ProcessResult after execution and read by GetMoveMailboxRequestInfo.
            /// </summary>
            private object result;
            
            /// <summary>
            /// Create-request constructor: target database paths plus the bad-item and large-item
            /// limits.
            /// </summary>
            public MoveExchangeMailboxOperation(AdmObjectPipelined parentObject,
                string primaryMailboxTargetDatabasePath,
                string archiveMailboxTargetDatabasePath,
                int badItemLimit,
                int largeItemLimit)
                : base(parentObject)
            {
                this.mode = ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST;
                this.primaryMailboxTargetDatabasePath = primaryMailboxTargetDatabasePath;
                this.archiveMailboxTargetDatabasePath = archiveMailboxTargetDatabasePath;
                this.badItemLimit = badItemLimit;
                this.largeItemLimit = largeItemLimit;
            }

            /// <summary>
            /// Get-request constructor: only the report flag is kept.
            /// </summary>
            public MoveExchangeMailboxOperation(
                AdmObjectPipelined parentObject, bool includeReport)
                : base(parentObject)
            {
                this.mode = ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_GETREQUEST;
                this.includeReport = includeReport;
            }

            /// <summary>
            /// Used for cancel and delete. The paths stay null and the limits 0, and CreateCommand
            /// does not read them in these modes.
            /// </summary>
            public MoveExchangeMailboxOperation(
                AdmObjectPipelined parentObject, ADM_MOVEMAILBOXACTION_MODE_ENUM mode)
                : base(parentObject)
            {
                this.mode = mode;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                string template;
                switch (mode)
                {
                    case ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST:
                        template = ActionNameTemplates.ExchangeMoveMailboxPresentCapitalizedTemplate;
                        break;

                    case ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_GETREQUEST:
                        template = ActionNameTemplates.ExchangeGetMoveMailboxRequestPresentCapitalizedTemplate;
                        break;

                    case ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST:
                        template = ActionNameTemplates.ExchangeCancelMoveMailboxRequestPresentCapitalizedTemplate;
                        break;

                    case ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST:
                        template = ActionNameTemplates.ExchangeDeleteMoveMailboxRequestPresentCapitalizedTemplate;
                        break;

                    // An unknown mode gets the NotAvailable text rather than an exception.
                    default:
                        return Strings.NotAvailable;
                }

                return string.Format(CultureInfo.CurrentCulture, template, ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // Runs before the action is created, so the object's binding state is checked as
                // soon as the command is requested.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();

                var action = new MoveExchangeMailboxAction(ParentObject.ObjectInfo.ClientContext, false);

                action.Mode = mode;

                if (mode == ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST)
                {
                    // A database object is bound only for a non-empty path. MoveMailbox passes
                    // null for the archive, so ArchiveMailboxTargetDatabase is left unset.
                    if (!string.IsNullOrEmpty(primaryMailboxTargetDatabasePath))
                    {
                        action.PrimaryMailboxTargetDatabase = 
                            (IAdmExchangeStorageDatabase)AdmObjectBinder.BindToObject(
                                new AdsPath(primaryMailboxTargetDatabasePath),
                                ParentObject.ObjectInfo.ClientContext, false);
                    }

                    if (!string.IsNullOrEmpty(archiveMailboxTargetDatabasePath))
                    {
                        action.ArchiveMailboxTargetDatabase =
                            (IAdmExchangeStorageDatabase)AdmObjectBinder.BindToObject(
                                new AdsPath(archiveMailboxTargetDatabasePath),
                                ParentObject.ObjectInfo.ClientContext, false);
                    }

                    // The limits are copied only in create mode. For the other modes the action
                    // keeps its own defaults.
                    action.BadItemLimit = badItemLimit;
                    action.LargeItemLimit = largeItemLimit;
                }
                else if (mode == ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_GETREQUEST)
                {
                    action.IncludeReport = includeReport;
                }

                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            /// <summary>
            /// Stores the command's result as given, without casting; callers cast it to the type
            /// they expect.
            /// </summary>
            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }

                result = command.Result;
            }

            public object Result
            {
                get
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// Passes all four values to the create-mode constructor and runs the operation.
        /// </summary>
        public void CreateMoveMailboxRequest(
            string primaryMailboxTargetDatabasePathArg, string archiveMailboxTargetDatabasePathArg,
            int badItemLimitArg, int largeItemLimitArg)
        {
            var operation = new MoveExchangeMailboxOperation(
                this, primaryMailboxTargetDatabasePathArg, archiveMailboxTargetDatabasePathArg,
                badItemLimitArg, largeItemLimitArg);

            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Runs the get-mode operation and casts the stored result to the request-info interface.
        /// </summary>
        public IAdmMoveExchangeMailboxRequestInfo GetMoveMailboxRequestInfo(bool includeReportArg)
        {
            var operation = new MoveExchangeMailboxOperation(this, includeReportArg);
            ExecuteOperation(operation, false);
            return (IAdmMoveExchangeMailboxRequestInfo)operation.Result;
        }

        /// <summary>
        /// Builds the operation in cancel mode, which sets only the mode on the action, and runs
        /// it.
        /// </summary>
        public void CancelMoveMailboxRequest()
        {
            var operation = new MoveExchangeMailboxOperation(this, ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST);
            ExecuteOperation(operation, false);
        }

        public void DeleteMoveMailboxRequest()
        {
            var operation = new MoveExchangeMailboxOperation(this, ADM_MOVEMAILBOXACTION_MODE_ENUM.ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST);
            ExecuteOperation(operation, false);
        }

        public void PingIAdmMoveExchangeMailboxOps()
        {
        }

        #endregion

        #region IAdmExportExchangeMailboxOps Members

        /// <summary>
        /// One operation class for the four export-request modes. The public methods pass null, 0
        /// or false for the fields a mode does not use.
        /// </summary>
        class ExportExchangeMailboxOperation : PipelinedObjectOperation
        {
            private readonly ADM_EXPORTMAILBOXACTION_MODE_ENUM actionMode;

            private readonly string filePath;
            private readonly int badItemsLimit;
            private readonly int largeItemsLimit;
            
            private readonly string requestId;
            private readonly bool includeReport;

            /// <summary>
            /// Filled by ProcessResult. Create mode returns it as a string, get-status mode as a
            /// request-info object.
            /// </summary>
            private object result;

            public ExportExchangeMailboxOperation(
                AdmObjectPipelined parentObject,
                ADM_EXPORTMAILBOXACTION_MODE_ENUM actionMode,
                string filePath, int badItemsLimit, int largeItemsLimit,
                string requestId, bool includeReport)
                : base(parentObject)
            {
                this.actionMode = actionMode;
                
                this.filePath = filePath;
                this.requestId = requestId;

                this.badItemsLimit = badItemsLimit;
                this.largeItemsLimit = largeItemsLimit;
                this.includeReport = includeReport;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                string template;
                switch (actionMode)
                {
                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
                        template = ActionNameTemplates.CreateExportMailboxRequestPresentGeneralCapitalizedTemplate;
                        break;

                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
                        template = ActionNameTemplates.GetExportMailboxRequestStatusPresentCapitalizedTemplate;
                        break;

                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
                        template = ActionNameTemplates.CancelExportMailboxRequestPresentCapitalizedTemplate;
                        break;

                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
                        template = ActionNameTemplates.DeleteExportMailboxRequestPresentCapitalizedTemplate;
                        break;

                    default:
                        return Strings.NotAvailable;
                }

                return string.Format(CultureInfo.CurrentCulture, template, ObjectNameForOperationName);
            }

            /// <summary>
            /// The action receives only the fields its mode needs, as selected by the switch below.
            /// </summary>
            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ExportExchangeMailboxAction(ParentObject.ObjectInfo.ClientContext, false);

                action.Mode = actionMode;

                switch (actionMode)
                {
                    // Create mode needs the target file path and both item limits. The request id
                    // is null here.
                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
                        action.FilePath = filePath;
                        action.BadItemLimit = badItemsLimit;
                        action.LargeItemLimit = largeItemsLimit;
                        break;

                    // Status mode needs the request id and whether to include the report.
                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
                        action.RequestId = requestId;
                        action.IncludeReport = includeReport;
                        break;

                    // Cancel and delete both need only the request id.
                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
                    case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
                        action.RequestId = requestId;
                        break;

                    // An unknown mode throws here, while the name builder above returns
                    // NotAvailable for the same value.
                    default:
                        throw new InvalidOperationException();
                }

                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }
                result = command.Result;
            }

            public object Result
            {
                get
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// The file path must be non-empty. The command's result is returned cast to string.
        /// </summary>
        public string CreateMailboxExportRequest(string filePathArg, int badItemLimitArg, int largeItemLimitArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(filePathArg, "filePathArg");

            var operation = new ExportExchangeMailboxOperation(
                this, ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST,
                filePathArg, badItemLimitArg, largeItemLimitArg, null, false);
            ExecuteOperation(operation, false);
            return (string)operation.Result;
        }

        /// <summary>
        /// The request id must be non-empty. The result is cast to the export request-info
        /// interface.
        /// </summary>
        public IAdmExportExchangeMailboxRequestInfo GetMailboxExportRequestInfo(
            string requestIdArg, bool includeReportArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, "requestIdArg");

            var operation = new ExportExchangeMailboxOperation(
                this, ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS,
                null, 0, 0, requestIdArg, includeReportArg);
            ExecuteOperation(operation, false);
            return (IAdmExportExchangeMailboxRequestInfo)operation.Result;
        }

        /// <summary>
        /// Requires a non-empty request id and builds a cancel-mode operation that passes only that
        /// id.
        /// </summary>
        public void CancelMailboxExportRequest(string requestIdArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, "requestIdArg");

            var operation = new ExportExchangeMailboxOperation(
                this, ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST,
                null, 0, 0, requestIdArg, false);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Same as CancelMailboxExportRequest, but in delete mode.
        /// </summary>
        public void DeleteMailboxExportRequest(string requestIdArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(requestIdArg, "requestIdArg");

            var operation = new ExportExchangeMailboxOperation(
                this, ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST,
                null, 0, 0, requestIdArg, false);
            ExecuteOperation(operation, false);
        }

        public void PingIAdmExportExchangeMailboxOps()
        {
        }

        #endregion

        #region IAdmPasswordSelfServiceOps2 Members

        /// <summary>
        /// Read directly from the wrapped object's self-service interface, not through an
        /// operation.
        /// </summary>
        public bool IsEnrolled
        {
            get { return ((IAdmPasswordSelfServiceOps)NonPipelinedObject).IsEnrolled; }
        }

        /// <summary>
        /// The effective and enrollment policy DNs come from AdmUserHelper and may differ from each
        /// other.
        /// </summary>
        public string EffectivePolicyDN
        {
            get { return AdmUserHelper.GetEffectivePolicyDN(this); }
        }

        public string EnrollmentPolicyDN
        {
            get { return AdmUserHelper.GetEnrollmentPolicyDN(this); }
        }

        public void PingPasswordSelfServiceOps()
        {
        }


        /// <summary>
        /// Fetches the enrollment parameters for one policy type. The result may be null, which
        /// GetEnrollmentParameters turns into an error.
        /// </summary>
        class GetEnrollmentParametersOperation : PipelinedObjectOperation
        {
            private IAdmPasswordSelfServiceEnrollmentParameters result;
            private readonly ADM_PSSPOLICYTYPE_ENUM policyType;
            
            public GetEnrollmentParametersOperation(AdmObjectPipelined parentObject, ADM_PSSPOLICYTYPE_ENUM policyType)
                : base(parentObject)
            {
                this.policyType = policyType;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.GetEnrollmentParamsPresentCapitalizedTemplate,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new GetPasswordSelfServiceEnrollmentParametersAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    PolicyType = policyType
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            /// <summary>
            /// The base processing runs before the result is cast and stored.
            /// </summary>
            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }
                base.ProcessResult(command);

                result = (IAdmPasswordSelfServiceEnrollmentParameters) command.Result;
            }

            public IAdmPasswordSelfServiceEnrollmentParameters Result
            {
                get
                {
                    return result;
                }
            }
        }

        public IAdmPasswordSelfServiceEnrollmentParameters GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM policyTypeArg)
        {
            var operation = new GetEnrollmentParametersOperation(this, policyTypeArg);
            ExecuteOperation(operation, false);

            // A null result means no parameters were found, reported as ErrorNoEffectivePolicy
            // with the ErrorDsNoSuchObject code.
            if (operation.Result == null)
            {
                throw new DirectoryComException(
                    PasswordSelfServiceStrings.ErrorNoEffectivePolicy,
                    ComHresult.FromWin32(ErrorDsNoSuchObject));
            }

            return operation.Result;
        }


        /// <summary>
        /// One class for both enrolling and disenrolling. Null enrollment info means disenroll, as
        /// shown by the name template choice.
        /// </summary>
        class SetEnrollmentInfoOperation : PipelinedObjectOperation
        {
            private readonly IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfo;

            public SetEnrollmentInfoOperation(
                AdmObjectPipelined parentObject, 
                IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfo)
                : base(parentObject)
            {
                this.enrollmentInfo = enrollmentInfo;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                string template;
                // Null info selects the disenroll template; anything else selects the enroll
                // template.
                if (enrollmentInfo == null)
                {
                    template = ActionNameTemplates.DisenrollPresentCapitalizedTemplate;
                }
                else
                {
                    template = ActionNameTemplates.EnrollPresentGeneralCapitalizedTemplate;
                }

                return string.Format(CultureInfo.CurrentCulture, template, ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new SetPasswordSelfServiceEnrollmentInfoAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    EnrollmentInfo = enrollmentInfo
                };
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Null is rejected here because inside SetEnrollmentInfoOperation null means disenroll.
        /// Without this check EnrollUser(null) would disenroll the user.
        /// </summary>
        public void EnrollUser(IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfoArg)
        {
            if (enrollmentInfoArg == null)
            {
                throw new ArgumentNullException("enrollmentInfoArg");
            }

            var operation = new SetEnrollmentInfoOperation(this, enrollmentInfoArg);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Passes null on purpose to request disenrollment.
        /// </summary>
        public void DisenrollUser()
        {
            var operation = new SetEnrollmentInfoOperation(this, null);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Delegated to AdmUserHelper; no pipelined operation is built.
        /// </summary>
        public void UnblockUser()
        {
            AdmUserHelper.UnblockUser(this);
        }

        #endregion

        #region IAdmPasswordSelfServiceOps2 Members

        /// <summary>
        /// Read directly from the wrapped object.
        /// </summary>
        public int VerificationCodeLength
        {
            get 
            {
                return ((IAdmPasswordSelfServiceOps2) NonPipelinedObject).VerificationCodeLength;
            }
        }

        public string SendVerificationCodeViaSms(string mobileNumberArg)
        {
            try
            {
                return ((IAdmPasswordSelfServiceOps2)NonPipelinedObject).SendVerificationCodeViaSms(mobileNumberArg);
            }
            catch (COMException)
            {
                // A COMException is rethrown unchanged, so the general handler below does not wrap
                // it and replace its HRESULT.
                throw;
            }
            catch (Exception ex)
            {
                // COM implementation omits all exceptions except of COMException
                throw new DirectoryComException(ex.Message, unchecked((int) 0x80004005));
            }
        }

        /// <summary>
        /// No wrapping here: any exception from the wrapped call reaches the caller as it is.
        /// </summary>
        public string SendVerificationCodeViaEmail(string emailArg)
        {
            return ((IAdmPasswordSelfServiceOps2)NonPipelinedObject).SendVerificationCodeViaEmail(emailArg);
        }

        public void PingIAdmPasswordSelfServiceOps2()
        {
        }


        #endregion

        #region IAdmLyncOps2 Members

        /// <summary>
        /// Reads the msRTCSIP-UserEnabled attribute as a bool through AdsiHelper.
        /// </summary>
        public bool IsLyncEnabled
        {
            get
            {
                return AdsiHelper.GetAttributeValue<bool>(this, "msRTCSIP-UserEnabled", false, false);
            }
        }

        /// <summary>
        /// Forwards to LyncEnable3 with no policy list, voice policy or dial plan policy.
        /// </summary>
        public void LyncEnable(string poolFqdnArg, string sipAddressArg,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg,
            string lineUriArg, string lineServerUriArg)
        {
            LyncEnable3(
                poolFqdnArg, sipAddressArg, telephonyOptionsArg,
                lineUriArg, lineServerUriArg, null, null, null);
        }

        /// <summary>
        /// One class for enabling and disabling. The enable constructor records all settings; the
        /// disable constructor sets only the flag.
        /// </summary>
        class LyncEnableDisableOperation : PipelinedObjectOperation
        {
            private readonly bool enable;
            private readonly string pool;
            private readonly string sipAddress;
            private readonly ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions;
            private readonly string lineUri;
            private readonly string lineServerUri;
            private readonly IAdmLyncPolicy[] policies;
            private readonly IAdmLyncPolicy voicePolicy;
            private readonly IAdmLyncPolicy dialPlanPolicy;
            
            public LyncEnableDisableOperation(
                AdmObjectPipelined parentObject,
                string pool,
                string sipAddress,
                ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions,
                string lineUri, string lineServerUri,
                IAdmLyncPolicy[] policies, IAdmLyncPolicy voicePolicy,
                IAdmLyncPolicy dialPlanPolicy)
                : base(parentObject)
            {
                // Marks the operation as enable so that CreateCommand copies the settings below
                // onto the action.
                this.enable = true;

                this.pool = pool;
                this.sipAddress = sipAddress;
                this.telephonyOptions = telephonyOptions;
                this.lineUri = lineUri;
                this.lineServerUri = lineServerUri;
                this.policies = policies;
                this.voicePolicy = voicePolicy;
                this.dialPlanPolicy = dialPlanPolicy;
            }

            /// <summary>
            /// Disable constructor: every setting stays at its default and is not copied to the
            /// action.
            /// </summary>
            public LyncEnableDisableOperation(AdmObjectPipelined parentObject)
                : base(parentObject)
            {
                this.enable = false;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                if (enable)
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.LyncEnablePresentCapitalizedTemplate,
                        ObjectNameForOperationName);
                }
                else
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.LyncDisablePresentCapitalizedTemplate, 
                        ObjectNameForOperationName);
                }
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // Checked before the action is built, as in the move-mailbox and mobile-device
                // operations.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
                
                var action = new LyncEnableDisableAction(
                    ParentObject.ObjectInfo.ClientContext, false);

                action.Enable = enable;

                // Settings are copied only when enabling. A disable action carries just Enable =
                // false.
                if (enable)
                {
                    action.Pool = pool;
                    action.SipAddress = sipAddress;
                    action.TelephonyOptions = telephonyOptions;
                    action.LineUri = lineUri;
                    action.LineServerUri = lineServerUri;
                    action.VoicePolicy = voicePolicy;
                    action.DialPlanPolicy = dialPlanPolicy;
                    action.Policies = policies;
                }
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        public void LyncDisable()
        {
            var operation = new LyncEnableDisableOperation(this);
            ExecuteOperation(operation, false);
        }

        /// <summary>
        /// Delegated to AdmLyncHelper rather than run as an operation.
        /// </summary>
        public string GetLyncPoolFqdn()
        {
            return AdmLyncHelper.GetLyncPoolFqdn(this);
        }

        #endregion

        #region IAdmLyncOps3 Members

        /// <summary>
        /// Forwards the policy list to LyncEnable3, with no voice or dial plan policy.
        /// </summary>
        public void LyncEnable2(string poolFqdnArg, string sipAddressArg,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg,
            string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg)
        {
            LyncEnable3(
                poolFqdnArg, sipAddressArg, telephonyOptionsArg,
                lineUriArg, lineServerUriArg, policiesArg, null, null);
        }

        public void PingIAdmLyncOps2()
        {
        }

        /// <summary>
        /// All three enable overloads end here and run the same enable operation.
        /// </summary>
        public void LyncEnable3(string poolFqdnArg, string sipAddressArg,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg,
            string lineServerUriArg, IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy,
            IAdmLyncPolicy dialPlanPolicy)
        {
            var operation = new LyncEnableDisableOperation(
                this,
                poolFqdnArg, sipAddressArg, telephonyOptionsArg,
                lineUriArg, lineServerUriArg, policiesArg, voicePolicy,
                dialPlanPolicy);
            ExecuteOperation(operation, false);
        }

        public void PingIAdmLyncOps3()
        {
        }

        #endregion

        #region IActionLogAwareObject Members

        /// <summary>
        /// Explicit interface implementation that forwards to the public GetActionLog.
        /// </summary>
        IAdmActionLog IActionLogAwareObject.GetActionLog()
        {
            return GetActionLog();
        }

        #endregion

        #region IAdmM365Account

        public string AssociatedTenantDN
        {
            get { return AdmUserHelper.GetAssociatedTenantDN(this); }
        }

        /// <summary>
        /// Read directly from the wrapped object's M365 interface.
        /// </summary>
        public Guid M365ObjectId 
        { 
            get
            {
                return ((IAdmM365Account)NonPipelinedObject).M365ObjectId;
            }
        }
        
        /// <summary>
        /// Delegated to AdmUserHelper with a fixed true argument.
        /// </summary>
        public IAdmM365AccountProperties GetMicrosoft365Properties()
        {            
            return AdmUserHelper.GetMicrosoft365Properties(this, true);
        }

        /// <summary>
        /// Null is rejected before the helper is called.
        /// </summary>
        public void SetMicrosoft365Properties(IAdmM365AccountProperties propertiesArg)
        {
            if (propertiesArg == null)
            {
                throw new ArgumentNullException("propertiesArg");
            }            

            AdmUserHelper.SetMicrosoft365Properties(this, propertiesArg);            
        }

        /// <summary>
        /// The helper fills warningArg and returns whether the services validate.
        /// </summary>
        public bool ValidateServices(string skuPartNumberArg, IAdmM365Service[] servicesArg, out string warningArg)
        {
            return AdmUserHelper.ValidateServices(this, skuPartNumberArg, servicesArg, out warningArg);
        }

        /// <summary>
        /// Takes no parameters; the action signs the user out of all M365 sessions.
        /// </summary>
        class RevokeM365SignInSessionsPipelinedOperation : PipelinedObjectOperation
        {
            public RevokeM365SignInSessionsPipelinedOperation(
                AdmObjectPipelined parentObject)
                : base(parentObject)
            {
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.SignOutOfAllSessionsTemplate,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new RevokeM365SignInSessionsAction(
                    ParentObject.ObjectInfo.ClientContext, false);
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }
        }

        /// <summary>
        /// Run with true, like CancelMeetings and CreateLinkedMailbox.
        /// </summary>
        public void RevokeM365SignInSessions()
        {
            var operation = new RevokeM365SignInSessionsPipelinedOperation(this);
            ExecuteOperation(operation, true);
        }

        #endregion

        #region IExchangeMailboxParametersLoader

        /// <summary>
        /// Forwarded straight to the wrapped object.
        /// </summary>
        public bool[] FetchAutoMappings(System.Collections.Generic.IList<AdmObjectReference> objectReferences)
        {
            return ((IExchangeMailboxParametersLoader)NonPipelinedObject).FetchAutoMappings(objectReferences);
        }

        #endregion

        #region IExchangeParametersLoader

        /// <summary>
        /// Reads the user's mobile devices through a command and converts the returned property
        /// list into a device collection.
        /// </summary>
        class GetExchangeMobileDevicesOperation : PipelinedObjectOperation
        {
            private AdmExchangeMobileDeviceCollection result;

            public GetExchangeMobileDevicesOperation(AdmObjectPipelined parentObject) 
                : base(parentObject)
            {
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.GetMobileDevicesPresentCapitalized,
                        ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                // Checked before the action is built; the action itself needs no extra settings.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
                var action = new GetExchangeMobileDevicesAction(ParentObject.ObjectInfo.ClientContext, false);
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(ICommand command)
            {
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }
                base.ProcessResult(command);

                // The command result is expected to be a property list, from which
                // ExtractMobileDevices reads the device attribute.
                IAdmPropertyList propertyList = (IAdmPropertyList) command.Result;

                result = ExtractMobileDevices(propertyList);
            }

            public AdmExchangeMobileDeviceCollection Result
            {
                get
                {
                    return result;
                }
            }

            /// <summary>
            /// Returns an empty collection when the attribute is missing or has no values.
            /// Otherwise the first value is parsed as XML.
            /// </summary>
            private static AdmExchangeMobileDeviceCollection ExtractMobileDevices(IAdmPropertyList propertyList)
            {
                if (!AdmPropertyList.IsEntryInCache(propertyList, "adm-MsExchMobileDevices"))
                {
                    return new AdmExchangeMobileDeviceCollection();
                }

                string[] rawValues = AdsPropertyEntry.ExtractRawValues<string>(
                    (IADsPropertyEntry)((IADsPropertyList)propertyList).Item("adm-MsExchMobileDevices"), false);

                if (rawValues.Length == 0)
                {
                    return new AdmExchangeMobileDeviceCollection();
                }

                // Only the first raw value is read. If the attribute held two values, the second
                // would be ignored.
                return AdmExchangeMobileDeviceCollection.FromXml(rawValues[0]);
            }
        }

        public AdmExchangeMobileDeviceCollection FetchMobileDevices()
        {
            var operation = new GetExchangeMobileDevicesOperation(this);
            // Calls Execute on the operation directly instead of going through ExecuteOperation,
            // then reads the collection stored by ProcessResult.
            operation.Execute(false);
            return operation.Result;
        }

        #endregion

        #region IAdmTotpEnrollmentOps

		/// <summary>
		/// Enrolls the user in a TOTP application, using the given secret key and a one-time
		/// password.
		/// </summary>
		class EnrollTotpPipelinedOperation : PipelinedObjectOperation
		{
			private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM application;
			private readonly string secretKey;
			private readonly string oneTimePassword;

			public EnrollTotpPipelinedOperation(AdmObjectPipelined parentObject, ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string secretKey, string oneTimePassword)
				: base(parentObject)
			{
				this.application = application;
				this.secretKey = secretKey;
				this.oneTimePassword = oneTimePassword;
			}

			protected override string BuildOperationNameWithoutCommand()
			{
				// The template takes the application's display name first and the object name
				// second.
				string template = ActionNameTemplates.EnrollTotpForAnotherUserPresentCapitalized;
				string applicationName = TotpApplicationNameHelper.GetApplicationName(application);
				return string.Format(CultureInfo.CurrentCulture, template, applicationName, ObjectNameForOperationName);
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
				var action = new EnrollTotpAction(ParentObject.ObjectInfo.ClientContext, false)
				{
					Application = application,
					SecretKey = secretKey,
					OneTimePassword = oneTimePassword
				};
				return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}
		}

        /// <summary>
        /// This and the next read-only TOTP members call the wrapped object directly, some through
        /// the interface and some after a cast to AdmUser.
        /// </summary>
        public int OneTimePasswordLength
        {
            get
            {
                return ((IAdmTotpEnrollmentOps)NonPipelinedObject).OneTimePasswordLength;
            }
        }

        public Interop.Adsi.IAdmTotpSecretKeyInfo GenerateSecretKey()
        {
            return ((AdmUser)NonPipelinedObject).GenerateSecretKey();
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn()
        {
            return ((AdmUser)NonPipelinedObject).GetApplicationsUserEnrolledIn();
        }

        public DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg)
        {
            return ((AdmUser)NonPipelinedObject).GetActivationTime(applicationArg);
        }

        public DateTime GetLastActivationTime()
        {
            return ((AdmUser)NonPipelinedObject).GetLastActivationTime();
        }

        public bool VerifyOneTimePassword(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg, string oneTimePasswordArg)
        {
            return ((AdmUser)NonPipelinedObject).VerifyOneTimePassword(applicationArg, oneTimePasswordArg);
        }

        public bool PreCheckSecretKey(string secretKeyArg, string oneTimePasswordArg)
        {
            return ((IAdmTotpEnrollmentOps)NonPipelinedObject).PreCheckSecretKey(secretKeyArg, oneTimePasswordArg);
        }

		public void EnrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg, string secretKeyArg, string oneTimePasswordArg)
		{
			var operation = new EnrollTotpPipelinedOperation(this, applicationArg, secretKeyArg, oneTimePasswordArg);
			ExecuteOperation(operation, false);
		}

        /// <summary>
        /// Reuses ResetMfaPipelinedOperation with resetM365 false. Only listed applications the
        /// user is actually enrolled in are disenrolled, and if none are, no command is produced.
        /// </summary>
        public void DisenrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applicationsArg)
        {
            var operation = new ResetMfaPipelinedOperation(this, applicationsArg, false);
            ExecuteOperation(operation, false);
        }

        public void PingIAdmTotpEnrollmentOps()
        { 
        }
        
        #endregion

        #region IChangePassword Members

        /// <summary>
        /// Forwarded to the wrapped object.
        /// </summary>
        public CanChangePasswordResult CanChange()
        {
            return ((IChangePassword)NonPipelinedObject).CanChange();
        }

        /// <summary>
        /// Checks a password for this user through a command and keeps the typed result.
        /// </summary>
        class ConfirmPasswordPipelinedOperation : PipelinedObjectOperation
        {
            private readonly string password;
            private ConfirmPasswordResult result;

            public ConfirmPasswordPipelinedOperation(AdmObjectPipelined parentObject, string password)
                : base(parentObject)
            {
                this.password = password;
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ConfirmPwdActionTemplate,
                    ObjectNameForOperationName);
            }

            protected override ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new ConfirmPasswordAction(
                    ParentObject.ObjectInfo.ClientContext, false, password);
                return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

           protected override void ProcessResult(ICommand command)
           {
               // Base processing runs before the result is cast to ConfirmPasswordResult.
               base.ProcessResult(command);

               result = (ConfirmPasswordResult)command.Result;
           }

            public ConfirmPasswordResult Result
            {
                get
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// Runs the operation and returns the result stored by ProcessResult.
        /// </summary>
        public ConfirmPasswordResult ConfirmPassword(string password)
        {
            var operation = new ConfirmPasswordPipelinedOperation(this, password);
            ExecuteOperation(operation, false);
            return operation.Result;
        }

        #endregion

		#region IAdmCopyUserOps

		public IAdmM365AccountProperties GetM365PropertiesToCopy(IAdmTop destinationArg)
		{
			// Throws ArgumentNullException for a null destination before the destination is cast
			// to IAdmObject for the helper.
			ArgumentNullException.ThrowIfNull(destinationArg);

			return CopyObjectHelper.GetM365PropertiesToCopy(this, (IAdmObject)destinationArg);
		}

		#endregion

        #region IAdmResetMfa Members

		/// <summary>
		/// Resets a chosen set of TOTP applications, M365 MFA, or both. CreateCommand narrows the
		/// request to what actually applies to the user.
		/// </summary>
		class ResetMfaPipelinedOperation : PipelinedObjectOperation
		{
			private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpApps;
			private readonly bool resetM365;

			public ResetMfaPipelinedOperation(AdmObjectPipelined parentObject, ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpApps, bool resetM365)
                : base(parentObject)
			{
				this.adaxesTotpApps = adaxesTotpApps;
				this.resetM365 = resetM365;

			}

			/// <summary>
			/// The name is based on the request as given, before CreateCommand filters it.
			/// </summary>
			protected override string BuildOperationNameWithoutCommand()
			{
				if (adaxesTotpApps != null)
				{
					var appNames = TotpApplicationNameHelper.GetApplicationNames(adaxesTotpApps, null);
					if (resetM365)
					{
						return string.Format(
							CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsAndM365Template, ObjectNameForOperationName, appNames);
					}
					else
					{
						return string.Format(
							CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsTemplate, ObjectNameForOperationName, appNames);
					}
				}
				else
				{
					// With no application list, the name describes only an M365 reset, even if the
					// M365 flag is false.
					return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetM365MfaTemplate, ObjectNameForOperationName);
				}
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
				// This local shadows the field. It becomes true only when an M365 reset was
				// requested and the wrapped object has a non-empty M365ObjectId.
				bool resetM365 = false;
				if (this.resetM365)
				{
					var m365Account = ParentObject.NonPipelinedObject as Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account;
					resetM365 = m365Account != null && m365Account.M365ObjectId != Guid.Empty;
				}

				// Applications are filtered only when the wrapped object supports TOTP enrollment
				// and a list was given; otherwise the list stays null.
				var totpEnrollmentOps = ParentObject.NonPipelinedObject as IAdmTotpEnrollmentOps;
				ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpsToDisenroll = null;
				if (totpEnrollmentOps != null && adaxesTotpApps != null)
				{
					adaxesTotpsToDisenroll = GetActualAppsToDisenroll(totpEnrollmentOps, adaxesTotpApps);
				}

				// Nothing left to do returns null instead of a command. For example, a user
				// enrolled in no listed application and with no M365 id.
				if (adaxesTotpsToDisenroll.IsNullOrEmpty() && !resetM365)
				{
					return null;
				}

				var action = new ResetMfaAction(ParentObject.ObjectInfo.ClientContext, false)
				{
					ResetM365Mfa = resetM365,
					ResetAdaxesTotpApps = !adaxesTotpsToDisenroll.IsNullOrEmpty(),
					AdaxesTotpApps = adaxesTotpsToDisenroll
				};

				return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}

			/// <summary>
			/// Keeps the requested applications that the user is enrolled in, in request order.
			/// Requesting [A, B] for a user enrolled in [B, C] gives [B].
			/// </summary>
			private static ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetActualAppsToDisenroll(IAdmTotpEnrollmentOps totpEnrollmentOps, ADM_TOTPENROLLMENTAPPLICATION_ENUM[] appsToDisenroll)
			{
				var actualApps = new List<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();
				var enrolledApps = new HashSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>(totpEnrollmentOps.GetApplicationsUserEnrolledIn());
				foreach (var appToDisenroll in appsToDisenroll)
				{
					if (enrolledApps.Contains(appToDisenroll))
					{
						actualApps.Add(appToDisenroll);
					}
				}
				return actualApps.ToArray();
			}
        }

        /// <summary>
        /// Passes the caller's list and flag through; filtering happens when the command is built.
        /// </summary>
        public void ResetMfa(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpAppsArg, bool resetM365Arg)
        {
            var operation = new ResetMfaPipelinedOperation(this, adaxesTotpAppsArg, resetM365Arg);
            ExecuteOperation(operation, false);
        }

        #endregion

        #region IAccountTokenOps

		/// <summary>
		/// Creates a named account token; ProcessResult keeps the returned token string.
		/// </summary>
		class CreateAccountTokenOperation : PipelinedObjectOperation
		{
			private readonly string name;
			private readonly string description;
			private readonly DateTime? expiresAt;

			private string resultToken;

			public CreateAccountTokenOperation(AdmObjectPipelined parentObject, string name, string description, DateTime? expiresAt)
				: base(parentObject)
			{
				this.name = name;
				this.description = description;
				this.expiresAt = expiresAt;
			}

			/// <summary>
			/// The display name comes from the action's own GetOperationName, using a freshly built
			/// action.
			/// </summary>
			protected override string BuildOperationNameWithoutCommand()
			{
				return CreateAction().GetOperationName(ParentObject.NonPipelinedObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CAPITALIZED);
			}

			/// <summary>
			/// Builds a second, separate action with the same settings for the command itself.
			/// </summary>
			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
                return CreateAction().ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}

			/// <summary>
			/// The command result is cast to string and stored for CreateToken to return.
			/// </summary>
			protected override void ProcessResult(ICommand command)
			{
				resultToken = (string)command.Result;
			}

			public string ResultToken
			{
				get
				{
					return resultToken;
				}
			}

			private CreateAccountTokenAction CreateAction()
			{
				return new CreateAccountTokenAction(name, ParentObject.ObjectInfo.ClientContext, false)
				{
					Description = description,
					ExpiresAt = expiresAt
				};
			}
		}

		/// <summary>
		/// The name must be non-empty. Description and expiry may be null and are passed through.
		/// </summary>
		public string CreateToken(string name, string description, DateTime? expiresAt)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

			var operation = new CreateAccountTokenOperation(this, name, description, expiresAt);
			ExecuteOperation(operation, false);
			return operation.ResultToken;
		}

		/// <summary>
		/// Deletes the named token. DeleteAllTokens passes a null name.
		/// </summary>
		class DeleteAccountTokenOperation : PipelinedObjectOperation
		{
			private readonly string name;

			public DeleteAccountTokenOperation(AdmObjectPipelined parentObject, string name)
				: base(parentObject)
			{
				this.name = name;
			}

			protected override string BuildOperationNameWithoutCommand()
			{
				return CreateAction().GetOperationName(ParentObject.NonPipelinedObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CAPITALIZED);
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
                return CreateAction().ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}

			private DeleteAccountTokenAction CreateAction()
			{
				return new DeleteAccountTokenAction(ParentObject.ObjectInfo.ClientContext, false)
				{
					Name = name
				};
			}
		}

		/// <summary>
		/// Requires a non-empty name so that a single delete cannot be taken as the null name
		/// DeleteAllTokens uses.
		/// </summary>
		public void DeleteToken(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

			var operation = new DeleteAccountTokenOperation(this, name);
			ExecuteOperation(operation, false);
		}

		public void DeleteAllTokens()
		{
			var operation = new DeleteAccountTokenOperation(this, null);
			ExecuteOperation(operation, false);
		}

		/// <summary>
		/// Fetches one token by name or, with a null name, all tokens. The result type differs
		/// between the two cases.
		/// </summary>
		class GetAccountTokenOperation : PipelinedObjectOperation
		{
			private readonly string name;

			private object result;

			public GetAccountTokenOperation(AdmObjectPipelined parentObject, string name)
				: base(parentObject)
			{
				this.name = name;
			}

			protected override string BuildOperationNameWithoutCommand()
			{
				return CreateAction().GetOperationName(ParentObject.NonPipelinedObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CAPITALIZED);
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
                return CreateAction().ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}

			protected override void ProcessResult(ICommand command)
			{
				base.ProcessResult(command);
				result = command.Result;
			}

			public object Result
			{
				get
				{
					return result;
				}
			}

			private GetAccountTokenAction CreateAction()
			{
				return new GetAccountTokenAction(ParentObject.ObjectInfo.ClientContext, false)
				{
					Name = name
				};
			}
		}

		/// <summary>
		/// A non-empty name is required, and the result is cast to a single AccountToken.
		/// </summary>
		public AccountToken GetToken(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

			var operation = new GetAccountTokenOperation(this, name);
			ExecuteOperation(operation, false);
			return (AccountToken)operation.Result;
		}

		/// <summary>
		/// The null name requests every token, and the result is cast to an AccountToken array.
		/// </summary>
		public AccountToken[] GetAllTokens()
		{
			var operation = new GetAccountTokenOperation(this, null);
			ExecuteOperation(operation, false);
			return (AccountToken[])operation.Result;
        }

        /// <summary>
        /// Admits configuration-set administrators and the user this object represents. Anyone else
        /// gets a COM exception with the HRESULT given below.
        /// </summary>
        private void EnsureCurrentUserIsBoundUserOrServiceAdmin()
        {
            // Administrators pass without the identity comparison.
            if (AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken))
            {
                return;
            }

            // Compares the caller's identity from the client context's access token with the
            // wrapped user object.
            bool isCurrentUser = ObjectInfo.ClientContext.AccessToken.UserInfo.IsSameObject(NonPipelinedObject);

            if (!isCurrentUser)
            {
                throw new ComExceptionBuilder(unchecked((int)0x80070005)).CreateException();
            }
        }

		#endregion
    }
}
