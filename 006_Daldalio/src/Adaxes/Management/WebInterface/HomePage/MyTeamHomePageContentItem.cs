using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Specifies a content item container on Web Interface home page.
	/// </summary>
	public class MyTeamHomePageContentItem : HomePageContentItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MyTeamHomePageContentItem"/> class.
		/// </summary>
		public MyTeamHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MyTeamHomePageContentItem"/> class.
		/// </summary>
		/// <param name="enabled">Specifies whether the container is enabled.</param>
		/// <param name="title">Specifies the container header.</param>
		public MyTeamHomePageContentItem(bool enabled, string title)
			: base(enabled, title)
		{
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			// Identifies this container as the team block; the value is fixed per class and is not
			// read from the saved configuration.
			get { return HomePageContentType.MyTeam;}
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// Copies the base fields and column customization only, since the team item defines no
			// settings beyond those of the base class.
			return new MyTeamHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
				ColumnsCustomization = this.ColumnsCustomization.ToDto(),
			};
		}
	}
}
