/*
 * Sets a custom localization context and returns an IDisposable, so a using block can bound it.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public interface ILocalizationContextInitializer
    {
        IDisposable SetCustomContext();
    }
}
