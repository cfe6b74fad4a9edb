/*
 * Reads, writes and checks the outgoing mail settings of the service, translating between the SMTP
 * settings object and the email settings DTOs. Every public method first binds the mail settings
 * object anew through GetServiceMailSettings. The Validate methods hand a single value to the
 * settings object's own checks and persist nothing. Get and Set map host, port, sender, SSL and
 * one of two authentication kinds, basic or Entra ID, in each direction. Set persists only when
 * Save is called at its end.
 */
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Service;
using Daldalio.Adaxes.Utils;
using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;

namespace Daldalio.Adaxes.Service;

internal class EmailSettingsStore(ClientContext context)
    : SettingsStoreBase<EmailSettingsDto>(context), IEmailSettingsStore
{
    public void ValidateServer(string host, int port)
    {
        // A null or empty host is rejected here, before any binding to the service takes place.
        ExceptionHelper.ThrowIfNullOrEmpty(host, nameof(host));

        var mailSettings = GetServiceMailSettings();
        mailSettings.ValidateSmtpServer(host, port);
    }

    public void ValidateAuth(EmailSettingsAuthDto value)
    {
        ExceptionHelper.ThrowIfNull(value, nameof(value));

        var mailSettings = GetServiceMailSettings();
        
        IAdmSmtpAuth auth;

        // Only the two known DTO subtypes can be turned into an SMTP auth object; any other
        // subtype is reported as an unsupported feature.
        if (value is EmailSettingsAuthBasicDto basicAuthDto)
        {
            auth = FromDto(basicAuthDto);
        }
        else if (value is EmailSettingsAuthEntraIdDto entraIdAuthDto)
        {
            auth = FromDto(entraIdAuthDto);
        }
        else
        {
            throw new ServiceNotSupportFeatureException();
        }

        mailSettings.ValidateAuthentication(auth);
    }

    public void ValidateFrom(string value)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));

        var mailSettings = GetServiceMailSettings();
        mailSettings.ValidateFromMail(value);
    }

    public override EmailSettingsDto Get()
    {
        var mailSettings = GetServiceMailSettings();

        // Enabled is not stored as its own value but is derived from the host, so an empty or null
        // host reads back as Enabled = false. This matches Set, which clears the host when the
        // settings are disabled.
        var dto = new EmailSettingsDto()
        {
            Enabled = !string.IsNullOrEmpty(mailSettings.Host),
            Host = mailSettings.Host,
            Port = mailSettings.Port,
            From = mailSettings.From,
            EnableSsl = mailSettings.EnableSsl,
        };

        // Only the user name or the app and tenant IDs are copied out; the password and the client
        // secret are never returned in the DTO.
        if (mailSettings.SmtpAuth != null)
        {
            if (mailSettings.SmtpAuth is IAdmSmtpBasicAuth basicAuth)
            {
                dto.Auth = new EmailSettingsAuthBasicDto()
                {
                    Credential = new UserCredentialDto()
                    {
                        Username = basicAuth.UserName,
                    },
                };
            }
            else if (mailSettings.SmtpAuth is IAdmSmtpEntraIdAuth entraIdAuth)
            {
                dto.Auth = new EmailSettingsAuthEntraIdDto()
                {
                    Credential = new EntraAppCredentialDto()
                    {
                        ApplicationId = entraIdAuth.ClientId,
                        TenantId = entraIdAuth.TenantId,
                    },
                    NationalCloud = (EntraNationalCloud)entraIdAuth.NationalCloud,
                };
            }
        }

        return dto;
    }

    public override void Set(EmailSettingsDto value)
    {
        ExceptionHelper.ThrowIfNull(value, nameof(value));

        var mailSettings = GetServiceMailSettings();

        // Disabling is stored as a null host, and Get reads that back as disabled. Port, sender
        // and SSL are still written in that case.
        mailSettings.Host = value.Enabled ? value.Host : null;
        mailSettings.Port = value.Port;
        mailSettings.From = value.From;
        mailSettings.EnableSsl = value.EnableSsl;

        if (value.Auth != null)
        {
            if (value.Auth is EmailSettingsAuthBasicDto basicAuthDto)
            {
                // A basic auth DTO without a password leaves the stored authentication unchanged.
                // A client that round-trips the values from Get, which carry no password,
                // therefore keeps the existing credentials.
                if (basicAuthDto.Credential?.Password != null)
                {
                    mailSettings.SmtpAuth = FromDto(basicAuthDto);
                }
            }
            else if (value.Auth is EmailSettingsAuthEntraIdDto entraIdAuthDto)
            {
                // The same rule applies here: without a secret the stored Entra ID authentication
                // is kept as it is.
                if (entraIdAuthDto.Credential?.Secret != null)
                {
                    mailSettings.SmtpAuth = FromDto(entraIdAuthDto);
                }
            }
            else
            {
                throw new ServiceNotSupportFeatureException();
            }
        }
        else
        {
            // A null Auth is the only way to remove authentication.
            mailSettings.SmtpAuth = null;
        }

        // None of the assignments above take effect until Save is called.
        mailSettings.Save();
    }

    /// <summary>
    /// Binds the object under the ServiceSettings alias through the base store and returns its mail
    /// settings part.
    /// </summary>
    private IAdmServiceMailSettings GetServiceMailSettings()
        => ((IAdmServiceSettings)BindToObject("ServiceSettings")).MailSettings;

    private static IAdmSmtpBasicAuth FromDto(EmailSettingsAuthBasicDto dto)
    {
        return new AdmSmtpBasicAuth()
        {
            UserName = dto.Credential!.Username,
            Password = dto.Credential.Password,
        };
    }

    private static IAdmSmtpEntraIdAuth FromDto(EmailSettingsAuthEntraIdDto dto)
    {
        return new AdmSmtpEntraIdAuth()
        {
            ClientId = dto.Credential!.ApplicationId,
            TenantId = dto.Credential.TenantId,
            ClientSecret = dto.Credential.Secret,
            NationalCloud = (Interop.Adsi.PersistentObjects.AzureNationalCloud)dto.NationalCloud,
        };
    }
}
