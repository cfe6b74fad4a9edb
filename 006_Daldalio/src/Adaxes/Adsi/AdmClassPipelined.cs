/*
 * Pipelined counterpart of AdmClass. Each IADsClass, IAdmSchemaObject and IAdmClass member, as
 * well as FindAttributes, reads or writes straight through the non-pipelined AdmClass it was
 * created with, without building a pipelined operation. Values, conversions and errors therefore
 * come from AdmClass unchanged, so setters that AdmClass rejects, such as CLSID or Container,
 * throw the same COM exception here. Casts to IADsClass or IAdmSchemaObject select which interface
 * member of the wrapped object is called.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Interop.Adsi.Schema;

    [ComVisible(true)]
    public class AdmClassPipelined : AdmContainerPipelined, IAdmClass
    {
        /// <summary>
        /// The wrapped object is handed to the base class, and every member reads it back through
        /// NonPipelinedObject.
        /// </summary>
        public AdmClassPipelined(AdmClass nonPipelinedObject) : base(nonPipelinedObject)
        { }

        /// <summary>
        /// Uses an as cast, so this yields null if NonPipelinedObject is not an IAdmClass, and the
        /// members would then fail with NullReferenceException.
        /// </summary>
        private IAdmClass NonPipelinedAdmClass
        {
            get
            {
                return NonPipelinedObject as IAdmClass;
            }
        }

        #region IADsClass Members

        public string PrimaryInterface
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).PrimaryInterface;
            }
        }

        public string CLSID
        {
            get
            {
                // Returns the GUID of this pipelined type, because AdmClass derives CLSID from
                // ObjectTypeInfo.PipelinedObjectType.
                return ((IADsClass)NonPipelinedAdmClass).CLSID;
            }
            // AdmClass always throws from this setter, so assigning CLSID fails here too.
            set
            {
                ((IADsClass)NonPipelinedAdmClass).CLSID = value;
            }
        }

        public string OID
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).OID;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).OID = value;
            }
        }

        /// <summary>
        /// Abstract and Auxiliary share objectClassCategory in AdmClass, so writing one can change
        /// what the other reads.
        /// </summary>
        public bool Abstract
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).Abstract;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).Abstract = value;
            }
        }

        public bool Auxiliary
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).Auxiliary;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).Auxiliary = value;
            }
        }

        public object MandatoryProperties
        {
            get
            {
                // Reads mustContain and systemMustContain merged; the setter writes mustContain
                // only.
                return ((IADsClass)NonPipelinedAdmClass).MandatoryProperties;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).MandatoryProperties = value;
            }
        }

        public object OptionalProperties
        {
            get
            {
                // Reads mayContain and systemMayContain merged; the setter writes mayContain only.
                return ((IADsClass)NonPipelinedAdmClass).OptionalProperties;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).OptionalProperties = value;
            }
        }

        public object NamingProperties
        {
            get
            {
                // NamingProperties and Rdn both come from rDNAttID on the wrapped object.
                return ((IADsClass)NonPipelinedAdmClass).NamingProperties;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).NamingProperties = value;
            }
        }

        public object DerivedFrom
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).DerivedFrom;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).DerivedFrom = value;
            }
        }

        public object AuxDerivedFrom
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).AuxDerivedFrom;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).AuxDerivedFrom = value;
            }
        }

        public object PossibleSuperiors
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).PossibleSuperiors;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).PossibleSuperiors = value;
            }
        }

        public object Containment
        {
            get
            {
                // An empty array is returned when possibleInferiors is missing; the setter always
                // throws in AdmClass.
                return ((IADsClass)NonPipelinedAdmClass).Containment;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).Containment = value;
            }
        }

        public bool Container
        {
            get
            {
                // Computed by AdmClass from the superiors in the directory schema, not read from a
                // stored attribute.
                return ((IADsClass)NonPipelinedAdmClass).Container;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).Container = value;
            }
        }

        /// <summary>
        /// Fixed values come from AdmClass, and setting either help property throws.
        /// </summary>
        public string HelpFileName
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).HelpFileName;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).HelpFileName = value;
            }
        }

        public int HelpFileContext
        {
            get
            {
                return ((IADsClass)NonPipelinedAdmClass).HelpFileContext;
            }
            set
            {
                ((IADsClass)NonPipelinedAdmClass).HelpFileContext = value;
            }
        }

        public IADsCollection Qualifiers()
        {
            return ((IADsClass)NonPipelinedAdmClass).Qualifiers();
        }

        #endregion

        #region IAdmSchemaObject members

        /// <summary>
        /// Schema-object members are read through IAdmSchemaObject on the wrapped object and have
        /// no setters here.
        /// </summary>
        public string SchemaGuid
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).SchemaGuid;
            }
        }

        public string LdapDisplayName
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).LdapDisplayName;
            }
        }

        public string AdminDisplayName
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).AdminDisplayName;
            }
        }

        public int SystemFlags
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).SystemFlags;
            }
        }

        public bool SystemOnly
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).SystemOnly;
            }
        }

        /// <summary>
        /// Explicit implementation, so DirectoryType is reachable only through an IAdmSchemaObject
        /// reference.
        /// </summary>
        DirectoryTypes IAdmSchemaObject.DirectoryType
        {
            get
            {
                return ((IAdmSchemaObject)NonPipelinedAdmClass).DirectoryType;
            }
        }

        #endregion
        
        #region IAdmClass Members

        /// <summary>
        /// Rdn and DefaultSecurityDescriptor are read directly through the IAdmClass reference,
        /// without a cast.
        /// </summary>
        public string Rdn
        {
            get
            {
                return NonPipelinedAdmClass.Rdn;
            }
        }

        public string DefaultSecurityDescriptor
        {
            get
            {
                return NonPipelinedAdmClass.DefaultSecurityDescriptor;
            }
        }

        #endregion

        public IADsCollection FindAttributes(int queryCriteria)
        {
            return NonPipelinedAdmClass.FindAttributes(queryCriteria);
        }
    }
}
