/*
 * An abstract layer for authentication errors that adds no code or behavior. Every constructor,
 * including the serialization one, only forwards to ApiBaseException, so concrete subclasses must
 * still supply Code.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public abstract class ApiAuthBaseException : ApiBaseException
{
    protected ApiAuthBaseException()
    {
    }

    protected ApiAuthBaseException(string message)
        : base(message)
    {
    }

    protected ApiAuthBaseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected ApiAuthBaseException(System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }
}   // end of class ApiAuthBaseException
