/*
 * Holds one feature element of the license as name, type and value attributes; the document's
 * user-limit lookup matches the name and parses the value.
 */
namespace Daldalio.Adaxes.Licensing
{
	using System.Xml.Serialization;

	public class AdaxesLicenseXmlDocumentFeature
	{
		private string name;
		private string type;
		private string value;

		[XmlAttribute("name")]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		[XmlAttribute("type")]
		public string Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		[XmlAttribute("value")]
		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}
	}
}
