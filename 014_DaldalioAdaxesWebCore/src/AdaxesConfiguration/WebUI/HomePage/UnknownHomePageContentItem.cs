/*
 * Content item for the ADM_WEBUI_HPCT_UNKNOWN value, which the JSON converter maps to this class.
 * It carries only id, title and enabled.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class UnknownHomePageContentItem : HomePageContentItem
    {
        #region Constructors
        public UnknownHomePageContentItem(string id, string title, bool enabled) :
                base(id, title, enabled)
        {
        }
        #endregion

        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType => ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_UNKNOWN;
    }
}
