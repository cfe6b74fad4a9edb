/*
 * Contract for an Office 365 account: its tenant, reading properties asynchronously, validating
 * license changes into a string array, and setting properties.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Web.Core.Directory.O365 {
    public interface IO365Account {
        string GetAssociatedTenant();
        Task<O365AccountProperties> GetO365AccountPropertiesAsync();
        string[] ValidateServicesAsync(O365LicenseModification[] licenseModification);
        void SetO365Properties(O365AccountPropertiesModification properties);
    }
}
