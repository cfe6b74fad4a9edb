using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents an Active Directory object item displayed in an Active Directory home
    /// page content item.
    /// </summary>
    [System.Serializable]
    public class ActiveDirectoryObjectItem
    {
        /// <summary>
        /// Stored as given, possibly null; no validation is done here.
        /// </summary>
        private DirectoryObjectReference objectReference;
        /// <summary>
        /// Scope is kept next to the reference and exposed unchanged.
        /// </summary>
        private readonly ADM_WEBUI_ADOBJECTSCOPE_ENUM scope;
        #region .Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDirectoryObjectItem"/> class with the
        /// specified object reference and scope.
        /// </summary>
        /// <param name="objectReference">The reference to an Active Directory object.</param>
        /// <param name="scope">The scope of the Active Directory object item.</param>
        public ActiveDirectoryObjectItem(DirectoryObjectReference objectReference, ADM_WEBUI_ADOBJECTSCOPE_ENUM scope)
        {
            this.objectReference = objectReference;
            this.scope = scope;
        }

        #endregion .Ctor

        #region Public properties

        /// <summary>
        /// Gets the reference to an Active Directory object.
        /// </summary>
        public DirectoryObjectReference ObjectReference
        {
            get { return this.objectReference; }
        }

        /// <summary>
        /// Gets the scope of the Active Directory object item.
        /// </summary>
        public ADM_WEBUI_ADOBJECTSCOPE_ENUM Scope
        {
            get { return this.scope; }
        }
        #endregion Public properties
    }
}
