/*
 * Represents one named group of sample requests, holding its spmlRequest child elements as
 * Requests.
 */
using System.Globalization;
using System.Xml.Serialization;
using Daldalio.Adaxes.SpmlWebService.Resources;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	public class SampleSpmlRequestGroup
	{
		private string nameResourceKey;
		private SampleSpmlRequest[] requests;

		[XmlAttribute("nameResourceKey")]
		public string NameResourceKey
		{
			get
			{
				return this.nameResourceKey;
			}

			set
			{
				// Unlike SampleSpmlRequest, this setter accepts null, and Name then resolves
				// whatever key is stored, for the current culture.
				this.nameResourceKey = value;
			}
		}

		[XmlIgnore]
		public string Name
		{
			get
			{
				return WellKnownRequestStrings.ResourceManager.GetString(NameResourceKey, CultureInfo.CurrentCulture);
			}
		}

		[XmlElement("spmlRequest")]
		public SampleSpmlRequest[] Requests
		{
			get
			{
				return this.requests;
			}

			set
			{
				this.requests = value;
			}
		}
	}
}
