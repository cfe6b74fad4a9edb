/*
 * Groups a user's dial-in settings: a nullable remote access qualifier plus the caller ID,
 * callback, static IP address and static route option objects. The constructor assigns all five
 * once and exposes them read-only, storing the references it receives without checking them for
 * null.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class DialInSettings
{
    public DialInSettings(
        DialInRemoteAccessQualifier? dialInRemoteAccessQualifier,
        CallerIdOptions callerId,
        CallbackOptions callback,
        StaticIpAddressOptions staticIpAddress,
        StaticRoutesOptions staticRoutes)
    {
        DialInRemoteAccessQualifier = dialInRemoteAccessQualifier;
        CallerId = callerId;
        Callback = callback;
        StaticIpAddress = staticIpAddress;
        StaticRoutes = staticRoutes;
    }

    public DialInRemoteAccessQualifier? DialInRemoteAccessQualifier { get; }

    public CallerIdOptions CallerId { get; }

    public CallbackOptions Callback { get; }

    public StaticIpAddressOptions StaticIpAddress { get; }

    public StaticRoutesOptions StaticRoutes { get; }
}
