/*
 * Wraps a caller-supplied symmetric algorithm and encrypts or decrypts a whole non-empty buffer in
 * one call, creating a fresh transform each time.
 */
using System;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Utils.Security
{
  /// <summary>
  /// Symmetric data encryptor/decryptor.
  /// </summary>
  internal class SymmetricEncryptor : IDisposable
  {
    #region Private Fields
    private readonly SymmetricAlgorithm algorithm;
    #endregion

    #region Constructor
    public SymmetricEncryptor(SymmetricAlgorithm algorithm)
    {
      ExceptionHelper.ThrowIfNull(algorithm, "algorithm");

      this.algorithm = algorithm;
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// Disposes the algorithm that was passed in, so the caller hands over ownership and must not
    /// use it afterwards.
    /// </summary>
    public void Dispose()
    {
      algorithm.Dispose();
    }

    #endregion

    #region Public Methods
    public byte[] Encrypt(byte[] data)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(data, "data");
      
      return Transform(data, algorithm.CreateEncryptor());
    }

    public byte[] Decrypt(byte[] data)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(data, "data");

      return Transform(data, algorithm.CreateDecryptor());
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// TransformFinalBlock processes the entire input at once, including padding, so no streaming
    /// or chunking is needed.
    /// </summary>
    private static byte[] Transform(byte[] data, ICryptoTransform transformer)
    {
      return transformer.TransformFinalBlock(data, 0, data.Length);
    }
    #endregion
  }
}
