/*
 * An authentication failure exception whose Code override gives the string "authFailed"; its
 * constructors pass any message and inner exception to ApiAuthBaseException.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class AuthFailedException : ApiAuthBaseException
{
    protected override string Code => "authFailed";

    public AuthFailedException()
    {
    }

    public AuthFailedException(string message)
        : base(message)
    {
    }

    public AuthFailedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class AuthFailedException
