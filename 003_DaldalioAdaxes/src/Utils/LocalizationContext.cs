using System.Globalization;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Provides information regarding localization of resources.
/// </summary>
public abstract class LocalizationContext
{
    /// <summary>
    /// Each thread has its own custom context, so setting one on a thread affects only that thread;
    /// a new thread starts with none and falls back to the default.
    /// </summary>
    [ThreadStatic]
    private static LocalizationContext currentCustomContext;

    /// <summary>
    /// Gets culture information associated with this localization context.
    /// </summary>
    public abstract CultureInfo CultureInfo { get; }

    /// <summary>
    /// Gets time zone information associated with this localization context.
    /// </summary>
    public abstract TimeZoneInfo TimeZone { get; }

    /// <summary>
    /// Gets info about the current localization context.
    /// </summary>
    public static LocalizationContext Current => currentCustomContext ?? defaultContext;

    /// <summary>
    /// Sets the custom localization context that collects information about current culture and time zone.
    /// </summary>
    /// <returns>An object which should be disposed to restore the default context.</returns>
    /// <param name="customContext">New context.</param>
    public static IDisposable SetCustom(LocalizationContext customContext)
    {
        if (customContext == null)
            throw new ArgumentNullException(nameof(customContext));

        // The previous value is kept so that nested SetCustom calls unwind in order; disposing the
        // inner result restores the outer custom context, not the default.
        var oldValue = currentCustomContext;
        currentCustomContext = customContext;

        // Dispose must run on the same thread that called SetCustom, because it writes the
        // thread-static field of whichever thread calls it.
        return new SetCustomContextResult(oldValue);
    }

    internal static string GetStringDefault(InjectableResourceId resourceId, CultureInfo culture)
    {
        var resourceName = resourceId.ToString("G");
        // A null culture means the culture of the calling thread at the moment of the call.
        return AdsiInjectable.ResourceManager.GetString(resourceName, culture ?? CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Converts the specified Coordinated Universal Time (UTC) to the equivalent local time according to time zone of the context.
    /// </summary>
    /// <param name="utcValue">UTC value.</param>
    public abstract DateTime ConvertToLocalDateTime(DateTime utcValue);

    /// <summary>
    /// Converts local time to Coordinated Universal Time (UTC) according to time zone of the context.
    /// </summary>
    /// <param name="localTime">Local time.</param>
    public abstract DateTime ConverToUtcDateTime(DateTime localTime);

    /// <summary>
    /// Obtains the localized string for the specified resource.
    /// </summary>
    /// <param name="resourceId">The resource identifier.</param>
    /// <returns>Localized string that corresponds to the specified resource.</returns>
    public abstract String GetString(InjectableResourceId resourceId);

    /// <summary>
    /// The default context reads CurrentCulture and the local time zone on every call, so it
    /// follows later changes to the thread or machine settings.
    /// </summary>
    private static readonly LocalizationContext defaultContext = new DefaultLocalizationContext();

    private class DefaultLocalizationContext : LocalizationContext
    {
        public override CultureInfo CultureInfo => CultureInfo.CurrentCulture;

        public override TimeZoneInfo TimeZone => TimeZoneInfo.Local;

        /// <summary>
        /// DateTime.ToLocalTime treats a value of Unspecified kind as UTC, and
        /// DateTime.ToUniversalTime treats it as local.
        /// </summary>
        public override DateTime ConvertToLocalDateTime(DateTime utcValue) => utcValue.ToLocalTime();

        public override DateTime ConverToUtcDateTime(DateTime localTime) => localTime.ToUniversalTime();

        public override string GetString(InjectableResourceId resourceId) => GetStringDefault(
            resourceId,
            culture: null);
    }

    private sealed class SetCustomContextResult : IDisposable
    {
        private readonly LocalizationContext prevContext;

        public SetCustomContextResult(LocalizationContext prevContext)
        {
            this.prevContext = prevContext;
        }

        public void Dispose()
        {
            currentCustomContext = prevContext;
        }
    }
}
