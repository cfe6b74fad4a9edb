using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Configurator.Common.Dto;

/// <summary>
/// Initial data sent to the client
/// </summary>
public class InitialDataDto
{
    /// <summary>
    /// Every property starts unset; the initial data handler fills all four before the object is
    /// returned.
    /// </summary>
    public InitialDataDto()
    {
    }

    /// <summary>
    /// Public key to encrypt data sent to the server.
    /// </summary>
    public RsaPublicKeyDto EncryptPublicKey { get; set; }

    /// <summary>
    /// Current settings of the Adaxes Web Service.
    /// </summary>
    public AdaxesServiceDto AdaxesService { get; set; }

    /// <summary>
    /// Locale hash
    /// </summary>
    public string LocaleHash { get; set; }

    /// <summary>
    /// Indicates whether automatic logon is enabled.
    /// </summary>
    public bool IsAutoLogonEnabled { get; set; }
}
