/*
 * Describes one directory object entry on a home page: an object reference, a display scope and a
 * page size, with a collection type that holds such entries. The reference and scope are kept in
 * typed fields, but the XML serializer never sees those typed properties. It reads and writes them
 * through a string attribute and an integer attribute instead. After loading, the item hands its
 * reference to the deserialization context so the reference can be resolved later.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region DirectoryObjectItem

    /// <summary>
    /// One root object entry, stored as a settings container so that it takes part in
    /// post-deserialization processing.
    /// </summary>
    public class DirectoryObjectItem : ConfigurationSettingsContainer
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectItem"/> class.
        /// </summary>
        public DirectoryObjectItem()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectItem"/> class.
        /// </summary>
        /// <param name="pageSize">Page size.</param>
        public DirectoryObjectItem(Adaxes.Adsi.AdmObjectReference objectReference,
            DirectoryObjectsDisplayScope scope, int pageSize)
            : base()
        {
            // The constructor stores the reference as given, without the conversion that the
            // ObjectReference setter applies.
            this.objectReference = objectReference;
            this.scope = scope;
            this.pageSize = pageSize;
        }

        #endregion // Public
        #region Internal

        /// <summary>
        /// Runs the base processing first, then registers the loaded reference for resolution; an
        /// item without a reference registers nothing.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            base.AfterDeserialization(context);
            if (this.objectReference != null)
                context.AddAdmObjectReferencesToResolve(this.objectReference);
        }

        #endregion // Internal

        #endregion // Methods

        #region Properties

        #region Public

        /// <summary>
        /// Excluded from XML; the same value is persisted through ObjectReferenceSerialized.
        /// </summary>
        [XmlIgnore]
        public Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference ObjectReference
        {
            get
            {
                return this.objectReference;
            }
            set
            {
                if (value == null)
                {
                    this.objectReference = null;
                }
                else
                {
                    // Any IAdmObjectReference implementation is converted to the concrete type,
                    // because the field and its serialization rely on that type.
                    this.objectReference = Daldalio.Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(value);
                }
            }
        }

        /// <summary>
        /// Excluded from XML; persisted as an integer through ScopeInternal.
        /// </summary>
        [XmlIgnore]
        public DirectoryObjectsDisplayScope Scope
        {
            get { return this.scope; }
            set { this.scope = value; }
        }

        /// <summary>
        /// Number of objects per page.
        /// </summary>
        [XmlAttribute("pageSize")]
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        /// <summary>
        /// On write, a missing reference yields null, so the XmlSerializer omits the attribute. On
        /// read, a new reference is built from the stored string.
        /// </summary>
        [XmlAttribute("objectReference")]
        public string ObjectReferenceSerialized
        {
            get
            {
                return this.objectReference?.Serialize();
            }
            set
            {
                this.objectReference = value == null
                    ? null
                    : new Adaxes.Adsi.AdmObjectReference(value);
            }
        }

        /// <summary>
        /// The scope is stored as its integer value. The setter casts without checking, so an
        /// integer with no matching enum member is kept as is.
        /// </summary>
        [XmlAttribute("scope")]
        public int ScopeInternal
        {
            get { return (int)this.scope; }
            set { this.scope = (DirectoryObjectsDisplayScope)value; }
        }

        #endregion

        #endregion // Properties

        #region Fields

        private Adaxes.Adsi.AdmObjectReference objectReference;
        private DirectoryObjectsDisplayScope scope;

        private int pageSize;

        #endregion // Fields
    }

    #endregion // DirectoryObjectItem

    #region DirectoryObjectItemsCollection

    /// <summary>
    /// Typed collection of directory object entries, used as the Items list of a directory content
    /// item.
    /// </summary>
    public class DirectoryObjectItemsCollection : SettingsGenericCollection<DirectoryObjectItem, DirectoryObjectItem>
    {
        #region Methods

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectItemsCollection"/> class.
        /// </summary>
        public DirectoryObjectItemsCollection()
            : base()
        {
        }

        #endregion // Public

        #endregion // Methods
    }

    #endregion // DirectoryObjectItemsCollection
}
