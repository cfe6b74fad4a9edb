/*
 * Converts criteria settings from the configuration model into directory search criteria.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;


namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface ICriteriaUtils
    {
        Adaxes.Directory.Criteria.Criteria ToCriteria(CriteriaSettingsDto criteriaSettings);
    }
}
