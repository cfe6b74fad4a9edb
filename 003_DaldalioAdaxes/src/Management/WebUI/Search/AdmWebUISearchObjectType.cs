using System;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;


namespace Daldalio.Adaxes.Management.WebUI.Search
{
	[Serializable]
	public class AdmWebUISearchObjectType : IAdmWebUISearchObjectType2
	{
		private string displayName;
		private string[] objectTypes;
		private bool visible;
		private bool searchByDefault;
		private string tooltip;
		private string configuratorDisplayName;

		public AdmWebUISearchObjectType()
		{
		}

		public AdmWebUISearchObjectType(string displayName, string[] objectTypes, bool visible, bool searchByDefault,
			string tooltip, string configuratorDisplayName)
		{
			this.displayName = displayName;
			// The constructor keeps the passed array itself, without the filtering the setter
			// applies.
			this.objectTypes = objectTypes;
			this.visible = visible;
			this.searchByDefault = searchByDefault;
			this.tooltip = tooltip;
			this.configuratorDisplayName = configuratorDisplayName;
		}

		/// <summary>
		/// Visibility for the management web UI.
		/// </summary>
		[XmlAttribute("visible")]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>
		/// Display name of the entry.
		/// </summary>
		[XmlAttribute("displayName")]
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		/// <summary>
		/// Object type to search for.
		/// </summary>
		[XmlArray("objectTypes", Namespace = Constants.NamespaceUri)]
		[XmlArrayItem("add")]
		public string[] DirectoryObjectTypes
		{
			// Returns a copy, so changing the result does not change this entry. Null reads as an
			// empty array, which writes an empty objectTypes element.
			get { return objectTypes != null ? (string[]) objectTypes.Clone() : new string[0]; }
			set
			{
				if (value == null)
				{
					objectTypes = null;
					return;
				}
				// Null and empty names are dropped, e.g. {"user", "", null, "group"} becomes
				// {"user", "group"}. XML loading goes through this setter too.
				objectTypes = (from item in value where !string.IsNullOrEmpty(item) select item).ToArray();
			}
		}

		/// <summary>
		/// Search by the entry by default.
		/// </summary>
		[XmlAttribute("searchByDefault")]
		public bool SearchByDefault
		{
			get { return searchByDefault; }
			set { searchByDefault = value; }
		}

		/// <summary>
		/// Tooltip for the entry.
		/// </summary>
		[XmlAttribute("tooltip")]
		public string Tooltip
		{
			get { return tooltip; }
			set { tooltip = value; }
		}

		/// <summary>
		/// Display name that the entry will have in the configurator.
		/// </summary>
		[XmlAttribute("configuratorDisplayName")]
		public string ConfiguratorDisplayName
		{
			get { return configuratorDisplayName; }
			set { configuratorDisplayName = value; }
		}

		public void PingIAdmWebUISearchObjectType2() { }
	}
}
