using System;

namespace Daldalio.Adaxes.Web.Core.Utils.Logging
{
	/// <summary>
	/// Message IDs for web.
	/// </summary>
	public static class WebLogMessageIds
	{
		/// <summary>
		/// Error occurred during configuration receiving operation.
		/// </summary>
		public const int ErrorGetConfiguration = 10000;

		/// <summary>
		/// Error occurred during getting the self-service modules information.
		/// </summary>
		public const int ErrorGetSelfServiceInfo = 10001;

		/// <summary>
		/// Issue with comparison between a username and its domain.
		/// </summary>
		public const int ErrorUseDefaultDomain = 10002;

		/// <summary>
		/// Failed to determine configuration availability.
		/// </summary>
		public const int FailedDetermineConfigurationAvailability = 10003;

		/// <summary>
		/// Failed to determine configuration availability, for specified name.
		/// </summary>
		public const int FailedDetermineConfigurationAvailabilityNoName = 10004;

		/// <summary>
		/// More than one custom command specified with the same ID.
		/// </summary>
		public const int WarningMoreThanOneCustomCommandWithSameId = 10005;

		/// <summary>
		/// Error occurred during reading from a file.
		/// </summary>
		public const int ErrorReadFile = 10006;

		/// <summary>
		/// Error occurred during writing into a file.
		/// </summary>
		public const int ErrorWriteFile = 10007;

		/// <summary>
		/// Error occurred during cleanup of obsolete files.
		/// </summary>
		public const int ErrorCleanupObsoleteFiles = 10008;

		/// <summary>
		/// Error occurred while creating directory.
		/// </summary>
		public const int ErrorCreateDirectory = 10009;

		/// <summary>
		/// Error occurred during cleanup of obsolete files in blob storage.
		/// </summary>
		public const int ErrorCleanupBlobStorageObsoleteFiles = 10010;

		/// <summary>
		/// Error occurred during cleanup of obsolete files in self cleaning container.
		/// </summary>
		public const int SelfCleaningContainerFailedCleanup = 10011;

		/// <summary>
		/// Failed to parse HTTP header <see cref="HttpHeaders.FavoritesStatus"/>.
		/// </summary>
		public const int ErrorParseHttpHeader = 10012;

		/// <summary>
		/// Failed to update favorites in bulk.
		/// </summary>
		public const int FailedUpdateFavorites = 10013;

		/// <summary>
		/// Failed to update Adaxes service cache.
		/// </summary>
		public const int ErrorUpdateAdaxesServiceCache = 10014;

		/// <summary>
		/// Unhandled exception.
		/// </summary>
		public const int UnhandledException = 10099;

		/// <summary>
		/// Returns a message by its ID.
		/// </summary>
		/// <param name="id">The message ID.</param>
		/// <returns>The message template.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The specified ID is not in <see cref="WebLogMessageIds"/>.
		/// </exception>
		public static string GetMessage(int id)
		{
			// Every constant must have a case here; a new ID without one throws
			// ArgumentOutOfRangeException when it is logged.
			switch (id)
			{
				case ErrorGetConfiguration:
					return Resources.LogStrings.ErrorGetConfigurationTemplate;
				case ErrorGetSelfServiceInfo:
					return Resources.LogStrings.ErrorGetSelfServiceInfoTemplate;
				case ErrorUseDefaultDomain:
					return Resources.LogStrings.ErrorUseDefaultDomainTemplate;
				case FailedDetermineConfigurationAvailability:
					return Resources.LogStrings.FailedDetermineConfigurationAvailability;
				case FailedDetermineConfigurationAvailabilityNoName:
					return Resources.LogStrings.FailedDetermineConfigurationAvailabilityNoName;
				case WarningMoreThanOneCustomCommandWithSameId:
					return Resources.LogStrings.WarningMoreThanOneCustomCommandWithSameID;
				case ErrorReadFile:
					return Resources.LogStrings.ErrorReadFile;
				case ErrorWriteFile:
					return Resources.LogStrings.ErrorWriteFile;
				case ErrorCleanupObsoleteFiles:
					return Resources.LogStrings.ErrorCleanupObsoleteFiles;
				case ErrorCreateDirectory:
					return Resources.LogStrings.ErrorCreateDirectory;
				case ErrorCleanupBlobStorageObsoleteFiles:
					return Resources.LogStrings.ErrorCleanupBlobStorageObsoleteFiles;
				case SelfCleaningContainerFailedCleanup:
					return Resources.LogStrings.SelfCleaningContainerFailedCleanup;
				case ErrorParseHttpHeader:
					return Resources.LogStrings.ErrorParseHttpHeaderTemplate;
				case FailedUpdateFavorites:
					return Resources.LogStrings.FailedUpdateFavoritesTemplate;
				case ErrorUpdateAdaxesServiceCache:
					return Resources.LogStrings.ErrorUpdateAdaxesServiceCacheTemplate;
				case UnhandledException:
					return Resources.LogStrings.UnhandledException;
				default:
					throw new ArgumentOutOfRangeException(nameof(id), id, "Unknown Web log message ID.");
			}
		}
	}
}
