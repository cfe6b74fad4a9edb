namespace Daldalio.Adaxes.Web.Core.Common.Errors
{
    /// <summary>
    /// Represents the inner error codes for the API.
    /// </summary>
    public static class ApiInnerErrorCodes
    {
        /// <summary>
        /// Request has failed because the service is down (unlicensed).
        /// </summary>
        public const string ServiceDown = "serviceDown";

        /// <summary>
        /// Request has failed because licensing is suspended.
        /// </summary>
        public const string LicensingSuspended = "licensingSuspended";

        /// <summary>
        /// Request has failed because the request is already processed before.
        /// </summary>
        public const string AlreadyProcessed = "alreadyProcessed";

        /// <summary>
        /// Authentication has failed because user account is disabled.
        /// </summary>
        public const string AccountDisabled = "accountDisabled";

        /// <summary>
        /// Authentication has failed because user account is expired.
        /// </summary>
        public const string AccountExpired = "accountExpired";

        /// <summary>
        /// Authentication has failed because user must change password during the next log on.
        /// </summary>
        public const string AccountPasswordChanged = "accountPasswordChanged";

        /// <summary>
        /// Authentication has failed because password has expired.
        /// </summary>
        public const string AccountPasswordMustBeChanged = "accountPasswordMustBeChanged";
    }
}
