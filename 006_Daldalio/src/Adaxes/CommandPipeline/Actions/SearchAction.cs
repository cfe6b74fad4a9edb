/*
 * Defines the search action, a GetPropertiesAction that adds a case-insensitive set of extra
 * property names to request and a security-descriptor info flag value. Both extras are stored as
 * attributes: the names joined with commas, and the flag as an integer. ExecuteAction returns null
 * without acting. The display text lists the display names of the requested properties inherited
 * from the base class, or reports that all attributes are requested when that list is null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class SearchAction : GetPropertiesAction, ISearchAction
    {
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("SearchAction", XmlSerializationHelper.AdaxesNamespace);

        /// <summary>
        /// Left null until first read through AdditionalRequestedProperties; WriteXml writes the
        /// attribute only once the set exists.
        /// </summary>
        private HashSet<string> additionalRequestedProperties;
        private ADS_SECURITY_INFO_ENUM additionalSecurityDescriptorInfo;

        public SearchAction()
        {
        }

        public SearchAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return string.Compare("search", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        private const string currentVersion = "1.0";

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        public HashSet<string> AdditionalRequestedProperties
        {
            // Created lazily with OrdinalIgnoreCase, so names that differ only in case count as
            // one entry.
            get { return additionalRequestedProperties ?? (additionalRequestedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)); }
        }

        public ADS_SECURITY_INFO_ENUM AdditionalSecurityDescriptorInfo
        {
            get { return additionalSecurityDescriptorInfo; }
            set { additionalSecurityDescriptorInfo = value; }
        }

        #region XmlObject members
        private const string attrAdditionalRequestedProperties = "additionalRequestedProperties";
        private const string attrAdditionalSecurityDescriptorInfo = "additionalSecurityDescriptorInfo";

        private const string additionalRequestedPropertiesSeparator = ",";

        private const string xsdType = "SearchAction";

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // A set that was created but left empty is still written, as an empty attribute;
            // ReadXmlAttributes skips an empty string, so no names come back from it.
            if (additionalRequestedProperties != null)
            {
                string actionValue = string.Join(additionalRequestedPropertiesSeparator, additionalRequestedProperties);
                // Attributes have to precede child content in XmlWriter, so both extras are
                // written before base.WriteXml.
                writer.WriteAttributeString(attrAdditionalRequestedProperties, actionValue);
            }

            XmlSerializationHelper.WriteIntAttribute(writer, attrAdditionalSecurityDescriptorInfo,
                null,
                (int)AdditionalSecurityDescriptorInfo);

            base.WriteXml(writer);
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            string requestedPropertiesString = XmlSerializationHelper.ReadStringAttribute(reader, attrAdditionalRequestedProperties,
                                                                                         null, false);
            if (!string.IsNullOrEmpty(requestedPropertiesString))
            {
                // Empty pieces are dropped, and UnionWith merges the names into any already in the
                // set. For example, "mail,,Mail,cn" adds two entries, mail and cn, because the set
                // ignores case.
                string[] properties = requestedPropertiesString.Split(new[] { additionalRequestedPropertiesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                AdditionalRequestedProperties.UnionWith(properties);
            }

            int value = XmlSerializationHelper.ReadIntAttribute(reader, attrAdditionalSecurityDescriptorInfo,
                                                                null, false);
            // The stored integer is cast without a range check, so it is kept as the flag value it
            // encodes.
            AdditionalSecurityDescriptorInfo = (ADS_SECURITY_INFO_ENUM)value;
        }

        #endregion

        #region Backward compatibility with old policies' implementation

        [DirectorySerializableMember("adm-SearchFilter")]
        [Obsolete("The property is not used any more.")]
        public string FilterAttr
        {
            // Only a getter is defined, and it always returns the not-available text.
            get { return Strings.NotAvailable; }
        }

        #endregion

        #region ActionBase overrides

        protected override void BuildOperationTypes(IAdmTop targetObject, System.Collections.Generic.IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("search");
        }

        /// <summary>
        /// Returns null without touching the target.
        /// </summary>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            // A null list means all attributes are requested and selects the all-attributes
            // template.
            string[] requestedProperties = (string[])RequestedProperties;
            string result;
            if (requestedProperties == null)
            {
                result = string.Format(CultureInfo.CurrentCulture,
                    ActionNameTemplates.SearchActionAllAttributesRequestedPresentSpecificCapitalized,
                    context.GetTargetObjectDisplayName());
            }
            else
            {
                StringBuilder propertiesBuilder = new StringBuilder();

                string targetObjectType = null;
                // The object type is passed to the display-name lookup only when a target object
                // is present; otherwise null is passed.
                if (context.TargetObject != null)
                {
                    targetObjectType = context.TargetObjectType;
                }
                // Display names are joined with ", ". For example, two requested properties give
                // "first, second" in the order of the array.
                for (int i = 0; i < requestedProperties.Length; i++)
                {
                    if (i != 0)
                    {
                        propertiesBuilder.Append(", ");
                    }
                    propertiesBuilder
                        .Append(context.DisplayDataHelper.GetPropertyDisplayName(
                            requestedProperties[i], targetObjectType, null));
                }

                // Exactly one property selects the single-attribute template; any other count,
                // including an empty array with an empty list, uses the general template.
                string template = ((string[])RequestedProperties).Length == 1
                    ? ActionNameTemplates.SearchActionOneAttributeRequestedPresentSpecificCapitalized
                    : ActionNameTemplates.SearchActionPresentSpecificCapitalized;

                result = string.Format(CultureInfo.CurrentCulture,
                    template, context.GetTargetObjectDisplayName(), propertiesBuilder.ToString());
            }

            context.ResultBuilder.SetPrimaryItem(result);
        }

        #endregion ActionBase overrides
    }
}
