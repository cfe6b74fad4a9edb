using System;

using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Contains attribute alias definition.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("976909D9-4235-472D-A484-D6CC137F51C7")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Adaxes.AdmAttributeAlias")]
    public class AdmAttributeAlias :
        IAdmAttributeAlias
    {
        #region Creation

        /// <summary>
        /// Initializes a new instance of the AdmAttributeAlias class.
        /// </summary>
        public AdmAttributeAlias()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmAttributeAlias class with the specified name of alias and names of alias attributes.
        /// </summary>
        /// <param name="aliasName">Name of alias.</param>
        /// <param name="attributeNames">Names of alias attributes.</param>
        public AdmAttributeAlias(string aliasName, string[] attributeNames)
        {
            // attributeNames is stored as given and may be null; the getter substitutes an empty
            // array.
            this.aliasName = aliasName;
            this.attributeNames = attributeNames;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets name of alias.
        /// </summary>
        /// <value>Name of attribute alias.</value>
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        /// <summary>
        /// Gets or sets names of alias attributes.
        /// </summary>
        /// <value>
        /// Names of attributes that are members of alias.
        /// </value>
        public string[] AttributeNames
        {
            // Never returns null. A fresh empty array is built on every call when none was set, so
            // writes into it are lost.
            get { return attributeNames ?? new string[] { }; }
            set { attributeNames = value; }
        }

        #endregion

        #region Private Fields

        private string aliasName;

        private string[] attributeNames;

        #endregion
    }
}
