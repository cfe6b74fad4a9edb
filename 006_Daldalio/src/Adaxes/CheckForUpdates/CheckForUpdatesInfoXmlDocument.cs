using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.CheckForUpdates
{
	/// <summary>
	/// Represents the update info XML document.
	/// </summary>
	[XmlRoot("latestversion")]
	public class CheckForUpdatesInfoXmlDocument
	{
		/// <summary>
		/// Gets or sets actual product name.
		/// </summary>
		[XmlElement("productname")]
		public string ProductName { get; set; }

		/// <summary>
		/// Gets or sets actual build number.
		/// </summary>
		[XmlElement("buildnumber")]
		public string BuildNumber { get; set; }

		/// <summary>
		/// Gets or sets build release date.
		/// </summary>
		[XmlElement("releasedate", DataType = "date")]
		public DateTime ReleaseDate { get; set; }

		/// <summary>
		/// Gets or sets URL to build distribution package.
		/// </summary>
		[XmlElement("downloadurl")]
		public string DownloadUrl { get; set; }

		/// <summary>
		/// Gets or sets URL to build release notes.
		/// </summary>
		/// <remarks>
		/// If both <see cref="ReleaseNotesUrl"/> and <see cref="ReleaseNotesText"/> are not <see langword="null"/>
		/// <see cref="ReleaseNotesUrl"/> has priority.
		/// </remarks>
		[XmlElement("releasenotesurl")]
		public string ReleaseNotesUrl { get; set; }

		/// <summary>
		/// Gets or sets release notes text.
		/// Intended be used if <see cref="ReleaseNotesUrl"/> is <see langword="null"/>.
		/// </summary>
		[XmlElement("releasenotestext")]
		public string ReleaseNotesText { get; set; }

		/// <summary>
		/// Gets or sets any additional information that could be shown to a user.
		/// </summary>
		[XmlElement("notificationtext")]
		public string NotificationText { get; set; }

		/// <summary>
		/// Gets the corresponding build version <see cref="Version"/>.
		/// </summary>
		[XmlIgnore]
		public Version Version => new(BuildNumber);


		/// <summary>
		/// Deserializes an instance of <see cref="CheckForUpdatesInfoXmlDocument"/> from a given <paramref name="stream"/>.
		/// </summary>
		/// <param name="stream">The stream containing the data to be deserialized.</param>
		/// <returns>The deserialized instance.</returns>
		public static CheckForUpdatesInfoXmlDocument Deserialize(Stream stream)
		{
			// Prohibit DTD processing and resolution to prevent XXE attacks.
			XmlReaderSettings settings = new()
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};

			// The element names in the attributes above must match the feed's lowercase tags. A
			// mismatch leaves that property null or default rather than failing.
			XmlSerializer serializer = new(typeof(CheckForUpdatesInfoXmlDocument));
			using XmlReader reader = XmlReader.Create(stream, settings);
			// An empty stream, or a root element other than latestversion, throws
			// InvalidOperationException from XmlSerializer.
			return (CheckForUpdatesInfoXmlDocument)serializer.Deserialize(reader);
		}
	}
}
