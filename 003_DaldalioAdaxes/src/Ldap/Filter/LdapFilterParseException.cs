#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace Daldalio.Adaxes.Ldap.Filter
{
    /// <summary>
    /// Used when LDAP filter parsing exception is occurred.
    /// </summary>
    [Serializable]
    public class LdapFilterParseException: Exception
    {
        /// <summary>
        /// The System.Exception class .ctor that sets the System.Exception.Message
        /// property of the new instance to an empty string ("") and sets the System.Exception.InnerException
        /// property to a null reference. All the other properties will be set to their
        /// default values.
        /// </summary>
        public LdapFilterParseException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapFilterParseException"/> class.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        public LdapFilterParseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapFilterParseException"/> class.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="innerException">Inner exception of the exception.</param>
        public LdapFilterParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The System.Exception class .ctor that serializes the System.Exception.HelpLink,
        /// System.Exception.InnerException, System.Exception.Message, System.Exception.Source,
        /// System.Exception.StackTrace, and System.Exception.TargetSite properties for
        /// the exception instance. If the inner exception is not null, an inner exception
        /// instance is also serialized. All other properties will be set to their default
        /// values.
        /// </summary>
        /// <param name="info">Holds all of the data needed to serialize or deserialize an object.</param>
        /// <param name="context">Describes the source or destination of a given serialized stream and provides an additional caller-defined context.</param>
        protected LdapFilterParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
