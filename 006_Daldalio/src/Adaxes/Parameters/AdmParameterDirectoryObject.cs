/*
 * Models a parameter whose value is one or more directory objects, and holds the object-picker
 * settings, a separator for joining several DNs, an empty-value flag and a list of predefined
 * objects. ValueToString turns the value it receives into DNs through GetObjectDN, which binds to
 * the object when a path carries no DN, and joins the DNs with the separator. WriteXmlTypeSpecific
 * and ReadXmlTypeSpecific handle the same fields in the same order: attributes first, then the
 * picker settings, then the predefined objects. ResolveValueReferences builds a copy in which the
 * picker base object, criteria, predefined objects and default value have their templates
 * resolved, and it collects the warnings raised along the way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// AdmParameterDirectoryObject class.
    /// </summary>
    [ComVisible(true)]
    public class AdmParameterDirectoryObject : AdmParameterBase, IAdmParameterDirectoryObject
    {
        /// <summary>
        /// Version stamped on the XML this class writes.
        /// </summary>
        private const string currentXmlVersion = "1.0";
        private const string xmlAttributeSeparator = "separator";
        private const string xmlAttributeAllowEmptyValue = "allowEmptyValue";
        private const string xmlElementPredefinedObjects = "predefinedObjects";
        private const string xmlElementPredefinedObject = "predefinedObject";

        /// <summary>
        /// Object-picker settings; the constructor fills them with defaults, and
        /// SelectObjectParameters recreates those defaults if the field is ever null.
        /// </summary>
        private AdmSelectObjectParameters selectObjectParams;
        /// <summary>
        /// ValueToString puts this between DNs when several objects are given; when it is null or
        /// empty, the DNs are joined with nothing between them.
        /// </summary>
        private string separator;
        /// <summary>
        /// When false, ValueToString throws if no DN could be produced.
        /// </summary>
        private bool allowEmptyValue;
        /// <summary>
        /// May be null; ReadXmlTypeSpecific stores null rather than an empty array when it reads no
        /// predefined objects.
        /// </summary>
        private IAdmPredefinedObject[] predefinedObjects;


        /// <summary>
        /// Initializes a new instance of the <see cref="AdmParameterDirectoryObject"/> class.
        /// </summary>
        public AdmParameterDirectoryObject()
        {
            selectObjectParams = CreateSelectObjectParams();
        }

        /// <summary>
        /// DN separator if AllowMultipleSelection parameter of SelectObjectParameters is true.
        /// </summary>
        public string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        /// <summary>
        /// ACTS parameters.
        /// </summary>
        public IAdmSelectObjectParameters SelectObjectParameters
        {
            // Restores the default picker settings on demand, so callers never see null;
            // SelectObjectParametersRaw reads the field without this step.
            get { return selectObjectParams ?? (selectObjectParams = CreateSelectObjectParams()); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // The value is converted to the concrete AdmSelectObjectParameters type that
                // SelectObjectParametersRaw and value-reference resolution work with.
                selectObjectParams = AdmSelectObjectParameters.ToAdmSelectObjectParameters(value);
            }
        }

        /// <summary>
        /// Allow empty value.
        /// </summary>
        public bool AllowEmptyValue
        {
            get { return allowEmptyValue; }
            set { allowEmptyValue = value; }
        }

        /// <summary>
        /// Predefined Objects.
        /// </summary>
        public IAdmPredefinedObject[] PredefinedObjects
        {
            get { return predefinedObjects; }
            set { predefinedObjects = value; }
        }

        /// <summary>
        /// Creates predefined object instance.
        /// </summary>
        /// <returns>IAdmPredefinedObject object instance.</returns>
        public virtual IAdmPredefinedObject CreatePredefinedObject()
        {
            // Virtual so that a derived class can supply its own predefined-object type;
            // ReadXmlTypeSpecific calls it once for each predefinedObject element it reads.
            return new Utils.AdmPredefinedObject();
        }

        /// <summary>
        /// Gets default value.
        /// </summary>
        /// <seealso cref="AdmParameterBase.DefaultValue" />
        public override object DefaultValue
        {
            get
            {
                // An explicitly set default wins; predefined objects are consulted only when the
                // base default is null.
                var defaultValue = base.DefaultValue;
                if (defaultValue == null && PredefinedObjects != null)
                {
                    // Only the first non-null entry marked UseByDefault is used, in array order.
                    foreach (var predefinedObj in PredefinedObjects)
                    {
                        if (predefinedObj == null || !predefinedObj.UseByDefault)
                            continue;

                        // A default-marked entry with no object reference ends the search, so
                        // later entries are not tried and the default stays null.
                        if (predefinedObj.ObjectReference == null)
                            break;

                        // A template is returned as is, so ResolveValueReferences can resolve it
                        // later; without a template, the reference is turned into an ADS path
                        // string.
                        var refTemplate = predefinedObj.ObjectReference.Template;
                        if (!string.IsNullOrEmpty(refTemplate))
                        {
                            defaultValue = refTemplate;
                        }
                        else
                        {
                            defaultValue = AdmObjectReference.ToAdsPath(predefinedObj.ObjectReference).ToString();
                        }

                        break;
                    }
                }
                return defaultValue;
            }
        }

        #region AdmParameterBase members

        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT; }
        }

        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            // A single object becomes a one-element array, and null stays null, which leads to an
            // empty result.
            var value = GetADObjectArray(valueArg);
            var result = string.Empty;
            if (value != null)
            {
                // The count checked is the number of items received, before items with no DN are
                // dropped, so two items still fail when multiple selection is off even if one of
                // them cannot be resolved.
                if (!SelectObjectParameters.AllowMultipleSelection && value.Length > 1)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture,
                        ParameterStrings.ErrorParamMultiValuesNotAllowedTemplate, DisplayName));
                }

                var strValue = new StringBuilder(value.Length * 2);
                foreach (var obj in value)
                {
                    // Objects with no DN, such as a path that fails to bind, are skipped and get
                    // no separator.
                    var objDN = GetObjectDN(obj);
                    if (!string.IsNullOrEmpty(objDN))
                    {
                        // The separator goes only after a DN already appended: with separator ';'
                        // and two objects, the result is 'CN=A,DC=x;CN=B,DC=x'.
                        if (!string.IsNullOrEmpty(Separator) && strValue.Length > 0)
                            strValue.Append(Separator);

                        strValue.Append(objDN);
                    }
                }
                result = strValue.ToString();
            }

            // This also throws when values were given but none of them produced a DN.
            if (!AllowEmptyValue && string.IsNullOrEmpty(result))
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture,
                    ParameterStrings.ErrorParamValueCannotBeEmptyTemplate, DisplayName));
            }

            // For any target other than a regular value, the DN string is passed through
            // EscapeLdapFilterValue so that it can be placed inside an LDAP filter.
            return valueTargetArg != ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR
                    ? Utils.Transform.EscapeLdapFilterValue(result) : result;
        }

        protected override void WriteXmlTypeSpecific(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // All attributes are written before any child element, because XmlWriter cannot add
            // attributes to an element once its content has started; ReadXmlTypeSpecific reads
            // them in this same order.
            Utils.XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

            writer.WriteAttributeString(xmlAttributeSeparator, separator);
            Utils.XmlSerializationHelper.WriteBoolAttribute(
                writer, xmlAttributeAllowEmptyValue, null, allowEmptyValue);

            // The property is used here instead of the field, so defaults are written if the field
            // is null.
            SelectObjectParametersSerializer.Serialize(writer, SelectObjectParameters);

            // The predefinedObjects element is always written; it is empty when the array is null
            // or holds only nulls, because null entries are skipped.
            writer.WriteStartElement(xmlElementPredefinedObjects);
            if (predefinedObjects != null)
            {
                foreach (var obj in predefinedObjects)
                {
                    if (obj != null)
                    {
                        writer.WriteStartElement(xmlElementPredefinedObject);
                        Utils.AdmPredefinedObject.WriteXml(writer, obj, false);
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        protected override void ReadXmlTypeSpecific(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            // Attributes are read first, while the reader is still on the parameter's own element.
            separator = Utils.XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeSeparator, null, true);
            allowEmptyValue = Utils.XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeAllowEmptyValue, null, true);

            // Moves forward to the next element with this name before the deserializer takes the
            // reader.
            reader.ReadToFollowing("selectObjectParams");
            selectObjectParams = SelectObjectParametersSerializer.Deserialize(reader);

            // This local list shadows the field until the final assignment below.
            var predefinedObjects = new List<IAdmPredefinedObject>();
            // Predefined objects are looked for among the descendants of the current node and then
            // read one sibling at a time, each created through the virtual CreatePredefinedObject.
            if (reader.ReadToDescendant(xmlElementPredefinedObject))
            {
                do
                {
                    var predefObj = CreatePredefinedObject();
                    Utils.AdmPredefinedObject.ReadXml(reader, predefObj, false);
                    predefinedObjects.Add(predefObj);
                }
                while (reader.ReadToNextSibling(xmlElementPredefinedObject));
            }
            // An empty list is stored as null, matching the null state that WriteXmlTypeSpecific
            // writes as an empty element.
            this.predefinedObjects = predefinedObjects.Count > 0 ? predefinedObjects.ToArray() : null;

            // Moves the reader one more node, so that the caller continues after the content read
            // here.
            reader.Read();
        }

        internal override AdmParameterBase ResolveValueReferences(IResolveValueReferenceContextFactory contextFactory,
            out string[] warnings)
        {
            warnings = null;
            // Results are assigned to this copy and not to this instance, so the configured
            // templates stay available for later resolutions.
            var paramDirObj = (AdmParameterDirectoryObject)MemberwiseClone(false);

            var objWarnings = new List<string>();

            // The raw field is checked so that no default settings are created just to be
            // resolved.
            if (SelectObjectParametersRaw != null)
            {
                paramDirObj.SelectObjectParameters
                    = ResolveValueReferencesInSelectObjectParams(SelectObjectParametersRaw, contextFactory, objWarnings);
            }

            if (PredefinedObjects != null)
            {
                paramDirObj.PredefinedObjects
                    = AdmPredefinedObject.ResolveValueReferences(PredefinedObjects, contextFactory, objWarnings);
            }

            // DefaultValue goes through the override above, so a template taken from a default
            // predefined object is resolved too and stored as the copy's explicit default.
            var defaultObj = DefaultValue as string;
            if (!string.IsNullOrEmpty(defaultObj))
            {
                paramDirObj.DefaultValue = ResolveValueReferenceInParameterConfig(
                    defaultObj, contextFactory, null, objWarnings);
            }
            else
            {
                // A string-array default has each of its elements resolved in turn.
                var defaultObjects = DefaultValue as string[];
                if (defaultObjects != null)
                {
                    // The array is copied before its elements are replaced, so the source
                    // parameter's array keeps its templates.
                    defaultObjects = (string[])defaultObjects.Clone();
                    for (var i = 0; i < defaultObjects.Length; i++)
                    {
                        defaultObjects[i] = ResolveValueReferenceInParameterConfig(
                            defaultObjects[i], contextFactory, null, objWarnings);
                    }
                    paramDirObj.DefaultValue = defaultObjects;
                }
            }

            // warnings stays null, not an empty array, when nothing was reported.
            if (objWarnings.Count > 0)
                warnings = objWarnings.ToArray();

            return paramDirObj;
        }

        #endregion

        /// <summary>
        /// Raw SelectObjectParameters.
        /// </summary>
        protected internal AdmSelectObjectParameters SelectObjectParametersRaw
        {
            // Unlike SelectObjectParameters, this returns null as is and creates no defaults.
            get { return selectObjectParams; }
        }

        /// <summary>
        /// Converts input parameter value to array of objects.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Array of objects or null if parameter value is empty or incorrect.</returns>
        internal static object[] GetADObjectArray(object value)
        {
            object[] arObj = null;
            if (value != null)
            {
                // An object array is used as is; any other value, including a single string, is
                // wrapped, so "CN=A,DC=x" becomes a one-element array.
                arObj = value as object[] ?? new object[] { value };
            }
            return arObj;
        }

        /// <summary>
        /// Returns DN of the object.
        /// </summary>
        /// <param name="obj">Directory object.</param>
        /// <returns>Object DN.</returns>
        internal static string GetObjectDN(object obj)
        {
            string path;
            AdsPath adsPath;
            IAdmObject admObj;
            IAdmSearchResult admSearchResult;
            AdsPath adsPathEx;
            DN dn;
            if (obj == null) return string.Empty;

            // Checks run in this order: bound objects give their DN, search results and ADS paths
            // go through GetObjectDNFromPath, DN objects are printed, and anything else is handled
            // as text.
            if ((admObj = obj as IAdmObject) != null)
                return admObj.ObjectInfo.DN.ToString();
            if ((admSearchResult = obj as IAdmSearchResult) != null)
                return GetObjectDNFromPath(new AdsPath(admSearchResult.AdsPath));
            if ((adsPathEx = obj as AdsPath) != null)
                return GetObjectDNFromPath(adsPathEx);
            if ((dn = obj as DN) != null)
                return dn.ToString();

            path = obj as string;
            // Values that are not strings are converted to text first.
            if (path == null)
                path = ConvertValueToString(obj);

            // Text that parses as an ADS path is handled as a path; any other text is taken as a
            // DN and normalized.
            return string.IsNullOrEmpty(path) ? string.Empty :
                (AdsPath.TryParse(path, out adsPath) ? GetObjectDNFromPath(adsPath) : DN.Normalize(path));
        }

        private static string GetObjectDNFromPath(AdsPath path)
        {
            if (path == null)
                return string.Empty;

            // A path that already carries a DN returns it without contacting the directory.
            if (path.PathType == AdsPathType.DN)
                return path.DN;

            IAdmObject admObject;
            try
            {
                // Any other path form is bound to its object to read the DN; a COMException gives
                // an empty string, which ValueToString then skips.
                admObject = AdmObjectBinder.BindToObject(path);
            }
            catch (COMException)
            {
                return string.Empty;
            }

            return admObject.ObjectInfo.DN.ToString();
        }

        private static AdmSelectObjectParameters CreateSelectObjectParams()
        {
            // Defaults: search the whole subtree, allow one object, and offer users, groups,
            // computers, contacts and organizational units.
            var selectObjectParams = new AdmSelectObjectParameters
            {
                Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                AllowMultipleSelection = false
            };
            selectObjectParams.SetCriteria(new Directory.Criteria.Criteria()
                .AddType("user").AddType("group").AddType("computer").AddType("contact").AddType("organizationalUnit"));
            return selectObjectParams;
        }

        #region Value References

        private AdmSelectObjectParameters ResolveValueReferencesInSelectObjectParams(
            AdmSelectObjectParameters srcParams, IResolveValueReferenceContextFactory contextFactory,
            List<string> warnings)
        {
            if (contextFactory == null)
                throw new ArgumentNullException("contextFactory");
            if (srcParams == null)
                throw new ArgumentNullException("srcParams");

            // The source settings are cloned so they keep their templates; when the factory cannot
            // resolve references, the clone is returned unchanged.
            var selObjParams = (AdmSelectObjectParameters)srcParams.Clone();
            if (!contextFactory.CanResolveValueReferences())
                return selObjParams;

            if (selObjParams.BaseObject != null && !string.IsNullOrEmpty(selObjParams.BaseObject.Template))
            {
                // The template resolves to empty when a reference has no value, and the base
                // object is then dropped rather than kept with an unusable path.
                var resolvedBaseObject = ResolveValueReferenceInParameterConfig(selObjParams.BaseObject.Template,
                    contextFactory, Resources.Strings.ErrorEmptyBasePathAfterResolvingReferencesTemplate, warnings);
                // resolvedBaseObject is empty if some of the value references were not resolved:
                // e.g. if ambient object has no manager, expression "%UserManager%" is not resolved.
                if (!string.IsNullOrEmpty(resolvedBaseObject))
                {
                    try
                    {
                        // The resolved text is parsed as a DN; if it is not valid, the message is
                        // kept as a warning and the clone's ObjectDN is left unchanged.
                        var baseDN = new DN(resolvedBaseObject);
                        selObjParams.BaseObject.ObjectDN = baseDN.ToString();
                    }
                    catch (InvalidDNException ex)
                    {
                        warnings.Add(ex.Message);
                    }
                }
                else
                {
                    selObjParams.BaseObject = null;
                }
            }

            // Criteria are read from the source settings, and the resolved result replaces the
            // criteria in the clone.
            var criteria = ResolveValueReferencesInCriteria((Directory.Criteria.Criteria)srcParams.GetCriteria(),
                contextFactory, warnings);
            selObjParams.SetCriteria(criteria);

            return selObjParams;
        }

        private static Directory.Criteria.Criteria ResolveValueReferencesInCriteria(
            Directory.Criteria.Criteria criteria, IResolveValueReferenceContextFactory contextFactory,
            List<string> warnings)
        {
            // Null criteria, or a factory that cannot resolve references, return the input itself.
            if (criteria == null)
                return criteria;
            if (!contextFactory.CanResolveValueReferences())
                return criteria;

            // A new context is created for each call, and any warnings from the filter are added
            // to the shared list.
            var context = contextFactory.CreateContext();
            string[] filterWarnings;
            var resolvedCriteria = criteria.ResolveValueReferences(context, CriteriaResolveValueReferenceOptions.None, out filterWarnings);
            if (filterWarnings != null)
                warnings.AddRange(filterWarnings);
            return resolvedCriteria;
        }
        #endregion
    }
}
