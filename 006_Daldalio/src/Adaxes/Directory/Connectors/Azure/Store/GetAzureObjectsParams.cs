/*
 * Carries one flag option that is passed along with Azure object queries.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    public class GetAzureObjectsParams
    {
        public bool WaitingForSyncAfterRestore { get; set; }
    }
}
