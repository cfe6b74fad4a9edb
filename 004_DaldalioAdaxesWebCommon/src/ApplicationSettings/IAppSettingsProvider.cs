/*
 * Gives access to the application settings in effect for the running process.
 */
namespace Daldalio.Adaxes.Web.Common.ApplicationSettings
{
    public interface IAppSettingsProvider
    {
        AppSettings Current { get; }
    }
}
