/*
 * Office 365 container wrapper with an Exchange tenant check and SKU lookup by part numbers.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    public interface IAdmO365ContainerWrapper : IAdmTopWrapper
    {
        bool HasTenantsWithExchange();

        O365SkuInfo[] GetSkus(string[] partNumbers);
    }
}
