/*
 * Gives directory exceptions a fixed HRESULT and, when built from a managed domain status, a
 * localized message. The status constructors pick the text through CreateMessage, with or without
 * the domain name, and then chain to the message constructors. Every constructor, including the
 * serialization one, ends by setting the same HResult, so the code set in the base class is always
 * replaced.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when domain is <see cref="Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE"/> or
    /// <see cref="Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED"/>.
    /// </summary>
    [Serializable]
    public class InvalidDomainException : DirectoryComException
    {
        /// <summary>
        /// No domain name is given, so CreateMessage returns the plain status text with no name in
        /// it.
        /// </summary>
        public InvalidDomainException(Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus) :
            this(CreateMessage(null, domainStatus))
        {
        }

        public InvalidDomainException(string domainName, Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus) :
            this(CreateMessage(domainName, domainStatus))
        {
        }

        public InvalidDomainException(string domainName, Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus, Exception innerMessage) :
            this(CreateMessage(domainName, domainStatus), innerMessage)
        {
        }

        public InvalidDomainException()
        {
            // The base constructor has already set the generic code with an empty message; this
            // line replaces only the code.
            HResult = unchecked((int)0x80005001);
        }

        public InvalidDomainException(string message)
            : base(message)
        {
            // A null message is filled in by the base class from its own default code before this
            // line runs, so the text does not come from the code set here.
            HResult = unchecked((int)0x80005001);
        }

        public InvalidDomainException(string message, Exception innerException)
            : base(message, innerException)
        {
            HResult = unchecked((int)0x80005001);
        }

        protected InvalidDomainException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Any HResult restored from the serialized data is overwritten, so a round trip always
            // ends with this code.
            HResult = unchecked((int)0x80005001);
        }

        public override Exception Clone(Exception innerException)
        {
            // Only the message is carried over; the HResult comes back to the fixed value through
            // the message constructor.
            return new InvalidDomainException(Message, innerException);
        }

        /// <summary>
        /// Only the inactive (not operating) status gives the not-operating text; every other
        /// status, the unregistered one included, gives the not-managed text.
        /// </summary>
        private static string CreateMessage(string domainName, Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus)
        {
            if (domainStatus == Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE)
            {
                if (domainName == null)
                    return Strings.ErrorDomainIsNotOperating;
                // For example, a domain name "corp" is inserted into the not-operating template.
                return ExceptionHelper.FormatMessage(Strings.ErrorDomainIsNotOperatingTemplate, domainName);
            }
            else
            {
                if (domainName == null)
                    return Strings.ErrorDomainIsNotManaged;
                return ExceptionHelper.FormatMessage(Strings.ErrorDomainIsNotManagedTemplate, domainName);
            }
        }
    }
}
