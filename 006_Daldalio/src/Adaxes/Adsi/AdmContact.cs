/*
 * Defines the directory object type for "contact" entries, an AdmPerson that adds only its own
 * type info and pipelined counterpart. AdmContactPipelined wraps a non-pipelined AdmContact, and
 * CreatePipelinedObject produces it.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Class AdmContact defines an Adaxes contact object.
    /// </summary>
    [DirectoryObjectType("contact")]
    public class AdmContact : AdmPerson
    {
        #region Fields

        /// <summary>
        /// Built once and shared by all contacts, pairing the AdmContactPipelined type with
        /// IAdmTop.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmContactPipelined), typeof(IAdmTop));

        #endregion

        /// <summary>
        /// Constructor to construct a new contact.
        /// </summary>
        public AdmContact()
            : base()
        {
        }

        /// <summary>
        /// Both arguments pass unchanged to AdmPerson.
        /// </summary>
        public AdmContact(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        #region AdmObject Members

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return AdmContact.objectTypeInfo; }
        }

        #endregion

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // Each call creates a new wrapper around this contact.
            return new AdmContactPipelined(this);
        }
    }

    [ComVisible(true)]
    public class AdmContactPipelined : AdmPersonPipelined
    {
        /// <summary>
        /// The wrapped contact goes straight to AdmPersonPipelined.
        /// </summary>
        public AdmContactPipelined(AdmContact nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }
    }
}
