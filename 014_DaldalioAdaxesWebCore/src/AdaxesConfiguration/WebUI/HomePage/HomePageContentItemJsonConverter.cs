/*
 * Tells the shared abstract-class JSON converter which concrete HomePageContentItem subclass
 * matches a content-type value. PropertyName gives the JSON property that holds the value, and
 * TryDetermineType maps it to a class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    public class HomePageContentItemJsonConverter : AbstractClassConverter<HomePageContentItem, ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM>
    {
        /// <summary>
        /// Matches the name of the ContentType property on HomePageContentItem, whose value each
        /// subclass fixes.
        /// </summary>
        protected override string PropertyName => "ContentType";

        /// <summary>
        /// Maps eight enum values, each to the class whose ContentType returns that same value. For
        /// example, ADM_WEBUI_HPCT_REPORT maps to ReportHomePageContentItem. Any other value falls
        /// to the default branch and returns null instead of throwing. A new content-type subclass
        /// needs its own case here, or it is treated as unmapped.
        /// </summary>
        protected override Type TryDetermineType(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM typeId)
        {
            switch (typeId)
            {
                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_UNKNOWN:
                    return typeof(UnknownHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_ACTIVE_DIRECTORY:
                    return typeof(ActiveDirectoryHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_BUSINESS_UNITS:
                    return typeof(BusinessUnitsHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_REPORT:
                    return typeof(ReportHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_MANAGED_DOMAINS:
                    return typeof(ManagedDomainsHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_MY_TEAM:
                    return typeof(MyTeamHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_MY_DEPARTMENT:
                    return typeof(MyDepartmentHomePageContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_MY_MANAGED_OBJECTS:
                    return typeof(MyManagedObjectsHomePageContentItem);

                default:
                    return null;
            }
        }
    }
}
