using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// <para>
	/// Represents the Business Units component
	/// of the Web UI Configuration Settings object.
	/// </para>
	/// <para>
	/// This class supplies the properties and methods for
	/// specifying the displayed items of this type and their respective order.
	/// </para>
	/// </summary>
	public class AdmWebUIBusinessUnitsHomePageContentItem : AdmWebUIHomePageContentItem, IAdmWebUIBusinessUnitsHomePageContentItem
	{
		/// <summary>
		/// Set only through PageSize; the constructor with parameters leaves it at zero.
		/// </summary>
		private int pageSize;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIBusinessUnitsHomePageContentItem" /> class.
		/// </summary>
		public AdmWebUIBusinessUnitsHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIBusinessUnitsHomePageContentItem"/> class using the specified parameters.
		/// </summary>
		/// <param name="enabled">
		/// Initial value for the <see cref="IAdmWebUIHomePageContentItem.Enabled"/> property.
		/// </param>
		/// <param name="title">
		/// Initial value for the <see cref="IAdmWebUIHomePageContentItem.Title"/> property.
		/// </param>
		public AdmWebUIBusinessUnitsHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{
		}

		/// <summary>
		/// Gets or sets the number of subordinate items to output by server
		/// in a system appearance page.
		/// </summary>
		/// <value>
		/// The default page size.
		/// </value>
		/// <seealso cref="IAdmWebUIConfigurationSettings.ContentItems" />
		/// <seealso cref="IAdmWebUIConfigurationSettings.HomePagePageSize" />
		[XmlAttribute("pageSize")]
		public int PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				pageSize = value;
			}
		}

		/// <summary>
		/// Fixed per class; the items collection's Create maps the BusinessUnits content type to
		/// this class.
		/// </summary>
		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get
			{
				return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS;
			}
		}
	}
}
