/*
 * Exposes a classSchema directory entry through the ADSI IADsClass contract, translating each
 * property to the underlying schema attributes. Several getters merge a writable attribute with
 * its system counterpart through Join, treating a missing attribute as empty, while the matching
 * setters write only the non-system attribute. objectClassCategory drives both Abstract and
 * Auxiliary, and Container consults the directory schema of the object's server. Properties the
 * class cannot support return fixed values or throw a COM exception built from the not-supported
 * error code.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi.Metadata;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Directory.Schema;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Interop.Adsi.Schema;
    using Daldalio.Adaxes.Ldap;

    [DirectoryObjectType("classSchema")]
    public class AdmClass : AdmSchemaObject, IAdmClass
    {
        /// <summary>
        /// IADsClass is the primary interface here, so PrimaryInterface reports its GUID and CLSID
        /// reports the GUID of AdmClassPipelined.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmClassPipelined), typeof(IADsClass));

        /// <summary>
        /// Values stored in the objectClassCategory attribute; the numbers must match what the
        /// directory stores, because the getters cast the raw attribute value to this enum.
        /// </summary>
        private enum ObjectClassCategory
        {
            EightyEight = 0,
            Structural = 1,
            Abstract = 2,
            Auxiliary = 3
        }

        private const int defaultHelpContextId = 0;

        /// <summary>
        /// COM error codes compared against COMException.ErrorCode or used to build thrown
        /// exceptions; only property-not-found is tolerated, and only by the merging getters.
        /// </summary>
        private const int AdsErrorPropertyNotSupported = -2147463162;

        private const int AdsErrorPropertyNotFound = -2147463155;

        public AdmClass()
        { }

        public AdmClass(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
        { }

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return objectTypeInfo;
            }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmClassPipelined(this);
        }

        #region IADsClass Members

        public string PrimaryInterface
        {
            get
            {
                // Format "B" gives the GUID with hyphens inside braces, as
                // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
                return ObjectTypeInfo.PrimaryInterfaceType.GUID.ToString("B");
            }
        }

        public string CLSID
        {
            get
            {
                return ObjectTypeInfo.PipelinedObjectType.GUID.ToString("B");
            }
            set
            {
                throw new ComExceptionBuilder(AdsErrorPropertyNotSupported, null).CreateException();
            }
        }

        public string OID
        {
            get
            {
                return (string)Get("governsID");
            }
            set
            {
                Put("governsID", value);
            }
        }

        public bool Abstract
        {
            get
            {
                return (ObjectClassCategory)Get("objectClassCategory") == ObjectClassCategory.Abstract;
            }
            set
            {
                // Setting true stores Abstract. Setting false changes the category only when it is
                // currently Abstract, turning it into Structural. For example, an Auxiliary class
                // (3) set to Abstract = false stays 3, while an Abstract class (2) becomes 1.
                if (value)
                {
                    Put("objectClassCategory", (int)ObjectClassCategory.Abstract);
                }
                else if (Abstract)
                {
                    Put("objectClassCategory", (int)ObjectClassCategory.Structural);
                }
            }
        }

        public bool Auxiliary
        {
            get
            {
                return (ObjectClassCategory)Get("objectClassCategory") == ObjectClassCategory.Auxiliary;
            }
            set
            {
                // Mirrors Abstract: false resets only an Auxiliary class to Structural, so
                // Auxiliary = false on an Abstract class leaves it at 2.
                if (value)
                {
                    Put("objectClassCategory", (int)ObjectClassCategory.Auxiliary);
                }
                else if (Auxiliary)
                {
                    Put("objectClassCategory", (int)ObjectClassCategory.Structural);
                }
            }
        }

        public object MandatoryProperties
        {
            get
            {
                object mustContain = null;
                // A missing mustContain or systemMustContain leaves its part null, which Join
                // treats as empty; any other COM error propagates. mustContain values come first
                // in the result.
                try
                {
                    mustContain = Get("mustContain");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                object systemMustContain = null;
                try
                {
                    systemMustContain = Get("systemMustContain");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                return Join(mustContain, systemMustContain);
            }
            set
            {
                // Writes only mustContain, so values read back afterwards still include
                // systemMustContain.
                Put("mustContain", value);
            }
        }

        public object OptionalProperties
        {
            get
            {
                // Same merge as MandatoryProperties: mayContain first, then systemMayContain, and
                // the setter touches only mayContain.
                object mayContain = null;
                try
                {
                    mayContain = Get("mayContain");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                object systemMayContain = null;
                try
                {
                    systemMayContain = Get("systemMayContain");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                return Join(mayContain, systemMayContain);
            }
            set
            {
                Put("mayContain", value);
            }
        }

        public object NamingProperties
        {
            get
            {
                // Reads the same rDNAttID attribute as Rdn, cast to a single string.
                return (string)Get("rDNAttID");
            }
            set
            {
                Put("rDNAttID", value);
            }
        }

        public object DerivedFrom
        {
            get
            {
                return GetEx("subClassOf");
            }
            set
            {
                Put("subClassOf", value);
            }
        }

        public object AuxDerivedFrom
        {
            get
            {
                // Merges auxiliaryClass and systemAuxiliaryClass in that order; the setter writes
                // only auxiliaryClass.
                object auxiliaryClass = null;
                try
                {
                    auxiliaryClass = Get("auxiliaryClass");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                object systemAuxiliaryClass = null;
                try
                {
                    systemAuxiliaryClass = Get("systemAuxiliaryClass");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                return Join(auxiliaryClass, systemAuxiliaryClass);
            }
            set
            {
                Put("auxiliaryClass", value);
            }
        }

        public object PossibleSuperiors
        {
            get
            {
                // Merges possSuperiors and systemPossSuperiors in that order; the setter writes
                // only possSuperiors.
                object possSuperiors = null;
                try
                {
                    possSuperiors = Get("possSuperiors");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                object systemPossSuperiors = null;
                try
                {
                    systemPossSuperiors = Get("systemPossSuperiors");
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                }

                return Join(possSuperiors, systemPossSuperiors);
            }
            set
            {
                Put("possSuperiors", value);
            }
        }

        public object Containment
        {
            get
            {
                try
                {
                    // possibleInferiors is converted to a string array; when the attribute is not
                    // found, the getter returns an empty object array instead of throwing.
                    return AdsiConvert.ToArray<string>(GetEx("possibleInferiors"));
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != AdsErrorPropertyNotFound)
                    {
                        throw;
                    }
                    else
                    {
                        return new object[] {};
                    }
                }
            }
            set
            {
                throw new ComExceptionBuilder(AdsErrorPropertyNotSupported, null).CreateException();
            }
        }

        public bool Container
        {
            get
            {
                // The schema is taken from the server in this object's path, and the class is
                // looked up by its cached LDAP display name.
                var queries = this.GetDirectorySchema().GetQueries();
                // The result is false when "leaf" appears among the superiors collected from the
                // schema for this class.
                return !queries.CollectSuperiors(this.LdapDisplayNameCached).Contains("leaf");
            }
            set
            {
                throw new ComExceptionBuilder(AdsErrorPropertyNotSupported, null).CreateException();
            }
        }

        /// <summary>
        /// A fixed empty name and context 0 are returned; both setters throw the not-supported COM
        /// error.
        /// </summary>
        public string HelpFileName
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new ComExceptionBuilder(AdsErrorPropertyNotSupported, null).CreateException();
            }
        }

        public int HelpFileContext
        {
            get
            {
                return defaultHelpContextId;
            }
            set
            {
                throw new ComExceptionBuilder(AdsErrorPropertyNotSupported, null).CreateException();
            }
        }

        public IADsCollection Qualifiers()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IAdmClass members

        /// <summary>
        /// Read-only here; rDNAttID is written through the NamingProperties setter.
        /// </summary>
        public string Rdn
        {
            get
            {
                return (string)Get("rDNAttID");
            }
        }

        public string DefaultSecurityDescriptor
        {
            get
            {
                // Returned as the stored string; it is not parsed here.
                return (string)Get("defaultSecurityDescriptor");
            }
        }

        #endregion

        public IADsCollection FindAttributes(int queryCriteria)
        {
            throw new NotImplementedException();
        }

        private IDirectorySchema GetDirectorySchema()
        {
            // Resolves server information from the server part of ObjectInfo.Path and returns that
            // server's schema.
            return ServerInfoFactory.GetServerInfo(this.ObjectInfo.Path.Server).DirectorySchema;
        }

        /// <summary>
        /// Concatenates two attribute values into one object[]: null becomes empty, a single value
        /// becomes a one-element array, and an array is cast to object[]. For example, x = "cn" and
        /// y = {"name", "objectClass"} give {"cn", "name", "objectClass"}; duplicates are kept, and
        /// x comes before y.
        /// </summary>
        private static object Join(object x, object y)
        {
            Array xArray;
            if (x == null)
            {
                xArray = Array.Empty<object>();
            }
            else if(!x.GetType().IsArray)
            {
                xArray = new object[] { x };
            }
            else
            {
                xArray = (object[])x;
            }

            Array yArray;
            if (y == null)
            {
                yArray = Array.Empty<object>();
            }
            else if (!y.GetType().IsArray)
            {
                yArray = new object[] { y };
            }
            else
            {
                yArray = (object[])y;
            }

            // The y values are copied at offset xArray.Length, so they follow the x values without
            // overlap.
            object[] result = new object[xArray.Length + yArray.Length];
            xArray.CopyTo(result, 0);
            yArray.CopyTo(result, xArray.Length);
            return result;
        }
    }
}
