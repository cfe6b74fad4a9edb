using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Specifies a content item container on Web Interface home page.
	/// </summary>
	public class MyManagedObjectsHomePageContentItem : HomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MyManagedObjectsHomePageContentItem"/> class.
		/// </summary>
		public MyManagedObjectsHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MyManagedObjectsHomePageContentItem"/> class.
		/// </summary>
		/// <param name="enabled">Specifies whether the container is enabled.</param>
		/// <param name="title">Specifies the container header.</param>
		public MyManagedObjectsHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			// Identifies this container as the managed objects block; the type comes from the
			// class rather than from any stored attribute.
			get { return HomePageContentType.MyManagedObjects;}
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// Carries only the base fields and column customization; the managed objects item adds
			// no settings, so this is the whole transfer object.
			return new MyManagedObjectsHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
				ColumnsCustomization = this.ColumnsCustomization.ToDto(),
			};
		}
	}
}
