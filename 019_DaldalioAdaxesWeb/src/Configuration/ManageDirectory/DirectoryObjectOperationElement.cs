/*
 * Holds one operation entry: a key name, an optional enabled flag and an optional parameters block
 * whose concrete class the standard configuration reader cannot know. The parameters child is read
 * by hand from a nested element whose type attribute names the class. It is written back after the
 * base attributes, counts as a modification, and is carried through unmerge, so it survives a
 * save.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    public class DirectoryObjectOperationElement : ConfigurationElement
    {
        /// <summary>
        /// Kept outside the property bag, so reading, writing, change tracking and unmerge of it
        /// are all handled by the overrides here.
        /// </summary>
        private OperationParametersBaseElement parameters;
        /// <summary>
        /// Set by the Parameters setter, so assigning any object, even null, marks the element
        /// modified.
        /// </summary>
        private bool isParametersChanged;

        private const string TypeAttributeName = "type";
        private const string ParametersElementName = "parameters";


        protected override bool IsModified()
        {
            if (isParametersChanged)
            {
                return true;
            }
            // Also catches changes made inside an existing parameters object.
            if (Parameters != null && Parameters.IsParametersModified())
            {
                return true;
            }

            return base.IsModified();
        }

        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (StringComparer.Ordinal.Equals(elementName, ParametersElementName))
            {
                // A missing type attribute gives null, which Type.GetType rejects. That case, an
                // unknown type or a class not derived from OperationParametersBaseElement all end
                // in the catch below.
                string parametersType = reader.GetAttribute(TypeAttributeName);
                try
                {
                    Type type = Type.GetType(parametersType, true);
                    var parametersBase = (OperationParametersBaseElement)Activator.CreateInstance(type);
                    parametersBase.Deserialize(reader);
                    parameters = parametersBase;
                }
                catch (Exception ex)
                {
                    throw new ConfigurationErrorsException(
                        string.Format(CultureInfo.CurrentCulture, Strings.InvalidToDeserializeOperationParameters, ex.Message),
                        ex
                    );
                }
                return true;
            }

            return base.OnDeserializeUnrecognizedElement(elementName, reader);
        }

        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            var result = base.SerializeElement(writer, serializeCollectionKey);

            // With a null writer nothing is written, but true is still returned so the framework
            // sees content to save.
            if (parameters != null)
            {
                if (writer != null)
                {
                    writer.WriteStartElement(ParametersElementName);
                    parameters.Serialize(writer);
                    writer.WriteEndElement();
                }
                result = true;
            }

            return result;
        }

        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get
            {
                // Custom command names are rebuilt from their parsed Guid, so braces or upper-case
                // digits become the lowercase hyphenated form and the collection key matches.
                // Other names pass through unchanged.
                return OperationNames.GetNormalizedOperationName((string)this["name"]);
            }
            set
            {
                this["name"] = OperationNames.GetNormalizedOperationName(value);
            }
        }


        [ConfigurationProperty("enabled")]
        public bool? Enabled
        {
            get { return (bool?)this["enabled"]; }
            set { this["enabled"] = value; }
        }


        public OperationParametersBaseElement Parameters
        {
            get { return parameters; }
            set
            {
                isParametersChanged = true;
                parameters = value;
            }
        }

        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement,
                                        ConfigurationSaveMode saveMode)
        {
            base.Unmerge(sourceElement, parentElement, saveMode);
            // Base unmerge drops parameters because they are not in the property bag, so the
            // source's reference is taken over.
            parameters = ((DirectoryObjectOperationElement)sourceElement).parameters;
        }
    }
}
