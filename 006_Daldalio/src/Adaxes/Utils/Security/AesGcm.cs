// net48 stand-in for System.Security.Cryptography.AesGcm (.NET Core 3.0 and later), which the .NET
// Framework lacks: the members DataProtector uses, over the GCM mode of AES of BouncyCastle, so that
// data protected by a service on either framework reads on the other. Built for net48 only.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Daldalio.Adaxes.Utils.Security;

/// <summary>
/// Authenticated encryption with AES in Galois/Counter Mode (as System.Security.Cryptography.AesGcm).
/// </summary>
internal sealed class AesGcm : IDisposable
{
    /// <summary>
    /// The nonce sizes GCM is used with here: 96 bits.
    /// </summary>
    public static KeySizes NonceByteSizes { get; } = new KeySizes(12, 12, 1);

    /// <summary>
    /// The tag sizes allowed: 96 to 128 bits.
    /// </summary>
    public static KeySizes TagByteSizes { get; } = new KeySizes(12, 16, 1);

    private readonly byte[] key;
    private readonly int tagSizeInBytes;

    public AesGcm(byte[] key, int tagSizeInBytes)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (key.Length != 16 && key.Length != 24 && key.Length != 32)
        {
            throw new CryptographicException("Specified key is not a valid size for this algorithm.");
        }

        if (tagSizeInBytes < TagByteSizes.MinSize || tagSizeInBytes > TagByteSizes.MaxSize)
        {
            throw new ArgumentException("The specified tag is not a valid size for this algorithm.", nameof(tagSizeInBytes));
        }

        this.key = (byte[])key.Clone();
        this.tagSizeInBytes = tagSizeInBytes;
    }

    /// <summary>
    /// Encrypts <paramref name="plaintext"/> into <paramref name="ciphertext"/> (of the same
    /// length) and writes the authentication tag into <paramref name="tag"/>.
    /// </summary>
    public void Encrypt(byte[] nonce, byte[] plaintext, byte[] ciphertext, byte[] tag)
    {
        CheckArguments(nonce, plaintext, ciphertext, tag);

        GcmBlockCipher cipher = CreateCipher(true, nonce);
        byte[] output = new byte[cipher.GetOutputSize(plaintext.Length)];
        int length = cipher.ProcessBytes(plaintext, 0, plaintext.Length, output, 0);
        cipher.DoFinal(output, length);

        // The cipher writes the tag after the encrypted data.
        Buffer.BlockCopy(output, 0, ciphertext, 0, plaintext.Length);
        Buffer.BlockCopy(output, plaintext.Length, tag, 0, tagSizeInBytes);
    }

    /// <summary>
    /// Decrypts <paramref name="ciphertext"/> into <paramref name="plaintext"/> after checking
    /// <paramref name="tag"/>; a tag that does not match throws
    /// <see cref="CryptographicException"/> and leaves <paramref name="plaintext"/> cleared.
    /// </summary>
    public void Decrypt(byte[] nonce, byte[] ciphertext, byte[] tag, byte[] plaintext)
    {
        CheckArguments(nonce, plaintext, ciphertext, tag);

        GcmBlockCipher cipher = CreateCipher(false, nonce);
        byte[] input = new byte[ciphertext.Length + tag.Length];
        Buffer.BlockCopy(ciphertext, 0, input, 0, ciphertext.Length);
        Buffer.BlockCopy(tag, 0, input, ciphertext.Length, tag.Length);

        byte[] output = new byte[cipher.GetOutputSize(input.Length)];
        try
        {
            int length = cipher.ProcessBytes(input, 0, input.Length, output, 0);
            cipher.DoFinal(output, length);
        }
        catch (InvalidCipherTextException e)
        {
            Array.Clear(plaintext, 0, plaintext.Length);
            throw new CryptographicException("The computed authentication tag did not match the input authentication tag.", e);
        }

        Buffer.BlockCopy(output, 0, plaintext, 0, ciphertext.Length);
    }

    public void Dispose()
    {
        Array.Clear(key, 0, key.Length);
    }

    private GcmBlockCipher CreateCipher(bool forEncryption, byte[] nonce)
    {
        GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
        cipher.Init(forEncryption, new AeadParameters(new KeyParameter(key), tagSizeInBytes * 8, nonce));
        return cipher;
    }

    private void CheckArguments(byte[] nonce, byte[] plaintext, byte[] ciphertext, byte[] tag)
    {
        if (nonce == null)
        {
            throw new ArgumentNullException(nameof(nonce));
        }

        if (plaintext == null)
        {
            throw new ArgumentNullException(nameof(plaintext));
        }

        if (ciphertext == null)
        {
            throw new ArgumentNullException(nameof(ciphertext));
        }

        if (tag == null)
        {
            throw new ArgumentNullException(nameof(tag));
        }

        if (nonce.Length != NonceByteSizes.MaxSize)
        {
            throw new ArgumentException("The specified nonce is not a valid size for this algorithm.", nameof(nonce));
        }

        if (tag.Length != tagSizeInBytes)
        {
            throw new ArgumentException("The specified tag is not a valid size for this algorithm.", nameof(tag));
        }

        if (plaintext.Length != ciphertext.Length)
        {
            throw new ArgumentException("Plaintext and ciphertext must have the same length.");
        }
    }
}
