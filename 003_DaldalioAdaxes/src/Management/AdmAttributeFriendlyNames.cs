using System;

using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Attribute friendly names
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("3CCE96DC-CC04-4B75-82A8-0675D1AD0B7A")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Adaxes.AdmAttributeFriendlyNames")]
    public class AdmAttributeFriendlyNames :
        IAdmAttributeFriendlyNames
    {
        #region Creation

        /// <summary>
        /// Initializes a new instance of the AdmAttributeFriendlyNames class
        /// </summary>
        public AdmAttributeFriendlyNames()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmAttributeFriendlyNames class with the specified name of attribute,
        /// friendly names for generic and type-specific use and chain of substitute names.
        /// </summary>
        /// <param name="attributeName">Name of attribute</param>
        /// <param name="genericFriendlyName">Generic friendly name</param>
        /// <param name="typeSpecificFriendlyNames">Array containing type-specific friendly names</param>
        public AdmAttributeFriendlyNames(
            string attributeName,
            string genericFriendlyName,
            IAdmTypeSpecificAttributeFriendlyName[] typeSpecificFriendlyNames)
        {
            // typeSpecificFriendlyNames is stored as given and may be null; the getter substitutes
            // an empty array.
            this.attributeName = attributeName;
            this.genericFriendlyName = genericFriendlyName;
            this.typeSpecificFriendlyNames = typeSpecificFriendlyNames;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets name of attribute.
        /// </summary>
        /// <value>Name of attribute.</value>
        public string AttributeName
        {
            get { return attributeName; }
            set { attributeName = value; }
        }

        /// <summary>
        /// Gets or sets generic friendly name for attribute.
        /// </summary>
        /// <value>Generic friendly name.</value>
        /// <remarks>
        /// Friendly name is used when no type-specific friendly names are available or matched.
        /// </remarks>
        public string GenericFriendlyName
        {
            get { return genericFriendlyName; }
            set { genericFriendlyName = value; }
        }

        /// <summary>
        /// Gets or sets array containing type-specific friendly names.
        /// </summary>
        /// <value>Array of IAdmTypeSpecificAttributeFriendlyName interfaces.</value>
        public IAdmTypeSpecificAttributeFriendlyName[] TypeSpecificFriendlyNames
        {
            // Never returns null. A new empty array is returned each call when unset, so modifying
            // the result has no effect.
            get { return typeSpecificFriendlyNames ?? new IAdmTypeSpecificAttributeFriendlyName[] { }; }
            set { typeSpecificFriendlyNames = value; }
        }

        #endregion

        #region Private Fields

        private string attributeName;

        private string genericFriendlyName;

        private IAdmTypeSpecificAttributeFriendlyName[] typeSpecificFriendlyNames;

        #endregion
    }
}
