using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Parameters
{
    #region AdmParameterADObject

    /// <summary>
    /// Represents an AD object parameter.
    /// </summary>
    /// <remarks>
    /// The object that implements this interface is passed to a button's/hyperlink's
    /// GetParameters method when a button/hyperlink is initialized, and must be returned  from a
    /// TargetParameters method when a button/hyperlink is executed.
    /// Objects that implement this interface can be created by using the
    /// CreateParameter method of the <see cref="IAdmParametersController"/> in
    /// the GetParameters method of a button/hyperlink and then customized as needed.
    /// <para><b>Example:</b></para>
    /// <example langauge="Visual Basic">
    /// Private Function <see cref="Interop.Adsi.GUI.IAdmButton.GetParameters">[Object].GetParameters</see> _
    ///       (<see cref="Adsi.IAdmParametersController">params</see> As Daldalio.Adaxes.Interop.Adsi.IAdmParametersController) _
    ///       As Daldalio.Adaxes.Interop.IAdmGrowableCollection
    ///    Dim passwordParam As Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameterString
    ///    passwordParam = params.CreateParameter(Daldalio.Adaxes.Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_STRING)
    ///    passwordParam.PasswordMode = True
    ///    passwordParam.DisplayName = "New password"
    ///    passwordParam.ConfirmPasswordMode = True
    ///    passwordParam.ConfirmPasswordDisplayName = "New password (confirm)"
    ///
    ///    Dim targetParam As Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameterADObject
    ///    targetParam = params.CreateParameter(Daldalio.Adaxes.Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_ADOBJECT)
    ///    targetParam.DisplayName = "Target user"
    ///    targetParam.DefaultValue = "<see cref="Interop.Adsi.IAdmObject.ObjectState">work.ObjectState</see>"
    ///
    ///    Dim paramCollection As Daldalio.Adaxes.Interop.IAdmGrowableCollection
    ///    paramCollection = New <see cref="Utils.AdmGrowableCollection"/>
    ///    paramCollection.Add(passwordParam)
    ///    paramCollection.Add(targetParam)
    ///    Return paramsCollection
    /// </example>
    /// </remarks>
    [ComVisible(true)]
    public class AdmParameterADObject : AdmParameterBase, IAdmParameterADObject
    {

        #region Private members

        /// <summary>
        /// Created in the constructor and recreated on demand by the SelectObjectParameters getter,
        /// so readers of the public property never see null; only SelectObjectParametersRaw can
        /// expose a null here.
        /// </summary>
        AdmSelectObjectParameters selectObjectParams;

        string separator;
        bool allowEmptyValue;
        IAdmPredefinedObject[] predefinedObjects;

        const string CurrentXmlVersion = "1.0";

        const string XmlAttributeSeparator = "separator";
        const string XmlElementSelectObjectParams = "selectObjectParams";
        const string XmlAttributeAllowEmptyValue = "allowEmptyValue";
        const string XmlElementPredefinedObjects = "predefinedObjects";
        const string XmlElementPredefinedObject = "predefinedObject";

        #endregion // Private members

        #region Init

        /// <summary>
        /// Initializes a new instance of the AdmParameterADObject class.
        /// </summary>
        public AdmParameterADObject()
        {
            // Defaults: subtree scope, single selection, and a filter limited to computers,
            // contacts, groups, units and the user account type, so a fresh parameter offers only
            // those objects.
            selectObjectParams = CreateSelectObjectParams();
        }

        #endregion // Init

        #region Properties

        /// <summary>
        /// Gets or sets a string that will be concatenated between the distinguished names of
        /// each selected object.
        /// </summary>
        public string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        /// <summary>
        /// Gets or sets a set of parameters that control which objects are available for selection.
        /// </summary>
        public IAdmSelectObjectParameters SelectObjectParameters
        {
            get
            {
                if (selectObjectParams == null)
                {
                    selectObjectParams = CreateSelectObjectParams();
                }
                return selectObjectParams;
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // The incoming interface is converted to the concrete type because XML storage and
                // reference resolution call members that exist only on AdmSelectObjectParameters.
                selectObjectParams = AdmSelectObjectParameters.ToAdmSelectObjectParameters(value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a value of this parameter is optional.
        /// </summary>
        public bool AllowEmptyValue
        {
            get { return allowEmptyValue; }
            set { allowEmptyValue = value; }
        }

        /// <summary>
        /// Gets or sets an array of predefined objects and object containers.
        /// </summary>
        public IAdmPredefinedObject[] PredefinedObjects
        {
            get { return predefinedObjects; }
            set { predefinedObjects = value; }
        }

        /// <summary>
        /// Creates a new AdmPredefinedObject instance that can be used with PredefinedObjects.
        /// </summary>
        /// <returns>New AdmPredefinedObject object instance.</returns>
        public virtual IAdmPredefinedObject CreatePredefinedObject()
        {
            return new AdmPredefinedObject();
        }

        /// <summary>
        /// Gets and sets the parameter's default value.
        /// </summary>
        public override object DefaultValue
        {
            get
            {
                object defValue = base.DefaultValue;

                // A predefined object marked UseByDefault stands in only when no explicit default
                // is set; the first such entry wins, even if it has no reference, in which case
                // the loop stops and the result stays null.
                if (defValue == null && PredefinedObjects != null)
                {
                    foreach (IAdmPredefinedObject predefObj in PredefinedObjects)
                    {
                        if (predefObj == null) continue;
                        if (predefObj.UseByDefault)
                        {
                            if (predefObj.ObjectReference == null)
                                break;

                            // A non-empty template is returned unresolved so
                            // ResolveValueReferences can expand it later; otherwise the stored
                            // object reference is turned into an ADS path string.
                            string resOrPath = predefObj.ObjectReference.Template;
                            if (!string.IsNullOrEmpty(resOrPath))
                            {
                                //Found resolution. Put it to parameter's value field
                                defValue = resOrPath;
                            }
                            else
                            {
                                //Found path
                                defValue = AdmObjectReference.ToAdsPath(predefObj.ObjectReference).ToString();
                            }

                            break;
                        }
                    }
                }
                return defValue;
            }
        }

        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Returns a string representation of the specified value.
        /// </summary>
        /// <param name="valueArg">The input value. It may be object
        /// or array of objects. </param>
        /// <param name="valueTargetArg">Target client of value.</param>
        /// <returns>A string representation of the specified value. </returns>
        /// <exception cref="Daldalio.Adaxes.Parameters.InvalidParameterValueException">Object
        /// is in form which is unsupported by this parameter.</exception>
        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            object[] adObjectArray;
            //unpack value
            adObjectArray = GetADObjectArray(valueArg);

            string iValue = String.Empty;
            if (adObjectArray != null)
            {
                // The multiple-selection rule is checked before any DN lookup, so a rejected value
                // never binds to the directory.
                if (SelectObjectParameters.AllowMultipleSelection == false && adObjectArray.Length > 1)
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Adsi.Resources.ParameterStrings.ErrorParamMultiValuesNotAllowedTemplate,
                        DisplayName);
                    throw new InvalidParameterValueException(message);
                }

                // The capacity is only a first guess; the builder grows as DNs are appended.
                StringBuilder result = new StringBuilder(adObjectArray.Length * 2);

                foreach (object item in adObjectArray)
                {
                    string val = GetObjectDN(item);
                    // Items that yield no DN, such as an unbindable path, are dropped silently,
                    // and the separator goes only between non-empty DNs; with separator ";" and
                    // DNs A and B the result is "A;B".
                    if (!string.IsNullOrEmpty(val))
                    {
                        // A null or empty separator joins DNs with nothing between them.
                        if (!string.IsNullOrEmpty(Separator) && (result.Length > 0))
                            result.Append(Separator);
                        result.Append(val);
                    }
                }
                iValue = result.ToString();
            }

            // The emptiness check runs after joining, so an input whose items all resolve to empty
            // DNs fails here just like a null input.
            if (AllowEmptyValue == false && string.IsNullOrEmpty(iValue))
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    Adsi.Resources.ParameterStrings.ErrorParamValueCannotBeEmptyTemplate,
                    DisplayName);
                throw new InvalidParameterValueException(message);
            }

            // For any target other than NONE the joined value is escaped as an LDAP filter value,
            // since a DN may contain characters such as '*' or '(' that would otherwise change the
            // filter.
            if (valueTargetArg != ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR)
            {
                //escape the returned value because it may contain LDAP wildcards
                return Transform.EscapeLdapFilterValue(iValue);
            }

            return iValue;
        }

        protected override void WriteXmlTypeSpecific(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            //Add current xml version attirbute
            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);
            // The separator attribute and the selectObjectParams and predefinedObjects elements
            // must be written in this order, because ReadXmlTypeSpecific reads them forward in the
            // same order.
            writer.WriteAttributeString(XmlAttributeSeparator, separator);
            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttributeAllowEmptyValue, null, allowEmptyValue);

            //Write selection parameters object
            writer.WriteStartElement(XmlElementSelectObjectParams);
            if (selectObjectParams != null)
            {
                selectObjectParams.WriteXml(writer);
            }
            // The wrapper element is written even when there are no selection parameters so the
            // reader can always find it.
            writer.WriteEndElement();

            //Write list of predefined objects
            writer.WriteStartElement(XmlElementPredefinedObjects);
            if (predefinedObjects != null)
            {
                foreach (IAdmPredefinedObject predefObj in predefinedObjects)
                {
                    // Null entries are skipped, so a round trip through XML drops them from the
                    // array.
                    if (predefObj == null)
                        continue;

                    writer.WriteStartElement(XmlElementPredefinedObject);
                    AdmPredefinedObject.WriteXml(writer, predefObj, false);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        protected override void ReadXmlTypeSpecific(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            separator = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeSeparator, null, true);
            allowEmptyValue = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttributeAllowEmptyValue, null, true);

            // Reset clears state left from earlier use before the stored values are applied.
            selectObjectParams.Reset();
            reader.ReadToFollowing(XmlElementSelectObjectParams);
            selectObjectParams.ReadXml(reader);
            // Steps past the selectObjectParams end tag so the following search starts at the
            // predefined-objects list.
            reader.Read(); //Move to end of element selectObjectParams

            //Read defined objects
            var predefinedObjs = new List<IAdmPredefinedObject>();
            // ReadToDescendant searches under the reader's current node; when there are no
            // predefinedObject elements the list stays empty.
            if (reader.ReadToDescendant(XmlElementPredefinedObject))
            {
                do
                {
                    IAdmPredefinedObject predefObj = CreatePredefinedObject();
                    AdmPredefinedObject.ReadXml(reader, predefObj, false);
                    predefinedObjs.Add(predefObj);
                } while (reader.ReadToNextSibling(XmlElementPredefinedObject));
            }
            // An empty list is kept as null rather than an empty array, matching the state of a
            // new instance.
            if (predefinedObjs.Count > 0)
            {
                predefinedObjects = predefinedObjs.ToArray();
            }
            else
            {
                predefinedObjects = null;
            }

            //Move past </parameter> end tag
            reader.Read();
        }

        internal override AdmParameterBase ResolveValueReferences(
            IResolveValueReferenceContextFactory contextFactory, out string[] warnings)
        {
            warnings = null;
            // The clone receives resolved values while this instance keeps its templates, so
            // resolution can be repeated with another context.
            AdmParameterADObject resolvedParam = (AdmParameterADObject)MemberwiseClone(false);
            List<string> warningsList = new List<string>();

            //Resolve select object parameters
            if (SelectObjectParametersRaw != null)
            {
                resolvedParam.SelectObjectParameters =
                    ResolveValueReferencesInSelectObjectParams(
                    SelectObjectParametersRaw, contextFactory, warningsList);
            }

            //Resolve predefined objects
            if (PredefinedObjects != null)
            {
                IAdmPredefinedObject[] resolvedPredefinedObjs =
                    AdmPredefinedObject.ResolveValueReferences(
                    PredefinedObjects, contextFactory, warningsList);
                if (resolvedPredefinedObjs == null)
                    resolvedParam.PredefinedObjects = null;
                else
                    resolvedParam.PredefinedObjects = resolvedPredefinedObjs;
            }

            //Resolve parameter's default values
            string single = DefaultValue as string;
            if (!string.IsNullOrEmpty(single))
            {
                resolvedParam.DefaultValue = ResolveValueReferenceInParameterConfig(
                    single, contextFactory, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR, null, warningsList);
            }
            else
            {
                // The array is copied before its elements are replaced, so the source parameter's
                // array keeps its templates.
                string[] multiValued = DefaultValue as string[];
                if (multiValued != null)
                {
                    multiValued = (string[])multiValued.Clone();
                    for (int i = 0; i < multiValued.Length; i++)
                    {
                        //Resolve every value
                        multiValued[i] = ResolveValueReferenceInParameterConfig(
                            multiValued[i], contextFactory, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR,
                            null, warningsList);
                    }
                    resolvedParam.DefaultValue = multiValued;
                }
            }

            //Generate warnigns
            if (warningsList.Count > 0)
                warnings = warningsList.ToArray();

            return resolvedParam;
        }

        #endregion // Methods

        #region Implementation

        /// <summary>
        /// Direct access to selectObjectParams object.
        /// </summary>
        /// <remarks>
        /// Direct access to selectObjectParams object may be usefull when 
        /// we need to get current selectObjectParams and there is no need
        /// to create new AdmSelectObjectParameters object instance. Because
        /// current instance is not ready-only object this may be considered 
        /// as safe method. But you should make sure that you will not change
        /// the data object.
        /// </remarks>
        protected internal AdmSelectObjectParameters SelectObjectParametersRaw
        {
            get
            {
                return selectObjectParams;
            }
        }

        /// <summary>
        /// Unpacks value data object and return ADObject array.
        /// </summary>
        /// <remarks>
        /// Method returs null if value pointer is null.
        /// Method returns array of objects if value is array of
        /// objects. In all other cases method returns array of one object.
        /// </remarks>
        /// <param name="value">Value data object.</param>
        /// <returns>Array of ADObject values.</returns>
        internal static object[] GetADObjectArray(object value)
        {
            // Null input gives null and a non-array value gives a one-item array, so callers need
            // only one loop.
            object[] adObjectArray = null;

            if (value != null)
            {
                // Only object[] is treated as a list; a string[] does not match this cast and is
                // wrapped as a single item.
                adObjectArray = value as object[];
                if (adObjectArray == null)
                {
                    adObjectArray = new object[] { value };
                }
            }

            return adObjectArray;
        }

        /// <summary>
        /// Returns object distinguished name.
        /// </summary>
        /// <remarks>
        /// obj can have one of the types IAdmObject, string, IAdmSearchResult, AdsPath
        /// or DN as its runtime type returned by GetType method.
        /// Other types do not have visible DN and in this case a converted value of the type string will be returned.
        /// </remarks>
        /// <param name="obj">COM object.</param>
        /// <returns>Object distinguished name.</returns>
        internal static string GetObjectDN(object obj)
        {
            if (obj == null) return string.Empty;

            Adsi.IAdmObject asObj = obj as Adsi.IAdmObject;
            if (asObj != null)
                return asObj.ObjectInfo.DN.ToString();

            IAdmSearchResult asSr = obj as IAdmSearchResult;
            if (asSr != null)
                return GetObjectDNFromPath(new AdsPath(asSr.AdsPath));

            AdsPath asPath = obj as AdsPath;
            if (asPath != null)
                return GetObjectDNFromPath(asPath);

            DN dn = obj as DN;
            if (dn != null)
                return dn.ToString();

            //Convert value to string
            string value = obj as string;
            // Values of any other type are converted to text and then handled as an ADS path or as
            // a DN string.
            if (value == null)
                value = ConvertValueToString(obj);

            if (string.IsNullOrEmpty(value))
                return string.Empty;

            AdsPath asAdsPath;
            // Text that parses as an ADS path may require binding to the directory to get its DN;
            // anything else is normalized as a DN.
            if (AdsPath.TryParse(value, out asAdsPath))
                return GetObjectDNFromPath(asAdsPath);

            return DN.Normalize(value);
        }

        private static string GetObjectDNFromPath(AdsPath path)
        {
            if (path == null)
                return string.Empty;

            // A path that already carries a DN is answered without a directory round trip.
            if (path.PathType == AdsPathType.DN)
                return path.DN;

            Adsi.IAdmObject adObject;
            try
            {
                adObject = Adsi.AdmObjectBinder.BindToObject(path);
            }
            catch (COMException)
            {
                // An object that cannot be bound gives an empty DN, which ValueToString then
                // drops.
                return string.Empty;
            }
            return adObject.ObjectInfo.DN.ToString();
        }

        private static AdmSelectObjectParameters CreateSelectObjectParams()
        {
            AdmSelectObjectParameters selObjParams = new AdmSelectObjectParameters();

            selObjParams.Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            selObjParams.AllowMultipleSelection = false;
            selObjParams.Filter = "(|(objectCategory=computer)(objectClass=contact)" +
                "(objectCategory=group)(objectCategory=organizationalUnit)" +
                "(sAMAccountType=805306368))";

            return selObjParams;
        }

        private AdmSelectObjectParameters ResolveValueReferencesInSelectObjectParams(
            AdmSelectObjectParameters srcParams, IResolveValueReferenceContextFactory contextFactory,
            List<string> warnings)
        {
            if (contextFactory == null)
                throw new ArgumentNullException("contextFactory");
            if (srcParams == null)
                throw new ArgumentNullException("srcParams");

            // Resolution works on a clone so the source template stays reusable.
            AdmSelectObjectParameters resSelObj = (AdmSelectObjectParameters)srcParams.Clone();
            // With no resolution context the cloned values are returned unresolved, with templates
            // intact.
            if (!contextFactory.CanResolveValueReferences())
                return resSelObj;

            //Resolve base object
            if (resSelObj.BaseObject != null)
            {
                if (!string.IsNullOrEmpty(resSelObj.BaseObject.Template))
                {
                    string dn = ResolveValueReferenceInParameterConfig(
                        resSelObj.BaseObject.Template, contextFactory,
                        ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR,
                        Resources.Strings.ErrorEmptyBasePathAfterResolvingReferencesTemplate, warnings);

                    // A template that resolves to empty removes the base object, which widens the
                    // search root rather than leaving it pointing at nothing.
                    if (!string.IsNullOrEmpty(dn))
                    {
                        try
                        {
                            // The DN is parsed to check and normalize it; an invalid DN leaves the
                            // earlier ObjectDN in place and adds a warning instead of failing.
                            DN paramDN = new DN(dn);
                            resSelObj.BaseObject.ObjectDN = paramDN.ToString();
                        }
                        catch (InvalidDNException ex)
                        {
                            //Bad DN
                            warnings.Add(ex.Message);
                        }
                    }
                    else
                    {
                        resSelObj.BaseObject = null;
                    }
                }
            }

            //Resolve filter
            resSelObj.Filter = ResolveValueReferenceInParameterConfig(
                srcParams.Filter, contextFactory, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER,
                null, warnings);

            return resSelObj;
        }

        #endregion // Implementation
    }
    #endregion //AdmParameterADObject
}
