/*
 * Captures an ADSI object's identity values and a chosen set of its cached properties into a
 * detached, serializable object. That object then offers IADs-like Get, GetEx, Put and PutEx over
 * its own property list. The binding constructor reads each identity value separately. A
 * COMException from one is stored and rethrown only when that value's getter is called, so a
 * single unreadable value does not stop the snapshot. A second constructor builds a snapshot from
 * a path, class and GUID without touching the directory. Writes go only to the in-memory property
 * list; they never reach the directory object.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A snapshot made with the default constructor has null identity values, an empty property
    /// list and IsObjectBound false.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("32ECE565-CDF3-458F-8EC6-B6C2DBBA482D")]
    public class AdmObjectSnapshot : IAdmObjectSnapshot
    {
        public AdmObjectSnapshot()
        {
            propertyList = new AdmSerializablePropertyList();
        }

        public AdmObjectSnapshot(
            IADs adsObject,
            string[] properties,
            bool isObjectBound)
        {
            if (adsObject == null)
            {
                throw new ArgumentNullException(nameof(adsObject));
            }

            try
            {
                objectName = adsObject.Name;
            }
            catch (COMException comEx)
            {
                objectNameException = comEx;
            }

            // ADsPath is read without a catch, so a failure here does fail construction.
            adsPath = adsObject.ADsPath;

            try
            {
                objectClass = adsObject.Class;
            }
            catch (COMException comEx)
            {
                objectClassException = comEx;
            }

            try
            {
                guid = adsObject.GUID;
            }
            catch (COMException comEx)
            {
                guidException = comEx;
            }

            try
            {
                parent = adsObject.Parent;
            }
            catch (COMException comEx)
            {
                parentException = comEx;
            }

            try
            {
                schema = adsObject.Schema;
            }
            catch (COMException comEx)
            {
                schemaException = comEx;
            }

            object props = AdsiConvert.ToObject(properties);
            // A null array asks GetInfoEx for whatever AdsiConvert.ToObject(null) gives. An empty
            // array loads only objectGuid and, as the loop below shows, copies no properties.
            if (properties == null || properties.Length != 0)
            {
                adsObject.GetInfoEx(props, 0);
            }
            else
            {
                adsObject.GetInfoEx(new object[] { "objectGuid" }, 0);
            }

            IAdmPropertyList tmpPropertyList =
                (IAdmPropertyList)adsObject;

            propertyList = new AdmSerializablePropertyList();
            // A null array or a "*" entry copies the whole cached list. Otherwise only the named
            // attributes are copied.
            if (properties == null || Array.IndexOf(properties, "*") >= 0)
            {
                AdmSerializablePropertyList.CopyPropertyList(
                    tmpPropertyList,
                    propertyList);
            }
            else
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    try
                    {
                        // Each requested entry is reduced to its attribute name before lookup. An
                        // attribute that is not in the cache throws COMException and is skipped.
                        string attributeName =
                            AttributeRange.ExtractAttributeName(properties[i]);
                        IADsPropertyEntry entry =
                            (IADsPropertyEntry)tmpPropertyList.Item(
                                attributeName);
                        propertyList.SetEntryWithoutCloning(entry);
                    }
                    catch (COMException)
                    {
                        // continue
                    }
                }
            }

            this.isObjectBound = isObjectBound;
        }

        /// <summary>
        /// Derives Name and Parent from the DN's leaf and parent, stores the GUID as hex text of
        /// its byte array, and reads nothing from the directory.
        /// </summary>
        public AdmObjectSnapshot(AdsPath adsPath, string objectClass,
            System.Guid objectGuid)
            : this()
        {
            if (adsPath == null)
            {
                throw new ArgumentNullException(nameof(adsPath));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(
                objectClass,
                nameof(objectClass));

            this.adsPath = adsPath.ToString();

            DN objectDn = new DN(adsPath.DN);

            objectName = objectDn.Leaf.ToString();
            parent = objectDn.Parent.ToString();

            this.objectClass = objectClass;

            guid = Transform.ToHexString(objectGuid.ToByteArray());
            // Guid.Empty marks the snapshot as not bound; any other GUID marks it as bound.
            isObjectBound = objectGuid != System.Guid.Empty;
        }

        public string Name
        {
            get
            {
                if (objectNameException != null)
                {
                    throw objectNameException;
                }

                return objectName;
            }
        }

        public string Class
        {
            get
            {
                if (objectClassException != null)
                {
                    throw objectClassException;
                }

                return objectClass;
            }
        }

        public string Guid
        {
            get
            {
                if (guidException != null)
                {
                    throw guidException;
                }

                return guid;
            }
        }

        public string AdsPath => adsPath;

        public string Parent
        {
            get
            {
                if (parentException != null)
                {
                    throw parentException;
                }

                return parent;
            }
        }

        public IAdmPropertyList PropertyList => propertyList;

        public string Schema
        {
            get
            {
                if (schemaException != null)
                {
                    throw schemaException;
                }

                return schema;
            }
        }

        public bool IsObjectBound => isObjectBound;

        /// <summary>
        /// Unwraps single-valued results. For example, one stored value returns that value, while
        /// two return the object[] itself.
        /// </summary>
        public object Get(string nameArg)
        {
            object v = GetEx(nameArg);
            object[] value = (object[])v;
            if (value.Length == 1)
            {
                return value[0];
            }

            return value;
        }

        /// <summary>
        /// Missing entries, entries with no values and entries marked ADS_PROPERTY_CLEAR all throw
        /// the same property-not-in-cache error. A cleared property therefore reads as absent.
        /// </summary>
        public object GetEx(string nameArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "name");
            if (!propertyList.ContainsEntry(nameArg))
            {
                throw new PropertyNotInCacheExceptionBuilder(nameArg).
                    CreateException();
            }

            AdsPropertyEntry entry = propertyList.GetEntryWithoutCloning(
                nameArg);
            object[] results = entry.ExtractRawValues<object>(true);

            if (results.Length == 0
                || entry.ControlCode ==
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                throw new PropertyNotInCacheExceptionBuilder(nameArg).
                    CreateException();
            }

            return results;
        }

        /// <summary>
        /// A null value becomes a CLEAR operation. A scalar is wrapped in a one-element array, so
        /// PutEx always receives object[] or null.
        /// </summary>
        public void Put(string nameArg, object propertyArg)
        {
            if (propertyArg == null)
            {
                PutEx(
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                    nameArg,
                    null);
            }
            else
            {
                object v;
                if (propertyArg is object[])
                {
                    v = propertyArg;
                }
                else
                {
                    v = new object[] { propertyArg };
                }

                PutEx(
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    nameArg,
                    v);
            }
        }

        public void PutEx(
            ADS_PROPERTY_OPERATION_ENUM controlCodeArg,
            string nameArg,
            object propertyArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "name");
            if (controlCodeArg == ADS_PROPERTY_OPERATION_ENUM.
                ADS_PROPERTY_NONE)
            {
                throw new DirectoryComException(
                    ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorControlCodeCanNotBeTemplate,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE),
                    E_ADS_BAD_PARAMETER);
            }

            // Any non-null value that is not object[] is rejected with a parameter type error.
            object[] values = propertyArg as object[];
            if (values == null && propertyArg != null)
            {
                throw new ParameterTypeExceptionBuilder(
                    typeof(object[])).CreateException();
            }

            // A null or empty array, or one whose first element is null, stores a CLEAR entry
            // whatever the control code. For example, PutEx(ADS_PROPERTY_APPEND, "x", new
            // object[0]) clears "x".
            if (values == null
                || values.Length == 0
                || values[0] == null)
            {
                propertyList.PutPropertyItem(
                    new AdsPropertyEntry(
                        nameArg,
                        ADSTYPEENUM.ADSTYPE_UNKNOWN,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                        null));
            }
            else
            {
                // The ADSI type is inferred from the first element only. An element whose type
                // maps to ADSTYPE_UNKNOWN is rejected with E_ADS_BAD_PARAMETER.
                AdsType type = AdsType.GetAdsType(values[0]);
                if (type.Type == ADSTYPEENUM.ADSTYPE_UNKNOWN)
                {
                    throw new ComExceptionBuilder(
                        E_ADS_BAD_PARAMETER, null).
                        CreateException();
                }

                propertyList.PutPropertyItem(
                    new AdsPropertyEntry(
                        nameArg,
                        type.Type,
                        controlCodeArg,
                        values));
            }
        }

        /// <summary>
        /// A protected helper that turns a null value into an E_ADS_PROPERTY_NOT_FOUND COM error.
        /// </summary>
        protected static void EnsureValueIsDefined(object value)
        {
            if (value == null)
            {
                throw new ComExceptionBuilder(
                    E_ADS_PROPERTY_NOT_FOUND,
                    null).CreateException();
            }
        }

        private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

        /// <summary>
        /// Each value field is paired with an exception field. When the exception is set, the value
        /// was never read and the matching getter rethrows the exception.
        /// </summary>
        private string objectName;
        private COMException objectNameException = null;

        private string adsPath;

        private string objectClass;
        private COMException objectClassException = null;

        private string guid;
        private COMException guidException = null;

        private string parent;
        private COMException parentException = null;

        private string schema;
        private COMException schemaException = null;

        private AdmSerializablePropertyList propertyList;

        private bool isObjectBound;
    }
}
