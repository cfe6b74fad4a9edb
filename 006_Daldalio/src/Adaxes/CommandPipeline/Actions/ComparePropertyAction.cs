using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Linq;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Encapsulates data and provides methods for the compare property action.
    /// </summary>
    /// <remarks>
    /// Only one property allowed as RequestedProperties.
    /// </remarks>
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class ComparePropertyAction : GetPropertiesAction, IAdmComparePropertyAction
    {
        /// <summary>
        /// This child element holds the comparison value as text in the format that the ADSI type
        /// in comparePropertyType defines.
        /// </summary>
        private const string tagComparePropertyValue = "comparePropertyValue";
        private const string attrComparePropertyType = "comparePropertyType";

        private static readonly XmlQualifiedName qualifiedNameXsdType = new XmlQualifiedName("ComparePropertyAction", "http://daldalio.com/adaxes");

        private const string xsdType = "ComparePropertyAction";
        private const string currentVersion = "1.0";

        /// <summary>
        /// Value and AdsType are stored together because Value is only meaningful under the type
        /// that serializes and parses it.
        /// </summary>
        [DirectorySerializableMember("adm-ComparePropertyValue")]
        private object valueContainer;

        [DirectorySerializableMember("adm-ComparePropertyType")]
        private ADSTYPEENUM adsType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComparePropertyAction"/> class.
        /// </summary>
        public ComparePropertyAction()
        {
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="ComparePropertyAction"/> class. 
        /// </summary> 
        /// <param name="clientContext">Client context.</param>
        public ComparePropertyAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        #region IAdmComporePropertyAction Members

        /// <summary>
        /// Gets or sets the Adsi type of the value to compare the specified attribute with
        /// </summary>
        public ADSTYPEENUM AdsType
        {
            get { return this.adsType; }
            set { this.adsType = value; }
        }

        /// <summary>
        /// Gets or sets the value to compare the specified attribute with.
        /// </summary>
        public object Value
        {
            get { return this.valueContainer; }
            set { this.valueContainer = value; }
        }

        #endregion

        #region IADMAction members

        /// <summary>
        /// Test whether current action works as action of specified <paramref name="typeArg"/>.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return string.Compare("compare property", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        /// <summary>
        /// Writes Xml representation for the object.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }

            // The type attribute goes out before base.WriteXml writes child content, because
            // attributes can only be written while the start tag is still open.
            XmlSerializationHelper.WriteIntAttribute(writer, attrComparePropertyType, null, (int)this.AdsType);
            base.WriteXml(writer);
            // A null value writes no element, so on read Value keeps whatever it held before.
            if (this.Value != null)
            {
                writer.WriteElementString(tagComparePropertyValue, "http://daldalio.com/adaxes",
                    Daldalio.Adaxes.Adsi.AdsType.GetAdsType(this.AdsType).Serialize(this.Value));
            }
        }

        /// <summary>
        /// Returns instance of the <see cref="XmlQualifiedName" /> class.
        /// </summary>
        /// <param name="schemas">Xml Schema Set to add schema into.</param>
        /// <returns>Instance of the <see cref="XmlQualifiedName" /> class.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null) { throw new ArgumentNullException("schemas"); }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return qualifiedNameXsdType;
        }

        /// <summary>
        /// Parses attributes from <paramref name="reader" />.
        /// </summary>
        /// <param name="reader">A reader to read attributes from.</param>
        /// <param name="state">An state returned by <see cref="ReadXmlPrepare" />.</param>
        /// <remarks>
        /// Method assumes that XmlReader is positioned on the element node, upon the
        /// whole element is read. As a result it should be positioned on the element's
        /// end. The attributes that require sub-element reading is to be readen in
        /// <see cref="ReadXmlSubElement(XmlReader,object)" /> method, that's why this method
        /// should be overriden only for simple attributes reading.
        /// </remarks>
        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            // The attribute is required, and it is read before the child elements because the
            // value element is parsed with this type.
            int adsValueType = XmlSerializationHelper.ReadIntAttribute(reader, attrComparePropertyType, null, true);
            // An integer outside the enumeration is rejected instead of being cast into an
            // undefined value.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADSTYPEENUM), adsValueType);

            AdsType = (ADSTYPEENUM)adsValueType;
        }

        /// <summary>
        /// Reads the sub-element of the ComparePropertyAction element.
        /// </summary>
        /// <param name="reader">A reader to read the element from.</param>
        /// <param name="state">An state returned by <see cref="ReadXmlPrepare" />.</param>
        /// <returns>
        /// True, if <paramref name="reader" /> is positioned on the child of the ComparePropertyAction element, false otherwise.
        /// </returns>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagComparePropertyValue, "http://daldalio.com/adaxes"))
            {
                // The element is assumed to have content; it is read as one text string and
                // converted with the type read earlier from the attributes.
                reader.ReadStartElement();
                string comparePropertyValue = reader.ReadString();
                this.Value = Daldalio.Adaxes.Adsi.AdsType.GetAdsType(this.AdsType).Deserialize(comparePropertyValue);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Extracts from current type the qualified name of the XML schema type
        /// that needs to be applied to write it's representation.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return qualifiedNameXsdType; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Builds operation types.
        /// </summary>
        /// <param name="targetObject">An object to perform action on.</param>
        /// <param name="operationTypes">An output list. Adds the operation types applicable for the
        /// <paramref name="targetObject" />.</param>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) { throw new ArgumentNullException("operationTypes"); }

            operationTypes.Add("compare property");
        }

        /// <summary>
        /// Executes a compare property action.
        /// </summary>
        /// <param name="targetObject">Target object to perform action on.</param>
        /// <returns>Result of the action execution.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null) { throw new ArgumentNullException("targetObject"); }

            CheckTargetObject(targetObject, mustBeBound: true);

            // Exactly one requested property is allowed; zero or several stop the action before
            // the directory is touched.
            var requestedProperties = (string[])RequestedProperties;
            if (requestedProperties.Length != 1)
            {
                throw new InvalidOperationException(Strings.ErrorCountRequestedPropertiesInvalid);
            }

            // The result of the comparison is returned as the action's result.
            var propValue = ((IAdmObject)targetObject).Compare(requestedProperties[0], this.Value);

            return propValue;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            var requestedProperties = (string[])RequestedProperties;

            string operationName;
            // With no properties, or not exactly one, the general wording that leaves out the
            // attribute name is used.
            if ((requestedProperties != null) && (requestedProperties.Length == 1))
            {
                string propClassName = null;

                // Without a target object the property's display name is looked up with no class
                // name.
                if (context.TargetObject != null)
                {
                    propClassName = context.TargetObjectType;
                }

                string propertyDisplayName = context.DisplayDataHelper.GetPropertyDisplayName(
                    requestedProperties[0],
                    propClassName,
                    null);

                operationName = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.CompareAttributePresentSpecificCapitalized,
                    propertyDisplayName,
                    context.GetTargetObjectDisplayName());
            }
            else
            {
                operationName = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.CompareAttributePresentGeneralCapitalized,
                    context.GetTargetObjectDisplayName());
            }

            context.ResultBuilder.SetPrimaryItem(operationName);
        }
    }
}
