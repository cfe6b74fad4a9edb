/*
 * An API error reported with the code "notAllowed". The parameterless constructor chains to the
 * message constructor with the localized operation-not-allowed text from the string resources.
 */
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class ActionNotAllowedException : ApiBaseException
{
    protected override string Code => "notAllowed";

    public ActionNotAllowedException()
        : this(Strings.ErrorOperationNotAllowed)
    {
    }

    public ActionNotAllowedException(string message)
        : base(message)
    {
    }

    public ActionNotAllowedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class ActionNotAllowedException
