/*
 * Immutable holder for a callback caller string and an optional, nullable callback option, both
 * set at construction.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class CallbackOptions(
    string callbackCaller,
    CallbackOption? callbackOption)
{
    public string CallbackCaller { get; } = callbackCaller;

    public CallbackOption? CallbackOption { get; } = callbackOption;
}
