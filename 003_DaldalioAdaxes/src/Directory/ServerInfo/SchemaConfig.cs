/*
 * Reads per-attribute human-readability overrides from the daldalio.adaxes/schema configuration
 * section through XML serialization. The Instance property loads the section once; when the
 * section is absent, it falls back to an empty default object. GetHumanReadability folds both
 * lists into one case-insensitive lookup on first use.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Xml.Serialization;

	using Daldalio.Adaxes.Adsi.Resources;
	using Resources = Adsi.Resources.Strings;

	[XmlRoot("schema", Namespace = "http://daldalio.com/adaxes/config")]
	[XmlType(Namespace = "http://daldalio.com/adaxes/config", TypeName = "SchemaSection")]
	public class SchemaConfig
	{
		private static SchemaConfig instance;
		private const string sectionName = "daldalio.adaxes/schema";

		private Dictionary<string, bool> humanReadability;

		private string[] ignoreHumanReadable = new string[0];
		private string[] forceHumanReadable = new string[0];

		protected SchemaConfig()
		{
		}

		[XmlIgnore]
		public static SchemaConfig Instance
		{
			get
			{
				if (instance == null)
				{
					lock (objectLock)
					{
						if (instance == null)
						{
							// GetSection returns null when the section is missing, and "as" also
							// gives null for a section of another type; either way the empty
							// default below is used.
							instance = ConfigurationManager.GetSection(sectionName) as SchemaConfig;
							if (instance == null)
							{
								instance = new SchemaConfig();
							}
						}
					}
				}

				return instance;
			}
		}

		[XmlArray("ignoreHumanReadable")]
		[XmlArrayItem("attributeName", Type = typeof(String))]
		public string[] IgnoreHumanReadableFor
		{
			get { return ignoreHumanReadable; }
			set { ignoreHumanReadable = value; }
		}

		[XmlArray("forceHumanReadable")]
		[XmlArrayItem("attributeName", Type = typeof(String))]
		public string[] ForceHumanReadableFor
		{
			get { return forceHumanReadable; }
			set { forceHumanReadable = value; }
		}

		/// <summary>
		/// Returns false when the attribute is in neither list. Otherwise it returns true and sets
		/// humanReadable. A name in both lists gets true, because the force list is applied after
		/// the ignore list; for example, "mail" listed in both yields true.
		/// </summary>
		internal bool GetHumanReadability(string attributeName, out bool humanReadable)
		{
			if (humanReadability == null)
			{
				lock (objectLock)
				{
					// The dictionary is built in full before being assigned, so other threads see
					// either null or the finished map. Changes to either list made after the first
					// call are not reflected.
					if (humanReadability == null)
					{
						var readability = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

						foreach (string name in ignoreHumanReadable)
						{
							readability[name] = false;
						}

						foreach (string name in forceHumanReadable)
						{
							readability[name] = true;
						}

						humanReadability = readability;
					}
				}
			}

			return humanReadability.TryGetValue(attributeName, out humanReadable);
		}


		/// <summary>
		/// Guards both lazy initializations; being a static field initializer, it is set before any
		/// static member of the class is used.
		/// </summary>
		private static object objectLock = new object();
	}
}
