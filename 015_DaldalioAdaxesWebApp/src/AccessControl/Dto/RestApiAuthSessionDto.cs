using System;

namespace Daldalio.Adaxes.Web.App.AccessControl.Dto
{
    /// <summary>
    /// Represents details of a newly created REST API auth session.
    /// </summary>
    public class RestApiAuthSessionDto
    {
        /// <summary>
        /// Gets or sets the identifier of an authenticated Adaxes client session.
        /// </summary>
        public string SessionId { get; set; }


        /// <summary>
        /// Gets or sets the expiration date and time of an authenticated Adaxes client
        /// session (in UTC).
        /// </summary>
        public DateTime ExpiresAtUtc { get; set; }
    }
}
