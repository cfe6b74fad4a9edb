using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// How <see cref="IWebUIConfigurationProvider.GetConfiguration"/> reads a web interface
    /// configuration: past the cache, with a forced cache check, with replacements applied or with
    /// hidden items kept.
    /// </summary>
    [Flags]
    public enum GetConfigurationOptions
    {
        None = 0,
        IgnoreCache = 1,
        ForceCheckCache = 2,
        ApplyReplacements = 4,
        IncludeHidden = 8,
    }
}
