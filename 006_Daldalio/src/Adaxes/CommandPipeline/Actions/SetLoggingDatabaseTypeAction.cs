/*
 * Defines a pipeline action that sets the service log's database type by calling
 * IAdmServiceLog.SetDatabaseTypeEx with a type, a connection info object, a username and a
 * password. The same four fields drive three paths: execution, the human-readable description
 * built in BuildOperationDisplayData, and XML round-tripping through WriteXml and
 * ReadXmlAttributes. On write, the password is converted to the unicodePwd form, protected with
 * DataProtector and stored as base64. Reading reverses those steps. In the description a null
 * username stands for the current user, and an empty one drops the user clause.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Logging;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.Security;

    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class SetLoggingDatabaseTypeAction : ActionBase, IAdmSetLoggingDatabaseTypeAction
    {
        /// <summary>
        /// XSD type name returned both by XsdTypeQualifiedName and by the static GetSchema, so the
        /// two must stay identical.
        /// </summary>
        private const string xsdType = "SetLoggingDatabaseTypeAction";
        private const string currentVersionXml = "1.0";

        /// <summary>
        /// XML attribute names shared by WriteXml and ReadXmlAttributes; renaming one breaks
        /// reading of data written under the old name.
        /// </summary>
        private const string attrDatabaseType = "databaseType";
        private const string attrDatabaseInfo = "databaseInfo";
        private const string attrUsername = "username";
        private const string attrPassword = "password";

        /// <summary>
        /// Holds the enum's default value until set; the description shows a not-available text for
        /// any value other than the local and MSSQL members.
        /// </summary>
        private ADM_LOGDATABASETYPE_ENUM databaseType;
        /// <summary>
        /// Opaque database settings; for MSSQL the description reads Server and DatabaseName only
        /// when the object implements IAdmServiceLogMSSqlServerDatabaseInfo, and it is serialized
        /// as a base64 object blob.
        /// </summary>
        private object databaseInfo;
        /// <summary>
        /// Three states matter to the description: null stands for the current user, empty omits
        /// the user clause, and anything else is shown as given.
        /// </summary>
        private string username = string.Empty;
        /// <summary>
        /// Starts empty, but ReadXmlAttributes sets it to null when the password attribute is
        /// absent, and WriteXml writes no attribute for null, so null survives a round trip.
        /// </summary>
        private string password = string.Empty;

        public SetLoggingDatabaseTypeAction()
        { }

        public SetLoggingDatabaseTypeAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }

        public ADM_LOGDATABASETYPE_ENUM DatabaseType
        {
            get { return databaseType; }
            set { databaseType = value; }
        }

        public object DatabaseInfo
        {
            get { return databaseInfo; }
            set { databaseInfo = value; }
        }

        /// <inheritdoc />
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <inheritdoc />
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Matches the operation name case-insensitively and ignores the target; the literal must
        /// equal the one BuildOperationTypes adds.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(
                "set log database type",
                typeArg);
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add(
                "set log database type");
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, true);

            // Only targets implementing IAdmServiceLog can take the change; anything else raises
            // InvalidCastException with the interface name in the message.
            var logDatabaseTarget = targetObject as IAdmServiceLog;

            if (logDatabaseTarget == null)
            {
                throw new System.InvalidCastException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                    typeof(IAdmServiceLog)));
            }

            // Passes the fields exactly as stored, so a null username or password reaches the
            // service unchanged; the action produces no result value.
            logDatabaseTarget.SetDatabaseTypeEx(this.databaseType, this.databaseInfo, username, password);
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string primaryItemText;

            // Builds one primary item: a short phrase for local, a composite sentence for MSSQL,
            // and a not-available text for any other type. Example for MSSQL with Server "sql01",
            // an empty DatabaseName and a null username: the type phrase, then the server clause
            // with the enclosed "sql01", then the database clause with the enclosed not-available
            // text, then the user clause with the current user's name.
            switch (this.databaseType)
            {
                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL:
                    string localDbTypeFormatted = context.Formatter.EnclosePropertyValue(
                        ActionNameTemplates.SetLoggingDatabaseTypeActionLocalDBType);

                    primaryItemText = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetLoggingDatabaseTypeActionLocalPresentCapitalized,
                        localDbTypeFormatted);
                    break;
                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL:
                    string mssqlDbTypeFormatted = context.Formatter.EnclosePropertyValue(
                        ActionNameTemplates.SetLoggingDatabaseTypeActionMSSqlDBType);

                    string server = null;
                    string dbName = null;

                    // A missing or differently typed info object leaves both values null, which
                    // the next checks replace with the not-available text.
                    IAdmServiceLogMSSqlServerDatabaseInfo mssqlDatabaseInfo = databaseInfo as IAdmServiceLogMSSqlServerDatabaseInfo;

                    if (mssqlDatabaseInfo != null)
                    {
                        server = mssqlDatabaseInfo.Server;
                        dbName = mssqlDatabaseInfo.DatabaseName;
                    }

                    // use "n/a" if some values are not available
                    if (string.IsNullOrEmpty(server))
                    {
                        server = Strings.NotAvailable;
                    }

                    if (string.IsNullOrEmpty(dbName))
                    {
                        dbName = Strings.NotAvailable;
                    }

                    // get the user name, null means current user
                    string usernameFormatted = null;
                    if (this.username == null)
                    {
                        // null means current user
                        usernameFormatted = AdaxesEnvironment.CurrentUsername;
                    }
                    else if (this.username.Length > 0)
                    {
                        usernameFormatted = this.username;
                    }

                    // Clauses are joined as type, a space, server, a comma, database, and an
                    // optional comma plus user; each value is enclosed only after the fallback, so
                    // the not-available text is enclosed the same way as real values.
                    StringBuilder descriptionSb = new StringBuilder();
                    descriptionSb.AppendFormat(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetLoggingDatabaseTypeActionExternalPresentCapitalized,
                        mssqlDbTypeFormatted);

                    server = context.Formatter.EnclosePropertyValue(server);
                    descriptionSb.Append(" ");
                    descriptionSb.AppendFormat(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetLoggingDatabaseTypeActionServerTemplate,
                        server);

                    dbName = context.Formatter.EnclosePropertyValue(dbName);
                    descriptionSb.Append(", ");
                    descriptionSb.AppendFormat(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetLoggingDatabaseTypeActionDatabaseTemplate,
                        dbName);

                    // Null here means the username field was empty, so the user clause is dropped
                    // entirely.
                    if (usernameFormatted != null)
                    {
                        usernameFormatted = context.Formatter.EnclosePropertyValue(usernameFormatted);
                        descriptionSb.Append(", ");
                        descriptionSb.AppendFormat(
                            CultureInfo.CurrentCulture,
                            ActionNameTemplates.SetLoggingDatabaseTypeActionUserTemplate,
                            usernameFormatted);
                    }

                    primaryItemText = descriptionSb.ToString();
                    break;
                // Returns early so the shared SetPrimaryItem call below, which needs
                // primaryItemText assigned, is not reached.
                default:
                    context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable, null);
                    return;
            }

            context.ResultBuilder.SetPrimaryItem(primaryItemText, null);
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace); }
        }

        protected override string CurrentVersion
        {
            get { return currentVersionXml; }
        }

        /// <summary>
        /// Called by XmlSerializer through the XmlSchemaProvider attribute; registers the core
        /// schema and names the same type as XsdTypeQualifiedName.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The enum is stored as its integer value; ReadXmlAttributes validates it against the
            // enum before casting back.
            XmlSerializationHelper.WriteIntAttribute(writer, attrDatabaseType, null, (int)this.databaseType);

            // These attributes are written before base.WriteXml, since an XmlWriter accepts
            // attributes only while the start tag is still open.
            if (this.databaseInfo != null)
            {
                writer.WriteStartAttribute(attrDatabaseInfo);
                XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, this.databaseInfo);
            }

            // A null username writes nothing; on read, the attribute's absence decides what
            // Username becomes.
            if (username != null)
            {
                writer.WriteAttributeString(attrUsername, null, username);
            }

            // The password is not written as text: it is converted to the unicodePwd byte form,
            // protected with DataProtector and written as base64.
            if (password != null)
            {
                byte[] protectedPassword = DataProtector.ProtectData(
                    AdsiConvert.ConvertPasswordToUnicodePwd(password));

                writer.WriteStartAttribute(attrPassword);
                XmlSerializationHelper.WriteBinaryAsBase64(writer, protectedPassword);
            }

            base.WriteXml(writer);
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            // The base attributes are read first, then this class's own.
            base.ReadXmlAttributes(reader, state);

            // read the database type integer
            int databaseTypeInt = XmlSerializationHelper.ReadIntAttribute(
                reader,
                attrDatabaseType,
                null,
                false);

            // Rejects integers that name no enum member, such as a hand-edited value, before the
            // cast could produce an undefined DatabaseType.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LOGDATABASETYPE_ENUM), databaseTypeInt);
            this.DatabaseType = (ADM_LOGDATABASETYPE_ENUM)databaseTypeInt;

            Username = XmlSerializationHelper.ReadStringAttribute(reader, attrUsername, null, false);

            if (reader.MoveToAttribute(attrDatabaseInfo))
            {
                this.DatabaseInfo = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
                // Moves the reader from the attribute back to the element so the following
                // MoveToAttribute calls, and later element reading, start from the element node.
                reader.MoveToElement();
            }

            if (reader.MoveToAttribute(attrPassword))
            {
                var protectedPassword = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                // Reverses WriteXml: base64 decode, unprotect with DataProtector, then convert
                // from the unicodePwd form back to a string.
                Password = AdsiConvert.ConvertPasswordFromUnicodePwd(DataProtector.UnprotectData(protectedPassword));
                reader.MoveToElement();
            }
            else
            {
                // No password attribute means none was stored, matching WriteXml's skip of a null
                // password.
                Password = null;
            }
        }
    }
}
