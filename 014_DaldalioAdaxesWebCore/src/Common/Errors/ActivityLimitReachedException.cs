/*
 * An API error reported with the code "activityLimitReached". Its parameterless constructor passes
 * no text, so the message is the default one Exception supplies.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class ActivityLimitReachedException : ApiBaseException
{
    protected override string Code => "activityLimitReached";

    public ActivityLimitReachedException()
    {
    }

    public ActivityLimitReachedException(string message)
        : base(message)
    {
    }

    public ActivityLimitReachedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
} // end of class ActivityLimitReachedException
