namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System.Collections.ObjectModel;
	using System.ComponentModel;

	/// <summary>
	/// The fetch parameters for directory objects received from client.
	/// </summary>
	public class DirectoryObjectFetchParametersClientData
	{
		/// <summary>
		/// A null Properties value leaves the property choice to the consumer; ThumbnailPhoto
		/// defaults to the enum's zero value.
		/// </summary>
		private DirectoryPropertyNameCollection properties;
		private FetchDirectoryObjectThumbnailMode thumbnailPhoto;

		/// <summary>
		/// Gets or sets the properties.
		/// </summary>
		/// <value>
		/// The properties.
		/// </value>
		public DirectoryPropertyNameCollection Properties
		{
			get { return this.properties; }
			set { this.properties = value; }
		}

		/// <summary>
		/// Gets or sets the thumbnail photo.
		/// </summary>
		/// <value>
		/// The thumbnail photo.
		/// </value>
		public FetchDirectoryObjectThumbnailMode ThumbnailPhoto
		{
			get { return this.thumbnailPhoto; }
			set { this.thumbnailPhoto = value; }
		}
	}

	/// <summary>
	/// The collection of properties to fetch.
	/// </summary>
	[TypeConverter(typeof(DirectoryPropertyNameCollectionTypeConverter))]
	public class DirectoryPropertyNameCollection : Collection<string>
	{
	}
}
