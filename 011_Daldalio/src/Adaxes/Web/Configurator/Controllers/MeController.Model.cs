using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Configurator.Controllers;

/// <summary>
/// Represents the data for the initial app start.
/// </summary>
public class InitialDataDto
{
    /// <summary>
    /// The data describing the NAPI serivce.
    /// </summary>
    public AdaxesServiceDto? AdaxesService { get; set; }

    /// <summary>
    /// The RSA public key to encrypt sensitive data.
    /// </summary>
    public RsaPublicKeyDto? EncryptPublicKey { get; set; }

    /// <summary>
    /// The settings for a client locale (language).
    /// </summary>
    public ClientLocaleInfo? Locale { get; set; }

    /// <summary>
    /// Gets a value indicating whether an auto logon is enabled.
    /// </summary>
    public bool IsAutoLogonEnabled { get; set; }
}
