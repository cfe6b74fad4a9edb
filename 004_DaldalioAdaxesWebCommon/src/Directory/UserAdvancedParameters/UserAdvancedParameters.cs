/*
 * Groups five small enums for user dial-in and remote session settings; in each one the first
 * member is 0 and is therefore the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
    public enum CallbackOption
    {
        NoCallback,
        SetByCaller,
        Always
    }

    public enum DialInRemoteAccessQualifier
    {
        ThroughRemoteAccessPolicy,
        AllowAccess,
        DenyAccess
    }

    public enum ReconnectionAction
    {
        AllowFromAnyComputer,
        AllowFromOriginalComputerOnly
    }

    public enum BrokenConnectionAction
    {
        Disconnect,
        Terminate
    }

    public enum RemoteControlLevel
    {
        ViewOnly,
        FullControl
    }
}
