/*
 * The catch-all API error, reported with the code "generalException". Its constructors only
 * forward the message and inner exception to the base.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class GenericException : ApiBaseException
{
    protected override string Code => "generalException";

    public GenericException()
    {
    }

    public GenericException(string message)
        : base(message)
    {
    }

    public GenericException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class GenericException
