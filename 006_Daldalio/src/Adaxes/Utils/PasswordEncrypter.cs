/*
 * Encrypts and decrypts password bytes with Rijndael, using a 16-byte IV and key kept in the
 * adm-ConfigurationObjectsContextData attribute of the configuration container. The first use
 * reads that attribute. If reading raises a COMException, the IV and key are taken from two object
 * GUIDs, and an attempt is made to write them back. The result is cached in a static field, and
 * each call builds a fresh algorithm, hands it to SymmetricEncryptor and disposes it afterwards.
 */
using System;
using System.Security.Cryptography;
using Daldalio.Adaxes.Utils.Encryption;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using System.Threading;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Utils
{
    internal static class PasswordEncrypter
    {
        #region EncryptionAlgorithmInitInfo

        private class EncryptionAlgorithmInitInfo : EncryptionData
        {
            /// <summary>
            /// Both lengths are 16, so the stored data is 32 bytes, IV first and then key, and the
            /// 16 bytes from Guid.ToByteArray fit either slot.
            /// </summary>
            private const int itemLength = 16;

            #region Constructors

            private EncryptionAlgorithmInitInfo()
            {
            }

            /// <summary>
            /// Goes through the property setters, which reject any array that is not exactly 16
            /// bytes.
            /// </summary>
            private EncryptionAlgorithmInitInfo(byte[] iv, byte[] key)
            {
                InitializationVector = iv;
                SecretKey = key;
            }

            #endregion

            #region Methods

            #region Overridden

            public override int GetKeyLength()
            {
                return itemLength;
            }

            public override int GetInitializationVectorLength()
            {
                return itemLength;
            }

            #endregion

            public static EncryptionAlgorithmInitInfo GetFromDirectory()
            {
                IAdmObject configInfotOjbect = AdmObjectBinder.BindToObject(
                    BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath,
                    null,
                    false,
                    "adm-ConfigurationObjectsContextData");

                try
                {
                    // A value that is not exactly 32 bytes makes SetBinaryData throw
                    // ArgumentOutOfRangeException, which is not caught here and reaches the
                    // caller.
                    byte[] data = (byte[])((IADs)configInfotOjbect).Get("adm-ConfigurationObjectsContextData");
                    EncryptionAlgorithmInitInfo result = new EncryptionAlgorithmInitInfo();
                    result.SetBinaryData(data);
                    return result;
                }
                catch (COMException)
                {
                    // The root container's GUID becomes the IV, and the GUID of the object at the
                    // well-known GUID path becomes the key.
                    byte[] iv = GetObjectGuid(BackendInfo.Current.ReplicatedPartition.RootContainerPath);

                    byte[] key = GetObjectGuid(
                        new AdsPath(
                            "Adaxes",
                            BackendInfo.Current.Server,
                            new WellKnownGuid(
                            "a9d1ca15768811d1aded00c04fd8d5cd",
                            BackendInfo.Current.ReplicatedPartition.PartitionPath.DN)));

                    EncryptionAlgorithmInitInfo result = new EncryptionAlgorithmInitInfo(iv, key);

                    // A failed write is ignored; the derived values are still returned, and they
                    // are derived from the same objects the next time the attribute is read.
                    try
                    {
                        ((IADs)configInfotOjbect).Put("adm-ConfigurationObjectsContextData", result.GetBinaryData());
                        ((IADs)configInfotOjbect).SetInfo();
                    }
                    catch (COMException)
                    {
                    }

                    return result;
                }
            }

            #endregion

            private static byte[] GetObjectGuid(AdsPath path)
            {
                IAdmObject info = AdmObjectBinder.BindToObject(path, null, false, null);
                return info.ObjectInfo.ObjectGuid.ToByteArray();
            }
        }

        #endregion

        private static EncryptionAlgorithmInitInfo algorithmInitInfo;

        private static EncryptionAlgorithmInitInfo AlgorithmInitInfo
        {
            get
            {
                if (algorithmInitInfo == null)
                {
                    EncryptionAlgorithmInitInfo newData = EncryptionAlgorithmInitInfo.GetFromDirectory();
                    // Concurrent first callers may each read the directory, but only the first
                    // store into the null field takes effect, and every caller returns that stored
                    // instance.
                    Interlocked.CompareExchange(ref algorithmInitInfo, newData, null);
                }

                return algorithmInitInfo;
            }
        }

        public static byte[] EncryptPassword(byte[] password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // An empty array is rejected by ThrowIfNullOrEmpty inside SymmetricEncryptor.Encrypt;
            // disposing the encryptor also disposes the algorithm.
            using (SymmetricEncryptor encryptor = new SymmetricEncryptor(CreateEncryptionAlgorithm()))
            {
                return encryptor.Encrypt(password);
            }
        }

        public static byte[] DecryptPassword(byte[] encryptedData)
        {
            if (encryptedData == null)
            {
                throw new ArgumentNullException("encryptedData");
            }

            using (SymmetricEncryptor encryptor = new SymmetricEncryptor(CreateEncryptionAlgorithm()))
            {
                // Uses the same cached IV and key and the same default RijndaelManaged mode and
                // padding, so it reverses what EncryptPassword produced.
                return encryptor.Decrypt(encryptedData);
            }
        }

        private static Rijndael CreateEncryptionAlgorithm()
        {
           Rijndael res = new RijndaelManaged();

           // If loading the key data or assigning IV or Key throws, the algorithm is disposed
           // before the exception is rethrown; on success, the caller owns it.
           try
           {
               EncryptionAlgorithmInitInfo initInfo = AlgorithmInitInfo;

               res.IV = initInfo.InitializationVector;
               res.Key = initInfo.SecretKey;
               return res;
           }
           catch (Exception)
           {
               res.Dispose();

               throw;
           }
        }
    }
}
