/*
 * Holds the settings for showing user images in grids, including the image width and height and an
 * optional custom image property, all stored as XML attributes. No values are checked: zero or
 * negative sizes are kept as they are, and the custom property name is stored whether or not its
 * flag is enabled.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Resources;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("browsingUserImagesSettings", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIBrowsingUserImagesSettings : AdmWebUIConfigurationSettingsContainer,
		IAdmWebUIBrowsingUserImagesSettings
	{
		[XmlAttribute("displayInGridEnabled")]
		public bool DisplayInGridEnabled
		{
			get
			{
				return displayInGridEnabled;
			}
			set
			{
				displayInGridEnabled = value;
			}
		}
		private bool displayInGridEnabled;

		[XmlAttribute("imageWidth")]
		public int ImageWidth
		{
			get
			{
				return imageWidth;
			}
			set
			{
				imageWidth = value;
			}
		}
		private int imageWidth;

		[XmlAttribute("imageHeight")]
		public int ImageHeight
		{
			get
			{
				return imageHeight;
			}
			set
			{
				imageHeight = value;
			}
		}
		private int imageHeight;

		[XmlAttribute("customUserImagePropertyEnabled")]
		public bool CustomUserImagePropertyEnabled
		{
			get
			{
				return customUserImagePropertyEnabled;
			}
			set
			{
				customUserImagePropertyEnabled = value;
			}
		}
		private bool customUserImagePropertyEnabled;

		[XmlAttribute("customUserImageProperty")]
		public string CustomUserImageProperty
		{
			get
			{
				return customUserImageProperty;
			}
			set
			{
				customUserImageProperty = value;
			}
		}
		private string customUserImageProperty;
	}
}
