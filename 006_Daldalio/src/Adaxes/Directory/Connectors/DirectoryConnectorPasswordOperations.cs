using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Provides base primitive for directory connector password operations
    /// </summary>
    /// <typeparam name="TConnector">
    /// Detailed IDirectoryConnector
    /// </typeparam>
    internal abstract class DirectoryConnectorPasswordOperations<TConnector> : IDirectoryConnectorPasswordOperations where TConnector : IDirectoryConnector
    {
        private readonly TConnector connector;


        /// <summary>
        /// Derived connectors supply every password operation; this base only holds the connector
        /// they act on.
        /// </summary>
        public abstract void ResetPassword(AdsPath objectPath, string newPassword, bool? mustChangePwdAtNextLogon, bool enforcePwdHistoryAndAgePolicies, DirectoryConnectorOperationContext context);
        public abstract CanChangePasswordResult CanChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context);
        public abstract ConfirmPasswordResult ConfirmPassword(AdsPath objectPath, string password, DirectoryConnectorOperationContext context);
        public abstract void ChangePassword(AdsPath objectPath, string oldPassword, string newPassword, DirectoryConnectorOperationContext context);
        public abstract PasswordPolicyInfo GetPasswordPolicy(AdsPath objectPath, bool isNewObject, DirectoryConnectorOperationContext context);
        public abstract long GetPasswordExpiresTimestamp(AdsPath objectPath, DirectoryConnectorOperationContext context);
        public abstract bool GetCanNotChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context);
        public abstract void SetCanNotChangePassword(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context);

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryConnectorPasswordOperations{TConnector}"/> class.
        /// </summary>
        /// <param name="connector">
        /// The <typeparamref name="TConnector"/> instance to provide access to directory with.
        /// </param>
        protected DirectoryConnectorPasswordOperations(TConnector connector)
        {
            // Stored as given; no null check is made, so a null connector only fails when a
            // derived operation uses it.
            this.connector = connector;
        }

        /// <summary>
        /// Returns <typeparamref name="TConnector"/> to work with.
        /// </summary>
        /// <remarks>
        /// This value contains the value passed as connector argument inside the constructor.
        /// </remarks>
        protected TConnector Connector
        {
            get { return connector; }
        }
    }
}
