using System;
using System.Net;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

/// <summary>
/// Contains settings for creation a PowerShell command executor for the Exchange On-Premises.
/// </summary>
internal class OnPremiseExchangePSCommandExecutorParams : PSCommandExecutorParams
{
    /// <summary>
    /// Creates an instance of the <see cref="OnPremiseExchangePSCommandExecutorParams"/> class.
    /// </summary>
    public OnPremiseExchangePSCommandExecutorParams(
        OnPremiseExchangeOrganization organization,
        NetworkCredential credential
    )
    {
        Organization = organization;
        Credential = credential;
    }

    /// <summary>
    /// Gets the organization in which executor is created.
    /// </summary>
    public OnPremiseExchangeOrganization Organization { get; }

    /// <summary>
    /// Gets the credential to use in a PowerShell session.
    /// If <see langword="null"/>, the caller credential is used.
    /// </summary>
    public NetworkCredential Credential { get; }

    public override PSCommandExecutorId CreateExecutorId()
    {
        return new OnPremisePSCommandExecutorId(this);
    }

    /// <summary>
    /// Cache key for executors. Two ids are equal when they share the forest name and user name,
    /// both compared without regard to case, so credentials for the same user reuse one session.
    /// </summary>
    private class OnPremisePSCommandExecutorId : PSCommandExecutorId
    {
        private readonly OnPremiseExchangeOrganization organization;
        private readonly string username;

        public OnPremisePSCommandExecutorId(OnPremiseExchangePSCommandExecutorParams parameters)
        {
            organization = parameters.Organization;
            // The user name is read once here so that the key stays fixed even if the credential
            // object changes later.
            username = NetworkCredentialHelper.ExtractUserName(parameters.Credential);
        }

        /// <summary>
        /// Lets the factory find and drop executors whose organization has been removed from
        /// configuration.
        /// </summary>
        public override Guid OrganizationId => organization.ObjectGuid;

        protected override bool Equals(PSCommandExecutorId other)
        {
            var id = other as OnPremisePSCommandExecutorId;
            if (id == null)
                return false;

            if (!StringComparer.OrdinalIgnoreCase.Equals(organization.ForestName, id.organization.ForestName))
                return false;
            if (!StringComparer.OrdinalIgnoreCase.Equals(username, id.username))
                return false;
            return true;
        }

        /// <summary>
        /// Uses the same case-insensitive comparer as Equals, so equal ids always hash alike.
        /// </summary>
        protected override int GetHashCodeCore() =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(organization.ForestName) * 397
            ^ StringComparer.OrdinalIgnoreCase.GetHashCode(username);
    }
}
