/*
 * Home page content item for the user's department, carrying only id, title and enabled. Its
 * ContentType is the value the JSON converter maps back to this class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class MyDepartmentHomePageContentItem : HomePageContentItem
    {
        #region Constructors
        public MyDepartmentHomePageContentItem(string id, string title, bool enabled)
            : base(id, title, enabled)
        {
        }
        #endregion

        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType => ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_MY_DEPARTMENT;
    }
}
