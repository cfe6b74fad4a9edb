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
}   // end of class ApiAuthBaseException
