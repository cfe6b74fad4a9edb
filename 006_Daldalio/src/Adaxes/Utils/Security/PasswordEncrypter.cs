using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using System;
using System.Security.Cryptography;
using System.Threading;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Encrypts and decrypts passwords using the rijndael symmetric encryption algorithm.
    /// This encryption is used to protect passwords in the replicated object, like precreated computer accounts,
    /// so that the objects cannot be used to gain unauthorized acccess to Adaxes resources.
    /// </summary>
    /// <remarks>
    /// Each installation of Adaxes uses a different encryption algorithm, because encryption parameters
    /// (IV and key) are common for all instances, and they are created on the first use.
    /// </remarks>
    internal static class PasswordEncrypter
    {
        #region Encryption/decryption functions

        private static EncryptionAlgorithmInitInfo algorithmInitInfo;

        /// <summary>
        /// Loaded lazily and once per process. After the first success every caller gets the same
        /// instance.
        /// </summary>
        internal static EncryptionAlgorithmInitInfo AlgorithmInitInfo
        {
            get
            {
                // all the same if multiple threads cross the next statement
                EncryptionAlgorithmInitInfo infoLocal = algorithmInitInfo;
                if (infoLocal is null)
                {
                    // Several threads may each run GetFromDirectory at the same time, but
                    // CompareExchange keeps only the first result, so all callers see one value.
                    EncryptionAlgorithmInitInfo info = EncryptionAlgorithmInitInfo.GetFromDirectory();
                    Interlocked.CompareExchange(ref algorithmInitInfo, info, null);
                    // The shared field is read again so a thread that lost the race uses the
                    // winner's value and not its own.
                    infoLocal = algorithmInitInfo;
                }
                return infoLocal;
            }
        }

        /// <summary>Encrypts the specified password.</summary>
        /// <param name="password">A bit password as a binary data.</param>
        /// <returns>An encrypted password as a binary data.</returns>
        public static byte[] EncryptPassword(byte[] password)
        {
            ExceptionHelper.ThrowIfNull(password, nameof(password));

            // A new algorithm object is built and disposed on each call, while the key and IV stay
            // the same for the process.
            using (SymmetricEncryptor encryptor = new SymmetricEncryptor(CreateEncryptionAlgorithm()))
            {
                return encryptor.Encrypt(password);
            }
        }

        /// <summary>Decrypts the specified encrypted password.</summary>
        /// <param name="encryptedData">An encrypted password as a binary data.</param>
        /// <returns>A decrypted password as a binary data.</returns>
        public static byte[] DecryptPassword(byte[] encryptedData)
        {
            ExceptionHelper.ThrowIfNull(encryptedData, nameof(encryptedData));

            using (SymmetricEncryptor encryptor = new SymmetricEncryptor(CreateEncryptionAlgorithm()))
            {
                try
                {
                    return encryptor.Decrypt(encryptedData);
                }
                catch
                {
                    throw new CryptographicException(Strings.ErrorCanNotDecryptPasswordInvalidConfigurationSet);
                }
            }
        }

        /// <summary>Creates an encryption/decryption algorithm.</summary>
        /// <returns>An instance of <see cref="Rijndael"/> class.</returns>
        private static Rijndael CreateEncryptionAlgorithm()
        {
            Rijndael algorithm = new RijndaelManaged();
            try
            {
                EncryptionAlgorithmInitInfo initInfo = AlgorithmInitInfo;
                // Both values come from the directory, so every instance that shares the
                // configuration set produces compatible ciphertext.
                algorithm.IV = initInfo.InitializationVector;
                algorithm.Key = initInfo.SecretKey;

                return algorithm;
            }
            catch (Exception)
            {
                // The algorithm is disposed if it cannot be configured, so nothing leaks when
                // reading the init info or setting the key fails.
                algorithm.Dispose();
                throw;
            }
        }

        #endregion // Encryption/decryption functions

        #region Encryption algorithm init info

        /// <summary>Provides methods to get/store the init info for the encryption algorithm from/into the Adaxes
        /// Directory configuration set.</summary>
        internal class EncryptionAlgorithmInitInfo : EncryptionData
        {
            /// <summary>The length of the key and of the initialization vector.</summary>
            private const int itemLength = 16;

            /// <summary>The attribute that holds the init info.</summary>
            private const string configurationObjectsContextDataAttribute = "adm-ConfigurationObjectsContextData";

            /// <summary>The well-known GUID of the container whose GUID is used as the key.</summary>
            private const string usersContainerGuid = "a9d1ca15768811d1aded00c04fd8d5cd";

            /// <summary>
            /// Initializes a new instance of an empty <see cref="EncryptionAlgorithmInitInfo" />.
            /// </summary>
            private EncryptionAlgorithmInitInfo()
            {
                // An empty instance is used to deserialize the data of IV and key.
            }

            /// <summary>
            /// Initializes a new instance of <see cref="EncryptionAlgorithmInitInfo" />.
            /// </summary>
            /// <param name="iv">The initialization vector.</param>
            /// <param name="key">The key.</param>
            private EncryptionAlgorithmInitInfo(byte[] iv, byte[] key)
            {
                this.InitializationVector = iv;
                this.SecretKey = key;
            }

            /// <inheritdoc />
            public override int GetKeyLength()
            {
                return itemLength;
            }

            /// <inheritdoc />
            public override int GetInitializationVectorLength()
            {
                return itemLength;
            }

            /// <summary>Gets an init info for the encryption algorithm from the AD replicated object.</summary>
            /// <returns>An init info for the encryption algorithm.</returns>
            /// <exception cref="SoftTimeoutException">The operation aborted due to a timeout.</exception>
            /// <exception cref="AdmException">Some error occured in Adaxes.</exception>
            public static EncryptionAlgorithmInitInfo GetFromDirectory()
            {
                Adsi.IAdmObject configObject = Adsi.AdmObjectBinder.BindToObject(
                    Backend.BackendInfo.Instance.ConfigurationContainerPath,
                    null,
                    false,
                    new string[] { configurationObjectsContextDataAttribute });

                byte[] data;
                try
                {
                    // A COMException here is taken to mean the attribute is not set yet, and fresh
                    // parameters are created.
                    data = (byte[])((IADs)configObject).Get(configurationObjectsContextDataAttribute);
                    EncryptionAlgorithmInitInfo info = new EncryptionAlgorithmInitInfo();
                    info.SetBinaryData(data);
                    return info;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // New random IV and key are created once, for the first installation to reach
                    // this point.
                    byte[] iv = RandomNumberGenerator.GetBytes(itemLength);
                    byte[] key = RandomNumberGenerator.GetBytes(itemLength);

                    EncryptionAlgorithmInitInfo info = new EncryptionAlgorithmInitInfo(iv, key);

                    try
                    {
                        ((IADs)configObject).Put(configurationObjectsContextDataAttribute, info.GetBinaryData());
                        ((IADs)configObject).SetInfo();
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        throw;
                    }

                    return info;
                }
            }

            /// <summary>Gets the GUID from the specified path.</summary>
            /// <param name="path">A path of a container.</param>
            /// <returns>A GUID of the container.</returns>
            /// <exception cref="SoftTimeoutException">The operation aborted due to a timeout.</exception>
            /// <exception cref="AdmException">Some error occured in Adaxes.</exception>
            private static byte[] GetObjectGuid(AdsPath path)
            {
                return AdmObjectBinder.BindToObject(
                    path,
                    null,
                    false,
                    null).ObjectInfo.ObjectGuid.ToByteArray();
            }
        }

        #endregion // Encryption algorithm init info
    }
}
