namespace Daldalio.Adaxes.Web.ManageDirectory
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;

    /// <summary>
    /// An exception class that is thrown in case of using an adaxes service
    /// that doesn't support all needed methods.
    /// </summary>
    [Serializable]
    public class FeatureNotSupportedException : NotSupportedException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureNotSupportedException"/> class.
        /// </summary>
        public FeatureNotSupportedException()
            : base(Strings.AdaxesServiceNotSupportFeatureSimpleTemplate)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureNotSupportedException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureNotSupportedException"/> class.
        /// </summary>
        /// <param name="message">A message.</param>
        /// <param name="inner">An inner exception.</param>
        public FeatureNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureNotSupportedException"/> class.
        /// </summary>
        /// <param name="info">A serialization info.</param>
        /// <param name="context">A streaming context.</param>
        protected FeatureNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Creates a new <see cref="FeatureNotSupportedException"/> object basing
        /// on service object for locating the service.
        /// </summary>
        /// <param name="context">An http context.</param>
        /// <returns>A new exception object for the nearest service, or null
        /// if no context is given.</returns>
        public static FeatureNotSupportedException Create(Common.IHttpContext context)
        {
            // Returns null instead of throwing, so callers must check the result before throwing
            // it.
            if (context == null)
            {
                return null;
            }

            // The message names the nearest service, so the user sees which host lacks the
            // feature.
            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
            return Create(service);
        }

        /// <summary>
        /// Creates a new <see cref="FeatureNotSupportedException"/> object basing
        /// on service instance.
        /// </summary>
        /// <param name="service">A service.</param>
        /// <returns>A new exception object for the given service, or null
        /// if no service is given.</returns>
        public static FeatureNotSupportedException Create(IAdmService service)
        {
            if (null == service)
            {
                return null;
            }

            // The template receives the service host name as its only argument.
            string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.AdaxesServiceNotSupportFeatureTemplate,
                service.DnsHostName);
            return new FeatureNotSupportedException(message);
        }
    }
}
