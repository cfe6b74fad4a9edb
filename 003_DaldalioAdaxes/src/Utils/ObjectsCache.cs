using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{

	/// <summary>
	/// Disk cache of one BinaryFormatter file per key. Every file operation runs under a named
	/// mutex from GetMutexName, so derived classes must map each key to the same mutex name
	/// wherever it is accessed.
	/// </summary>
	internal abstract class ObjectsCache<K, T>
	{
		#region Public methods

		// Returns information on cache item
		public ObjectsCacheItemInfo GetItemInfo(K key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// The existence check holds the mutex so it cannot interleave with a Save or Revoke of
			// the same key.
			using (CacheFileSynchronizer fileSynchronizer = new CacheFileSynchronizer(this, key))
			{
				if (!File.Exists(fileSynchronizer.CacheFilePath))
				{
					// A missing item is reported as not existing, with DateTime.MinValue as its
					// modification time.
					return new ObjectsCacheItemInfo(false, DateTime.MinValue);
				}
				FileInfo cacheFileInfo = new FileInfo(fileSynchronizer.CacheFilePath);
				return new ObjectsCacheItemInfo(true, cacheFileInfo.LastWriteTime);
			}
		}

		// Load an instance of T from cache file
		public T Load(K key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			using (CacheFileSynchronizer fileSynchronizer = new CacheFileSynchronizer(this, key))
			{
				T result;
				try
				{
					using (Stream stream = new FileStream(fileSynchronizer.CacheFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						IFormatter formatter = GetFormatter();
						result = (T)formatter.Deserialize(stream);
					}
				}
				catch (Exception ex)
				{
					// A missing file is also handled here, as FileNotFoundException, so overrides
					// decide what a cache miss returns.
					return HandleLoadFileException(fileSynchronizer.CacheFilePath, ex);
				}
				// Called only after a successful deserialization, while the mutex is still held.
				OnCacheFileLoaded(fileSynchronizer.CacheFilePath);
				return result;
			}
		}

		// Save an instance of T into cache
		public void Save(T obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			K key = GetKey(obj);
			Save(key, obj);
		}

		// Save an instance of T into cache
		// using the specified key
		// the key can be specified explicitly 
		// if it differs from the one that can be
		// determined by GetKey()
		public void Save(K key, T obj)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			using (CacheFileSynchronizer fileSynchronizer = new CacheFileSynchronizer(this, key))
			{
				try
				{
					string cacheFileDirectory = Path.GetDirectoryName(fileSynchronizer.CacheFilePath);
					if (!System.IO.Directory.Exists(cacheFileDirectory))
					{
						System.IO.Directory.CreateDirectory(cacheFileDirectory);
					}
					// OpenOrCreate does not truncate, so a shorter payload leaves old bytes at the
					// end of the file. FileShare.None blocks other readers while the write is in
					// progress.
					using (Stream stream = new FileStream(fileSynchronizer.CacheFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
					{
						IFormatter formatter = GetFormatter();
						formatter.Serialize(stream, obj);
					}
				}
				catch (Exception ex)
				{
					HandleSaveFileException(fileSynchronizer.CacheFilePath, ex);
				}
			}
		}

		// Remove the cache file associated with the key from cache
		public void Revoke(T obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			Revoke(GetKey(obj));
		}

		// Remove the cache file associated with the key from cache
		public void Revoke(K key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			using (CacheFileSynchronizer fileSynchronizer = new CacheFileSynchronizer(this, key))
			{
				try
				{
					if (!System.IO.Directory.Exists(Path.GetDirectoryName(fileSynchronizer.CacheFilePath)))
					{
						// A missing cache folder means there is nothing to delete. File.Delete
						// itself does not throw for a missing file.
						return;
					}
					File.Delete(fileSynchronizer.CacheFilePath);
				}
				catch (Exception ex)
				{
					HandleDeleteFileException(fileSynchronizer.CacheFilePath, ex);
				}
			}
		}

		#endregion

		#region Protected properties

		protected abstract string CacheSubFolderName { get; }

		#endregion

		#region Protected members

		// Returns name of the cache file by key
		protected abstract string GetCacheFileName(K key);

		// Returns the key of the item stored in cache
		protected abstract K GetKey(T obj);

		// Returns the name of mutex used to synchronize file access
		protected abstract string GetMutexName(K key);

		// Returns path to cache folder
		protected internal string GetCacheFolderPath()
		{
			return GetCacheFolderPath(this.UseTempFolderToCacheFile, CacheSubFolderName);
		}

		// Returns path to cache folder
		protected internal static string GetCacheFolderPath(bool useTempFolderToCacheFile, string cacheSubFolderName)
		{
			if (cacheSubFolderName == null)
			{
				throw new ArgumentNullException("cacheSubFolderName");
			}

			// The result always ends with a separator, e.g. "<appdata>\Sub\" for subfolder "Sub".
			string[] parts = new string[4];
			if (useTempFolderToCacheFile)
			{
				parts[0] = AdaxesEnvironment.GetTempApplicationDataDirectory(false);
			}
			else
			{
				parts[0] = AdaxesEnvironment.GetLocalApplicationDataDirectory(false);
			}
			parts[1] = Path.DirectorySeparatorChar.ToString();
			parts[2] = cacheSubFolderName;
			parts[3] = Path.DirectorySeparatorChar.ToString();

			return String.Concat(parts);
		}

		// Called when an attempt to read information from cache file fails
		// Descendant may return default data from here or throw an exception
		// The original exception can be gotten in the "exception" param
		// "cacheFilePath" is path to file that was used to cache the information
		//		but will never be used again
		protected virtual T HandleLoadFileException(string cacheFilePath, Exception exception)
		{
			throw new SerializationException(String.Format(
				CultureInfo.InvariantCulture,
				Strings.ErrorCannotLoadObjectFromCacheTemplate,
				cacheFilePath),
				exception);
		}

		// Called when an attempt to save information to cache file fails
		// Descendant may override this method to handle exception as it likes
		// The  cached information still remains valid
		// Default implementation always throws an exception
		protected virtual void HandleSaveFileException(string cacheFilePath, Exception exception)
		{
			throw new SerializationException(String.Format(
				CultureInfo.InvariantCulture,
				Strings.ErrorCannotSaveObjectToCacheTemplate,
				cacheFilePath),
				exception);
		}

		// Called when an attempt to delete cache file fails
		// Descendant may override this method to suppress the exception
		// The cached information still remains valid
		// Default implementation rethrows the exception 
		protected virtual void HandleDeleteFileException(string cacheFilePath, Exception exception)
		{
			// Rethrowing with "throw exception" resets the stack trace to this line.
			throw exception;
		}

		// Called when a file with cached information is read from the cache folder
		// It is usefull if additional actions must be performed on cached file
		// ("touching" the file for example)
		protected virtual void OnCacheFileLoaded(string cacheFilePath)
		{
		}

		// Indicates whether cache file must be stored in the temp foldder 
		// or in the common App data folder
		protected abstract bool UseTempFolderToCacheFile { get; }

		#endregion

		#region Private methods

		// Returns path to cache file associated with the key
		private string GetCacheFilePath(K key)
		{
			return Path.Combine(GetCacheFolderPath(), GetCacheFileName(key));
		}

		private static IFormatter GetFormatter()
		{
			return new BinaryFormatter();
		}

		private void ThrowFileWaitTimeoutException(K key)
		{
			throw new TimeoutException(String.Format(
				CultureInfo.InvariantCulture,
				Strings.ErrorWaitForCacheFileTimeoutTemplate,
				GetCacheFileName(key)));
		}

		#endregion

		#region CacheFileSynchronizer

		/// <summary>
		/// Holds the per-key named mutex for the lifetime of a using block; the constructor either
		/// acquires it or throws TimeoutException.
		/// </summary>
		private sealed class CacheFileSynchronizer : IDisposable
		{
			#region Constructors

			public CacheFileSynchronizer(ObjectsCache<K, T> parentCache, K key)
			{
				this.parentCache = parentCache;
				cacheFilePath = this.parentCache.GetCacheFilePath(key);
				mutexName = this.parentCache.GetMutexName(key);
				// The mutex is created unowned. A named mutex is shared across processes, so cache
				// files are serialized system-wide.
				mutex = new Mutex(false, mutexName);
				if (!mutex.WaitOne(waitForFileTime, false))
				{
					// The handle is closed before throwing, because a constructor that throws
					// never reaches Dispose.
					mutex.Close();
					this.parentCache.ThrowFileWaitTimeoutException(key);
				}
			}

			#endregion

			#region Public properties

			public string CacheFilePath
			{
				get { return cacheFilePath; }
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing)
			{
				if (disposed)
					return;

				if (disposing)
				{
					// ReleaseMutex must run on the thread that acquired the mutex, so an instance
					// must not be disposed from another thread.
					mutex.ReleaseMutex();
					mutex.Close();
					mutex = null;
				}

				disposed = true;
			}

			private readonly ObjectsCache<K, T> parentCache;
			private Mutex mutex;
			private readonly string mutexName;
			private readonly string cacheFilePath;
			private bool disposed;

			#endregion
		}
		#endregion

		#region Constants

		/// <summary>
		/// The timeout is in milliseconds, 5000 being 5 seconds.
		/// </summary>
		private const int waitForFileTime = 5000;

		#endregion
	}
}
