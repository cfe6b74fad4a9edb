/*
 * Turns SAML identity-provider metadata into a SamlIdentityProviderInfoDto holding the entity id,
 * single sign-on URL, optional single logout response URL and base64 signing certificate. The
 * metadata is given either as an http(s) URL or as the metadata text itself.
 * ExtractIdentityProviderInfo uses IsValidUrl to choose between loading and parsing, reads
 * provider options from the resulting entity, and gets the certificate from GetCertificate. For
 * URL loading, ValidateRemoteCertificate is attached to the process-wide ServicePointManager
 * callback only while the load runs.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Configuration.Dto;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Saml;
using Daldalio.Saml.Configuration;
using Daldalio.Saml.Metadata;
using Daldalio.Saml.Tokens;

namespace Daldalio.Adaxes.Web.Configurator.Controllers;

[Authorize]
[ApiController]
[Route("api/samlMetadata")]
public class SamlMetadataController : ControllerBase
{
    [HttpPost("extractProviderInfo")]
    public SamlIdentityProviderInfoDto ExtractIdentityProviderInfo([FromBody] string metadata)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(metadata, nameof(metadata));

        EntityDescriptor entity;
        // An absolute http or https URL is loaded remotely. Anything else, such as raw XML, is
        // parsed as metadata text.
        if (IsValidUrl(metadata))
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
                entity = MetadataLoader.LoadIdp(metadata, ignoreSelfSigned: false);
            }
            finally
            {
                // ServerCertificateValidationCallback is static and shared by the whole process.
                // The handler is therefore removed in finally, even when loading throws, so it
                // does not stay attached after this call.
                ServicePointManager.ServerCertificateValidationCallback -= ValidateRemoteCertificate;
            }
        }
        else
        {
            entity = MetadataLoader.BuildIdp(metadata, ignoreSelfSigned: false);
        }
        
        IdentityProviderOptions providerOptions = IdentityProviderOptions.ReadFromMetadata(entity);
        string id = providerOptions.EntityId.Id;
        string ssoServiceUrl = providerOptions.SingleSignOnServiceUrl.OriginalString;
        string certificate = GetCertificate(providerOptions);
        
        // The logout URL may be absent and then stays null, whereas the entity id and sign-on URL
        // are read without null checks.
        string? singleLogoutServiceResponseUrl = null;
        if (providerOptions.SingleLogoutServiceResponseUrl != null)
        {
            singleLogoutServiceResponseUrl = providerOptions.SingleLogoutServiceResponseUrl.OriginalString;
        }
        
        SamlIdentityProviderInfoDto info = new SamlIdentityProviderInfoDto(id, ssoServiceUrl, singleLogoutServiceResponseUrl, certificate);
        return info;
    }
    
    private static bool IsValidUrl(string value)
    {
        // An https address passes, an ftp address fails the scheme test, and text with no scheme
        // fails TryCreate.
        if (!Uri.TryCreate(value, UriKind.Absolute, out Uri? uri))
            return false;
        return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
    }
    
    
    

    private static string GetCertificate(IdentityProviderOptions providerOptions)
    {
        ExceptionHelper.ThrowIfNull(providerOptions, nameof(providerOptions));

        X509RawDataKeyIdentifierClause x509SigningClause;

        using (var keyEnumerator = providerOptions.SigningKeys.GetEnumerator())
        {
            // Only the first signing key is used. Having no keys, or a first key that is not a raw
            // X.509 clause, throws InvalidOperationException, and any later keys are ignored.
            if (!keyEnumerator.MoveNext())
            {
                throw new InvalidOperationException(Strings.ErrorCanNotExtractCertificate);
            }

            if (keyEnumerator.Current is not X509RawDataKeyIdentifierClause x509Clause)
            {
                throw new InvalidOperationException(Strings.ErrorCanNotExtractCertificate);    
            }
            
            x509SigningClause = x509Clause;
        }

        byte[] rawData = x509SigningClause.GetX509RawData();
        return Convert.ToBase64String(rawData);
    }
    
    
    private static bool ValidateRemoteCertificate(object sender, X509Certificate? cert, X509Chain? chain, SslPolicyErrors error)
    {
        // Accepts the server certificate only when no policy errors were reported. A name
        // mismatch, chain failure or missing certificate rejects the connection.
        return error == SslPolicyErrors.None;
    }
}
