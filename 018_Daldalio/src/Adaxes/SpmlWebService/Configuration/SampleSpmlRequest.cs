/*
 * Describes one sample request entry that XmlSerializer reads from two attributes, with a display
 * name looked up in the resource strings.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Daldalio.Adaxes.SpmlWebService.Resources;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	public class SampleSpmlRequest
	{
		private string nameResourceKey;
		private string fileName;

		[XmlAttribute("nameResourceKey")]
		public string NameResourceKey
		{
			get
			{
				return this.nameResourceKey;
			}

			set
			{
				// Both setters reject null; FileName also trims surrounding whitespace, so "
				// a.xml" is stored as "a.xml".
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				this.nameResourceKey = value;
			}
		}

		[XmlIgnore]
		public string Name
		{
			get
			{
				// Name is computed and not serialized: it resolves NameResourceKey for the current
				// culture.
				return WellKnownRequestStrings.ResourceManager.GetString(NameResourceKey, CultureInfo.CurrentCulture);
			}
		}

		[XmlAttribute("fileName")]
		public string FileName
		{
			get
			{
				return this.fileName;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				this.fileName = value.Trim();
			}
		}
	}
}
