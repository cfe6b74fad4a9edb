/*
 * Keeps INtdsSchema objects in a file-backed cache keyed by each schema's context identifier, by
 * overriding the hooks of the generic ObjectsCache base. The overrides supply the key of a schema,
 * the subfolder name, and a mutex name and file name, both built from the key's hash code. A
 * failed load yields null. A failed save or delete goes either to the base handlers or, when the
 * constructor flag is set, only to an error log entry.
 */
using System;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Provides functions for storing schemas in cache.
	/// </summary>
	internal class NtdsSchemaCache : ObjectsCache<NtdsContextIdentifier, INtdsSchema>
	{
		#region private members
		/// <summary>
		/// Set once in the constructor; it is read only by the save and delete failure handlers, so
		/// load failures are handled the same way either way.
		/// </summary>
		private readonly bool reportErrorsToLogOnly;
		#endregion


		#region constructors
		/// <summary>
		/// The constructor for the NTDS schema cache
		/// </summary>
		public NtdsSchemaCache() : this(false) { }

		/// <summary>
		/// The constructor for the NTDS schema cache.
		/// </summary>
		/// <param name="reportErrorsToLogOnly">If the parameter is <b>true</b> errors while saving or deleting cache files will be logged only;
		/// if the parameter is <b>false</b> these errors will be handled by the base cache.</param>
		public NtdsSchemaCache(bool reportErrorsToLogOnly)
		{
			this.reportErrorsToLogOnly = reportErrorsToLogOnly;
		}
		#endregion


		#region ObjectsCache<NtdsContextIdentifier,INtdsSchema> implementation
		protected override bool UseTempFolderToCacheFile
		{
			get { return true; }
		}

		/// <summary>
		/// The cache key is the schema's own context identifier, so a schema with a null ContextId
		/// yields a null key.
		/// </summary>
		protected override NtdsContextIdentifier GetKey(INtdsSchema obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			return obj.ContextId;
		}

		protected override string CacheSubFolderName
		{
			get { return "SchemaCache"; }
		}

		protected override string GetMutexName(NtdsContextIdentifier key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// Joins the key type's GUID in "N" form (32 hex digits, no hyphens) and the key's hash
			// code in uppercase hex; a hash of 255 gives "...-FF", and -1 gives "...-FFFFFFFF".
			return key.GetType().GUID.ToString("N") + "-" + key.GetHashCode().ToString("X", CultureInfo.InvariantCulture);
		}

		protected override string GetCacheFileName(NtdsContextIdentifier key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// The name depends only on the key's hash code, so keys with equal hash codes map to
			// the same file; a hash of 255 gives "FF.SerializedObject".
			return key.GetHashCode().ToString("X", CultureInfo.InvariantCulture) + ".SerializedObject";
		}

		protected override INtdsSchema HandleLoadFileException(string cacheFilePath, Exception exception)
		{
			// Every load failure, whatever the exception, is turned into a null result instead of
			// being rethrown.
			return null;
		}

		protected override void HandleSaveFileException(string cacheFilePath, Exception exception)
		{
			// The argument checks run before the flag is read, so null arguments throw in both
			// modes.
			if (cacheFilePath == null)
			{
				throw new ArgumentNullException("cacheFilePath");
			}

			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			if (!this.reportErrorsToLogOnly)
			{
				base.HandleSaveFileException(cacheFilePath, exception);
				return;
			}

			string errorMessage;

			// An access denial gets a message naming the current user, the file and its folder;
			// any other exception gets a message with the file path and the exception's own text.
			if (exception is UnauthorizedAccessException)
			{
				errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					ServerInfoStrings.SchemaCacheFileCanNotBeCreatedTemplate,
					AdaxesEnvironment.CurrentUsername,
					cacheFilePath,
					Path.GetDirectoryName(cacheFilePath));
			}
			else
			{
				errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					ServerInfoStrings.SchemaCacheFileCanNotBeSaveGeneralTemplate,
					cacheFilePath,
					exception.Message);
				errorMessage = FormattedMessageUtils.EnsureAccuracy(errorMessage);
			}

			// In log-only mode the failure ends here as an error entry and nothing is thrown to
			// the caller.
			Logger.Log(MessageType.Error, errorMessage);
		}

		protected override void HandleDeleteFileException(string cacheFilePath, Exception exception)
		{
			if (cacheFilePath == null)
			{
				throw new ArgumentNullException("cacheFilePath");
			}

			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			if (!this.reportErrorsToLogOnly)
			{
				base.HandleDeleteFileException(cacheFilePath, exception);
				return;
			}

			string errorMessage;

			// Same split as the save handler, but it uses the removal message templates.
			if (exception is UnauthorizedAccessException)
			{
				errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					ServerInfoStrings.SchemaCacheFileCanNotBeRemovedTemplate,
					AdaxesEnvironment.CurrentUsername,
					cacheFilePath,
					Path.GetDirectoryName(cacheFilePath));
			}
			else
			{
				errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					ServerInfoStrings.SchemaCacheFileCanNotBeRemovedGeneralTemplate,
					cacheFilePath,
					exception.Message);
				errorMessage = FormattedMessageUtils.EnsureAccuracy(errorMessage);
			}

			Logger.Log(MessageType.Error, errorMessage);
		}
		#endregion
	}

}
