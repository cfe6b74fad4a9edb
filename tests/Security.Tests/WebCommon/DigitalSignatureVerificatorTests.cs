/*
 * Builds POST requests with a fixed path, query and listed header, signs a canonical string with a
 * fresh RSA key, and checks DigitalSignatureVerificator against it. A correctly signed request
 * must pass and leave its body rewound. A request whose body differs from the signed one, or one
 * with no signature header, must fail.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Security.Tests.WebCommon
{
    /// <summary>
    /// 004's DigitalSignatureVerificator over an ASP.NET Core request (014's
    /// VerifyRequestSignatureFilter calls it for every signed request). The client signs
    /// method, app-relative path, sorted query, the headers it lists and the body's SHA-256.
    /// </summary>
    public class DigitalSignatureVerificatorTests
    {
        private static readonly byte[] Body = Encoding.UTF8.GetBytes("{\"name\":\"value\"}");

        private static HttpRequest CreateRequest(byte[] body)
        {
            var context = new DefaultHttpContext();
            context.Request.Method = "POST";
            context.Request.Path = "/api/directoryObjects";
            // The query arrives out of order and contains a space, so the verificator must sort it
            // and encode the space as +.
            context.Request.QueryString = new QueryString("?b=2&a=x y");
            // Adm-Signed-Headers names the headers to include; the canonical text holds each one
            // as a lower-cased name:value line.
            context.Request.Headers["Adm-Signed-Headers"] = "X-Client";
            context.Request.Headers["X-Client"] = "Tests";
            context.Request.Body = new MemoryStream(body);
            context.Request.ContentLength = body.Length;
            return context.Request;
        }

        private static string Sign(RSA rsa)
        {
            string bodyHash = Convert.ToHexString(SHA256.HashData(Body)).ToLowerInvariant();
            // Lines are joined by single newlines with no trailing one, and the path gets a ~
            // prefix. The verificator must rebuild exactly this text.
            string canonical = "POST\n~/api/directoryObjects\na=x+y&b=2\nx-client:tests\n" + bodyHash;
            // PKCS#1 v1.5 padding over SHA-256, which the verificator must use when it checks the
            // signature.
            byte[] signature = rsa.SignData(Encoding.UTF8.GetBytes(canonical), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Convert.ToBase64String(signature);
        }

        [Fact]
        public async Task Verify_SignedRequestPasses_ChangedBodyFails()
        {
            using var rsa = RSA.Create(2048);
            var key = new RsaPublicKey(rsa);
            var verificator = new DigitalSignatureVerificator();

            HttpRequest signed = CreateRequest(Body);
            signed.Headers["Adm-Signature"] = Sign(rsa);
            Assert.True(await verificator.VerifyAsync(signed, key));
            // The body stays readable for the action after the check.
            Assert.Equal(0, signed.Body.Position);

            byte[] changed = Encoding.UTF8.GetBytes("{\"name\":\"other\"}");
            HttpRequest tampered = CreateRequest(changed);
            // Sign always hashes the original Body, so this signature does not match the changed
            // body that is sent.
            tampered.Headers["Adm-Signature"] = Sign(rsa);
            Assert.False(await verificator.VerifyAsync(tampered, key));

            // A request with no Adm-Signature header also fails verification rather than throwing.
            Assert.False(await verificator.VerifyAsync(CreateRequest(Body), key));
        }
    }
}
