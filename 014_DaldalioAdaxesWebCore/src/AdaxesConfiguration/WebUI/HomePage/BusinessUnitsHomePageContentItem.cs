/*
 * Home page content item for business units that also carries a page size. Its ContentType is the
 * value the home page JSON converter maps back to this class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class BusinessUnitsHomePageContentItem : HomePageContentItem
    {
        private readonly int pageSize;
        #region Constructors
        /// <summary>
        /// pageSize is stored unchecked, so zero or negative values pass through unchanged.
        /// </summary>
        public BusinessUnitsHomePageContentItem(string id, string title, bool enabled, int pageSize)
            : base(id, title, enabled)
        {
            this.pageSize = pageSize;
        }
        #endregion

        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType => ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_BUSINESS_UNITS;

        public int PageSize => pageSize;
    }
}
