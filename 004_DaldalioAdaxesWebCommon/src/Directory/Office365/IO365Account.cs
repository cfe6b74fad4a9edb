/*
 * Reads and changes Office 365 account data. ValidateServicesAsync returns its string array
 * directly, not as a Task.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    public interface IO365Account
    {
        string GetAssociatedTenant();

        Task<O365AccountProperties> GetO365AccountPropertiesAsync();

        string[] ValidateServicesAsync(O365LicenseModification[] licenseModification);
        
        void SetO365Properties(O365AccountPropertiesModification properties);
    }
}
