/*
 * Encrypts and decrypts byte arrays with AES-GCM, using a key that is kept in the replicable
 * secure storage under a fixed group and id. While any monitored server reports a version below
 * Adaxes20262, ProtectData uses the legacy PasswordEncrypter instead. UnprotectData accepts both
 * formats: it first tries to parse the modern JSON envelope, and if parsing fails it uses the
 * legacy decryption. SetKey stores a new key in the storage and replaces the one held in memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Utils.Security;

internal static class DataProtector
{
    /// <summary>
    /// Process-wide, lazily loaded key shared by every encrypt and decrypt call.
    /// </summary>
    private static readonly KeyHolder keyHolder = new();

    public static byte[] ProtectData(byte[] data)
    {
        // Queries service monitoring on every call. If the data is empty, the modern format is
        // used.
        if (HasLegacyServers())
        {
            return ProtectDataLegacy(data);
        }

        return ProtectDataModern(data);
    }

    public static byte[] UnprotectData(byte[] protectedData)
    {
        byte[] result;
        // Only a failure to parse the envelope leads to the legacy path. A blob that parses but
        // fails AES-GCM authentication throws from Decrypt and does not fall back.
        if (TryUnprotectDataModern(protectedData, out result))
        {
            return result;
        }

        return UnProtectDataLegacy(protectedData);
    }

    public static void SetKey(ProtectedKey key)
    {
        keyHolder.SetValue(key);
    }

    private static byte[] ProtectDataModern(byte[] data)
    {
        // Clones the held key and keeps its unprotection open until the method returns, so
        // key.Data can be passed to AesGcm.
        var key = keyHolder.Value.Clone();
        using var unprotection = key.Unprotect();
        using var aes = new AesGcm(key.Data, AesGcm.TagByteSizes.MaxSize);

        // Uses a fresh random 12-byte nonce and a 16-byte tag, the largest sizes AesGcm allows.
        // The nonce and tag are stored next to the ciphertext because decryption needs both.
        var nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
        var tag = new byte[AesGcm.TagByteSizes.MaxSize];

        // In GCM the ciphertext is the same length as the plaintext.
        var ciphertext = new byte[data.Length];

        aes.Encrypt(nonce, data, ciphertext, tag);

        return EncryptedData.Serialize(new EncryptedData
        {
            Ciphertext = ciphertext,
            Nonce = nonce,
            Tag = tag
        });
    }

    private static bool TryUnprotectDataModern(byte[] encryptedBytes, out byte[] result)
    {
        EncryptedData encryptedData;
        try
        {
            encryptedData = EncryptedData.Deserialize(encryptedBytes);
        }
        catch (Exception)
        {
            result = null;
            return false;
        }
        
        var key = keyHolder.Value.Clone();
        using var unprotection = key.Unprotect();
        // The tag size comes from the stored tag, so an envelope must carry a tag length that
        // AesGcm accepts.
        using var aes = new AesGcm(key.Data, encryptedData.Tag.Length);

        result = new byte[encryptedData.Ciphertext.Length];

        aes.Decrypt(encryptedData.Nonce, encryptedData.Ciphertext, encryptedData.Tag, result);

        return true;
    }

    private static byte[] ProtectDataLegacy(byte[] data)
    {
        return PasswordEncrypter.EncryptPassword(data);
    }

    private static byte[] UnProtectDataLegacy(byte[] protectedData)
    {
        return PasswordEncrypter.DecryptPassword(protectedData);
    }

    private static bool HasLegacyServers()
    {
        var monitoringData = AdaxesServiceMonitor.GetData();
        
        // If any server reports a version below Adaxes20262, writes stay in the format that older
        // servers can read.
        return Array.Exists(monitoringData, x => x.Version < AdaxesVersions.Adaxes20262);
    }

    /// <summary>
    /// JSON envelope. The short property names are the persisted field names, so renaming them
    /// would break existing blobs.
    /// </summary>
    private class EncryptedData
    {
        [JsonPropertyName("ct")]
        public byte[] Ciphertext { get; set; }
        
        [JsonPropertyName("non")]
        public byte[] Nonce { get; set; }

        [JsonPropertyName("tag")]
        public byte[] Tag { get; set; }

        public static byte[] Serialize(EncryptedData data)
        {
            using var stream = new MemoryStream();
            
            JsonSerializationHelper.Serialize(data, stream);
            
            return stream.ToArray();
        }

        public static EncryptedData Deserialize(byte[] bytes)
        {
            using var stream = new MemoryStream(bytes);
            
            return JsonSerializationHelper.Deserialize<EncryptedData>(stream);
        }
    }

    private class KeyHolder
    {
        private const string secureStorageGroup = "DataProtectorKeysContainer";
        private const string keyId = "FC5482C0-BD97-44D6-8502-597AC0922376";
        
        private ProtectedKey value;
        
        public ProtectedKey Value
        {
            get
            {
                lock (this)
                {
                    if (value != null)
                    {
                        return value;
                    }
                }

                // The key is loaded outside the lock, so two threads may both load it. The ??=
                // below keeps whichever value was stored first.
                var key = LoadKey();
                
                lock (this)
                {
                    value ??= key;

                    return value;
                }
            }
        }

        public void SetValue(ProtectedKey key)
        {
            // The clone is written to replicable storage before it becomes the in-memory value,
            // which lets other servers read the same key.
            var clonedKey = key.Clone();
            using (clonedKey.Unprotect())
            {
                ReplicableSecureStorage.SetData(secureStorageGroup, keyId, clonedKey.Data);    
            }

            lock (this)
            {
                value = clonedKey;
            }

        }
        
        private static ProtectedKey LoadKey()
        {
            var data = ReplicableSecureStorage.GetData(secureStorageGroup, keyId);
            if (data != null)
            {
                return new ProtectedKey(data.Value);
            }
            
            // When the storage has no key yet, a copy of PasswordEncrypter's secret key is used,
            // so that the array inside PasswordEncrypter is not wrapped directly.
            return new ProtectedKey((byte[]) PasswordEncrypter.AlgorithmInitInfo.SecretKey.Clone());
        }
    }
    
}
