using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// <para>
	/// Represents the 'My managed objects' component on the home page.
	/// </para>
	/// <para>
	/// This class supplies the properties and methods for
	/// specifying the displayed items of this type and
	/// their respective order.
	/// </para>
	/// </summary>
	public class AdmWebUIMyManagedObjectsHomePageContentItem : AdmWebUIHomePageContentItem, IAdmWebUIMyManagedObjectsHomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIMyManagedObjectsHomePageContentItem" /> class.
		/// </summary>
		public AdmWebUIMyManagedObjectsHomePageContentItem()
		{ }


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIMyManagedObjectsHomePageContentItem"/> class using the specified parameters.
		/// </summary>
		/// <param name="enabled">Initial value for the <see cref="IAdmWebUIHomePageContentItem.Enabled"/> property.</param>
		/// <param name="title">Initial value for the <see cref="IAdmWebUIHomePageContentItem.Title"/> property.</param>
		public AdmWebUIMyManagedObjectsHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{ }

		/// <summary>
		/// Fixed per class; the collection's Create maps MyManagedObjects to this class, and the
		/// holder writes it as "myManagedObjectsItem".
		/// </summary>
		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get
			{
				return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYMANAGEDOBJECTS;
			}
		}
		
	}
}
