/*
 * Maps the sample-requests XML file onto objects: the root spmlRequestsContainer element, in the
 * namespace given by XmlRoot, holds spmlRequestGroup children, and each of those holds spmlRequest
 * entries.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	[XmlRoot("spmlRequestsContainer", Namespace = "http://daldalio.com/adaxes/spmlwebservice")]
	public class SampleSpmlRequestContainer
	{
		private SampleSpmlRequestGroup[] groups;

		[XmlElement("spmlRequestGroup")]
		public SampleSpmlRequestGroup[] Groups
		{
			get
			{
				return this.groups;
			}

			set
			{
				this.groups = value;
			}
		}

		public static SampleSpmlRequestContainer Deserialize(string fileName)
		{
			// Comments and whitespace are skipped and no schema or DTD validation runs; a
			// malformed file or a wrong root element makes Deserialize throw.
			var xmlReaderSettings = new XmlReaderSettings
			{
				IgnoreComments = true,
				IgnoreWhitespace = true,
				ValidationType = ValidationType.None
			};
#pragma warning disable CA3075 // El uso de métodos que aceptan la ruta de acceso al archivo puede desembocar en vulnerabilidades de atravesamiento de directorios
			using var xmlReader = XmlReader.Create(fileName, xmlReaderSettings);
#pragma warning restore CA3075 // El uso de métodos que aceptan la ruta de acceso al archivo puede desembocar en vulnerabilidades de atravesamiento de directorios
			var xmlSerializer = new XmlSerializer(typeof(SampleSpmlRequestContainer));
			var container = (SampleSpmlRequestContainer)xmlSerializer.Deserialize(xmlReader);

			return container;
		}
	}
}
