/*
 * An exception for a username that is ambiguous, derived from InvalidUsernameException. The
 * parameterless constructor supplies the ErrorUsernameIsAmbiguous resource string, and the other
 * constructors pass their arguments on to the base class. Clone is not overridden here.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    [Serializable]
    public class UsernameIsAmbiguousException : InvalidUsernameException
    {
        public UsernameIsAmbiguousException()
            : this(AdsiStrings.ErrorUsernameIsAmbiguous)
        {
        }

        public UsernameIsAmbiguousException(string message)
            : base(message)
        {
        }

        public UsernameIsAmbiguousException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UsernameIsAmbiguousException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
