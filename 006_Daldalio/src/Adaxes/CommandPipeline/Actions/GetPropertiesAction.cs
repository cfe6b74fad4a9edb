/*
 * Reads directory properties of a target object and returns them as an AdmPropertyList, either all
 * cached ones or a requested subset. The requested names are the action's state. They are
 * validated through RequestedProperties, stored unchecked through the directory-serialized
 * "adm-AttributeNames" member, and round-tripped as a "requestedProperties" element of "property"
 * children. ExecuteAction first moves requested entries already in the object's cache into the
 * result. It then loads only the missing names with GetInfoEx and finally picks the matching
 * entries from the refreshed cache. The same requested list drives the display text, which names
 * one property, several properties, or all properties.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Daldalio.Adaxes.Utils.SystemLog;
using System.Collections;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Directory.Serialization;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class GetPropertiesAction: ActionBase, IAdmGetPropertiesAction
    {
        public GetPropertiesAction()
            : base()
        {
        }

        public GetPropertiesAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        #region "Public Members"
        
        /// <summary>
        /// Null means all properties. Any other value must be a non-empty string[], otherwise the
        /// setter throws.
        /// </summary>
        public object RequestedProperties
        {
            get
            {
                return this.requestedProperties; 
            }

            set
            {
                if (value == null)
                {
                    this.requestedProperties = null;
                    return; 
                }

                // The type is compared exactly, so an object[] holding strings is rejected even
                // though its items are strings.
                if (value.GetType() != typeof(string[]))
                {
                    throw new ParameterTypeExceptionBuilder(typeof(string[])).CreateException();
                }
                
                string[] stringArray = (string[])value;
                // An empty array is refused so that "no filter" can only be expressed as null.
                if (stringArray != null && stringArray.Length == 0)
                {
                    throw new ArgumentException(Strings.ErrorInvalidRequestedProperties, "value");
                }

                this.requestedProperties = stringArray;
            }
        }

        /// <summary>
        /// This directory-serialization path skips the setter's checks, so it can store an empty
        /// array. ExecuteAction handles that case by returning null.
        /// </summary>
        [DirectorySerializableMember("adm-AttributeNames")]
        internal string[] RequestedPropertiesAttr
        {
            get { return this.requestedProperties; }
            set { this.requestedProperties = value; }
        }
        #endregion

        #region "ActionBase Overrides"
        public override bool IsOperationOfType(Interop.Adsi.IAdmTop targetObjectArg, string typeArg)
        {
            return string.Compare("get properties", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Base content is written first. The requestedProperties element is always written and
            // is left empty when the list is null, which reads back as null.
            base.WriteXml(writer);
            writer.WriteStartElement(tagRequestedProperties, AdaxesConstants.ADAXES_XML_NAMESPACE);
            string[] props = (string[])this.RequestedProperties;
            if (props != null)
            {
                foreach (string prop in props)
                {
                    writer.WriteElementString(tagProperty, AdaxesConstants.ADAXES_XML_NAMESPACE, prop);
                }
            }
            writer.WriteEndElement();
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
        #endregion

        #region "ActionBase Overrides xml members"

        protected override void ReadXmlPrepare(out object state)
        {
            // The reset makes an absent or empty requestedProperties element read as "all
            // properties" instead of keeping a value from an earlier read.
            base.ReadXmlPrepare(out state);

            // Reset state
            RequestedProperties = null;
        }

        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // Sub-elements the base recognizes take priority, and this class only looks at
            // elements the base declined.
            if (base.ReadXmlSubElement(reader, state))
            {
                // ActionBase succeeded to read sub element
                return true;
            }

            if (reader.IsStartElement(tagRequestedProperties, AdaxesConstants.ADAXES_XML_NAMESPACE))
            {
                // Try to read RequestedPropertiesProducer
                if (!reader.IsEmptyElement)
                {
                    RequestedProperties = ReadXmlRequestedProperties(reader, tagRequestedProperties);
                }

                // True tells the caller the element was consumed, even when it held no property
                // names.
                return true;
            }
            
            return false;
        }

        private string[] ReadXmlRequestedProperties(XmlReader reader, string elementName)
        {
            // Current node is Element
     
            const string tag = tagProperty;

            List<string> properties = null;

            // Steps off the start element so the loop begins at its first child node.
            reader.Read();
            // Continues until the end tag of the named element in the Adaxes namespace. End tags
            // of other elements fall to the skip branch.
            while (reader.NodeType != XmlNodeType.EndElement || reader.LocalName != elementName || reader.NamespaceURI != AdaxesConstants.ADAXES_XML_NAMESPACE)
            {
                // Not self-closed element
                if (reader.IsStartElement(tag, AdaxesConstants.ADAXES_XML_NAMESPACE))
                {
                    string prop = reader.ReadString();
                    // Blank or whitespace-only names are dropped. For example, children "cn", " "
                    // and "mail" yield ["cn", "mail"].
                    if (!string.IsNullOrWhiteSpace(prop))
                    {
                        if (properties == null)
                        {
                            properties = new List<string>();
                        }

                        properties.Add(prop);
                    }
                    reader.ReadEndElement();
                }
                else
                {
                    // Just skip it
                    reader.Read();
                }
            }

            // Null is returned when no usable names were found, so the setter is given null rather
            // than an empty array it would reject.
            return properties != null ? properties.ToArray() : null;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        #endregion
        #region "ActionBase Overrides Execution"

        protected override void BuildOperationTypes(Interop.Adsi.IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("get properties");          
        }

        protected override object ExecuteAction(Interop.Adsi.IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The target does not have to be bound, since the entries come from the object's
            // property cache.
            CheckTargetObject(targetObject, mustBeBound: false);

            // An empty array can only arrive through RequestedPropertiesAttr. It yields a null
            // result, while a null list means all properties.
            if (this.requestedProperties != null && this.requestedProperties.Length == 0)
            {
                return null;
            }

            IADsPropertyList ads = (IADsPropertyList)targetObject;
            AdmPropertyList ret = new AdmPropertyList();

            // Find what is missing
            string[] toLoad = null;
            Dictionary<string, string> toLoadDict = null;
            if (requestedProperties != null)
            {
                // Keys are the normalized attribute names, compared case-insensitively, and values
                // keep the caller's original spelling for GetInfoEx.
                toLoadDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < requestedProperties.Length; ++i)
                {
                    // replace dn/guid/on with AD_PATH/ADM_GUID/NT4_NAME
                    string sn = AdsiHelper.GetAttributeDescription(requestedProperties[i]);

                    // A requested name already in the cache is taken from it directly and is not
                    // reloaded.
                    if (AdmPropertyList.IsEntryInCache(ads, sn))
                    {
                        // Move requested entry from cache to the new property list
                        IADsPropertyEntry entry = (IADsPropertyEntry)ads.Item(sn);

                        // A cached entry carrying a non-default control code is still returned,
                        // but a warning naming the attribute and the object is logged first.
                        if (entry.ControlCode != default(ADS_PROPERTY_OPERATION_ENUM))
                        {
                            string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)targetObject);

                            string attributeName = PropertyNameHelper.GetDisplayName(entry.Name, 
                                                                                     AdsiHelper.GetObjectClassName(targetObject),
                                                                                     ServiceContext.Instance,
                                                                                     culture: null);

                            Logger.Log(controlCodeWarningLogCode,
                                        new object[]
                                        {
                                            Strings.WarningControlCodeNotNoneTemplate,
                                            entry.ControlCode, FormattedMessageUtils.EnclosePropertyName(attributeName, false), objectName, default(ADS_PROPERTY_OPERATION_ENUM)
                                        },
                                        null,
                                        sender: null);
                        }
                        
                        // Because cache hits never enter toLoadDict, the later cache scan adds
                        // them again only when the filter is null or holds "*".
                        ret.PutPropertyItem(entry);
                    }
                    else
                    {
                        // Duplicate requests that normalize to the same name are loaded once.
                        if (!toLoadDict.ContainsKey(sn))
                        {
                            // Add them only if adding the filter will minimize the amount 
                            // of entries in the output
                            toLoadDict.Add(sn, requestedProperties[i]);
                        }
                    }
                }

                // With every requested name already cached, toLoad is an empty array. It stays
                // null only when all properties were requested.
                toLoad = new string[toLoadDict.Count];
                toLoadDict.Values.CopyTo(toLoad, 0);
            }

            // Load missing
            ((IADs)targetObject).GetInfoEx(toLoad, 0);

            // Enumerate cache and add proprties to ret, but return only
            // properties requested.
            for (int i = 0; i < ads.PropertyCount; ++i)
            {
                IADsPropertyEntry entry = (IADsPropertyEntry)ads.Item(i);
                // Keeps an entry when there is no filter, when "*" was requested, or when its name
                // is one of the loaded keys. Example: requesting ["cn", "mail"] with only cn
                // cached puts cn in from the cache, loads mail, and then adds only mail from the
                // scan.
                if (toLoadDict == null || toLoadDict.ContainsKey("*") || toLoadDict.ContainsKey(entry.Name))
                {
                    ret.SetEntryWithoutCloning(entry);
                }
            }

            return ret;
        }

        #endregion

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            String resultString;
            // A null or empty list uses the general "all properties" template.
            if (this.requestedProperties == null || this.requestedProperties.Length == 0)
            {
                resultString = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.GetPropertiesPresentGeneralCapitalized,
                    context.GetTargetObjectDisplayName());
            }
            else
            {
                // One property and several properties use different templates, and the
                // several-properties template takes an extra argument.
                String template = (this.requestedProperties.Length == 1)
                    ? ActionNameTemplates.GetPropertyPresentSpecificCapitalized
                    : ActionNameTemplates.GetPropertiesPresentSpecificCapitalized;
                String styledObjectType = null;
                if (context.TargetObject != null)
                {
                    styledObjectType = context.TargetObjectType;
                }

                if (this.requestedProperties.Length == 1)
                {
                    // [Get attributes: <attribute name> of <object name>] [finished operation]
                    String attrName = context.DisplayDataHelper.GetPropertyDisplayName(this.requestedProperties[0], styledObjectType, null);
                    resultString = String.Format(CultureInfo.CurrentCulture, template, attrName, context.GetTargetObjectDisplayName());
                }
                else
                {
                    StringBuilder propertiesString = new StringBuilder();
                    // All names except the last are joined with ", ", and the last is passed on
                    // its own. Example: [cn, mail, phone] gives "cn, mail" and "phone".
                    for (int i = 0; i < this.requestedProperties.Length - 1; ++i)
                    {
                        if (i != 0)
                        {
                            propertiesString.Append(", ");
                        }
                        String name = context.DisplayDataHelper.GetPropertyDisplayName(this.requestedProperties[i], styledObjectType, null);
                        propertiesString.Append(name);
                    }
                    String lastName = context.DisplayDataHelper.GetPropertyDisplayName(this.requestedProperties[this.requestedProperties.Length - 1], styledObjectType, null);
                    resultString = String.Format(
                        CultureInfo.CurrentCulture,
                        template,
                        propertiesString,
                        lastName,
                        context.GetTargetObjectDisplayName());
                }
            }

            context.ResultBuilder.SetPrimaryItem(resultString);
        }

        #region "Private"

        private string[] requestedProperties;

        /// <summary>
        /// Reading xsdType here is safe even though it is declared below, because it is a const
        /// whose value is fixed at compile time.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName
            = new XmlQualifiedName(GetPropertiesAction.xsdType, AdaxesConstants.ADAXES_XML_NAMESPACE);
        private const string xsdType = "GetPropertiesAction";


        private const string currentVersion = "1.0";
        private const string tagRequestedProperties = "requestedProperties";
        private const string tagProperty = "property";
        /// <summary>
        /// Event code passed to Logger.Log for the non-default control code warning.
        /// </summary>
        private const int controlCodeWarningLogCode = 2515;
        #endregion
    }
}
