/*
 * Declares the store for legacy authentication tickets: lookup by string id, adding with a
 * lifetime, removal, key generation and renewal.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    using System;

    public interface IAuthTicketLegacyStorage
    {
        bool TryGetValue(string id, out AuthTicketLegacyHolder authTicket);

        void AddTicket(AuthTicketLegacyHolder authTicket, TimeSpan lifeTime);

        bool Remove(string id);

        string GenerateKey();

        void RenewTicket(string id);
    }
}
