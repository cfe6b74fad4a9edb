namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// An action of restoring built-in objects (sub-objects).
    /// </summary>
    [XmlSchemaProvider("GetSchema")]
    public class RestoreBuiltinObjectAction : ActionBase, IAdmRestoreBuiltinObjectAction, IAdmAction
    {
        /// <summary>The current version of the schema.</summary>
        private const string currentVersion = "1.0";

        /// <summary>The name of the element for serialization.</summary>
        private const string xsdType = "RestoreBuiltinObjectAction";

        /// <summary>The XML namespace of the serialized elements.</summary>
        private const string xmlNamespace = "http://adaxes.example/adaxes";

        /// <summary>The name of BuiltinObjectPath element.</summary>
        private const string tagBuiltinObjectPath = "builtinObjectPath";

        /// <summary>Qualified name of the XSD element describing the type being serialized.</summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, xmlNamespace);

        /// <summary>The path of the built-in object.</summary>
        private string builtinObjectPath;

        /// <summary>The name of the built-in object.</summary>
        private string builtinObjectName;

        /// <summary>
        /// Initializes a new instance of the RestoreBuiltinObjectAction class.
        /// </summary>
        public RestoreBuiltinObjectAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RestoreBuiltinObjectAction 
        /// class.
        /// </summary>
        /// <param name="clientContext">
        /// The client context of the object.</param>
        /// <param name="pipelined">
        /// A value determining whether to obtain all possible properties of 
        /// the object in one request. If the value is true, then one will 
        /// be performed to obtain all of the possible properties of the 
        /// object. Otherwise, properties will be obtained when requested, 
        /// and will perform one additional request for each required 
        /// property.
        /// </param>
        public RestoreBuiltinObjectAction(ClientContext clientContext, bool pipelined) 
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Gets or sets the path of the object to restore.
        /// </summary>
        /// <value>The path of the object to restore.</value>
        public string BuiltinObjectPath
        {
            get { return this.builtinObjectPath; }
            set { this.builtinObjectPath = value; }
        }

        /// <inheritdoc />
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return string.Compare("restore config object", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            base.WriteXml(writer);

            if (!string.IsNullOrEmpty(BuiltinObjectPath))
            {
                // The element is omitted when the path is null or empty, and reading it back then
                // leaves the path null, which means every built-in object is restored.
                writer.WriteElementString(tagBuiltinObjectPath, xmlNamespace, BuiltinObjectPath);
            }
        }

        /// <summary>
        /// Method that is used for the creation of schema.
        /// </summary>
        /// <param name="schemas">
        /// The <see cref="XmlSchemaSet"/> being added by the <see cref="XmlSchemaProviderAttribute"/>. This parameter
        /// cannot be null.
        /// </param>
        /// <returns>The qualified name of the XSD type for this class.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        /// <inheritdoc />
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // reader must be checked by the caller

            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagBuiltinObjectPath, xmlNamespace))
            {
                // ReadString returns an empty string for an empty element, and ExecuteAction
                // treats empty the same as null.
                this.BuiltinObjectPath = reader.ReadString();
                return true;
            }
            return false;
        }

        /// <inheritdoc />
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }
            operationTypes.Add("restore config object");
        }

        /// <inheritdoc />
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");
            CheckTargetObject(targetObject, true);

            // restoring built-in object/objects
            IAdmBuiltinObjectContainer builtinContainer = targetObject as IAdmBuiltinObjectContainer;
            if (builtinContainer == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmBuiltinObjectContainer)));
            }
            // A path restores that single object and returns its pipelined result; without a path
            // all built-in objects in the container are restored and null is returned.
            if (!string.IsNullOrEmpty(BuiltinObjectPath))
            {
               
                return AdsiHelper.GetPipelined<object>(builtinContainer.RestoreBuiltinObject(BuiltinObjectPath), true);
            }
            builtinContainer.RestoreBuiltinObjects();
            return null;
        }

        /// <inheritdoc />
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string template;
            string builtinObjectDisplayName;
            if (!string.IsNullOrEmpty(this.BuiltinObjectPath))
            {
                template = ActionNameTemplates.RestoreBuilinObjectPresentCapitalized;
                // Lazily loading the built-in object's display name
                if (string.IsNullOrEmpty(builtinObjectName))
                {
                    IAdmObject builtinObject = AdmObjectBinder.BindToObject(this.BuiltinObjectPath, null, false);
                    builtinObjectName = context.DisplayDataHelper.GetObjectDisplayName(builtinObject, ObjectDisplayNameOptions.None);
                }
                builtinObjectDisplayName = builtinObjectName;
            }
            else
            {
                template = ActionNameTemplates.RestoreBuilinContainerPresentCapitalized;
                builtinObjectDisplayName = context.GetTargetObjectDisplayName();
            }

            string objectName = string.Format(CultureInfo.CurrentCulture, template, builtinObjectDisplayName);

            context.ResultBuilder.SetPrimaryItem(objectName);
        }

        /// <inheritdoc />
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <inheritdoc />
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }
    }
}
