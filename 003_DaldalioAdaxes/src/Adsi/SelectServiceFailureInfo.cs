namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Stores parameters of failed DNS name resolution.
    /// </summary>
    [Serializable]
    public class SelectServiceFailureInfo
    {
        private readonly string serviceDnsName;
        private readonly SelectServiceFailureReason reason;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectServiceFailureInfo"/> class.
        /// </summary>
        /// <param name="serviceDnsName">The service's DNS name.</param>
        /// <param name="reason">The reason of failure.</param>
        public SelectServiceFailureInfo(
            string serviceDnsName,
            SelectServiceFailureReason reason)
        {
            // The DNS name must be non-empty; the reason is not checked.
            ExceptionHelper.ThrowIfNullOrEmpty(serviceDnsName, "serviceDnsName");

            this.serviceDnsName = serviceDnsName;
            this.reason = reason;
        }

        /// <summary>
        /// Gets the service's DNS name.
        /// </summary>
        public string ServiceDnsName
        {
            get { return serviceDnsName; }
        }

        /// <summary>
        /// Gets the reason of failure.
        /// </summary>
        public SelectServiceFailureReason Reason
        {
            get { return reason; }
        }
    }
}
