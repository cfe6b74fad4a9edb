/*
 * Declares token key retrieval: one current key to encrypt, while decrypting picks a key by
 * service ID and version byte.
 */
using System;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthenticationTokenEncryptKeyStorage
    {
        AuthenticationTokenEncryptKey GetKeyToDecrypt(Guid serviceId, byte version);

        AuthenticationTokenEncryptKey GetKeyToEncrypt();
    }
}
