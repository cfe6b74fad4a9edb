/*
 * Lists fifty home page content kinds, numbered 0 through 49 without gaps, under several naming
 * families: ADM_WEBUI_HOMEPAGECONTENTTYPE_, ADM_WEBUI_HOMEPAGECONTENT_, WUHCT_, ADM_WUHCT_,
 * adxwh_, ADSI_WEBUI_HOMEPAGECONTENT_ and ADM_WEBUI_HPCT_.
 * IAdmWebUIHomePageContentItem.ContentType returns a value of this type, and
 * IAdmWebUIHomePageContentItemsCollection.Create takes one.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM
    {
        /// <summary>
        /// Value 0 is also default(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM), so an unset field of this
        /// type reads as ACTIVEDIRECTORY.
        /// </summary>
        ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY = 0,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS = 1,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_REPORT = 2,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_MANAGEDDOMAINS = 3,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_MYTEAM = 4,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_MYDEPARTMENT = 5,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_MYMANAGEDOBJECTS = 6,
        /// <summary>
        /// Report appears under several spellings with distinct values (2, 7, 11, 18, 30, 35, 44),
        /// so a comparison against one spelling does not match the others.
        /// </summary>
        ADM_WEBUI_HOMEPAGECONTENT_REPORT = 7,
        /// <summary>
        /// There are two none members (8 and 19) and four unknown members (31, 32, 40, 42); a test
        /// for one of them leaves the rest unmatched.
        /// </summary>
        ADM_WEBUI_HOMEPAGECONTENT_NONE = 8,
        WUHCT_ActiveDirectory = 9,
        WUHCT_BusinessUnits = 10,
        WUHCT_Report = 11,
        WUHCT_ManagedDomains = 12,
        WUHCT_MyTeam = 13,
        WUHCT_MyDepartment = 14,
        WUHCT_MyManagedObjects = 15,
        ADM_WUHCT_ACTIVEDIRECTORY = 16,
        ADM_WUHCT_BUSINESSUNITS = 17,
        ADM_WUHCT_REPORT = 18,
        ADM_WUHCT_NONE = 19,
        ADM_WUHCT_QUICKACTIONS = 20,
        ADM_WUHCT_APPROVALS = 21,
        ADM_WUHCT_FAVORITES = 22,
        ADM_WUHCT_RECENTLYVIEWED = 23,
        adxwh_AdObjectsPage = 24,
        adxwh_BusinessUnitsPage = 25,
        adxwh_AdaxesManagedDomains = 26,
        adxwh_MyDepartment = 27,
        adxwh_MyManagedObjects = 28,
        adxwh_MyTeam = 29,
        adxwh_ReportPage = 30,
        adxwh_Unknown = 31,
        ADSI_WEBUI_HOMEPAGECONTENT_UNKNOWN = 32,
        ADSI_WEBUI_HOMEPAGECONTENT_AD = 33,
        ADSI_WEBUI_HOMEPAGECONTENT_BASKET = 34,
        ADSI_WEBUI_HOMEPAGECONTENT_REPORT = 35,
        ADSI_WEBUI_HOMEPAGECONTENT_MANAGED_DOMAINS = 36,
        ADSI_WEBUI_HOMEPAGECONTENT_MY_TEAM = 37,
        ADSI_WEBUI_HOMEPAGECONTENT_MY_DEPARTMENT = 38,
        ADSI_WEBUI_HOMEPAGECONTENT_MY_MANAGED_OBJECTS = 39,
        ADM_WEBUI_HOMEPAGECONTENTTYPE_UNKNOWN = 40,
        ADM_WEBUI_HPCT_BUSINESS_UNITS = 41,
        ADM_WEBUI_HPCT_UNKNOWN = 42,
        ADM_WEBUI_HPCT_ACTIVE_DIRECTORY = 43,
        ADM_WEBUI_HPCT_REPORT = 44,
        ADM_WEBUI_HPCT_MANAGED_DOMAINS = 45,
        ADM_WEBUI_HPCT_MY_TEAM = 46,
        ADM_WEBUI_HPCT_MY_DEPARTMENT = 47,
        ADM_WEBUI_HPCT_MY_MANAGED_OBJECTS = 48,
        /// <summary>
        /// This is the last value, 49; renumbering any member would change the meaning of values
        /// already passed across COM.
        /// </summary>
        ADM_WEBUI_HOMEPAGECONTENT_ACTIVEDIRECTORY = 49,
    }
}
