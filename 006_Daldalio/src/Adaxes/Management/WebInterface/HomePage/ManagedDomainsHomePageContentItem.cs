using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Specifies a content item container on Web Interface home page.
	/// </summary>
	public class ManagedDomainsHomePageContentItem : HomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ManagedDomainsHomePageContentItem"/> class.
		/// </summary>
		public ManagedDomainsHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ManagedDomainsHomePageContentItem"/> class.
		/// </summary>
		/// <param name="enabled">Specifies whether the container is enabled.</param>
		/// <param name="title">Specifies the container header.</param>
		public ManagedDomainsHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			// Identifies this container as the managed domains block; each content item class
			// returns its own fixed type, which is never taken from stored data.
			get { return HomePageContentType.ManagedDomains;}
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// Copies only the base fields and the column customization; this item has no settings
			// of its own, so nothing else goes into the transfer object.
			return new ManagedDomainsHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
				ColumnsCustomization = this.ColumnsCustomization.ToDto(),
			};
		}
	}
}
