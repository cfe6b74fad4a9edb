/*
 * Keeps one RSA key pair, as a CSP blob, in step across a replicable secure store, a per-user
 * protected file on disk and a child directory object, and builds RSA providers from it. Init
 * creates the KeyManager, which picks a startup key in this order: the restore file, the
 * replicable store, the local file, the directory object, or a newly generated key. It then runs
 * MaintainKeyTask at once and every five minutes. Each run adopts a differing key from the
 * replicable store and raises KeyChange, then writes or deletes the directory copy depending on
 * the versions of the monitored services. In memory the key is held only in DPAPI-protected form,
 * and GetCryptoProvider throws until Init has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Management
{
	internal static class ConfigurationSetSecureKeyStorage
	{
		const string containerRdn = "CN=8D0F8BBE-20FD-40A2-AD09-8C0005CE348F";
		const int keySize = 2048;

		const string storeCategoryName = "PasswordSelfServiceKey";
		const string storeId = "Key";

		// ERROR_OBJECT_ALREADY_EXISTS
		const int errorObjectAlreadyExists = 5010;

		#region Init and shutdown

		private static KeyManager keyManager;


		/// <summary>
		/// Must run before GetCryptoProvider. When the context carries restore information, the key
		/// is taken from the local file first. The shutdown handler only stops the periodic
		/// maintenance task.
		/// </summary>
		public static void Init(InitializationContext context)
		{
			keyManager = new KeyManager(context.RestoreConfigurationInfo != null);

			Initializer.ServiceShuttingDown +=
				(_, _) =>
				{
					keyManager.Dispose();
				};
		}

		#endregion Init and shutdown

		/// <summary>
		/// Builds the DN of the child object that holds the directory copy of the key, one level
		/// under the configuration set settings path.
		/// </summary>
		public static DN GetContainerDN()
		{
			var result = new DN(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN);
			result.AddLeaf(containerRdn);
			return result;
		}

		public static event EventHandler KeyChange;

		/// <exception cref="InvalidOperationException">Error retrieving a key</exception>
		public static RSACryptoServiceProvider GetCryptoProvider()
		{
			// Each call imports the current key into a new provider, so the caller owns the result
			// and must dispose it. A key replaced by maintenance shows up on the next call.
			byte[] key = GetPrivateKey();

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			try
			{
				rsa.ImportCspBlob(key);
				return rsa;
			}
			catch (Exception)
			{
				// The provider is disposed before rethrowing, so a rejected blob leaves nothing
				// undisposed.
				rsa.Dispose();
				throw;
			}
		}


		private static byte[] GetPrivateKey()
		{
			// The field is read into a local once, so the null check and the use see the same
			// instance.
			KeyManager currentKeyManager = keyManager;
			if (currentKeyManager is null)
				throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);

			return currentKeyManager.PrivateKey;
		}

		private static void OnKeyChange()
		{
			// The sender is the type itself, because the class is static and has no instance.
			KeyChange?.Invoke(typeof(ConfigurationSetSecureKeyStorage), EventArgs.Empty);
		}

		#region Legacy Adsi storage

		private static byte[] GetPrivateKeyLegacy()
		{
			// The 16-byte GUID of the settings object serves as the 128-bit Rijndael key, so the
			// stored bytes decrypt only with that object's GUID.
			var configSettingsGuid = Adsi.AdmObjectBinder.BindToObject(
				AdmConfigurationSetSettings.ConfigurationSetSettingsPath).ObjectInfo.ObjectGuid;

			var keyContainer = AdmConfigurationSetSettings.ConfigurationSetSettingsPath.CreateChildPath(containerRdn);
			try
			{
				object encryptedData = Adsi.AdmObjectBinder.BindToObject(
					keyContainer, null, false, "adm-SerializedData").Get("adm-SerializedData");
				return DecryptDataLegacy((byte[])encryptedData, configSettingsGuid.ToByteArray());
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static void SetPrivateKeyLegacy(byte[] data)
		{
			var cfgSettings = Adsi.AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath);
			var configSettingsGuid = cfgSettings.ObjectInfo.ObjectGuid;

			// Creation is tried first. If the object already exists, the COM error is caught and
			// the existing object is bound and overwritten instead.
			Adsi.IAdmObject keyObject = (Adsi.IAdmObject)((Interop.Adsi.IADsContainer)cfgSettings).Create("adm-SerializedObject", containerRdn);
			keyObject.Put("adm-SerializedData", EncryptDataLegacy(data, configSettingsGuid.ToByteArray()));
			try
			{
				keyObject.SetInfo();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// The Win32 code wrapped as an HRESULT and the ADSI object-exists HRESULT both
				// mean the object is already there. Any other error propagates, and
				// MaintainKeyTask logs it.
				if (e.ErrorCode == Interop.ComHresult.FromWin32(errorObjectAlreadyExists) ||
					e.ErrorCode == Interop.ComHresult.E_ADS_OBJECT_EXISTS)
				{
					// object already exist, update it
					keyObject = Adsi.AdmObjectBinder.BindToObject(
						AdmConfigurationSetSettings.ConfigurationSetSettingsPath.CreateChildPath(containerRdn),
						null, false, "adm-SerializedData");
					keyObject.Put("adm-SerializedData", EncryptDataLegacy(data, configSettingsGuid.ToByteArray()));
					keyObject.SetInfo();
				}
				else
				{
					throw;
				}
			}
		}


		private static byte[] EncryptDataLegacy(byte[] data, byte[] key)
		{
			using (var algorithm = CreateEncryptionAlgorithmLegacy(key))
			using (var outputStream = new MemoryStream())
			{
				// The inner using must end before ToArray, because disposing the CryptoStream is
				// what writes the final padded block.
				using (CryptoStream cryptoStream = new CryptoStream(outputStream,
					algorithm.CreateEncryptor(), CryptoStreamMode.Write))
				{
					cryptoStream.Write(data, 0, data.Length);
				}

				return outputStream.ToArray();
			}
		}

		private static byte[] DecryptDataLegacy(byte[] encryptedData, byte[] key)
		{
			using (var inputStream = new MemoryStream(encryptedData))
			using (var algorithm = CreateEncryptionAlgorithmLegacy(key))
			using (CryptoStream cryptoStream = new CryptoStream(inputStream,
				algorithm.CreateDecryptor(), CryptoStreamMode.Read))
			{
				// Plaintext is read in 20-byte chunks until ReadBytes returns an empty array,
				// which happens only at end of stream. For example, 50 bytes are read as 20, 20
				// and 10, and a final empty read ends the loop.
				var rawData = new List<byte>();
				using (BinaryReader reader = new BinaryReader(cryptoStream))
				{
					while (true)
					{
						var currData = reader.ReadBytes(20);
						if (currData.Length == 0)
							break;

						rawData.AddRange(currData);
					}
				}

				return rawData.ToArray();
			}
		}

		/// <summary>
		/// The IV and Key setters can throw on a wrong length, so the instance is disposed before
		/// rethrowing. The IV is the same for every call.
		/// </summary>
		private static Rijndael CreateEncryptionAlgorithmLegacy(byte[] key)
		{
			Rijndael result = new RijndaelManaged();
			try
			{
				result.IV = new Guid("D534A989-7B0A-4CDD-B044-9448D0E3E40E").ToByteArray();
				result.Key = key;
				return result;
			}
			catch (Exception)
			{
				result.Dispose();
				throw;
			}
		}

		#endregion Legacy Adsi storage

		private static readonly TimeSpan maintainKeyTaskInterval = TimeSpan.FromMinutes(5);
		/// <summary>
		/// Owns the protected in-memory key and the maintenance task. Init creates a single
		/// instance.
		/// </summary>
		private sealed class KeyManager : IDisposable
		{
			public KeyManager(bool restoreKeyFromFile)
			{
				byte[] key = null;

				// If restore from file, then don't load key from local data store,
				// but get it from file and regenerate.
				// Otherwise the cluster key regenerate by itself after the first push
				// because local key is not sync with the cluster
				if (restoreKeyFromFile)
				{
					key = LoadPrivateKeyFromFile();
					if (key != null)
					{
						SetPrivateKeyToReplicableStore(key);
					}
				}

				// Reached when no restore was requested or when the restore file yielded nothing.
				if (key is null)
				{
					key = LoadKey();

					if (key is null)
					{
						key = GenerateNewKey();
						SetPrivateKeyToReplicableStore(key);

						// Save key locally
						SavePrivateKeyToFile(key);
					}
					else
					{
						byte[] existingKeyInFile = LoadPrivateKeyFromFile();
						// Save key locally because it exists only in a database
						if (existingKeyInFile == null || !ByteArrayComparer.Default.Equals(key, existingKeyInFile))
						{
							SavePrivateKeyToFile(key);
						}
					}
				}

				// From here on the key exists in this object only in protected form.
				PrivateKey = key;

				// One run is queued immediately and the task is also scheduled every
				// maintainKeyTaskInterval. Dispose unregisters only the periodic schedule.
				this.maintainKeyTask = new MaintainKeyTask(this);
				TaskManager.Instance.ExecuteTaskAsync(this.maintainKeyTask);
				TaskManager.Instance.RegisterPeriodicalTask(this.maintainKeyTask, maintainKeyTaskInterval);
			}

			public void Dispose()
			{
				TaskManager.Instance.UnregisterPeriodicalTask(this.maintainKeyTask);
			}

			public byte[] PrivateKey
			{
				get
				{
					// Each read unprotects a fresh array, so callers can keep or modify it without
					// touching the stored key.
					return ProtectedData.Unprotect(this.privateKeyProtected, entropy, DataProtectionScope.CurrentUser);
				}
				private set
				{
					this.privateKeyProtected = ProtectedData.Protect(value, entropy, DataProtectionScope.CurrentUser);
				}
			}

			/// <summary>
			/// The replicable store wins over the in-memory key, and a null store value leaves
			/// everything as it is. On a mismatch the store key is written back, saved to file and
			/// swapped in. KeyChange is raised only after the swap, so handlers that call
			/// GetCryptoProvider get the new key.
			/// </summary>
			public void EnsureKeyIsUpToDate()
			{
				byte[] privateKey = PrivateKey;

				byte[] replicableKey = GetPrivateKeyFromReplicableStore();
				if (replicableKey is null)
					return;

				if (!ByteArrayComparer.Default.Equals(privateKey, replicableKey))
				{
					SetPrivateKeyToReplicableStore(replicableKey);
					SavePrivateKeyToFile(replicableKey);
					PrivateKey = replicableKey;
					OnKeyChange();
				}
			}

			/// <summary>
			/// Searches the replicable store, then the local file, then the directory object, and
			/// copies a key found lower down into the sources above it. Returns null if none of
			/// them has a key.
			/// </summary>
			private static byte[] LoadKey()
			{
				byte[] key = GetPrivateKeyFromReplicableStore();
				if (key != null)
					return key;

				key = LoadPrivateKeyFromFile();
				if (key != null)
				{
					// because, will be generated new key,
					// and we don't want to waste resources generating it on every separate instance
					SetPrivateKeyToReplicableStore(key);
					return key;
				}

				key = ConfigurationSetSecureKeyStorage.GetPrivateKeyLegacy();
				if (key != null)
				{
					SetPrivateKeyToReplicableStore(key);
					SavePrivateKeyToFile(key);
					return key;
				}

				return null;
			}

			private static byte[] GetPrivateKeyFromReplicableStore()
			{
				// Null when the store has no entry for this category and id.
				return ReplicableSecureStorage.GetData(storeCategoryName, storeId)?.Value;
			}

			private static void SetPrivateKeyToReplicableStore(byte[] result)
			{
				ReplicableSecureStorage.SetData(storeCategoryName, storeId, result);
			}


			/// <summary>
			/// Shared by the in-memory protection and the key file. If it changes, existing files
			/// fail to unprotect, and LoadPrivateKeyFromFile then returns null.
			/// </summary>
			private static readonly byte[] entropy = new byte[]
			{
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
			};

			/// <summary>
			/// Serializes key-file reads and writes within this process, for example between the
			/// constructor and a maintenance run.
			/// </summary>
			private static readonly object fileSyncRoot = new object();

			/// <summary>
			/// Returns null on every failure: a missing, oversized, unreadable or undecryptable
			/// file.
			/// </summary>
			private static byte[] LoadPrivateKeyFromFile()
			{
				try
				{
					string keyFilePath = GetKeyFilePath();

					byte[] encryptedKey;
					lock (fileSyncRoot)
					{
						if (!File.Exists(keyFilePath))
							return null;
						 // Prevent reading extremely large file
						var fileInfo = new FileInfo(keyFilePath);
						// if key file size to large, something wrong, and there is no sense to read 
						// large file when 2048 key will aways have length of 300-400 bytes.
						// 10 Kb chose for both path .net Framework, .net Core and possible future
						// proofing (if use larger key in future).
						if (fileInfo.Length > 1024 * 10)
							return null;
						encryptedKey = File.ReadAllBytes(keyFilePath);
					}

					// Decryption runs outside the lock; only file access is serialized.
					return ProtectedData.Unprotect(encryptedKey, entropy, DataProtectionScope.CurrentUser);
				}
				catch (Exception)
				{
					return null;
				}
			}

			/// <summary>
			/// A failed save is swallowed, because the key still lives in memory and in the
			/// replicable store.
			/// </summary>
			private static void SavePrivateKeyToFile(byte[] key)
			{
				try
				{
					byte[] encryptedKey = ProtectedData.Protect(key, entropy, DataProtectionScope.CurrentUser);

					var keyFilePath = GetKeyFilePath();
					lock (fileSyncRoot)
					{
						File.WriteAllBytes(keyFilePath, encryptedKey);
					}
				}
				catch (Exception)
				{
					System.Diagnostics.Debug.Print("Backend does not have permissions to save secret key on a disk. SSPR will continue to work");
				}
			}

			private static string GetKeyFilePath()
			{
				//NOTE: store only for current user. because EntityProtected stored only for current user

				return Path.Combine(
					AdaxesEnvironment.GetTempApplicationDataDirectory(createIfNotExist: true),
					"PasswordSelfServiceKey-" + Backend.BackendInfo.Instance.ConfigurationSetImmutableId.ToString() + ".data");
			}

			/// <summary>
			/// Each call creates a fresh keySize-bit pair; the blob is what GetCryptoProvider later
			/// imports.
			/// </summary>
			private static byte[] GenerateNewKey()
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
				{
					// Export CspBlob will also export priave key
					return rsa.ExportCspBlob(true);
				}
			}

			/// <summary>
			/// The maintenance thread swaps this reference while other threads read PrivateKey, and
			/// volatile publishes the new array without a lock.
			/// </summary>
			private volatile byte[] privateKeyProtected;
			private readonly MaintainKeyTask maintainKeyTask;
		}

		/// <summary>
		/// Each run synchronizes the key, then keeps or removes the directory copy. Any exception
		/// is only written to debug output, so a run never throws.
		/// </summary>
		private class MaintainKeyTask : Utils.Task
		{
			public MaintainKeyTask(KeyManager keyManager)
			{
				this.keyManager = keyManager;
			}

			public override TaskExecutionMode ExecutionMode
			{
				get => TaskExecutionMode.ThreadPool;
			}

			public override void Execute()
			{
				try
				{
					this.keyManager.EnsureKeyIsUpToDate();

					if (HasLegacyServices())
						SetKeyToContainer();
					else
						RemoveKeyContainer();
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine("MaintainKeyTask error: " + e.Message);
				}
			}

			/// <summary>
			/// True if any monitored service reports a version below Adaxes20232. With no monitored
			/// services it returns false, and the directory copy is removed.
			/// </summary>
			private static bool HasLegacyServices()
			{
				var data = AdaxesServiceMonitor.GetData();
				return data.Any(x => x.Version < AdaxesVersions.Adaxes20232);
			}

			private static void RemoveKeyContainer()
			{
				var keyContainer = AdmConfigurationSetSettings.ConfigurationSetSettingsPath.CreateChildPath(containerRdn);
				try
				{
					// Deletion failures are logged and ignored, and the next run tries again.
					Adsi.Utils.AdsiHelper.DeleteEntryIfExist(keyContainer);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine("DoMaintain error: Failed to remove key container from DS: {0}",
						e.Message);
				}
			}

			private void SetKeyToContainer()
			{
				SetPrivateKeyLegacy(this.keyManager.PrivateKey);
			}

			private readonly KeyManager keyManager;
		}
	}
}
