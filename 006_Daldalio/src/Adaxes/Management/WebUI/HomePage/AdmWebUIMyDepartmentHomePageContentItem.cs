using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// <para>
	/// Represents the 'My department' component on the home page.
	/// </para>
	/// <para>
	/// This class supplies the properties and methods for
	/// specifying the displayed items of this type and
	/// their respective order.
	/// </para>
	/// </summary>
	public class AdmWebUIMyDepartmentHomePageContentItem : AdmWebUIHomePageContentItem, IAdmWebUIMyDepartmentHomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIMyDepartmentHomePageContentItem" /> class.
		/// </summary>
		public AdmWebUIMyDepartmentHomePageContentItem()
		{ }


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIMyDepartmentHomePageContentItem"/> class using the specified parameters.
		/// </summary>
		/// <param name="enabled">Initial value for the <see cref="IAdmWebUIHomePageContentItem.Enabled"/> property.</param>
		/// <param name="title">Initial value for the <see cref="IAdmWebUIHomePageContentItem.Title"/> property.</param>
		public AdmWebUIMyDepartmentHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{ }

		/// <summary>
		/// Fixed per class; the collection's Create maps MyDepartment to this class, and the holder
		/// writes it as "myDepartmentItem".
		/// </summary>
		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get
			{
				return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYDEPARTMENT;
			}
		}
		
	}
}
