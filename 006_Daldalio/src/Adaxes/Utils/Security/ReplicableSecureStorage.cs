/*
 * Keeps named secret byte values encrypted in a replicated directory partition and shares the
 * symmetric master key that protects them among several service instances. Values are
 * AES-encrypted with the master key. Each backend instance has its own key info object under the
 * Key Info container, which holds the master key encrypted with that instance's RSA public key;
 * the matching private key lives in a DPAPI-protected local file. RenewMasterKey writes a new key
 * into every instance's pending slot, and each service promotes it on its next key access, then
 * re-encrypts stored items whose key id differs. Init must run first: it validates or recreates
 * the local key pair, waits until another service or a reset supplies a key, then starts a daily
 * renewal timer and a two-minute timer that hands the key to newly published instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;
using AdaxesStrings = Daldalio.Adaxes.Resources.ManagementStrings;

namespace Daldalio.Adaxes.Utils.Security
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;

	internal static class ReplicableSecureStorage
	{
		//
		// Настройки репликации, хранения и публикации
		//

		static readonly MasterKeyManager localMasterKeyManager = new MasterKeyManager( BackendInfo.Instance.AdamInstance );
		/// <summary>
		/// Cache of the current and prior master keys, kept DPAPI-protected in memory and filled by
		/// InitMaskerKeyCache; the manager above is bound to this service's own backend instance
		/// when the type loads.
		/// </summary>
		static readonly MasterKeyProtectedCache localMasterKey = new MasterKeyProtectedCache();

		/// <summary>
		/// Appended to the private key file name by PrivateKeyStorage.BuildFilePath, which reads it
		/// on every load and save, so a different suffix means a different file.
		/// </summary>
		internal static string SecureStorageLocalNameSuffix = string.Empty;

		/// <summary>
		/// Read only when rootContainerPath is first evaluated; a change after that leaves the
		/// cached container paths as they were.
		/// </summary>
		internal static string SecureStorageRdn = "CN=Secure Storage";

		/// <summary>
		/// Lazy, so the replicated partition is resolved on first use and not at type
		/// initialization; the Key Info and Encrypted Data paths below both derive from this one.
		/// </summary>
		static readonly Lazy<AdsPath> rootContainerPath =
			new Lazy<AdsPath>( () => BackendInfo.Instance.ReplicatedPartition.PartitionPath
				.CreateChildPath( SecureStorageRdn ) );

		static readonly Lazy<AdsPath> masterKeyContainerPath =
			new Lazy<AdsPath>( () => RootContainerPath
				.CreateChildPath( "CN=Key Info" ) );

		static readonly Lazy<AdsPath> dataContainerPath =
			new Lazy<AdsPath>( () => RootContainerPath
				.CreateChildPath( "CN=Encrypted Data" ) );

		//
		// Служебные данные
		//

		static readonly object syncRoot = new object();
		/// <summary>
		/// Bound once under syncRoot by KeyInfoContainer and reused for the rest of the process
		/// lifetime.
		/// </summary>
		static IAdmObject keyInfoContainer = null;

		/// <summary>
		/// Period of UpdateMasterKeyTimerProc, whose first run is also one interval after Init;
		/// five times this value is the staleness limit for another service's sync root.
		/// </summary>
		static readonly TimeSpan updateMasterKeyInterval = TimeSpan.FromHours( 24 );
		static readonly Timer updateMasterKeyTimer = new Timer( UpdateMasterKeyTimerProc );// таймер выставляется в Init

		/// <summary>
		/// A key older than this, measured from adm-LastUpdateDate, is renewed by the sync root
		/// owner; with the 24-hour timer and nothing else renewing, that happens roughly 7 to 8
		/// days after the last renewal.
		/// </summary>
		static readonly TimeSpan masterKeyLifetime = TimeSpan.FromDays( 7 );

		/// <summary>
		/// Period of PublishMasterKeyTimerProc, which Init also starts with no initial delay.
		/// </summary>
		static readonly TimeSpan publishMasterKeyInterval = TimeSpan.FromMinutes( 2 );
		static readonly Timer publishMasterKeyTimer = new Timer( PublishMasterKeyTimerProc );// таймер выставляется в Init

		/// <summary>
		/// Set by Shutdown and cleared by Init while both timer locks are held; each timer callback
		/// checks it under its own timer lock, so a callback queued before Shutdown does nothing.
		/// </summary>
		static bool timersDisposed = false;

		//
		// Свойства
		//

		internal static IAdmObject KeyInfoContainer
		{
			get
			{
				// Binding under syncRoot makes concurrent first callers share a single bound
				// object.
				lock( ReplicableSecureStorage.syncRoot )
				{
					return keyInfoContainer
						?? ( keyInfoContainer = AdmObjectBinder.BindToObject( ReplicableSecureStorage.MasterKeyContainerPath ) );
				}
			}
		}

		internal static AdsPath RootContainerPath
		{
			get { return rootContainerPath.Value; }
		}

		internal static AdsPath MasterKeyContainerPath
		{
			get { return masterKeyContainerPath.Value; }
		}

		internal static AdsPath DataContainerPath
		{
			get { return dataContainerPath.Value; }
		}

		private static MasterKeyManager LocalMasterKeyManager
		{
			get { return localMasterKeyManager; }
		}

		private static MasterKeyProtectedCache LocalMasterKey
		{
			get { return localMasterKey; }
		}

		//
		// Открытые методы
		//

		internal static void Init( InitializationContext context )
		{
			// Discards a reset request left over from before this start, so only a request made
			// while WaitMasterKeyImpl is looping leads to Reset.
			CancelResetStorageRequest();

			lock( ReplicableSecureStorage.syncRoot )
			{
				var configSet = new AdaxesConfigurationSet();

				// ok stays true only when the key info object exists, the local key pair
				// round-trips and, if a master key is stored, that key loads into the cache.
				bool ok = LocalMasterKeyManager.IsPublished();
				if( ok )
				{
					Exception error = null;
					try
					{
						// Encrypts a random Guid with the published public key and decrypts it
						// with the local private key; a missing or mismatched key surfaces as a
						// configuration exception.
						LocalMasterKeyManager.ValidateKeyPair();
					}
					catch( AdaxesConfigurationException e )
					{
						error = e;
						ok = false;
					}

					// Without a stored master key the cache is left empty here; WaitMasterKey
					// below deals with that case.
					if( ok && LocalMasterKeyManager.ExistsOnBackend() )
					{
						try
						{
							InitOrUpdateMasterKeyCache();
						}
						catch( AdaxesConfigurationException e )
						{
							error = e;
							ok = false;
						}
						catch( CryptographicException e )
						{
							error = e;
							ok = false;
						}
					}

					if( error != null )
					{
						// The log id depends on whether more than one backend instance is
						// configured; only the inner exception is attached to the entry.
						Logger.Log( configSet.MultiServerEnvironment ? 2406 : 2407, error.Message, new LogMessageOptions { Exception = error.InnerException } );
					}
				}

				if( !ok )
				{
					// Recreates this instance's key info object with a fresh key pair; it holds no
					// encrypted master key afterwards, so WaitMasterKey waits unless the Reset
					// below supplies one.
					LocalMasterKeyManager.PublishKeyInfo();

					// On a first start from a configuration set whose max version is below the
					// compared constant, or with at most one backend instance, stored data is
					// erased and a new master key is made here instead of waiting for another
					// service; this service then seizes the key info sync root and names a
					// successor.
					if( ( ( context != null )
							&& context.IsFirstStart
							&& ( context.ConfigurationSetMaxVersion < AdaxesVersions.Adaxes20211 ) )
						|| !configSet.MultiServerEnvironment )
					{
						Reset();
						CrossServiceSyncRoot keyInfoSyncRoot = CreateKeyInfoContainerSyncRoot();
						keyInfoSyncRoot.SeizeSyncRoot( false );
						keyInfoSyncRoot.SetSuccessor();
					}
				}
			}

			// Blocks, polling every three seconds, until a master key is present, a reset has run
			// or the service starts shutting down.
			WaitMasterKey();

			// сервис мог стать отключенным во время ожидания мастер-ключа; проверяем
			// если сервис остановлен, таймеры не запускаем - при его старте они будут пересозданы во вызване Init
			if( ServiceStatusObservable.GetServiceStatus() == Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN )
			{
				return;
			}

			// Both here and in Shutdown the timer locks are taken in the same order, update timer
			// first, then publish timer.
			lock( ReplicableSecureStorage.updateMasterKeyTimer )
			{
				lock( ReplicableSecureStorage.publishMasterKeyTimer )
				{
					timersDisposed = false;

					// The first renewal check fires one full interval after start.
					ReplicableSecureStorage.updateMasterKeyTimer.Change(
						ReplicableSecureStorage.updateMasterKeyInterval, ReplicableSecureStorage.updateMasterKeyInterval );

					// A zero due time runs the publish callback at once, so instances waiting for
					// a key are served without a two-minute delay.
					ReplicableSecureStorage.publishMasterKeyTimer.Change(
						TimeSpan.Zero, ReplicableSecureStorage.publishMasterKeyInterval );
				}
			}

			// Shutdown removes this handler; on shutdown it passes the key info sync root to a
			// successor when this service owns it.
			Initializer.ServiceShuttingDown += OnServiceShuttingDown;
		}

		internal static void Shutdown()
		{
			lock( ReplicableSecureStorage.updateMasterKeyTimer )
			{
				lock( ReplicableSecureStorage.publishMasterKeyTimer )
				{
					// The timers are only stopped, so Init after Shutdown can start them again.
					updateMasterKeyTimer.Change( Timeout.Infinite, Timeout.Infinite );
					publishMasterKeyTimer.Change( Timeout.Infinite, Timeout.Infinite );
					timersDisposed = true;
				}
			}

			Initializer.ServiceShuttingDown -= OnServiceShuttingDown;
		}

		/// <summary>
		/// Only the current owner of the key info sync root names a successor; other services leave
		/// it alone.
		/// </summary>
		private static void SetMasterKeySuccessor()
		{
			CrossServiceSyncRoot keyInfoSyncRoot = CreateKeyInfoContainerSyncRoot();
			if( keyInfoSyncRoot.IsCurrentServiceOwner() )
			{
				keyInfoSyncRoot.SetSuccessor();
			}
		}

		/// <summary>
		/// Reads and decrypts data in the secure storage.
		/// </summary>
		/// <param name="category">The distinguished name of the category.</param>
		/// <param name="id">The distinguished name of the encrypted data item.</param>
		/// <returns>
		/// <para>The decrypted data, or <see langword="null"/> if the data item is not found or could not be decrypted.</para>
		/// </returns>
		internal static ReplicableSecureStorageData GetData( string category, string id )
		{
			// Tries the current key first and then the prior key, so items still encrypted with
			// the key before the last renewal stay readable until OnMasterKeyChanged re-encrypts
			// them.
			lock( ReplicableSecureStorage.syncRoot )
			{
				var data = new EncryptedData( category, id );
				if( !data.Exists() )
				{
					return null;
				}

				// An existing item without adm-EncryptedValue reads as null, not as an error.
				var value = data.GetValue();
				if( value == null )
				{
					return null;
				}

				byte[] decryptedValue = null;

				// Сначала пытаемся расшифровать текущим ключом
				try
				{
					var key = GetCurrentMasterKey();
					decryptedValue = DataEncryptor.Decrypt( value, key );
				}
				catch( CryptographicException e )
				{
					// If the item's recorded key id equals the local current key id, the current
					// key was the right one and the failure is final; otherwise, including when
					// either id is missing, the prior key is tried.
					var localKeyId = LocalMasterKeyManager.GetValueId();
					var keyId = data.GetEncryptionKeyId();
					if( localKeyId != null && keyId != null && ( new ReadOnlySpan<byte>( localKeyId ) ).SequenceEqual( keyId ) )
					{
						LogDecryptValueFailure( data, e );
						return null;
					}
				}

				// Если не вышло, то подбираем ключ
				if( decryptedValue == null )
				{
					try
					{
						// GetPriorMasterKey returns null when no prior key is cached;
						// decryptedValue then stays null and the no-suitable-key failure is logged
						// below.
						var key = GetPriorMasterKey();
						if( key != null )
						{
							decryptedValue = DataEncryptor.Decrypt( value, key );
						}
					}
					catch( CryptographicException e )
					{
						LogDecryptValueFailure( data, e );
						return null;
					}
				}

				if( decryptedValue == null )
				{
					LogDecryptValueFailure( data,
						new UnwillingToPerformException( AdaxesStrings.ErrorReplicableSecureStorageNoSutableMasterKey ) );
					return null;
				}

				var valueId = data.GetValueId();

				// An item without a stored value id gets Guid.Empty; a stored id must be 16 bytes
				// for the Guid constructor.
				var valueGuid = valueId.IsNullOrEmpty() ? Guid.Empty : new Guid( valueId );

				return new ReplicableSecureStorageData( decryptedValue, valueGuid );
			}
		}

		/// <summary>
		/// Reads and decrypts all data in the given category of the secure storage.
		/// </summary>
		/// <param name="category">The distinguished name of the category.</param>
		/// <returns>
		/// <para>The dictionary of name-value pairs read from the category.</para>
		/// </returns>
		internal static IDictionary<string, ReplicableSecureStorageData> GetAllCategoryData( string category )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( category, "category" );

			lock( ReplicableSecureStorage.syncRoot )
			{
				var result = new Dictionary<string, ReplicableSecureStorageData>();

				// A category that does not exist yields an empty dictionary rather than an error.
				var categoryPath = EncryptedData.CreateCategoryPath( category );
				if( !AdsiHelper.DoesObjectExist( categoryPath ) )
				{
					return result;
				}

				// One-level scope returns only the direct children of the category; items that
				// fail to decrypt are left out of the result and only logged by GetData.
				var searcher = ReplicableSecureStorage.CreateStorageDataSearcher();
				searcher.BaseObjectPath = categoryPath.ToString();
				searcher.SearchScope = Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

				foreach( AdmSearchResult searchResult in searcher )
				{
					var data = new EncryptedData( searchResult.AdsPath );
					// Calling GetData while already holding syncRoot works because C# monitor
					// locks are reentrant on the same thread.
					var valueData = GetData( data.Category, data.Id );
					if( valueData != null )
					{
						// Keys are the unescaped item names taken from each entry's DN leaf.
						result.Add( data.Id, valueData );
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Deletes the specified category  .
		/// </summary>
		/// <param name="category">The category.</param>
		internal static void DeleteAllCategoryData( string category )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( category, "category" );

			lock( ReplicableSecureStorage.syncRoot )
			{
				var categoryPath = EncryptedData.CreateCategoryPath( category );
				AdsiHelper.DeleteEntryIfExist( categoryPath );
			}
		}

		/// <summary>
		/// Encrypts and writes data to the secure storage.
		/// </summary>
		/// <param name="category">The name of the category.</param>
		/// <param name="id">The unique identifier of the encrypted data item.</param>
		/// <param name="data">The <see cref="byte"/> array to encrypt and save.</param>
		/// <exception cref="ArgumentNullException">if the <paramref name="data"/> is <see langword="null"/>.</exception>
		internal static Guid SetData( string category, string id, byte[] data )
		{
			if( data == null ) { throw new ArgumentNullException( "data" ); }
			lock( ReplicableSecureStorage.syncRoot )
			{
				var entity = new EncryptedData( category, id );
				// Reads the existing plaintext to choose the value id: identical bytes keep the
				// old id, so IsDataChanged reports no change after a re-encryption; different or
				// unreadable content gets a fresh Guid.
				var entityData = GetData( category, id );
				var valueId = ( entityData != null && ( new ReadOnlySpan<byte>( entityData.Value ) ).SequenceEqual( data ) ) ? entityData.ValueId : Guid.NewGuid();

				// Every write uses the current key and stamps the item with the local key id,
				// which OnMasterKeyChanged later compares against.
				var key = GetCurrentMasterKey();
				var encryptedValue = DataEncryptor.Encrypt( data, key );
				var localKeyId = LocalMasterKeyManager.GetValueId();

				entity.Set( encryptedValue, valueId.ToByteArray(), localKeyId );

				return valueId;
			}
		}

		/// <summary>
		/// Deletes the specified data from the secure storage.
		/// </summary>
		/// <param name="category">The name of the category.</param>
		/// <param name="id">The unique identifier of the data item.</param>
		internal static void DeleteData( string category, string id )
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				var entity = new EncryptedData( category, id );
				entity.Delete();
			}
		}

		/// <summary>
		/// Runs without syncRoot and compares only value ids, never decrypting. Example: an item
		/// stored with id G returns false for G and true for any other Guid; a missing item always
		/// returns true.
		/// </summary>
		internal static bool IsDataChanged( string category, string id, Guid valueId )
		{
			var entity = new EncryptedData( category, id );
			if( !entity.Exists() )
			{
				return true;
			}

			byte[] entityValueId = entity.GetValueId();
			// An item with no stored id counts as unchanged only when the caller also passes
			// Guid.Empty.
			if( entityValueId.IsNullOrEmpty() )
			{
				return valueId != Guid.Empty;
			}

			return ( valueId != new Guid( entityValueId ) );
		}

		/// <summary>
		/// Renews the master key.
		/// </summary>
		internal static void RenewMasterKey()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// A new AES key and IV from DataEncryptor.CreateMasterKey get one new random id
				// shared by every instance.
				var key = DataEncryptor.CreateMasterKey().ToByteArray();
				var valueId = Guid.NewGuid();

				var configSet = new AdaxesConfigurationSet();

				// Each backend instance receives the key encrypted with its own public key in its
				// pending slot; an instance that fails is logged and skipped, so the loop always
				// reaches the end.
				foreach( AdamInstance backendInstance in configSet.BackendInstances )
				{
					if( backendInstance != null )
					{
						MasterKeyManager keyManager = null;
						try
						{
							keyManager = new MasterKeyManager( backendInstance );
							keyManager.PublishMasterKey( key, valueId );
						}
						catch( Exception e )
						{
							var instanceName = keyManager == null ? Strings.NotAvailable : keyManager.Name;
							Logger.Log( 2400, instanceName, new LogMessageOptions { Exception = e } );
						}
					}
				}

				// Promotes the pending key for this service at once and re-encrypts items; if
				// publishing to this service's own instance failed, HandleMaskerKeyChange finds no
				// pending key and throws.
				OnMasterKeyChanged();

				// The renewal time goes on the Key Info container, where UpdateMasterKeyTimerProc
				// compares it with masterKeyLifetime.
				var lastUpdateDate = AdsiConvert.ToAdsLargeInteger( DateTime.UtcNow );
				KeyInfoContainer.Put( "adm-LastUpdateDate", lastUpdateDate );
				KeyInfoContainer.SetInfoEx( new string[] { "adm-LastUpdateDate" } );

				// Removes key info objects of hosts no longer listed among the backend instances.
				DeleteOldMasterKeys();
			}
		}

		/// <summary>
		/// Resets the storage erasing any existing replicable data.
		/// </summary>
		internal static void Reset()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// Data is erased before the new key is created, so the storage is left empty under
				// the new key.
				DeleteStorageData();
				RenewMasterKey();
			}
		}

		/// <summary>
		/// Publish the master key on the all others adam instances from the adaxesService group.
		/// </summary>
		/// <returns>
		/// Returns <c>true</c> if the master key has been published on at least one other instance,
		/// <c>false</c> otherwise
		/// </returns>
		internal static bool ProvideMasterKeyForAdaxesServices()
		{
			bool result = false;

			try
			{
				lock( ReplicableSecureStorage.syncRoot )
				{
					// Finds key info objects matching the "empty" criterion on adm-ValueId; an
					// object created by PublishKeyInfo carries no adm-ValueId until
					// PublishMasterKey writes one.
					var searcher = DirectorySearcherBuilder.Default( MasterKeyContainerPath )
						.Scope( Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL )
						.Criteria( new Daldalio.Adaxes.Directory.Criteria.Criteria()
							.AddType( "adm-KeyInfo", new SimpleCriteriaItem
							{
								Property = "adm-ValueId",
								Operator = "empty",
								Values = { true },
							} ) )
						.Build();

					foreach( AdmSearchResult searchResult in searcher )
					{
						MasterKeyManager keyManager = null;
						try
						{
							// This service's own current key and id are read on each pass; without
							// them nothing can be handed on and the loop fails.
							var keyInfo = LocalMasterKeyManager.AcquireCurrentMasterKey();
							if( keyInfo == null )
							{
								throw new AdaxesConfigurationException( AdaxesStrings.ErrorReplicableSecureStorageMasterKeyIsMissing );
							}

							var valueId = LocalMasterKeyManager.GetValueId();
							if( valueId == null )
							{
								throw new AdaxesConfigurationException( AdaxesStrings.ErrorReplicableSecureStorageMasterKeyIdentifierIsMissing );
							}

							// The key info object's RDN value is the host name of the instance it
							// belongs to, as MasterKeyManager.Rdn builds it.
							var name = new DN( searchResult.AdsPath.DN ).Leaf.Value;

							AdamInstance instance = null;
							var configSet = new AdaxesConfigurationSet();
							foreach( var bi in configSet.BackendInstances )
							{
								if( StringComparer.OrdinalIgnoreCase.Equals( name, bi.DnsHostName ) )
								{
									instance = bi;
									break;
								}
							}

							// Objects with no matching configured instance, and this service's own
							// object, are skipped without error.
							if( instance == null )
							{
								continue;
							}

							if( StringComparer.OrdinalIgnoreCase.Equals( instance.DnsHostName, BackendInfo.Instance.AdamInstance.DnsHostName ) )
							{
								continue;
							}

							// result turns true as soon as another configured instance is found,
							// before its publish is attempted.
							result = true;

							keyManager = new MasterKeyManager( instance );
							// The key goes out under the same id this service holds, so the
							// receiving service ends up with the same key id.
							keyManager.PublishMasterKey( keyInfo.ToByteArray(), new Guid( valueId ) );
						}
						catch( Exception e )
						{
							var instanceName = ( keyManager == null ) ? Strings.NotAvailable : keyManager.Name;

							var errorMessage = string.Format( System.Globalization.CultureInfo.CurrentCulture,
								AdaxesStrings.ErrorPublishMasterKeyForAdaxesServiceTemplate, instanceName );

							var comError = new DirectoryComException(
								errorMessage,
								ComHresult.FromWin32( 8251 ),
								e );

							Logger.Log( 2400, instanceName, new LogMessageOptions { Exception = e } );

							// The first failing instance stops the loop; the outer handler catches
							// the wrapped error, logs it again under another id and wraps it once
							// more.
							throw comError;
						}
					}
				}
			}
			catch( Exception e )
			{
				var comError = new DirectoryComException( AdaxesStrings.ErrorPublishMasterKeyForAdaxesServices,
					ComHresult.FromWin32( 8251 ), e );

				Logger.Log( 2401, new LogMessageOptions { Exception = e } );

				throw comError;
			}

			return result;
		}

		//
		// Служебные методы
		//

		private static void WaitMasterKey()
		{
			// Returns at once when any of the three encrypted key attributes is already on this
			// instance's key info object.
			if( LocalMasterKeyManager.ExistsOnBackend() )
			{
				return;
			}

			// The status shows waiting while the loop runs; finally hands back the earlier status
			// through SetServiceStatusIfEqual with WAITINGAUTH as the compared value.
			Adsi.ADM_SERVICE_STATUS_ENUM lastServiceState =
				ServiceStatusObservable.SetServiceStatus( Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH );

			try
			{
				WaitMasterKeyImpl();
			}
			catch( Exception e )
			{
				// Any failure during the wait aborts initialization as InitializationException.
				throw new InitializationException( AdaxesStrings.ErrorWaitMasterKey, e );
			}
			finally
			{
				ServiceStatusObservable.SetServiceStatusIfEqual( lastServiceState, Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH );
				// Clears any reset request still pending after the wait, whatever the outcome.
				CancelResetStorageRequest();
			}
		}

		private static void WaitMasterKeyImpl()
		{
			// Checks repeat every 3 seconds, and requests to other services go out at most once
			// per 10 seconds; since lastSend starts at the current time, the first request goes
			// out on the pass after 10 seconds have passed, around 12 seconds in.
			int delayMilliseconds = 3000;
			TimeSpan singleInstanceServiceTimeout = TimeSpan.FromSeconds( 10 );

			DateTime lastSend = DateTime.Now;
			bool notifyServicesOnStart = true;

			while( true )
			{
				if( ServiceStatusObservable.GetServiceStatus() == Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN )
				{
					//Работа сервиса останавливается. Мы не смогли получить ключи шифрования, но это не проблема - инициализация сервиса будет прервана
					return;
				}

				if( LocalMasterKeyManager.ExistsOnBackend() )
				{
					CancelResetStorageRequest();
					return;
				}

				// A reset request, a secret whose ASCII text equals its own name ignoring case,
				// wipes the storage and creates a new key here.
				if( IsResetStorageRequested() )
				{
					CancelResetStorageRequest();

					Logger.Log( 2412 );
					Reset();

					return;
				}

				var configSet = new AdaxesConfigurationSet();
				// With one or no configured backend instance there is no other service to ask, so
				// the storage is reset locally.
				if( configSet.BackendInstances.Count <= 1 )
				{
					Logger.Log( 2402 );

					Reset();

					return;
				}

				// если сервис в ожидании мастер-ключа, то не чаще одного раза в 10 сек просим других о помощи
				if( notifyServicesOnStart && ( DateTime.Now - lastSend > singleInstanceServiceTimeout ) )
				{
					lastSend = DateTime.Now;

					bool foundInstance = false;

					string currentDnsHostName = BackendInfo.Instance.AdamInstance.DnsHostName;

					foreach( var instance in configSet.BackendInstances )
					{
						String serverDnsName = instance.DnsHostName;
						// Instances without a host name, and this service's own host, are skipped.
						if( String.IsNullOrEmpty( serverDnsName ) || StringComparer.OrdinalIgnoreCase.Equals( serverDnsName, currentDnsHostName ) )
						{
							continue;
						}

						// один из сервисов предоставит мастер-ключ; после этого дополнительных запросов слать не нужно
						if( SendMasterKeyRequest( instance ) )
						{
							// After one request is accepted no more are sent during this wait; the
							// loop keeps polling until the key actually arrives.
							notifyServicesOnStart = false;
							break;
						}

						// за время ожидания в другом сервисе мог появиться мастер-ключ; опрос сервисов можно прерывать
						if( LocalMasterKeyManager.ExistsOnBackend() )
						{
							foundInstance = true;
							break;
						}
					}

					// Leaving the loop here skips the sleep; the method returns and WaitMasterKey
					// proceeds with the key present.
					if( foundInstance )
					{
						break;
					}
				}

				if( ServiceStatusObservable.GetServiceStatus() == Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN )
				{
					// работа сервиса останавливается. Мы не смогли получить ключи шифрования, но это не проблема - инициализация сервиса будет прервана
					return;
				}

				Thread.Sleep( delayMilliseconds );
			}
		}

		/// <summary>
		/// Runs before every key read, so each encrypt or decrypt first checks this instance's key
		/// info object for a pending key.
		/// </summary>
		private static void InitOrUpdateMasterKeyCache()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				bool needUpdate;
				try
				{
					needUpdate = LocalMasterKeyManager.NeedUpdateMasterKey();
				}
				catch( COMException e )
				{
					// This particular COM error is reported as a missing master key; any other COM
					// error propagates unchanged.
					if( e.ErrorCode == ComHresult.FromWin32( 8240 ) )
					{
						throw new AdaxesConfigurationException( AdaxesStrings.ErrorReplicableSecureStorageMasterKeyIsMissing, e );
					}

					throw;
				}

				if( needUpdate )
				{
					OnMasterKeyChanged();
				}

				// The cache is loaded on first use and reloaded after every key change.
				if( !LocalMasterKey.HasCurrentKey() )
				{
					InitMaskerKeyCache();
				}
			}
		}

		/// <summary>
		/// The current key must exist; the prior key may be null, which clears the cached prior
		/// key.
		/// </summary>
		private static void InitMaskerKeyCache()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				var key = LocalMasterKeyManager.AcquireCurrentMasterKey();
				if( key == null )
				{
					throw new AdaxesConfigurationException( AdaxesStrings.ErrorReplicableSecureStorageMasterKeyIsMissing );
				}

				LocalMasterKey.SetCurrentKey( key );
				LocalMasterKey.SetPriorKey( LocalMasterKeyManager.AcquirePriorMasterKey() );
			}
		}

		private static void OnMasterKeyChanged()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// Promotes pending to current and current to prior under a new local key pair;
				// because this also clears adm-EncryptedValueNew, the GetData and SetData calls
				// below do not re-enter this method.
				LocalMasterKeyManager.HandleMaskerKeyChange();

				InitMaskerKeyCache();

				var storageItemsSearcher = CreateStorageDataSearcher();
				// Items whose adm-EncryptionKeyId differs from the new key id are re-read and
				// re-written; the search is skipped when no id is stored.
				var valueId = LocalMasterKeyManager.GetValueId();
				if( !valueId.IsNullOrEmpty() )
				{
					var criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria()
						.AddType( "*", new SimpleCriteriaItem
						{
							Property = "adm-EncryptionKeyId",
							Operator = "ne",
							Values = { valueId },
						} );

					// The key-id filter is combined by AND with the adm-EncryptedData type filter
					// of the base searcher.
					storageItemsSearcher.Criteria = criteria.MergeWith( storageItemsSearcher.Criteria, LogicalOperator.And );

					foreach( AdmSearchResult searchResult in storageItemsSearcher )
					{
						EncryptedData item = null;
						try
						{
							item = new EncryptedData( searchResult.AdsPath );
							// GetData may need the prior key here, since these items were written
							// under an older key.
							var data = GetData( item.Category, item.Id );
							SetData( item.Category, item.Id, data.Value );//обновляем id ключа для данных на актуальный
						}
						catch( Exception e )
						{
							var objectName = ( item != null )
								? FormattedMessageUtils.EncloseObjectName( item.DisplayName, false )
								: ObjectNameHelper.GetConfigObjectNameForErrorMessage( searchResult.AdsPath );

							// A failing item is logged and left as it is; the loop continues with
							// the rest.
							Logger.Log( 2411, objectName, new LogMessageOptions { Exception = e } );
						}
					}
				}
			}
		}

		private static MasterKey GetCurrentMasterKey()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// Refreshes the cache first; each call returns a new MasterKey decrypted from the
				// protected cache.
				InitOrUpdateMasterKeyCache();
				return LocalMasterKey.GetCurrentKey();
			}
		}

		private static MasterKey GetPriorMasterKey()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// Same refresh as GetCurrentMasterKey; null when no prior key was stored.
				InitOrUpdateMasterKeyCache();
				return LocalMasterKey.GetPriorKey();
			}
		}

		private static void DeleteStorageData()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				// Each deletion failure is logged and the remaining items are still deleted.
				var searcher = CreateStorageDataSearcher();
				foreach( AdmSearchResult result in searcher )
				{
					try
					{
						AdsiHelper.DeleteEntryIfExist( result.AdsPath );
					}
					catch( Exception e )
					{
						Logger.Log( 2999, new LogMessageOptions { Exception = e } );
					}
				}
			}
		}

		private static void DeleteOldMasterKeys()
		{
			lock( ReplicableSecureStorage.syncRoot )
			{
				try
				{
					var configSet = new AdaxesConfigurationSet();
					// Only key info objects whose cn differs from every configured host name
					// match, since the "ne" values are combined by AND. Example: with hosts a and
					// b, CN=a and CN=b stay and CN=c is deleted.
					var hostNames =
						new List<string>( configSet.BackendInstances.Count );

					hostNames.AddRange( configSet.BackendInstances.Select( instance => instance.DnsHostName ) );

					var searcher = DirectorySearcherBuilder.Default( MasterKeyContainerPath )
						.Scope( Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL )
						.Criteria( new Daldalio.Adaxes.Directory.Criteria.Criteria()
							.AddType( "adm-KeyInfo", new SimpleCriteriaItem
							{
								Property = "cn",
								Operator = "ne",
								ValueLogicalOperator = LogicalOperator.And,
							}.AddValues( hostNames ) ) )
						.Build();

					foreach( AdmSearchResult searchResult in searcher )
					{
						try
						{
							( (Adsi.Utils.IADsDeleteOps)AdmObjectBinder.BindToObject( searchResult.AdsPath ) ).DeleteObject( 0 );
						}
						catch( Exception e )
						{
							var name = ObjectNameHelper.GetObjectName( searchResult.AdsPath, ObjectNameFormattingOptions.None );
							Logger.Log( 2405, name, new LogMessageOptions { Exception = e } );
						}
					}
				}
				catch( Exception e )
				{
					// A failure of the search itself is logged, and RenewMasterKey still
					// completes.
					Logger.Log( 2404, new LogMessageOptions { Exception = e } );
				}
			}
		}

		/// <summary>
		/// Uses the builder's default scope; GetAllCategoryData narrows it to one level below a
		/// category.
		/// </summary>
		private static DirectorySearcher CreateStorageDataSearcher()
		{
			return DirectorySearcherBuilder.Default( DataContainerPath )
				.Criteria( new Daldalio.Adaxes.Directory.Criteria.Criteria()
				.AddType( "adm-EncryptedData" ) )
				.Build();
		}

		/// <summary>
		/// Connects to the other service directly by host name and writes this service's host name
		/// to adm-RequestAuthorization on its RootDSE; any failure returns false so the caller
		/// moves on to the next instance.
		/// </summary>
		private static bool SendMasterKeyRequest( AdamInstance instance )
		{
			if( instance == null )
			{
				throw new ArgumentNullException( "instance" );
			}

			try
			{
				var admNamespace = new AdmNamespace();
				var service = admNamespace.GetServiceDirectly( instance.DnsHostName );
				var path = new AdsPath( "Adaxes", instance.HostPort, "RootDSE" );

				var entryRootDSE = (Adsi.IADs)service.OpenObject( path.ToString(), null, null, 0 );
				entryRootDSE.Put( "adm-RequestAuthorization",
					BackendInfo.Instance.AdamInstance.DnsHostName );
				entryRootDSE.SetInfo();

				return true;
			}
			catch( Exception )
			{
				//Не страшно
				return false;
			}
		}

		/// <summary>
		/// Binds a new object for the container path on each call instead of reusing
		/// KeyInfoContainer.
		/// </summary>
		private static CrossServiceSyncRoot CreateKeyInfoContainerSyncRoot()
		{
			return new CrossServiceSyncRoot( AdmObjectBinder.BindToObject( ( (Adsi.IADs)KeyInfoContainer ).ADsPath ) );
		}

		//
		// Timer procedures
		//

		private static void UpdateMasterKeyTimerProc( object state )
		{
			// Every failure is caught and logged, since an exception leaving a thread-pool timer
			// callback would end the process.
			try
			{
				lock( ReplicableSecureStorage.updateMasterKeyTimer )
				{
					if( timersDisposed )
					{
						return;
					}

					// This daily call also picks up a key renewed by another service.
					InitOrUpdateMasterKeyCache();

					CrossServiceSyncRoot keyInfoSyncRoot = CreateKeyInfoContainerSyncRoot();
					// Timer-driven renewal runs only on the sync root owner; other services just
					// watch how long ago the owner last touched it.
					if( keyInfoSyncRoot.IsCurrentServiceOwner() )
					{
						keyInfoSyncRoot.TouchSyncRoot();

						KeyInfoContainer.GetInfoEx( new object[] { "adm-LastUpdateDate" }, 0 );
						var lastUpdateDate = AdsiHelper.GetAttributeValue<Adsi.DataTypes.IADsLargeInteger>(
							KeyInfoContainer, "adm-LastUpdateDate", null );

						// A missing adm-LastUpdateDate counts as DateTime.MinValue and forces a
						// renewal. Example: a last update 8 days ago exceeds the 7-day lifetime,
						// so RenewMasterKey runs.
						var lastUpdate = lastUpdateDate == null
							? DateTime.MinValue
							: DateTime.FromFileTimeUtc( AdsLargeInteger.ToInt64( lastUpdateDate ) );

						if( DateTime.UtcNow - lastUpdate > masterKeyLifetime )
						{
							RenewMasterKey();
						}

						keyInfoSyncRoot.SetSuccessor();
					}
					else
					{
						// Five update intervals, 120 hours, without the owner touching the sync
						// root marks it as stale.
						var probTimeSpan = TimeSpan.FromTicks( ReplicableSecureStorage.updateMasterKeyInterval.Ticks * 5 );
						if( DateTime.Now - keyInfoSyncRoot.LastAccessTime > probTimeSpan )
						{
							var adaxesConfigurationSet = new AdaxesConfigurationSet();
							// && binds tighter than ||: the root is seized in a single-server
							// setup, or when this service is the successor and the owner's host is
							// no longer a configured instance.
							if( !adaxesConfigurationSet.MultiServerEnvironment
								|| keyInfoSyncRoot.IsCurrentServiceSuccessor()
								&& !adaxesConfigurationSet.IsServiceInstalled( keyInfoSyncRoot.OwnerServiceDnsHostName ) )
							{
								keyInfoSyncRoot.SeizeSyncRoot( false );
								keyInfoSyncRoot.SetSuccessor();
							}
							else
							{
								// Otherwise the stale owner is only logged: one log id names the
								// owner, the other also names the successor when the owner is no
								// longer configured.
								string masterKeySource = keyInfoSyncRoot.OwnerServiceDnsHostName;
								if( string.IsNullOrEmpty( masterKeySource ) )
								{
									masterKeySource = Strings.NotAvailable;
								}

								string currentService = null;

								if( !adaxesConfigurationSet.IsServiceInstalled( keyInfoSyncRoot.OwnerServiceDnsHostName ) )
								{
									currentService = keyInfoSyncRoot.SuccessorServiceDnsHostName;
								}

								if( string.IsNullOrEmpty( currentService ) )
								{
									Logger.Log( 2408, masterKeySource );
								}
								else
								{
									Logger.Log( 2409, new object[] { masterKeySource, currentService } );
								}
							}
						}
					}
				}
			}
			catch( Exception e )
			{
				Logger.Log( 2403, new LogMessageOptions { Exception = e } );
			}
		}

		/// <summary>
		/// Runs every two minutes; errors from providing the key are already logged by that method
		/// and are dropped here.
		/// </summary>
		private static void PublishMasterKeyTimerProc( object state )
		{
			lock( ReplicableSecureStorage.publishMasterKeyTimer )
			{
				if( timersDisposed )
				{
					return;
				}

				try
				{
					ProvideMasterKeyForAdaxesServices();
				}
				catch( Exception )
				{
					//не страшно
				}
			}
		}

		/// <summary>
		/// Checks whether service reset has been requested.
		/// </summary>
		/// <returns><see langword="true" /> if service reset has been requested; otherwise <see langword="false" />.</returns>
		private static bool IsResetStorageRequested()
		{
			// Any content other than the secret's own name, compared ignoring case, is not treated
			// as a request.
			var secret = SecretsStorage.GetSecret( "ResetSecureStorage", false );
			if( secret == null )
			{
				return false;
			}

			var data = Encoding.ASCII.GetString( secret );

			return StringComparer.OrdinalIgnoreCase.Equals( data, "ResetSecureStorage" );
		}

		/// <summary>
		/// Cancels service reset request.
		/// </summary>
		private static void CancelResetStorageRequest()
		{
			SecretsStorage.DeleteSecret( "ResetSecureStorage", false );
		}

		private static void LogDecryptValueFailure( EncryptedData data, Exception error )
		{
			var name = FormattedMessageUtils.EncloseObjectName( data.DisplayName, false );
			Logger.Log( 2410, name, new LogMessageOptions { Exception = error } );
		}

		#region Server Service shutdown handling

		/// <summary>
		/// Passes the key info sync root to a successor when this service owns it.
		/// </summary>
		private static void OnServiceShuttingDown(object sender, EventArgs e)
		{
			SetMasterKeySuccessor();
		}

		#endregion

		//
		// Служебные структуры
		//

		private sealed class MasterKeyManager
		{
			/// <summary>
			/// Host name of the backend instance; it also names the key info object,
			/// CN=&lt;name&gt; under the Key Info container.
			/// </summary>
			private readonly string name;
			private AdsPath path;
			/// <summary>
			/// Bound lazily by KeyInfo; PublishKeyInfo resets it so the next access binds the
			/// re-created object.
			/// </summary>
			private IAdmObject keyInfo = null;

			//
			// Защищенные методы
			//

			internal MasterKeyManager( AdamInstance backendInstance )
			{
				if( backendInstance == null )
				{
					throw new ArgumentNullException( "backendInstance" );
				}

				this.name = backendInstance.DnsHostName;
			}

			//
			// Открытые свойства
			//

			public string Name
			{
				get { return name; }
			}

			private string Rdn
			{
				get { return "CN=" + Name; }
			}

			private AdsPath Path
			{
				get
				{
					if( path == null )
					{
						path = ReplicableSecureStorage.MasterKeyContainerPath.CreateChildPath( Rdn );
					}
					return path;
				}
			}

			private IAdmObject KeyInfo
			{
				get
				{
					if( keyInfo == null )
					{
						try
						{
							keyInfo = AdmObjectBinder.BindToObject( Path );
						}
						catch( COMException e )
						{
							// A missing key info object is reported as a configuration exception;
							// other bind errors propagate.
							if( e.ErrorCode == ComHresult.FromWin32( 8240 ) )
							{
								throw new AdaxesConfigurationException( AdaxesStrings.ErrorMasterKeyInfoObjectIsMissing, e );
							}
							throw;
						}
					}
					return keyInfo;
				}
			}

			//
			// Открытые методы
			//

			public bool ExistsOnBackend()
			{
				try
				{
					// True when any of the current, prior or pending encrypted keys is present, so
					// an instance holding only a pending key counts as having one.
					KeyInfo.GetInfoEx( new object[] { "adm-EncryptedValue", "adm-EncryptedValuePrior", "adm-EncryptedValueNew" }, 0 );
					return AdsiHelper.DoesAttributeExist( KeyInfo, "adm-EncryptedValue" )
						|| AdsiHelper.DoesAttributeExist( KeyInfo, "adm-EncryptedValuePrior" )
						|| AdsiHelper.DoesAttributeExist( KeyInfo, "adm-EncryptedValueNew" );
				}
				catch( COMException e )
				{
					// The same COM error while reading attributes means no key is stored and gives
					// false.
					if( e.ErrorCode == ComHresult.FromWin32( 8240 ) )
					{
						return false;
					}
					throw;
				}
			}

			public bool NeedUpdateMasterKey()
			{
				// A pending key means PublishMasterKey has written a key that
				// HandleMaskerKeyChange has not yet promoted.
				KeyInfo.GetInfoEx( new object[] { "adm-EncryptedValueNew" }, 0 );
				return AdsiHelper.DoesAttributeExist( KeyInfo, "adm-EncryptedValueNew" );
			}

			/// <summary>
			/// Each read refreshes the attribute from the directory and decrypts it with the local
			/// private key; an absent value yields null.
			/// </summary>
			public MasterKey AcquireCurrentMasterKey()
			{
				KeyInfo.GetInfoEx( new object[] { "adm-EncryptedValue" }, 0 );
				var keyBlob = AdsiHelper.GetAttributeValue<byte[]>( KeyInfo, "adm-EncryptedValue", null );
				return ( keyBlob == null ) ? null : DecryptLocalMasterKey( keyBlob );
			}

			public MasterKey AcquirePriorMasterKey()
			{
				KeyInfo.GetInfoEx( new object[] { "adm-EncryptedValuePrior" }, 0 );
				var keyBlob = AdsiHelper.GetAttributeValue<byte[]>( KeyInfo, "adm-EncryptedValuePrior", null );
				return ( keyBlob == null ) ? null : DecryptLocalMasterKey( keyBlob );
			}

			private MasterKey AcquireNewMasterKey()
			{
				KeyInfo.GetInfoEx( new object[] { "adm-EncryptedValueNew" }, 0 );
				var keyBlob = AdsiHelper.GetAttributeValue<byte[]>( KeyInfo, "adm-EncryptedValueNew", null );
				return ( keyBlob == null ) ? null : DecryptLocalMasterKey( keyBlob );
			}

			/// <summary>
			/// Returns the 16-byte Guid of the key last written by PublishMasterKey, or null when
			/// none is stored.
			/// </summary>
			public byte[] GetValueId()
			{
				KeyInfo.GetInfoEx( new object[] { "adm-ValueId" }, 0 );
				return AdsiHelper.GetAttributeValue<byte[]>( KeyInfo, "adm-ValueId", null );
			}

			public bool IsPublished()
			{
				return AdsiHelper.DoesObjectExist( Path );
			}

			public void PublishKeyInfo()
			{
				// Deleting first drops any stored encrypted keys and id along with the old public
				// key; the new object then has only a public key.
				AdsiHelper.DeleteEntryIfExist( Path );
				keyInfo = null;

				var obj = (Adsi.IADsContainer)ReplicableSecureStorage.KeyInfoContainer;
				((Adsi.IADs)obj.Create( "adm-KeyInfo", Rdn ) ).SetInfo();
				CreateAndPublishKeyPair();
			}

			/// <summary>
			/// Fills only the pending slot and the id; the receiving service promotes them in
			/// HandleMaskerKeyChange. Encryption uses that instance's published public key, so
			/// decrypting needs its private key.
			/// </summary>
			public void PublishMasterKey( byte[] keyBytes, Guid keyId )
			{
				if( keyBytes == null )
				{
					throw new ArgumentNullException( "keyBytes" );
				}

				var publicKey = ReadPublicKey();
				var encryptedKey = MasterKeyEncryptor.Encrypt( keyBytes, publicKey );

				KeyInfo.Put( "adm-EncryptedValueNew", encryptedKey );
				KeyInfo.Put( "adm-ValueId", keyId.ToByteArray() );

				KeyInfo.SetInfoEx( new string[] { "adm-EncryptedValueNew", "adm-ValueId" } );
			}

			public void ValidateKeyPair()
			{
				var publicKey = ReadPublicKey();
				var privateKey = ReadPrivateKey();

				try
				{
					var value = Guid.NewGuid();

					var encryptedValue = MasterKeyEncryptor.Encrypt( value.ToByteArray(), publicKey );
					var decryptedValue = MasterKeyEncryptor.Decrypt( encryptedValue, privateKey );

					var decodedValue = new Guid( decryptedValue );
					if( value != decodedValue )
					{
						throw new CryptographicException( AdaxesStrings.ErrorValidateSecureStorageInvalidDecryptedValue );
					}
				}
				catch( Exception e )
				{
					throw new AdaxesConfigurationException( AdaxesStrings.ErrorValidateSecureStorageKeyPair, e );
				}
			}

			/// <summary>
			/// Handles a change of the encryption key.
			/// </summary>
			public void HandleMaskerKeyChange()
			{
				// Узнаем только что еще действующий и новый, но уже опубликованный ключи
				var currentKey = AcquireCurrentMasterKey();
				// Both keys are read before CreateAndPublishKeyPair, because they are encrypted
				// for the old key pair and the private key file is overwritten with the new one.
				var newKey = AcquireNewMasterKey();
				// A null pending key aborts before the key pair is replaced, so the stored keys
				// stay readable.
				if( newKey == null )
				{
					throw new ArgumentNullException( "key" );
				}

				CreateAndPublishKeyPair();

				// Шифруем ими
				var encryptedPrior = ( currentKey == null ) ? null : EncryptMasterKey( currentKey );
				// Both keys are re-encrypted under the new public key; a missing current key
				// clears the prior slot.
				var encryptedNew = EncryptMasterKey( newKey );

				// Публикуем
				if( encryptedPrior != null )
				{
					KeyInfo.Put( "adm-EncryptedValuePrior", encryptedPrior );
				}
				else
				{
					KeyInfo.PutEx( Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
						"adm-EncryptedValuePrior", null );
				}
				KeyInfo.Put( "adm-EncryptedValue", encryptedNew );
				KeyInfo.PutEx( Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
					"adm-EncryptedValueNew", null );

				// One SetInfoEx writes the current key, the prior key and the cleared pending slot
				// together.
				KeyInfo.SetInfoEx( new string[] { "adm-EncryptedValue", "adm-EncryptedValuePrior", "adm-EncryptedValueNew" } );
			}

			//
			// Служебные методы
			//

			private void CreateAndPublishKeyPair()
			{
				// The private key is saved locally before the public key is published, so a failed
				// save leaves the directory's public key unchanged.
				var ( publicKey, privateKey ) = MasterKeyEncryptor.GenerateKeyPair();

				PrivateKeyStorage.Save( privateKey );

				KeyInfo.Put( "adm-PublicKey", publicKey );
				KeyInfo.SetInfoEx( new string[] { "adm-PublicKey" } );
			}

			private byte[] EncryptMasterKey( MasterKey key )
			{
				if( key == null )
				{
					throw new ArgumentNullException( "key" );
				}

				var publicKey = ReadPublicKey();
				return MasterKeyEncryptor.Encrypt( key.ToByteArray(), publicKey );
			}

			private static MasterKey DecryptLocalMasterKey( byte[] encryptedKey )
			{
				if( encryptedKey == null )
				{
					throw new ArgumentNullException( "encryptedKey" );
				}

				var privateKey = ReadPrivateKey();
				return new MasterKey( MasterKeyEncryptor.Decrypt( encryptedKey, privateKey ) );
			}

			private byte[] ReadPublicKey()
			{
				var publicKey = AdsiHelper.GetAttributeValue<byte[]>( KeyInfo, "adm-PublicKey", null );
				if( publicKey == null )
				{
					throw new AdaxesConfigurationException( AdaxesStrings.ErrorPublicKeyIsMissing );
				}
				return publicKey;
			}

			private static byte[] ReadPrivateKey()
			{
				var privateKey = PrivateKeyStorage.Load();
				if( privateKey == null )
				{
					throw new AdaxesConfigurationException( AdaxesStrings.ErrorPrivateKeyIsMissing );
				}
				return privateKey;
			}

			/// <summary>
			/// Stores the RSA private key as a DPAPI-protected file under the local application
			/// data directory, in ReplicableStorage/pk.SerializedObject plus the configured suffix,
			/// protected for the current user account.
			/// </summary>
			private static class PrivateKeyStorage
			{
				/// <summary>
				/// Serializes file reads and writes within the process.
				/// </summary>
				private static readonly object pkSyncRoot = new object();
				private const string folderName = "ReplicableStorage";
				private const string fileNameNoSuffix = "pk.SerializedObject";
				private static readonly byte[] entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
				private const DataProtectionScope scope = DataProtectionScope.CurrentUser;

				public static byte[] Load()
				{
					var data = LoadImpl();
					return data == null ? null : Unprotect( data );
				}

				public static void Save( byte[] key )
				{
					if( key == null )
					{
						throw new ArgumentNullException( "key" );
					}

					var data = Protect( key );

					SaveImpl( data );
				}

				static byte[] LoadImpl()
				{
					lock( pkSyncRoot )
					{
						var filePath = BuildFilePath();
						if( !File.Exists( filePath ) )
						{
							return null;
						}

						try
						{
							using( var fs = new FileStream( filePath, FileMode.Open, FileAccess.Read ) )
							using( var reader = new BinaryReader( fs ) )
							{
								// Reads the whole file in one call; the length is cast to int.
								return reader.ReadBytes( (int)fs.Length );
							}
						}
						catch( Exception e )
						{
							throw new AdaxesConfigurationException(
								AdaxesStrings.ErrorReadReplicableSecureStoragePrivateKey, e );
						}
					}
				}

				static void SaveImpl( byte[] data )
				{
					if( data == null )
					{
						throw new ArgumentNullException( "data" );
					}

					lock( pkSyncRoot )
					{
						var filePath = BuildFilePath();
						try
						{
							var directory = System.IO.Path.GetDirectoryName( filePath );
							// Creates the ReplicableStorage directory on the first save.
							if( !string.IsNullOrEmpty( directory ) && !System.IO.Directory.Exists( directory ) )
							{
								System.IO.Directory.CreateDirectory( directory );
							}

							// Create truncates an existing file, so no old trailing bytes remain.
							using( var fs = new FileStream( filePath, FileMode.Create, FileAccess.Write ) )
							using( var writer = new BinaryWriter( fs ) )
							{
								writer.Write( data );
							}
						}
						catch( Exception e )
						{
							throw new AdaxesConfigurationException(
								AdaxesStrings.ErrorWriteReplicableSecureStoragePrivateKey, e );
						}
					}
				}

				private static string BuildFilePath()
				{
					return System.IO.Path.Combine(
						AdaxesEnvironment.GetLocalApplicationDataDirectory( true ),
						folderName,
						fileNameNoSuffix + ReplicableSecureStorage.SecureStorageLocalNameSuffix );
				}

				private static byte[] Protect( byte[] data )
				{
					if( data == null )
					{
						throw new ArgumentNullException( "data" );
					}

					try
					{
						return ProtectedData.Protect( data, entropy, scope );
					}
					catch( Exception e )
					{
						throw new AdaxesConfigurationException(
							Resources.ConfigurationStrings.ErrorCantProtectData, e );
					}
				}

				private static byte[] Unprotect( byte[] data )
				{
					if( data == null )
					{
						throw new ArgumentNullException( "data" );
					}

					try
					{
						return ProtectedData.Unprotect( data, entropy, scope );
					}
					catch( Exception e )
					{
						throw new AdaxesConfigurationException(
							Resources.ConfigurationStrings.ErrorCantUnprotectData, e );
					}
				}
			}

			/// <summary>
			/// RSA with 2048-bit keys passed around as CSP blobs; true selects OAEP padding, which
			/// with a 2048-bit key fits at most 214 bytes, enough for a 57-byte master key blob.
			/// </summary>
			private static class MasterKeyEncryptor
			{
				private const int keySize = 2048;

				public static byte[] Encrypt( byte[] data, byte[] publicKey )
				{
					using( var provider = new RSACryptoServiceProvider() )
					{
						provider.ImportCspBlob( publicKey );
						return provider.Encrypt( data, true );
					}
				}

				public static byte[] Decrypt( byte[] data, byte[] privateKey )
				{
					using( var provider = new RSACryptoServiceProvider() )
					{
						provider.ImportCspBlob( privateKey );
						return provider.Decrypt( data, true );
					}
				}

				public static Tuple<byte[], byte[]> GenerateKeyPair()
				{
					using( var provider = new RSACryptoServiceProvider( keySize ) )
					{
						// false exports only the public parameters; true includes the private
						// ones.
						var publicKey = provider.ExportCspBlob( false );
						var privateKey = provider.ExportCspBlob( true );

						return new Tuple<byte[], byte[]>( publicKey, privateKey );
					}
				}
			}
		}

		/// <summary>
		/// Holds an AES key and IV and converts them to and from a versioned blob: version byte,
		/// 4-byte key length, key, 4-byte IV length, IV.
		/// </summary>
		private class MasterKey
		{
			private byte[] key;
			private byte[] iv;

			private const byte blobVersion = 1;

			public MasterKey( byte[] key, byte[] iv )
			{
				this.key = key;
				this.iv = iv;
			}

			public MasterKey( byte[] blob )
			{
				FromByteArray( blob );
			}

			public byte[] Key
			{
				get { return key; }
				private set { key = value; }
			}

			public byte[] Iv
			{
				get { return iv; }
				private set { iv = value; }
			}

			public byte[] ToByteArray()
			{
				int keyByteSize = ( Key != null ) ? Key.Length : 0;
				int ivByteSize = ( Iv != null ) ? Iv.Length : 0;

				// Example: a 32-byte key and a 16-byte IV give 1 + 4 + 32 + 4 + 16 = 57 bytes.
				byte[] blob = new Byte[1 + 4 + keyByteSize + 4 + ivByteSize];

				int offset = 0;
				blob[offset++] = blobVersion;

				// Lengths are written with BitConverter, so byte order follows the machine;
				// FromByteArray reads them back the same way.
				Array.Copy( BitConverter.GetBytes( keyByteSize ), 0, blob, offset, 4 );
				offset += 4;
				if( Key != null )
				{
					Array.Copy( Key, 0, blob, offset, Key.Length );
					offset += Key.Length;
				}

				Array.Copy( BitConverter.GetBytes( ivByteSize ), 0, blob, offset, 4 );
				offset += 4;
				if( Iv != null )
				{
					Array.Copy( Iv, 0, blob, offset, Iv.Length );
				}

				return blob;
			}

			private void FromByteArray( byte[] blob )
			{
				Key = null;
				Iv = null;

				// A null or empty blob leaves both parts null.
				if( blob.IsNullOrEmpty() )
				{
					return;
				}

				int offset = 0;

				// Any version byte other than 1 is rejected with FormatException.
				if( blob[offset++] != blobVersion ) { throw new FormatException(); }

				int keyByteSize = BitConverter.ToInt32( blob, offset );
				offset += 4;
				// A zero length leaves the part null, matching what ToByteArray writes for a null
				// part.
				if( keyByteSize > 0 )
				{
					Key = new byte[keyByteSize];
					Array.Copy( blob, offset, Key, 0, keyByteSize );
					offset += keyByteSize;
				}

				int ivByteSize = BitConverter.ToInt32( blob, offset );
				offset += 4;
				if( ivByteSize > 0 )
				{
					Iv = new byte[ivByteSize];
					Array.Copy( blob, offset, Iv, 0, ivByteSize );
				}
			}
		}

		/// <summary>
		/// Keeps key blobs DPAPI-protected in memory with per-instance random entropy; each get
		/// unprotects on demand and builds a new MasterKey.
		/// </summary>
		private class MasterKeyProtectedCache
		{
			byte[] currentKeyProtected;
			byte[] priorKeyProtected;
			byte[] entropy;

			public bool HasCurrentKey()
			{
				return currentKeyProtected != null;
			}

			public void SetCurrentKey( MasterKey key )
			{
				this.currentKeyProtected = ( key == null ) ? null : Protect( key.ToByteArray() );
			}

			public MasterKey GetCurrentKey()
			{
				return currentKeyProtected == null
					? null
					: new MasterKey( Unprotect( this.currentKeyProtected ) );
			}

			public void SetPriorKey( MasterKey key )
			{
				this.priorKeyProtected = ( key == null ) ? null : Protect( key.ToByteArray() );
			}

			public MasterKey GetPriorKey()
			{
				return priorKeyProtected == null
					? null
					: new MasterKey( Unprotect( this.priorKeyProtected ) );
			}

			private byte[] Protect( byte[] data )
			{
				return ProtectedData.Protect( data, GetEntropy(), DataProtectionScope.CurrentUser );
			}

			private byte[] Unprotect( byte[] data )
			{
				return ProtectedData.Unprotect( data, GetEntropy(), DataProtectionScope.CurrentUser );
			}

			private byte[] GetEntropy()
			{
				if( entropy == null )
				{
					// A Guid gives 16 bytes, the block size ProtectedMemory requires; the entropy
					// stays encrypted in memory and is unprotected only in a returned copy.
					entropy = Guid.NewGuid().ToByteArray();
					ProtectedMemory.Protect( entropy, MemoryProtectionScope.SameProcess );
				}

				var copy = new byte[entropy.Length];
				entropy.CopyTo( copy, 0 );
				ProtectedMemory.Unprotect( copy, MemoryProtectionScope.SameProcess );

				return copy;
			}
		}

		private sealed class EncryptedData
		{
			string category;
			string id;
			AdsPath path;
			IAdmObject dataObject;

			internal EncryptedData( AdsPath path )
			{
				if( path == null )
				{
					throw new ArgumentNullException( "path" );
				}

				this.path = path;
			}

			internal EncryptedData( string category, string id )
			{
				ExceptionHelper.ThrowIfNullOrEmpty( category, "category" );
				ExceptionHelper.ThrowIfNullOrEmpty( id, "id" );

				this.category = category;
				this.id = id;
			}

			public string Id
			{
				get
				{
					// From a path, the id is the unescaped value of the leaf RDN.
					if( string.IsNullOrEmpty( id ) )
					{
						if( path == null )
						{
							throw new InvalidOperationException();
						}
						DN dn = new DN( path.DN );
						id = Rdn.UnescapeAttributeValue( dn.Leaf.Value );
					}

					return id;
				}
			}

			public string Category
			{
				get
				{
					// From a path, the category is the unescaped value of the parent RDN.
					if( string.IsNullOrEmpty( category ) )
					{
						if( path == null )
						{
							throw new InvalidOperationException();
						}
						DN dn = new DN( path.DN );
						DN parent = dn.Parent;
						category = Rdn.UnescapeAttributeValue( parent.Leaf.Value );
					}

					return category;
				}
			}

			public string DisplayName
			{
				get
				{
					// Any failure while deriving the names yields the not-available text, so
					// logging an item never throws here.
					try
					{ return ( Category + '\\' + Id ); }
					catch( Exception )
					{
						return Strings.NotAvailable;
					}
				}
			}

			private AdsPath Path
			{
				get
				{
					if( this.path == null )
					{
						if( string.IsNullOrEmpty( id ) || string.IsNullOrEmpty( category ) )
						{
							throw new InvalidOperationException();
						}

						var categoryPath = CreateCategoryPath( Category );
						string nameRdn = "CN=" + Rdn.EscapeAttributeValue( Id );

						this.path = categoryPath.CreateChildPath( nameRdn );
					}
					return this.path;
				}
			}

			private IAdmObject DataObject
			{
				get
				{
					// The bound object is cached for the lifetime of this instance.
					return dataObject ?? ( dataObject = AdmObjectBinder.BindToObject( Path ) );
				}
			}

			public bool Exists()
			{
				return AdsiHelper.DoesObjectExist( Path );
			}

			/// <summary>
			/// All three values are required; the object and its category container are created
			/// when absent, and the attributes are written with one SetInfo.
			/// </summary>
			public void Set( byte[] encryptedValue, byte[] valueId, byte[] encryptionKeyId )
			{
				if( encryptedValue == null ) { throw new ArgumentNullException( "encryptedValue" ); }
				if( valueId == null ) { throw new ArgumentNullException( "valueId" ); }
				if( encryptionKeyId == null ) { throw new ArgumentNullException( "encryptionKeyId" ); }

				EnsureExists();

				DataObject.Put( "adm-EncryptedValue", encryptedValue );
				DataObject.Put( "adm-ValueId", valueId );
				DataObject.Put( "adm-EncryptionKeyId", encryptionKeyId );
				DataObject.SetInfo();
			}

			public byte[] GetValue()
			{
				// Each getter checks existence first, costing a directory lookup per call, and
				// returns null for a missing item.
				if( !Exists() )
				{
					return null;
				}

				return AdsiHelper.GetAttributeValue<byte[]>( DataObject, "adm-EncryptedValue", null );
			}

			public byte[] GetValueId()
			{
				if( !Exists() )
				{
					return null;
				}

				return AdsiHelper.GetAttributeValue<byte[]>( DataObject, "adm-ValueId", null );
			}

			public byte[] GetEncryptionKeyId()
			{
				if( !Exists() )
				{
					return null;
				}

				return AdsiHelper.GetAttributeValue<byte[]>( DataObject, "adm-EncryptionKeyId", null );
			}

			public void Delete()
			{
				AdsiHelper.DeleteEntryIfExist( Path );
			}

			public static AdsPath CreateCategoryPath( string category )
			{
				ExceptionHelper.ThrowIfNullOrEmpty( category, "category" );

				string categoryName = "CN=" + Rdn.EscapeAttributeValue( category );
				return ReplicableSecureStorage.DataContainerPath.CreateChildPath( categoryName );
			}

			private void EnsureExists()
			{
				if( Exists() )
				{
					return;
				}

				// The parent of the item's DN is the category container, created on the same
				// server as the item path.
				var currentPath = new DN( Path.DN );
				AdsiHelper.EnsureContainerExists( new AdsPath( Path.Server, currentPath.Parent.ToString() ), null );

				AdsiHelper.EnsureObjectExists( Path, "adm-EncryptedData", null );
			}
		}

		/// <summary>
		/// AES with the master key's key and IV; the plaintext is prefixed with its SHA-256 hash,
		/// which Decrypt verifies.
		/// </summary>
		private static class DataEncryptor
		{
			public static MasterKey CreateMasterKey()
			{
				using( var aesProvider = Aes.Create() )
				{
					// Aes.Create defaults to a 256-bit key and a 128-bit IV, so a new master key
					// has 32 plus 16 bytes.
					return new MasterKey( aesProvider.Key, aesProvider.IV );
				}
			}

			public static byte[] Encrypt( byte[] data, MasterKey key )
			{
				if( data == null ) { throw new ArgumentNullException( "data" ); }
				if( key == null ) { throw new ArgumentNullException( "key" ); }

				using( var aesProvider = Aes.Create() )
				{
					aesProvider.Key = key.Key;
					aesProvider.IV = key.Iv;

					var encryptor = aesProvider.CreateEncryptor( aesProvider.Key, aesProvider.IV );
					using( var hashProvider = SHA256.Create() )
					{
						// Example: 10 data bytes become 32 hash bytes plus 10 = 42 bytes, which
						// CBC with PKCS7 padding, the Aes defaults, pads to 48.
						var dataSign = hashProvider.ComputeHash( data ).Concat( data ).ToArray();
						return encryptor.TransformFinalBlock( dataSign, 0, dataSign.Length );
					}
				}
			}

			public static byte[] Decrypt( byte[] data, MasterKey key )
			{
				if( data == null ) { throw new ArgumentNullException( "data" ); }
				if( key == null ) { throw new ArgumentNullException( "key" ); }

				using( var aesProvider = Aes.Create() )
				{
					aesProvider.Key = key.Key;
					aesProvider.IV = key.Iv;

					var decryptor = aesProvider.CreateDecryptor( aesProvider.Key, aesProvider.IV );
					// Padding errors from a wrong key surface here as CryptographicException,
					// which GetData catches to try the prior key.
					byte[] encryptedData = decryptor.TransformFinalBlock( data, 0, data.Length );

					using( var hashProvider = SHA256.Create() )
					{
						var hashLength = hashProvider.HashSize / 8;
						// The decrypted plaintext must be longer than the 32-byte hash.
						if( encryptedData.Length <= hashLength )
						{
							throw new CryptographicException( AdaxesStrings.InvalidDataSignature );
						}

						byte[] decryptedData = new byte[encryptedData.Length - hashLength];
						Array.Copy( encryptedData, hashLength, decryptedData, 0, decryptedData.Length );

						var hash = hashProvider.ComputeHash( decryptedData );
						// All 32 hash bytes must match; a mismatch, as when a wrong key happens to
						// yield valid padding, throws CryptographicException.
						for( int i = 0; i < hashLength; i++ )
						{
							if( encryptedData[i] != hash[i] )
							{
								throw new CryptographicException( AdaxesStrings.InvalidDataSignature );
							}
						}

						return decryptedData;
					}
				}
			}
		}

		/// <summary>
		/// Reads the backend instance list once per object and answers from that copy; callers
		/// wanting a fresh list create a new set.
		/// </summary>
		private class AdaxesConfigurationSet
		{
			public bool MultiServerEnvironment
			{
				// More than one backend instance counts as multi-server; one or zero does not.
				get { return this.BackendInstances.Count > 1; }
			}

			private IList<AdamInstance> backendInstances;

			public IList<AdamInstance> BackendInstances
			{
				get
				{
					return backendInstances ?? ( backendInstances = BackendInfo.Instance.AdamInstance.ConfigurationSet.FindInstances() );
				}
			}

			/// <summary>
			/// Host names are compared ignoring case.
			/// </summary>
			public bool IsServiceInstalled( string serviceDnsHostName )
			{
				foreach( AdamInstance instance in this.BackendInstances )
				{
					if( StringComparer.OrdinalIgnoreCase.Equals( instance.DnsHostName, serviceDnsHostName ) )
					{
						return true;
					}
				}

				return false;
			}
		}
	}
}
