/*
 * Immutable status for a domain cache. The shared Ready and Initializing instances carry no error,
 * and CreateError makes an Error status holding a message. Because the constructor is private,
 * these are the only ways to obtain a status.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal class AzureADDomainCacheStatus
	{
		private AzureADDomainCacheStatus(AzureADDomainCacheStatusType statusType, string error)
		{
			StatusType = statusType;
			Error = error;
		}

		public static AzureADDomainCacheStatus CreateError(string error) => new(AzureADDomainCacheStatusType.Error, error);

		public static readonly AzureADDomainCacheStatus Ready = new(AzureADDomainCacheStatusType.Ready, null);
		public static readonly AzureADDomainCacheStatus Initializing = new(AzureADDomainCacheStatusType.Initializing, null);

		public AzureADDomainCacheStatusType StatusType
		{
			get;
		}

		public string Error
		{
			get;
		}
	}
}
