namespace Daldalio.Adaxes.Web.Core.Common.Errors
{
    /// <summary>
    /// Represents the main error codes for the API.
    /// </summary>
    public static class ApiMainErrorCodes
    {
        /// <summary>
        /// Request has failed because the access is denied.
        /// </summary>
        public const string AccessDenied = "accessDenied";

        /// <summary>
        /// Request has failed because the concurrent access limit has been reached.
        /// </summary>
        public const string ActivityLimitReached = "activityLimitReached";

        /// <summary>
        /// Request has processed with general exception.
        /// </summary>
        public const string GeneralException = "generalException";

        /// <summary>
        /// Request has failed because the request was invalid.
        /// </summary>
        public const string InvalidRequest = "invalidRequest";

        /// <summary>
        /// Request has failed because the requested item was not found.
        /// </summary>
        public const string ItemNotFound = "itemNotFound";

        /// <summary>
        /// Request has failed because the requested item was already exists.
        /// </summary>
        public const string ItemAlreadyExists = "itemAlreadyExists";

        /// <summary>
        /// Request has failed because the specified item was not appropriate.
        /// </summary>
        public const string ItemInappropriate = "itemInappropriate";

        /// <summary>
        /// Request has failed because the operation was not allowed.
        /// </summary>
        public const string NotAllowed = "notAllowed";

        /// <summary>
        /// Request has failed because an unauthenticated request was rejected.
        /// </summary>
        public const string Unauthenticated = "unauthenticated";

        /// <summary>
        /// Request has failed because a required value was not provided.
        /// </summary>
        public const string DataMissing = "dataMissing";
        
        /// <summary>
        /// Request has failed because another authentication attempt is required.
        /// </summary>
        public const string AuthenticationFailed = "authFailed";

        /// <summary>
        /// Request has failed because the Management Service is currently unavailable and as the result the requested action 
        /// cannot be executed or requested data is out of date in the case of a cache.
        /// This code indicates that related requests at a later time might succeed.
        /// </summary>
        public const string ServiceUnavailable = "serviceUnavailable";
    }
}
