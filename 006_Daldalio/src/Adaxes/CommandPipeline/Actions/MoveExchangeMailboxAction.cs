/*
 * Runs a pipeline action that, depending on its mode, creates, reads, cancels or deletes a mailbox
 * move request on a target directory object. It also serializes itself to XML, lists the operation
 * types used for access checks and builds a readable operation name. The target databases for the
 * primary and archive mailbox are each held either as a bound database object or as a GUID. Each
 * setter clears the other form, and the database getters bind lazily from the GUID on first read.
 * WriteXml and ReadXmlAttributes share the attribute name constants at the end of the class. The
 * mode field drives ExecuteAction, IsOperationOfType, BuildOperationTypes and
 * BuildOperationDisplayData alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Represents an action that moves an Exchange mailbox.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class MoveExchangeMailboxAction : ActionBase, IAdmMoveExchangeMailboxAction
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MoveExchangeMailboxAction"/> class.
        /// </summary>
        public MoveExchangeMailboxAction()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MoveExchangeMailboxAction"/> class with the specified
        /// client context and an indication whether or not the object should
        /// follow the pipelining rules.
        /// </summary>
        /// <param name="clientContext">The client context to which the object
        /// will belong.</param>
        /// <param name="pipelined"><b>true</b> to follow the pipelining rules,
        /// or <b>false</b> otherwise.</param>
        public MoveExchangeMailboxAction(
            ClientContext clientContext, bool pipelined) :
            base(clientContext, pipelined)
        {

        }

        #region Action properties

        /// <summary>
        /// Gets or sets the action mode.
        /// </summary>
        [DirectorySerializableMember("adm-MoveExchangeMailboxActionMode")]
        public ADM_MOVEMAILBOXACTION_MODE_ENUM Mode
        {
            // Mode alone selects the branch every later step takes. Changing it leaves the
            // databases and limits in place, but only the create-request mode uses them.
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Gets or sets the target database for the primary mailbox.
        /// </summary>
        public IAdmExchangeStorageDatabase PrimaryMailboxTargetDatabase
        {
            get
            {
                // Binds lazily: when only a GUID is stored, for instance after ReadXmlAttributes,
                // the first read binds the database through the object binder and caches it. The
                // GUID is kept, so PrimaryMailboxTargetDatabaseGuid still returns the stored value
                // afterwards.
                if (primaryMailboxTargetDatabase == null &&
                    primaryMailboxTargetDatabaseGuid != Guid.Empty)
                {
                    primaryMailboxTargetDatabase =
                        (IAdmExchangeStorageDatabase)
                        AdmObjectBinder.BindToObject(
                        primaryMailboxTargetDatabaseGuid,
                        ClientContext, Pipelined);
                }
                // The cached object passes through GetPipelined with this action's pipelining flag
                // both here and in the setter, so callers get it in the same form either way.
                return AdsiHelper.GetPipelined(
                    primaryMailboxTargetDatabase, Pipelined);
            }
            set
            {
                // Storing an object clears the GUID, so the GUID getter then takes its value from
                // the object's ObjectInfo. Assigning null clears both forms, and the database
                // counts as not set.
                primaryMailboxTargetDatabase =
                    AdsiHelper.GetPipelined(value, Pipelined);
                primaryMailboxTargetDatabaseGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the target database for the archive mailbox.
        /// </summary>
        public IAdmExchangeStorageDatabase ArchiveMailboxTargetDatabase
        {
            get
            {
                // Same lazy binding as the primary database, driven by
                // archiveMailboxTargetDatabaseGuid, with the bound object cached and the GUID
                // kept.
                if (archiveMailboxTargetDatabase == null &&
                    archiveMailboxTargetDatabaseGuid != Guid.Empty)
                {
                    archiveMailboxTargetDatabase =
                        (IAdmExchangeStorageDatabase)
                        AdmObjectBinder.BindToObject(
                        archiveMailboxTargetDatabaseGuid,
                        ClientContext, Pipelined);
                }
                return AdsiHelper.GetPipelined(
                    archiveMailboxTargetDatabase, Pipelined);
            }
            set
            {
                // Storing an object clears the archive GUID; assigning null leaves the archive
                // database unset in both forms.
                archiveMailboxTargetDatabase =
                    AdsiHelper.GetPipelined(value, Pipelined);
                archiveMailboxTargetDatabaseGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the bad item limit.
        /// </summary>
        [DirectorySerializableMember("adm-BadItemLimit")]
        public int BadItemLimit
        {
            // Zero is the unset value: WriteXml omits it, and the operation name leaves it out.
            // ExecuteAction passes the value to the create request as stored.
            get { return badItemLimit; }
            set { badItemLimit = value; }
        }

        /// <summary>
        /// Gets or sets the large item limit.
        /// </summary>
        [DirectorySerializableMember("adm-LargeItemLimit")]
        public int LargeItemLimit
        {
            get { return largeItemLimit; }
            set { largeItemLimit = value; }
        }
        #endregion


        #region ActionBase overrides

        /// <summary>
        /// Gets the XSD type qualified name.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            // Builds the same qualified name that GetSchema returns, from the shared xsdTypeName
            // constant, so the instance-side and static schema lookups agree.
            get { return new XmlQualifiedName(xsdTypeName, "http://daldalio.example/adaxes"); }
        }

        /// <summary>
        /// Gets the current version of the Move Exchange Mailbox action.
        /// </summary>
        protected override string CurrentVersion
        {
            // Reported to the base class as the version of this action's XML form.
            get { return currentVersion; }
        }

        /// <summary>
        /// Serializes the Move Exchange Mailbox action
        /// to its XML representation.
        /// </summary>
        /// <param name="writer">The XML writer to write the XML
        /// representation of the action.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Validate arguments.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Write the XML attributes.
            XmlSerializationHelper.WriteIntAttribute(
                writer, attrMode, null, (int)mode);
            // Reads the GUID properties rather than the fields, so a database set only as an
            // object is still written, using its ObjectGuid. Only the GUID ever reaches the XML,
            // and an unset database writes no attribute. Mode, above, is written in every case.
            if (PrimaryMailboxTargetDatabaseGuid != Guid.Empty)
            {
                XmlSerializationHelper.WriteGuidAttribute(
                    writer, attrPrimaryMailboxTargetDatabaseGuid, null,
                    PrimaryMailboxTargetDatabaseGuid);
            }
            if (ArchiveMailboxTargetDatabaseGuid != Guid.Empty)
            {
                XmlSerializationHelper.WriteGuidAttribute(
                    writer, attrArchiveMailboxTargetDatabaseGuid, null,
                    ArchiveMailboxTargetDatabaseGuid);
            }
            // Zero limits and a false report flag are omitted. ReadXmlAttributes reads these with
            // its last argument false, unlike mode, which is read with true.
            if (badItemLimit != 0)
            {
                XmlSerializationHelper.WriteIntAttribute(
                    writer, attrBadItemLimit, null, badItemLimit);
            }
            if (largeItemLimit != 0)
            {
                XmlSerializationHelper.WriteIntAttribute(
                    writer, attrLargeItemLimit, null, largeItemLimit);
            }
            if (includeReport)
            {
                XmlSerializationHelper.WriteBoolAttribute(
                    writer, attrIncludeReport, null, includeReport);
            }

            // Call the base method.
            base.WriteXml(writer);
        }

        /// <summary>
        /// Gets the XSD schema.
        /// </summary>
        /// <param name="schemas">The schema set to add schemas to.</param>
        /// <returns>The qualified name of the type in the XSD schema.
        /// </returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            // Validate arguments.
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }
            // Adds the shared core schema to the caller's set before returning the type name. The
            // name is built exactly as in XsdTypeQualifiedName, so the two must change together.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(xsdTypeName, "http://daldalio.example/adaxes");
        }

        /// <summary>
        /// Deserializes the XML attributes.
        /// </summary>
        /// <param name="reader">The XML reader to read XML attributes from.
        /// </param>
        /// <param name="state">A user defined object passed in the call to
        /// <see cref="ActionBase.ReadXml">ReadXml</see>.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            // Call the base method.
            base.ReadXmlAttributes(reader, state);

            // Base attributes are read first, then this class's attributes by the same constant
            // names WriteXml uses. Mode is the one read with the final flag true, matching
            // WriteXml, which writes mode unconditionally and the rest only when set.
            int mode = XmlSerializationHelper.ReadIntAttribute(
                reader, attrMode, null, true);
            Mode = (ADM_MOVEMAILBOXACTION_MODE_ENUM)mode;
            // Assigning through the GUID properties drops any cached database object, so the next
            // read of PrimaryMailboxTargetDatabase or ArchiveMailboxTargetDatabase binds again
            // from the GUID just read.
            PrimaryMailboxTargetDatabaseGuid =
                XmlSerializationHelper.ReadGuidAttribute(
                reader, attrPrimaryMailboxTargetDatabaseGuid, null, false);
            ArchiveMailboxTargetDatabaseGuid =
                XmlSerializationHelper.ReadGuidAttribute(
                reader, attrArchiveMailboxTargetDatabaseGuid, null, false);
            BadItemLimit = XmlSerializationHelper.ReadIntAttribute(
                reader, attrBadItemLimit, null, false);
            LargeItemLimit = XmlSerializationHelper.ReadIntAttribute(
                reader, attrLargeItemLimit, null, false);
            // The report flag is read last; WriteXml writes it only when true.
            IncludeReport = XmlSerializationHelper.ReadBoolAttribute(
                reader, attrIncludeReport, null, false);
        }

        /// <summary>
        /// Determines if the operation type is applicable.
        /// </summary>
        /// <param name="targetObjectArg">The target object.</param>
        /// <param name="typeArg">The type of the operation.</param>
        /// <returns><b>true</b> if the operation type is applicable.
        /// <b>false</b> otherwise.
        /// </returns>
        public override bool IsOperationOfType(
            IAdmTop targetObjectArg, string typeArg)
        {
            // Type names compare ordinally and case-insensitively, so "Move Mailbox" also matches.
            // This first type is true in every mode, matching BuildOperationTypes, which always
            // adds it.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                "move mailbox", typeArg))
            {
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(
                "exchange task", typeArg))
            {
                // Get-request is the only handled mode excluded here. With mode set to
                // get-request, "exchange task" returns false, while "get move mailbox request"
                // returns true.
                return mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST ||
                    mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST ||
                    mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST;
            }

            // Each request-specific type is true only for its own mode, e.g. "cancel move mailbox
            // request" is false while mode is create-request.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                "create move mailbox request", typeArg))
            {
                return mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(
                "get move mailbox request", typeArg))
            {
                return mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_GETREQUEST;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(
                "cancel move mailbox request", typeArg))
            {
                return mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(
                "delete move mailbox request", typeArg))
            {
                return mode ==
                    ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST;
            }

            // Any other type string, including null, returns false.
            return false;
        }

        /// <summary>
        /// Called by Lorverio to build a set of operation types for ACL checking.
        /// </summary>
        /// <param name="targetObject">The object on which action is
        /// set to be performed.</param>
        /// <param name="operationTypes">The list of operation types to be
        /// populated.</param>
        protected override void BuildOperationTypes(
            IAdmTop targetObject, IList<string> operationTypes)
        {
            // Validate arguments.
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            // "move mailbox" is added first in every mode, so a mode outside the switch yields
            // only that entry. For each handled mode, the list built here holds exactly the types
            // IsOperationOfType answers true for.
            operationTypes.Add("move mailbox");

            switch (mode)
            {
                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST:
                    operationTypes.Add("create move mailbox request");
                    // Create, cancel and delete also add the broader task type; get-request adds
                    // only its own type.
                    operationTypes.Add("exchange task");
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_GETREQUEST:
                    operationTypes.Add("get move mailbox request");
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST:
                    operationTypes.Add("cancel move mailbox request");
                    operationTypes.Add("exchange task");
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST:
                    operationTypes.Add("delete move mailbox request");
                    operationTypes.Add("exchange task");
                    break;
            }
        }

        /// <summary>
        /// Called to execute the action.
        /// </summary>
        /// <param name="targetObject">The target object.</param>
        /// <returns>The result of the action.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            // Validate arguments.
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, true);

            // Get the interface we need to execute the action.
            IAdmMoveExchangeMailboxOps actionOps =
                targetObject as IAdmMoveExchangeMailboxOps;
            // A target that does not implement the mailbox-move interface throws
            // InvalidCastException, with the interface type formatted into the localized message,
            // rather than failing later on a null reference.
            if (actionOps == null)
            {
                throw new InvalidCastException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                    typeof(IAdmMoveExchangeMailboxOps)));
            }

            // Only the get-request branch returns a value; the other handled modes break and reach
            // the null return at the end.
            switch (mode)
            {
                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST:
                    string primaryMailboxTargetDatabasePath = null;
                    // Reading the database properties here may bind a database from its stored
                    // GUID. An unset database leaves its path null, so, for example, an
                    // archive-only move passes null as the primary path.
                    if (PrimaryMailboxTargetDatabase != null)
                    {
                        // The database object is cast to IADs so the request receives its ADsPath,
                        // not its GUID.
                        primaryMailboxTargetDatabasePath =
                            ((IADs)PrimaryMailboxTargetDatabase).ADsPath;
                    }

                    string archiveMailboxTargetDatabasePath = null;
                    if (ArchiveMailboxTargetDatabase != null)
                    {
                        archiveMailboxTargetDatabasePath =
                            ((IADs)ArchiveMailboxTargetDatabase).ADsPath;
                    }

                    // Limits are passed as stored, with zero meaning unset.
                    actionOps.CreateMoveMailboxRequest(
                        primaryMailboxTargetDatabasePath,
                        archiveMailboxTargetDatabasePath,
                        badItemLimit,
                        largeItemLimit);
                    break;

                // Returns whatever the target reports for its move request, asking for the report
                // text only when IncludeReport is true.
                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_GETREQUEST:
                    return actionOps.GetMoveMailboxRequestInfo(includeReport);

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST:
                    actionOps.CancelMoveMailboxRequest();
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST:
                    actionOps.DeleteMoveMailboxRequest();
                    break;

                // An unknown mode throws here, whereas BuildOperationTypes adds only the base type
                // for it and BuildOperationDisplayData shows a placeholder.
                default:
                    throw new InvalidOperationException();
            }

            return null;
        }

        /// <summary>
        /// Builds and sets the name of the action operation.
        /// </summary>
        /// <param name="context">The context of the build operation.
        /// </param>
        protected override void BuildOperationDisplayData(
            BuildDisplayDataContext context)
        {
            // Validate arguments.
            ExceptionHelper.ThrowIfNull(context, "context");

            // Build the name.
            string operationName;
            // A create-request name comes from the longer builder below, which names databases and
            // limits. The other modes only format the target's display name into a per-mode
            // template.
            switch (mode)
            {
                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST:
                    operationName = BuildMoveMailboxOperationName(context);
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_GETREQUEST:
                    operationName = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                        ExchangeGetMoveMailboxRequestPresentCapitalizedTemplate,
                        context.GetTargetObjectDisplayName());
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST:
                    operationName = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                        ExchangeCancelMoveMailboxRequestPresentCapitalizedTemplate,
                        context.GetTargetObjectDisplayName());
                    break;

                case ADM_MOVEMAILBOXACTION_MODE_ENUM.
                    ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST:
                    operationName = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                        ExchangeDeleteMoveMailboxRequestPresentCapitalizedTemplate,
                        context.GetTargetObjectDisplayName());
                    break;

                default:
                    // An unknown mode shows the not-available text instead of throwing, so display
                    // data can still be built.
                    operationName = Strings.NotAvailable;
                    break;
            }

            // The built name is set as the primary display item with null as the second argument.
            context.ResultBuilder.SetPrimaryItem(
                operationName, null);
        }
        #endregion


        /// <summary>
        /// Gets or sets a bool value that indicates whether the information
        /// about the move request should include the text of its report.
        /// </summary>
        public bool IncludeReport
        {
            // Only the get-request branch of ExecuteAction reads this flag; WriteXml writes it
            // only when true.
            get { return includeReport; }
            set { includeReport = value; }
        }

        #region Internals

        /// <summary>
        /// Gets or sets the GUID of the target database for the primary mailbox.
        /// </summary>
        [DirectorySerializableMember("adm-PrimaryMailboxTargetDatabaseGuid")]
        internal Guid PrimaryMailboxTargetDatabaseGuid
        {
            get
            {
                // A stored GUID takes precedence over the object. Otherwise the GUID comes from
                // the bound object's ObjectInfo, and Guid.Empty means no database, which WriteXml
                // treats as nothing to write.
                if (primaryMailboxTargetDatabaseGuid != Guid.Empty)
                {
                    return primaryMailboxTargetDatabaseGuid;
                }
                else if (primaryMailboxTargetDatabase != null)
                {
                    return ((IAdmObject)primaryMailboxTargetDatabase).ObjectInfo.ObjectGuid;
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set
            {
                // Clears the cached object first, so an object bound for an earlier GUID cannot
                // outlive the new value. Assigning Guid.Empty therefore leaves no database at all.
                primaryMailboxTargetDatabase = null;
                primaryMailboxTargetDatabaseGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the GUID of the target database for the archive mailbox.
        /// </summary>
        [DirectorySerializableMember("adm-ArchiveMailboxTargetDatabaseGuid")]
        internal Guid ArchiveMailboxTargetDatabaseGuid
        {
            get
            {
                // Same precedence as the primary GUID: the stored archive GUID first, then the
                // bound object's ObjectGuid, else Guid.Empty.
                if (archiveMailboxTargetDatabaseGuid != Guid.Empty)
                {
                    return archiveMailboxTargetDatabaseGuid;
                }
                else if (archiveMailboxTargetDatabase != null)
                {
                    return ((IAdmObject)archiveMailboxTargetDatabase).ObjectInfo.ObjectGuid;
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set
            {
                // Drops the cached archive object so the next database read binds from this GUID.
                archiveMailboxTargetDatabase = null;
                archiveMailboxTargetDatabaseGuid = value;
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Builds the create-request name in three steps. It picks the target's display name, then
        /// picks a template from which databases are set, whether they share a name, whether
        /// object-type format is on and whether the context marks the target as its own account.
        /// Finally it appends the nonzero limits in parentheses.
        /// </summary>
        private string BuildMoveMailboxOperationName(BuildDisplayDataContext context)
        {
            StringBuilder operationName = new StringBuilder();

            // Tests the fields rather than the properties, so deciding which databases are set
            // never triggers binding.
            bool movePrimaryMailbox = primaryMailboxTargetDatabase != null ||
                primaryMailboxTargetDatabaseGuid != Guid.Empty;

            bool moveArchiveMailbox = archiveMailboxTargetDatabase != null ||
                archiveMailboxTargetDatabaseGuid != Guid.Empty;

            string targetObjDisplayName;
            // Room and equipment mailboxes get a type word before their plain display name, but
            // only when object-type format is off. Every other target uses the context's usual
            // display name.
            if (!context.ObjTypeFormat &&
                context.IsTargetObjectOfType("adm-RoomMailbox"))
            {
                targetObjDisplayName = string.Format(
                    CultureInfo.CurrentCulture, "{0} {1}",
                    ActionNameTemplates.Room,
                    context.DisplayDataHelper.
                    GetObjectDisplayName(context.TargetObject,
                        ObjectDisplayNameOptions.None));
            }
            else if (!context.ObjTypeFormat &&
                context.IsTargetObjectOfType("adm-EquipmentMailbox"))
            {
                targetObjDisplayName = string.Format(
                    CultureInfo.CurrentCulture, "{0} {1}",
                    ActionNameTemplates.Equipment,
                    context.DisplayDataHelper.
                    GetObjectDisplayName(context.TargetObject,
                        ObjectDisplayNameOptions.None));
            }
            else
            {
                targetObjDisplayName = context.GetTargetObjectDisplayName();
            }

            // With both databases set, their names are resolved and compared before choosing
            // between the shared-database and two-database templates.
            if (movePrimaryMailbox && moveArchiveMailbox)
            {
                string primaryDatabaseName;
                // Reading the property may bind the database from its GUID. A COMException, from
                // binding or from DatabaseName, falls back to the GUID in "B" format (32 hex
                // digits with hyphens, inside braces), so a name can still be built.
                try
                {
                    primaryDatabaseName =
                        this.PrimaryMailboxTargetDatabase.DatabaseName;
                }
                catch (COMException)
                {
                    primaryDatabaseName =
                        this.PrimaryMailboxTargetDatabaseGuid.
                            ToString("B", CultureInfo.CurrentCulture);
                }

                string archiveDatabaseName;
                try
                {
                    archiveDatabaseName =
                        this.ArchiveMailboxTargetDatabase.DatabaseName;
                }
                catch (COMException)
                {
                    archiveDatabaseName =
                        this.ArchiveMailboxTargetDatabaseGuid.
                            ToString("B", CultureInfo.CurrentCulture);
                }

                // The comparison is ordinal and case-insensitive, so names such as DB01 and db01
                // select the shared template with a single database name. Two GUID fallbacks match
                // only when both GUIDs are equal.
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    primaryDatabaseName, archiveDatabaseName))
                {
                    // Each case has three template variants. Object-type format and own-account
                    // wording leave out the target's display name; otherwise the display name is
                    // the first template argument.
                    if (context.ObjTypeFormat)
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveTheMailboxAndArchiveToSameCapitalizedTemplate,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName)));
                    }
                    else if (context.IsTargetObjectOwnAccount)
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveOwnMailboxAndArchiveToSameCapitalizedTemplate,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName)));
                    }
                    else
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveMailboxAndArchiveToSameCapitalizedTemplate,
                            targetObjDisplayName,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName)));
                    }
                }
                else
                {
                    // Different databases: both enclosed names are passed, primary first, then
                    // archive.
                    if (context.ObjTypeFormat)
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveTheMailboxToArchiveToCapitalizedTemplate,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName),
                            context.Formatter.EnclosePropertyValue(
                                archiveDatabaseName)));
                    }
                    else if (context.IsTargetObjectOwnAccount)
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveOwnMailboxToArchiveToCapitalizedTemplate,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName),
                            context.Formatter.EnclosePropertyValue(
                                archiveDatabaseName)));
                    }
                    else
                    {
                        operationName.Append(string.Format(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.
                                ExchangeMoveMailboxToArchiveToCapitalizedTemplate,
                            targetObjDisplayName,
                            context.Formatter.EnclosePropertyValue(
                                primaryDatabaseName),
                            context.Formatter.EnclosePropertyValue(
                                archiveDatabaseName)));
                    }
                }
            }
            else if (movePrimaryMailbox)
            {
                // Primary only: the name resolves with the same COMException fallback to the
                // primary GUID.
                string targetDatabaseName;
                try
                {
                    targetDatabaseName = this.PrimaryMailboxTargetDatabase.
                        DatabaseName;
                }
                catch (COMException)
                {
                    targetDatabaseName = this.PrimaryMailboxTargetDatabaseGuid.
                            ToString("B", CultureInfo.CurrentCulture);
                }

                if (context.ObjTypeFormat)
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveTheMailboxToCapitalizedTemplate,
                        context.Formatter.EnclosePropertyValue(
                            targetDatabaseName)));
                }
                else if (context.IsTargetObjectOwnAccount)
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveOwnMailboxToCapitalizedTemplate,
                        context.Formatter.EnclosePropertyValue(
                            targetDatabaseName)));
                }
                else
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveMailboxToCapitalizedTemplate,
                    targetObjDisplayName,
                    context.Formatter.EnclosePropertyValue(
                        targetDatabaseName)));
                }
            }
            else if (moveArchiveMailbox)
            {
                // Archive only: mirrors the primary-only branch, resolving the archive database
                // name or falling back to its GUID.
                string targetDatabaseName;
                try
                {
                    targetDatabaseName =
                        this.ArchiveMailboxTargetDatabase.DatabaseName;
                }
                catch (COMException)
                {
                    targetDatabaseName =
                      this.ArchiveMailboxTargetDatabaseGuid.
                          ToString("B", CultureInfo.CurrentCulture);
                }

                if (context.ObjTypeFormat)
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveTheArchiveMailboxToCapitalizedTemplate,
                        context.Formatter.EnclosePropertyValue(
                            targetDatabaseName)));
                }
                else if (context.IsTargetObjectOwnAccount)
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveOwnArchiveMailboxToCapitalizedTemplate,
                        context.Formatter.EnclosePropertyValue(
                            targetDatabaseName)));
                }
                else
                {
                    operationName.Append(string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.
                            ExchangeMoveArchiveMailboxToCapitalizedTemplate,
                    targetObjDisplayName,
                    context.Formatter.EnclosePropertyValue(
                        targetDatabaseName)));
                }
            }
            else
            {
                // With neither database set, only the target's name is shown; any nonzero limits
                // are still appended below.
                operationName.Append(string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.
                        ExchangeMoveMailboxPresentCapitalizedTemplate,
                        targetObjDisplayName));
            }

            // Add the parameters.
            string[] specificParts = GetMoveMailboxSpecificParts(
                context.Formatter);
            // Parts are wrapped in " (" and ")" only when at least one exists. For example, a
            // bad-item limit of 10 and a large-item limit of 0 give a single part, so the name
            // ends with one parenthesized entry and no separator.
            if (specificParts.Length > 0)
            {
                operationName.Append(" (");
                for (int i = 0; i < specificParts.Length; i++)
                {
                    operationName.Append(specificParts[i]);
                    // The separator follows every part except the last.
                    if (i != specificParts.Length - 1)
                    {
                        operationName.Append(", ");
                    }
                }
                operationName.Append(")");
            }

            return operationName.ToString();
        }

        /// <summary>
        /// Zero is the only value treated as unset, so any other value, negatives included,
        /// produces a part. The bad-item part always precedes the large-item part, and each value
        /// is formatted in the current culture.
        /// </summary>
        private string[] GetMoveMailboxSpecificParts(
            OperationNameFormatter formatter)
        {
            List<string> specificParts = new List<string>();

            if (badItemLimit != 0)
            {
                string badItemLimitPart = string.Format(
                    CultureInfo.CurrentCulture, "{0}: {1}",
                    formatter.EnclosePropertyName(
                        ActionNameTemplates.ExchangeMoveMailboxBadItemsLimit),
                    formatter.EnclosePropertyValue(
                        badItemLimit.ToString(CultureInfo.CurrentCulture)));
                specificParts.Add(badItemLimitPart);
            }

            if (largeItemLimit != 0)
            {
                string largeItemLimitPart = string.Format(
                    CultureInfo.CurrentCulture, "{0}: {1}",
                    formatter.EnclosePropertyName(
                        ActionNameTemplates.
                            ExchangeMoveMailboxLargeItemsLimit),
                    formatter.EnclosePropertyValue(
                        largeItemLimit.ToString(CultureInfo.CurrentCulture)));
                specificParts.Add(largeItemLimitPart);
            }
            // Returns an empty array when both limits are zero, which makes the caller skip the
            // parentheses.
            return specificParts.ToArray();
        }
        #endregion 


        #region Private Field Declarations

        /// <summary>
        /// Drives every mode switch in the class; it keeps its default until set directly or read
        /// from XML.
        /// </summary>
        private ADM_MOVEMAILBOXACTION_MODE_ENUM mode;
        /// <summary>
        /// The primary database is held as either this object or the GUID below. The setters clear
        /// the other form, and the getter fills this from the GUID on demand while keeping the
        /// GUID.
        /// </summary>
        private IAdmExchangeStorageDatabase primaryMailboxTargetDatabase;
        private Guid primaryMailboxTargetDatabaseGuid;
        /// <summary>
        /// The archive database follows the same pairing with its GUID field as the primary
        /// database.
        /// </summary>
        private IAdmExchangeStorageDatabase archiveMailboxTargetDatabase;
        private Guid archiveMailboxTargetDatabaseGuid;
        private int badItemLimit;
        private int largeItemLimit;
        private bool includeReport;
        #endregion


        #region XSD Serialization Fields

        /// <summary>
        /// Used by both XsdTypeQualifiedName and GetSchema, so both report the same type name.
        /// </summary>
        const string xsdTypeName = "MoveExchangeMailboxAction";
        /// <summary>
        /// Returned through CurrentVersion to the base class.
        /// </summary>
        const string currentVersion = "1.0";

        #region XSD Serialization Attributes

        /// <summary>
        /// Attribute names shared by WriteXml and ReadXmlAttributes; renaming one changes both the
        /// XML that is written and the name that is read back.
        /// </summary>
        const string attrMode = "mode";
        const string attrPrimaryMailboxTargetDatabaseGuid =
            "primaryMailboxTargetDatabaseGuid";
        const string attrArchiveMailboxTargetDatabaseGuid =
            "archiveMailboxTargetDatabaseGuid";
        const string attrBadItemLimit = "badItemLimit";
        const string attrLargeItemLimit = "largeItemLimit";
        const string attrIncludeReport = "includeReport";
        #endregion
        #endregion
    }
}
