using System;
using System.Net;

namespace Daldalio.Adaxes.Utils.Security
{

    /// <summary>
    /// Holds a single database credential under one fixed key, with ordinal key comparison and keys
    /// written to storage unchanged.
    /// </summary>
    internal class ExternalDbCredentialManager : CredentialManager<string>
    {
        #region Singleton

        /// <summary>An instance of the <c>ExternalDbCredentialManager</c> class.</summary>
        private static readonly ExternalDbCredentialManager instance = new ExternalDbCredentialManager();

        #endregion // Singleton

        #region Constructor

        /// <summary>Creates a new instance of this class.</summary>
        public ExternalDbCredentialManager()
            : base(null)
        { }

        #endregion // Constructor

        #region Constants

        /// <summary>The key used to uniquely identify the single credential managed by this manager.</summary>
        private const string credentialKey = "DBCredential";

        #endregion // Constants

        #region Properties

        /// <summary>Gets the name of this credential manager.</summary>
        protected override string Name
        {
            // This name is also the file name prefix used by the file system storage, so changing
            // it orphans credentials that were already saved.
            get { return "ExternalDBCredentialManager"; }
        }

        /// <inheritdoc />
        protected override System.Collections.Generic.IEqualityComparer<string> KeyComparer
        {
            // Ordinal comparison is enough because the only key ever used is the constant
            // credentialKey.
            get { return StringComparer.Ordinal; }
        }

        #endregion // Properties

        #region Methods

        /// <inheritdoc />
        protected override string ConvertStringToKey(string str)
        {
            // Keys are plain strings already, so no conversion is needed in either direction.
            return str;
        }

        /// <inheritdoc />
        protected override string ConvertKeyToString(string key)
        {
            return key;
        }

        #endregion // Methods

        #region CredentialManager methods

        /// <summary>Gets an instance of the <c>ExternalDbCredentialManager</c> class.</summary>
        public static ExternalDbCredentialManager Instance
        {
            get { return instance; }
        }

        /// <summary>Gets the stored database credential.</summary>
        public NetworkCredential GetCredential()
        {
            return GetCredential(credentialKey);
        }

        /// <summary>Stores the database credential or removes it when <c>null</c> is passed.</summary>
        public void SetCredential(NetworkCredential credential)
        {
            // Passing null removes the stored credential rather than storing an empty one.
            if (credential is null)
            {
                RemoveCredential(credentialKey);
                return;
            }

            SetCredential(credentialKey, credential);
        }

        #endregion // CredentialManager methods
    }
}
