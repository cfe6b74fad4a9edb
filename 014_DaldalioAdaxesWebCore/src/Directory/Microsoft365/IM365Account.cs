/*
 * Microsoft 365 side of an account: its tenant and object id, with its properties read
 * asynchronously but modified synchronously.
 */
using System;
using System.Threading.Tasks;


namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
    public interface IM365Account
    {
        string GetAssociatedTenant();
        Guid GetM365ObjectId();

        Task<M365AccountProperties> GetM365PropertiesAsync();
        void SetM365Properties(M365AccountPropertiesModification modification);
    }
}
