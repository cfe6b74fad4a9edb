namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Types of credentials used to access a managed domain.
    /// </summary>
    public enum DomainCredentialType
    {
        /// <summary>
        /// OnPremiseNetworkCredential is zero, so an unset value means on-premises credentials.
        /// </summary>
        OnPremiseNetworkCredential = 0,
        AzureApplicationCredential = 1,
    }
}
