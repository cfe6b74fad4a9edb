namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    /// <summary>
    /// Represents a managed domain status type.
    /// </summary>
    public enum ManagedDomainStatusType
    {
        /// <summary>
        /// Represents an inactive managed connector service.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// Represents an unregistered managed connector service.
        /// </summary>
        Unregistered = 1,

        /// <summary>
        /// Represents an operating managed connector service.
        /// </summary>
        Operating = 2,
    }
}
