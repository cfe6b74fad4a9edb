namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.AccessControl;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Models.DisplayData;

    /// <summary>
    /// Represents an action to create account token.
    /// </summary>
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class CreateAccountTokenAction : ActionBase
    {
        /// <summary>
        /// Represents the XML namespace of the action.
        /// </summary>
        private const string xmlNamespace = "http://vendor.example/adaxes";

        /// <summary>
        /// Represents the qualified XML CA Category CA Type Name.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName =
            new XmlQualifiedName(xsdType, xmlNamespace);

        private const string currentVersion = "1.0";
        private const string xsdType = "CreateAccountTokenAction";

        private const string attrName = "name";
        private const string attrDescription = "description";
        private const string attrExpiresAt = "expiresAt";

        private string name;
        private string description;
        private DateTime? expiresAt;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateAccountTokenAction"/> class.
        /// </summary>
        public CreateAccountTokenAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateAccountTokenAction"/> class.
        /// </summary>
        /// <param name="name">The token name.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined"><see langword="true"/> if the action is pipelined.</param>
        public CreateAccountTokenAction(
            string name,
            ClientContext clientContext,
            bool pipelined)
            : base(clientContext, pipelined)
        {
            // A null or empty token name is rejected at construction. The parameterless
            // constructor leaves the name unset until ReadXml fills it.
            ExceptionHelper.ThrowIfNullOrEmpty(name, attrName);
            this.name = name;
        }

        /// <summary>
        /// Determines whether the action is of a specific type.
        /// </summary>
        /// <param name="targetObjectArg">The target object of the action.</param>
        /// <param name="typeArg">Operation type to check.</param>
        /// <returns><see langword="true"/> if the <paramref name="typeArg"/> is in
        /// the list of operation types built by the action;
        /// <see langword="false"/> otherwise.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // This single type covers the one entry BuildOperationTypes adds, and the two must
            // stay in sync.
            return StringComparer.OrdinalIgnoreCase.Equals("create/delete account token", typeArg);
        }

        /// <summary>
        /// Initializes a new instance of the list of operations types
        /// <paramref name="operationTypes"/> and populates with available operation types.
        /// </summary>
        /// <param name="targetObject">The target <see cref="IAdmTop"/> object.</param>
        /// <param name="operationTypes">List of operation types, which will be built.</param>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            ExceptionHelper.ThrowIfNull(operationTypes, "operationTypes");

            operationTypes.Add("create/delete account token");
        }

        /// <summary>
        /// Builds the display name for the action.
        /// </summary>
        /// <param name="context">Context of operation execution.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            StringBuilder actionName = new StringBuilder();
            actionName.AppendFormat(
                CultureInfo.CurrentCulture,
                ActionNameTemplates.CreateApiTokenForTemplate,
                context.GetTargetObjectDisplayName());

            actionName.Append(" ");
            actionName.AppendFormat(
                CultureInfo.CurrentCulture,
                ActionNameTemplates.NameTemplate,
                context.Formatter.EnclosePropertyValue(this.Name));

            if (!string.IsNullOrEmpty(this.Description))
            {
                actionName.Append(", ");
                string enclosedDescription = context.Formatter.EnclosePropertyValue(this.Description);
                actionName.AppendFormat(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.DescriptionTemplate,
                    enclosedDescription);
            }

            if (this.ExpiresAt.HasValue)
            {
                actionName.Append(", ");
                // ExpiresAt converts the stored UTC value back to local time, so the displayed
                // expiry follows the current machine's time zone.
                string enclosedExpirationDateTime = context.Formatter.EnclosePropertyValue(this.ExpiresAt.Value.ToDisplayString(CultureInfo.CurrentCulture));
                actionName.AppendFormat(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ExpiresOnTemplate,
                    enclosedExpirationDateTime);
            }

            context.ResultBuilder.SetPrimaryItem(actionName.ToString(), null);
        }

        /// <summary>
        /// Performs the main operation of the action.
        /// </summary>
        /// <param name="targetObject">The target object.</param>
        /// <returns>Value of the result.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");

            this.CheckTargetObject(targetObject, true);

            IAccountTokenOps tokenCollection = targetObject as IAccountTokenOps;
            // The error names the interface type. The cast result above is reused for the call.
            if (!(targetObject is IAccountTokenOps))
            {
                throw new InvalidCastException(string.Format(
                                                CultureInfo.CurrentCulture,
                                                Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                                                typeof(IAccountTokenOps)));
            }

            // The fields are passed directly, so the expiry goes in UTC, or null for a token that
            // never expires. A null or empty description is also possible.
            return tokenCollection.CreateToken(this.name, this.description, this.expiresAt);
        }

        /// <summary>
        /// Gets the qualified XSD-object name of the action.
        /// </summary>
        /// <value>Sets up the action's XSD-type and version on the
        /// schematic element (&lt;xsd:complexType .. ) and the
        /// &lt;version&gt; tag by the ActionBase version
        /// implementation.</value>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Gets the current version for action serialization.
        /// </summary>
        /// <value>1.0 for action.</value>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Gets the XSD schema definition for this <see cref="ActionBase"/> type.
        /// </summary>
        /// <param name="schemas">The XSD schema definition
        /// to be used for validating the Xml element.</param>
        /// <returns>The qualified name of the <see cref="ActionBase"/> derived type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            ExceptionHelper.ThrowIfNull(schemas, "schemas");

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        /// <summary>
        /// Converts <see cref="ActionBase"/> to <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        public override void WriteXml(XmlWriter writer)
        {
            ExceptionHelper.ThrowIfNull(writer, "writer");

            // The name attribute is always written, even when null on an instance from the
            // parameterless constructor. ReadXmlAttributes treats it as required.
            writer.WriteAttributeString(attrName, this.name);
            // An empty description is omitted and reads back as whatever the helper returns for a
            // missing optional attribute.
            if (!string.IsNullOrEmpty(this.description))
            {
                writer.WriteAttributeString(attrDescription, this.description);
            }

            if (this.expiresAt.HasValue)
            {
                // The stored value is already UTC, so serialized expiry times do not depend on the
                // writer's time zone.
                XmlSerializationHelper.WriteDateTimeAttribute(writer, attrExpiresAt, null, this.expiresAt.Value);
            }

            base.WriteXml(writer);
        }

        /// <summary>
        /// Converts <see cref="XmlReader"/> to <see cref="ActionBase"/>.
        /// </summary>
        /// <param name="reader">Where read from.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            this.name = XmlSerializationHelper.ReadStringAttribute(reader, attrName, null, true);
            this.description = XmlSerializationHelper.ReadStringAttribute(reader, attrDescription, null, false);
            // The read value goes straight into the field without a UTC conversion, unlike the
            // ExpiresAt setter. It is assumed to be written in UTC by WriteXml.
            this.expiresAt = XmlSerializationHelper.ReadDateTimeAttribute(reader, attrExpiresAt, null, false);
        }

        /// <summary>
        /// Gets the name of the token.
        /// </summary>
        /// <value>The token name.</value>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets or sets the description of the token.
        /// </summary>
        /// <value>The token description.</value>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets the token default expiration datetime.
        /// If ExpiresAt is <see langword="null"/>, token does not expire.
        /// </summary>
        public DateTime? ExpiresAt
        {
            get { return this.expiresAt?.ToLocalTime(); }
            // Values are kept in UTC and converted on every get and set. For example, local 12:00
            // at UTC+2 is stored as 10:00 UTC and reads back as 12:00 local.
            set { this.expiresAt = value?.ToUniversalTime(); }
        }
    }
}
