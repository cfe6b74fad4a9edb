using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// Common base class for parameters.
    /// </summary>
    [ComVisible(true)]
    public abstract class AdmParameterBase : AdmMarshalByRefObject, IAdmParameter, IXmlSerializable
    {
        // the prefix of the ID used by the parameters for internal ID (uniqueness)
        internal const string UniqueIdPrefix = "ADAXESPARAMID:";

        // current XML container version
        const string currentXmlVersion = "1.0";

        // XML element for type-specific data
        const string xmlElementTypeSpecific = "typeSpecific";

        // XML attribute and element names
        const string xmlAttributeId = "paramId";
        const string xmlAttributeName = "name";
        const string xmlAttributeDisplayName = "displayName";
        const string xmlAttributeVisible = "visible";
        const string xmlAttributeHint = "hint";
        const string xmlAttributeHelpText = "helpText";
        const string xmlElementDefaultValue = "defaultValue";

        // ID - "uniqueness" strored in XML
        private string id;

        private string name = string.Empty;
        private string displayName = string.Empty;
        private bool visible = true;
        private string hint = string.Empty;
        private string helpText = string.Empty;
        private object defaultValue;

        /// <summary>
        /// Creates a new instance of AdmParameterBase.
        /// </summary>
        protected AdmParameterBase()
        {
            // Every new instance gets a fresh ID here; ReadXml later overwrites it with the stored
            // one.
            GenerateId();
        }

        #region IAdmParameter members

        /// <summary>
        /// Gets the ID of the parameter.
        /// </summary>
        /// <value>A unique non-null string.</value>
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        /// <value>One of the type constants that are prefixed with ADM_PARAMETERTYPE_
        /// (ADM_PARAMETERTYPE_STRING, ADM_PARAMETERTYPE_INTEGER, ...)</value>
        public ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ParameterType; }
        }

        /// <summary>
        /// Gets or sets the parameter name.
        /// </summary>
        /// <remarks>
        /// The parameter name should not contain `<' and `>' characters.
        /// Also it should not be empty or null.
        /// </remarks>
        public string Name
        {
            get { return name; }
            set
            {
                // Empty as well as null is rejected, and both throw ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // Every parameter has a name with "param-" prefix, but
                // csharp dynamic properties don't know about this prefix
                // so we add the prefix manually.
                name = value.StartsWith("param-", StringComparison.OrdinalIgnoreCase) ? value : $"param-{value}";
            }
        }

        /// <summary>
        /// Gets or sets parameter's display name.
        /// </summary>
        /// <value>
        /// If no display name is set, the Name without the 'param-' prefix is returned.
        /// </value>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(displayName))
                    return displayName;

                // A parameter without a name is not supposed to exist, so
                // if *it does* we will behave in a way that makes it
                // at least somewhat safe to use in production.

                if (string.IsNullOrEmpty(Name))
                    return string.Empty;

                // Fall back to the Name without the 'param-' prefix.

                return RemoveParameterPrefix(name);
            }
            set { displayName = value; }
        }

        /// <summary>
        /// Underlying parameter display name.
        /// Can be null or empty.
        /// This method is made visible for the benefit of .NET-unaware COM components and scripts.
        /// </summary>
        public string RawDisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Determines if the parameters should be visible or hidden.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Gets or sets parameter's default value.
        /// </summary>
        /// <value>The default value.</value>
        public virtual object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        /// Gets or sets the hint associated with the parameter.
        /// </summary>
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }

        /// <summary>
        /// Get or sets the help text associated with the parameter.
        /// </summary>
        public string HelpText
        {
            get { return helpText; }
            set { helpText = value; }
        }

        /// <summary>
        /// Converts the parameter value to a string using the associated syntax.
        /// </summary>
        /// <param name="valueArg">A correct value for this paramater.</param>
        /// <param name="valueTargetArg">The target that validates the value.</param>
        /// <returns>With numeric parameters it is the number's string
        /// representation, for other parameters: the parameter's value itself.
        /// </returns>
        public abstract string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg);

        #endregion

        #region IXmlSerializable members

        /// <summary>
        /// Not implemented
        /// </summary>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the parameter from its serialized XML form.
        /// </summary>
        /// <param name="reader">A reader positioned on the container element.</param>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Daldalio.Adaxes.Adsi.Resources.Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
            }

            // All attributes are read while the reader is still on the container element; the
            // ReadToFollowing calls below move it away, so this order is required.
            id = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeId, null, true);
            // This is assigned to the field directly, so the stored name does not go through the
            // prefix rule or the empty check in the Name setter.
            name = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeName, null, true);

            displayName = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeDisplayName, null, true);

            visible = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeVisible, null, true);
            hint = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeHint, null, true);
            helpText = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeHelpText, null, true);

            // WriteXml always emits defaultValue, as an empty element when the value is null, so
            // an empty element maps back to null here.
            reader.ReadToFollowing(xmlElementDefaultValue);
            if (reader.IsEmptyElement)
            {
                defaultValue = null;
            }
            else
            {
                // Moves from the defaultValue start tag onto its content before the base64 payload
                // is decoded.
                reader.Read();
                defaultValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
            }

            reader.ReadToFollowing(xmlElementTypeSpecific);
            // The type-specific reader gets the reader positioned on the typeSpecific element.
            ReadXmlTypeSpecific(reader);

            // Advances past the node left current by the type-specific reader.
            reader.Read();
        }

        /// <summary>
        /// Writes the parameter to its serialized XML form.
        /// </summary>
        /// <param name="writer">An initialized writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // can be used in the future, if we change our serialized XML format
            XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

            writer.WriteAttributeString(xmlAttributeId, id);
            writer.WriteAttributeString(xmlAttributeName, name);

            // Attribute order is not significant to ReadXml, which looks each attribute up by
            // name.
            writer.WriteAttributeString(xmlAttributeDisplayName, displayName);

            writer.WriteAttributeString(xmlAttributeHint, hint);
            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeVisible, null, visible);
            writer.WriteAttributeString(xmlAttributeHelpText, helpText);

            // This element is written even when the value is null, because ReadXml expects to find
            // it.
            writer.WriteStartElement(xmlElementDefaultValue);
            if (defaultValue != null)
            {
                XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, defaultValue);
            }
            writer.WriteEndElement();

            // typeSpecific is always written, even if a subclass adds nothing, because ReadXml
            // searches for it.
            writer.WriteStartElement(xmlElementTypeSpecific);
            WriteXmlTypeSpecific(writer);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Writes the type-specific properties
        /// </summary>
        protected abstract void WriteXmlTypeSpecific(XmlWriter writer);

        /// <summary>
        /// Reads the type-specific properties.
        /// </summary>
        protected abstract void ReadXmlTypeSpecific(XmlReader reader);

        /// <summary>
        /// Returns the type of the parameter
        /// </summary>
        protected abstract ADM_PARAMETERTYPE_ENUM ParameterType { get; }

        /// <summary>
        /// Returns a string representation fof the value passed
        /// </summary>
        /// <param name="value"></param>
        public static string ConvertValueToString(object value)
        {
            // A null value gives an empty string; any other value is formatted by its syntax for
            // the current localization context.
            if (value == null)
            {
                return string.Empty;
            }

            return Syntax.GetSyntaxForValue(value, true).ToString(value, LocalizationContext.Current);
        }


        /// <summary>
        /// Remove the 'param-' prefix from a parameter name.
        /// </summary>
        /// <param name="paramName">Parameter name.</param>
        /// <returns>Parameter name without the 'param-' prefix.</returns>
        public static string RemoveParameterPrefix(string paramName)
        {
            string displayName = paramName;

            if (!string.IsNullOrEmpty(displayName) && displayName.StartsWith("param-", StringComparison.OrdinalIgnoreCase))
            {
                // For example, "Param-Email" becomes "Email"; a name without the prefix, null or
                // empty is returned unchanged.
                displayName = displayName.Substring("param-".Length);
            }

            return displayName;
        }

        /// <summary>
        /// Determines whether the specified ID is the unique ID assigned by a parameter.
        /// </summary>
        /// <param name="id">ID to check.</param>
        /// <returns>true if specified ID is the unique ID assigned by a parameter, otherwise false.</returns>
        internal static bool IsParameterId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            // see if it starts with the prefix
            if (!id.StartsWith(UniqueIdPrefix, StringComparison.Ordinal))
            {
                return false;
            }

            // see if the length is correct
            if (UniqueIdPrefix.Length + GenerateIdGuid(Guid.NewGuid()).Length != id.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///  Resolves value references in the parameter configuration template.
        /// </summary>
        /// <param name="template">Configuration template.</param>
        /// <param name="contextFactory">Factory to create context for resolving value references.</param>
        /// <param name="emptyResultWarning">
        /// Warning message if resulting string after resolving value references became empty.
        /// </param>
        /// <param name="warnings">
        /// If not null the method populates this list with parameter-specific warning texts.
        /// </param>
        internal string ResolveValueReferenceInParameterConfig(
            string template,
            IResolveValueReferenceContextFactory contextFactory,
            string emptyResultWarning,
            List<string> warnings)
        {
            return ResolveValueReferenceInParameterConfig(
                template, contextFactory, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR, emptyResultWarning, warnings);
        }

        /// <summary>
        ///  Resolves value references in the parameter configuration template whose result is used
        ///  as <paramref name="valueTarget"/>: for a search filter the values are written in LDAP
        ///  filter form.
        /// </summary>
        internal string ResolveValueReferenceInParameterConfig(
            string template,
            IResolveValueReferenceContextFactory contextFactory,
            ADM_VALUETARGET_ENUM valueTarget,
            string emptyResultWarning,
            List<string> warnings)
        {
            if (contextFactory == null)
                throw new ArgumentNullException(nameof(contextFactory));

            // A template with no reference delimiter is returned as-is, and no context is created.
            if (string.IsNullOrEmpty(template)
                || ValueReferenceExpression.ContainsValueReferencesDelimiter(template) == false)
                return template;

            // If the factory cannot resolve references, the template is returned unresolved.
            if (contextFactory.CanResolveValueReferences() == false)
                return template;

            ResolveValueReferenceContext context = contextFactory.CreateContext();
            if (valueTarget == ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER)
            {
                context.ValueFormatter = new Daldalio.Adaxes.Directory.Criteria.CriteriaExtensions.LdapFilterPropertyValueFormatter(false);
            }

            // Braces are doubled so the display name stays literal if the resulting messages are
            // formatted again, e.g. "A{0}" becomes "A{{0}}".
            string parameterDisplayName = DisplayName.Replace("{", "{{");
            parameterDisplayName = parameterDisplayName.Replace("}", "}}");
            string invalidTemplateResource =
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidReferenceInParameterConfigTemplate,
                    parameterDisplayName);
            // This is the plural variant of the message, used when several references are invalid.
            string invalidTemplateResourcePl
                = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidReferencesInParameterConfigTemplate,
                    parameterDisplayName);

            ValueReferencesHelper helper = new ValueReferencesHelper(
                invalidTemplateResource, invalidTemplateResourcePl, emptyResultWarning);

            string result = helper.ResolveValueReference(template, context);
            // Warnings are appended only when the caller passes a list.
            if (warnings != null && helper.Warnings.Length > 0)
                warnings.AddRange(helper.Warnings);

            return result;
        }

        /// <summary>
        /// Resolves value references in the parameter configuration template of date type.
        /// </summary>
        /// <param name="template">Configuration template.</param>
        /// <param name="contextFactory">Factory to create context for resolving value references.</param>
        /// <param name="emptyResultWarning">
        /// Warning message if resulting string after resolving value references became empty.
        /// </param>
        /// <param name="warnings">
        /// If not null the method populates this list with parameter-specific warning texts.
        /// </param>
        /// <returns></returns>
        internal object ResolveValueReferenceInDateParameterConfig(
            string template,
            IResolveValueReferenceContextFactory contextFactory,
            string emptyResultWarning,
            List<string> warnings)
        {
            string result = ResolveValueReferenceInParameterConfig(
                template, contextFactory, emptyResultWarning, warnings);

            // Without references the result is the template itself, returned with no date
            // conversion.
            if (string.IsNullOrEmpty(template)
                || ValueReferenceExpression.ContainsValueReferencesDelimiter(template) == false)
                return result;

            DateTime dt;
            // The resolved text is parsed in the current culture, assumed local, and returned as a
            // UTC DateTime. Empty or unparsable text is returned as the string.
            if (result is string stringResult
                && string.IsNullOrEmpty(stringResult) == false
                && DateTime.TryParse(stringResult, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out dt))
            {
                return dt.ToUniversalTime();
            }

            return result;
        }

        // generates the user visible displayable ID of the parameter
        internal static string GenerateId(Guid guid)
        {
            return UniqueIdPrefix + GenerateIdGuid(guid);
        }

        // generates the user visible displayable ID of the parameter
        private void GenerateId()
        {
            id = GenerateId(Guid.NewGuid());
        }

        // generates the string representation of the guid
        private static string GenerateIdGuid(Guid guid)
        {
            // The "B" format gives the GUID in braces, 38 characters, which IsParameterId relies
            // on for its length check.
            return guid.ToString("B");
        }

        abstract internal AdmParameterBase ResolveValueReferences(
            IResolveValueReferenceContextFactory contextFactory,
            out string[] warnings);
    }
}
