/*
 * An API error reported with the code "itemInappropriate" for a directory object that does not fit
 * the request. Without arguments it uses the localized inappropriate-object text.
 */
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class InappropriateDirectoryObjectException : ApiBaseException
{
    protected override string Code => "itemInappropriate";

    public InappropriateDirectoryObjectException()
        : this(Strings.ErrorInappropriateObject)
    {
    }
    public InappropriateDirectoryObjectException(string message)
        : base(message)
    {
    }

    public InappropriateDirectoryObjectException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class InappropriateDirectoryObjectException
