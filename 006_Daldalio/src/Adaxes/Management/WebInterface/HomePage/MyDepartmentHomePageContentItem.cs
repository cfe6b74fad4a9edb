using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Specifies a content item container on Web Interface home page.
	/// </summary>
	public class MyDepartmentHomePageContentItem : HomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MyDepartmentHomePageContentItem"/> class.
		/// </summary>
		public MyDepartmentHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MyDepartmentHomePageContentItem"/> class.
		/// </summary>
		/// <param name="enabled">Specifies whether the container is enabled.</param>
		/// <param name="title">Specifies the container header.</param>
		public MyDepartmentHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			// Identifies this container as the department block; the value is fixed by the class,
			// so changing it changes how the item is recognized.
			get { return HomePageContentType.MyDepartment;}
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// Carries only the base fields and column customization into the transfer object; the
			// department item has no extra settings to copy.
			return new MyDepartmentHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
				ColumnsCustomization = this.ColumnsCustomization.ToDto(),
			};
		}
	}
}
