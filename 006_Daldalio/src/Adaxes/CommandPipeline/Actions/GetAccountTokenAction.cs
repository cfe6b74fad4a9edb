using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Models.DisplayData;


namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Get account token action.
    /// </summary>
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class GetAccountTokenAction : ActionBase
    {
        #region Fields

        /// <summary>
        /// Class fields
        /// </summary>
        private string name;

        /// <summary>
        /// The xsd type qualified name
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesCoreNamespace);

        /// <summary>
        /// The current version
        /// </summary>
        private const string currentVersion = "1.0";

        #endregion

        #region String constants
        //---------------------------------------------------------------------
        // String constants.
        //---------------------------------------------------------------------

        /// <summary>
        /// The XSD type
        /// </summary>
        private const string xsdType = "GetAccountTokenAction";

        /// <summary>
        /// The token name attribute
        /// </summary>
        private const string attrName = "name";
        #endregion String constants

        #region GetSchema

        /// <summary>
        /// Returns xml schema.
        /// </summary>
        /// <param name="schemas">Schemas collection to add the Adaxes schema to.</param>
        /// <returns>Xml qualified name for this xml schema type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            // Registers the shared core schema and returns the type name for this action.
            ExceptionHelper.ThrowIfNull(schemas, "schemas");

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }
        #endregion GetSchema

        #region WriteXml

        /// <summary>
        /// Writes action xml representation to <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">Xml writer.</param>
        public override void WriteXml(XmlWriter writer)
        {
            ExceptionHelper.ThrowIfNull(writer, "writer");

            // The name attribute is written only when set, and a missing attribute reads back as
            // all tokens. It comes before the base call because attributes have to precede any
            // child content.
            if (!String.IsNullOrEmpty(this.name))
                writer.WriteAttributeString(attrName, null, this.name);
           
            base.WriteXml(writer);
        }
        #endregion WriteXml
        #region ReadXml

        /// <summary>
        /// Reads the XML attributes.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="state">The state.</param>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);
            // The attribute is optional. When it is absent, the name is left as read by the helper
            // and ExecuteAction returns all tokens.
            this.name = XmlSerializationHelper.ReadStringAttribute(reader, attrName, null, false);
        }
        #endregion ReadXml

        #region Public methods

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="GetAccountTokenAction"/> class.
        /// </summary>
        public GetAccountTokenAction()
        {
            // Empty.
        }

        /// <summary>
        /// Initializes a new instance of the GetAccountTokenAction class.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        /// <param name="pipelined">Whether the action is pipelined.</param>
        public GetAccountTokenAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            // Empty.
        }
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of token
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion Public Properties
        #region AdmAction interface

        /// <summary>
        /// Method that gets operation types
        /// </summary>
        /// <param name="targetObjectArg">Target object</param>
        /// <param name="typeArg">operation type</param>
        /// <returns>true if action is operation with specify type</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The action has one operation type for any target. It must match the string added in
            // BuildOperationTypes.
            return StringComparer.OrdinalIgnoreCase.Equals("get account token", typeArg);
        }
        #endregion

        #region Command

        /// <summary>
        /// This method actually does the command execution and returns the result.
        /// </summary>
        /// <returns>The command result.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");

            // The target must expose IAccountTokenOps, otherwise the cast below fails with a
            // descriptive message.
            this.CheckTargetObject(targetObject, true);

            IAccountTokenOps ops = targetObject as IAccountTokenOps;
            if (ops == null)
            {
                throw new InvalidCastException
                    (string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAccountTokenOps)));
            }
            // A null or empty name means all tokens. Any other value fetches the single token with
            // that name.
            if (String.IsNullOrEmpty(this.name))
            {
                return ops.GetAllTokens();
            }
            else
            {
                return ops.GetToken(this.name);
            }
        }

        /// <summary>
        /// The implementation must write contained operations.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string targetObjectDisplayName = context.GetTargetObjectDisplayName();
            string actionDisplayMessage;

            // With no name, the wording covers all API tokens of the target.
            if (String.IsNullOrEmpty(name))
            {
                actionDisplayMessage = String.Format
                    (CultureInfo.CurrentCulture, ActionNameTemplates.GetAllApiTokensTemplate, targetObjectDisplayName);

                context.ResultBuilder.SetPrimaryItem(actionDisplayMessage);
                return;
            }

            // The token name is enclosed by the formatter so it stands out from the template text.
            string enclosedName = context.Formatter.EnclosePropertyValue(this.name);
            actionDisplayMessage = String.Format
                (CultureInfo.CurrentCulture, ActionNameTemplates.GetApiTokenByNameTemplate, enclosedName, targetObjectDisplayName);

            context.ResultBuilder.SetPrimaryItem(actionDisplayMessage);
        }

        /// <summary>
        /// Builds the list of operation types.
        /// </summary>
        /// <param name="targetObject">the target object.</param>
        /// <param name="operationTypes">The list where operation types should be added.</param>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            ExceptionHelper.ThrowIfNull(operationTypes, "operationTypes");

            operationTypes.Add("get account token");
        }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        /// <value>The name of the type.</value>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Gets the current version.
        /// </summary>
        /// <value>The current version.</value>
        protected override string CurrentVersion
        {
            get
            {
                return currentVersion;
            }
        }
        #endregion Command
        #endregion Public methods
    }
}
