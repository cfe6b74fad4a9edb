using System;

namespace Daldalio.Adaxes.ServiceLocation
{
    /// <summary>
    /// The Service Connection Point exception.
    /// Identifies exceptions that thrown by <see cref="ServiceConnectionPointManager">ServiceConnectionPointManager</see> class.
    /// </summary>
	[Serializable]
    public class ServiceConnectionPointException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes new instance of <see cref="ServiceConnectionPointException">ServiceConnectionPointException</see> class 
        /// with empty error message and null reference to the inner exception.
        /// </summary>   
        public ServiceConnectionPointException() : base()
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="ServiceConnectionPointException">ServiceConnectionPointException</see> class 
        /// with specified error message and null reference to the inner exception.
        /// </summary>		
        /// <param name="message">The error message that indicates the exceptional condition.</param>	
        public ServiceConnectionPointException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="ServiceConnectionPointException">ServiceConnectionPointException</see> class 
        /// with specified error message and reference to the inner exception.
        /// </summary>		
        /// <param name="message">The error message that indicates the exceptional condition.</param>
        /// <param name="innerException">The inner exception reference.</param>
        public ServiceConnectionPointException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserializes <see cref="ServiceConnectionPointException">ServiceConnectionPointException</see> instance from data stream.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
		protected ServiceConnectionPointException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
        {
        }
        #endregion Constructors
    }
}
