/*
 * Carries an RSA public key as raw exponent and modulus bytes, together with an integer hash.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Dto
{
    public class RsaPublicKeyDto
    {
        // Key exponent
        public byte[]? Exponent { get; set; }

        // Key modulus
        public byte[]? Modulus { get; set; }

        public int Hash { get; set; }
    }
}
