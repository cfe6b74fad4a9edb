/*
 * Deserializes home page content items polymorphically. The "ContentType" property, an
 * ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM value, selects one of eight HomePageContentItem subclasses,
 * and the base converter builds the object as that subclass.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class HomePageContentItemConverter :
		AbstractClassConverter<HomePageContentItem, ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM>
	{
		protected override String PropertyName
		{
			get { return "ContentType"; }
		}

		protected override Type TryDetermineType(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM typeId)
		{
			switch (typeId)
			{
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_UNKNOWN:
					return typeof (UnknownHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_AD:
					return typeof (ActiveDirectoryHomePageContentItem);
				// The BASKET value is read as a business units item.
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_BASKET:
					return typeof (BusinessUnitsHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_REPORT:
					return typeof (ReportHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_MANAGED_DOMAINS:
					return typeof (ManagedDomainsHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_MY_TEAM:
					return typeof (MyTeamHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_MY_DEPARTMENT:
					return typeof (MyDepartmentHomePageContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADSI_WEBUI_HOMEPAGECONTENT_MY_MANAGED_OBJECTS:
					return typeof (MyManagedObjectsHomePageContentItem);
				// Unlisted values return null and cause a BadRequest WebApiException in the base
				// class.
				default:
					return null;
			}
		}
	}
}
