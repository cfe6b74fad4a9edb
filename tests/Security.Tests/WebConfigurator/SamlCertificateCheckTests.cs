using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldalio.Adaxes.Web.Configurator.Controllers;
using Xunit;

namespace Security.Tests.WebConfigurator
{
    /// <summary>
    /// The SAML certificate check of the web configurator.
    /// </summary>
    public class SamlCertificateCheckTests
    {
        // The provider certificate as api/samlMetadata/extractProviderInfo gives it (Base64 of the
        // raw data) and as PEM text both pass the check that saving SAML settings makes.
        [Fact]
        public void WebuiConfigs_AcceptsBase64AndPemProviderCertificate()
        {
            using var rsa = RSA.Create(2048);
            using var cert = new CertificateRequest("CN=idp.example.com", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(1));
            var validate = typeof(WebuiConfigsController).GetMethod("ValidateCertificate", BindingFlags.NonPublic | BindingFlags.Static)!;

            validate.Invoke(null, new object[] { Convert.ToBase64String(cert.RawData) });
            validate.Invoke(null, new object[] { cert.ExportCertificatePem() });
        }
    }
}
