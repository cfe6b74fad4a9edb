namespace Daldalio.Adaxes.Adsi.CloudServices
{
    public enum M365ErrorCode : int
    {
        General = 0,
        /// <summary>
        /// ObjectConflict is 1 and InvalidResource is 2 by implicit numbering after General = 0.
        /// </summary>
        ObjectConflict,
        InvalidResource,
        ExchangeOnlineMailboxServiceDisabled = 3,
        NotBoundToTenant = 4,
        ConnectionTimeout = 5,
    }
}
