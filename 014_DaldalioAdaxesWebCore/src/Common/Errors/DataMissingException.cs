/*
 * An API error reported with the code "dataMissing". With no arguments it has the default
 * Exception message, because no resource string is passed.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class DataMissingException : ApiBaseException
{
    protected override string Code => "dataMissing";

    public DataMissingException()
    {
    }

    public DataMissingException(string message)
        : base(message)
    {
    }

    public DataMissingException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class DataMissingException
