/*
 * Holds the sign-in settings for a manual choice of the target Web interface and maps them to and
 * from XML through XmlSerializer attributes. The availability option lives in one field that two
 * properties share: AvailabilityOption for code (ignored by XML) and AvailabilityOptionInternal,
 * which carries it as an int attribute. The allowed and denied lists drop null and empty entries
 * when set and hand out copies when read, so what the serializer writes is the filtered list.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;

namespace Daldalio.Adaxes.Management.WebUI.WebUISelection
{
	/// <summary>
	/// Settings of the manual choice of the target Web interface at sign-in. The XML form is the
	/// one the Web interface configuration writes (WebInterfaceSelectionSettingsManual).
	/// </summary>
	[XmlRoot("targetWebUIManualSelection", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUISignInTargetWebUIManualSelection :
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUISignInTargetWebUIManualSelection
	{
		/// <summary>
		/// The backing field behind both AvailabilityOption and AvailabilityOptionInternal, so a
		/// value set through either property is seen by the other.
		/// </summary>
		private ADM_WEBUI_AVAILABLEWEBUI_ENUM availabilityOption;
		/// <summary>
		/// Null until a non-null array is assigned; the getter turns null into an empty array.
		/// </summary>
		private string[] allowedOnly;
		private string[] deniedOnly;
		private bool defaultWebUITypeEnabled;
		private string defaultWebUIType;
		private bool rememberSelectedWebUITypeEnabled;

		/// <exclude />
		[XmlIgnore]
		public ADM_WEBUI_AVAILABLEWEBUI_ENUM AvailabilityOption
		{
			get { return this.availabilityOption; }
			set { this.availabilityOption = value; }
		}

		/// <exclude />
		[XmlArray("allowedOnly", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
		public string[] AllowedOnly
		{
			// Never null; a copy keeps callers from editing the stored list.
			get { return this.allowedOnly == null ? new string[0] : (string[])this.allowedOnly.Clone(); }
			// Null and empty entries are dropped.
			set { this.allowedOnly = value == null ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray(); }
		}

		/// <exclude />
		[XmlArray("deniedOnly", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
		public string[] DeniedOnly
		{
			get { return this.deniedOnly == null ? new string[0] : (string[])this.deniedOnly.Clone(); }
			// Same filtering as AllowedOnly: assigning {"a", "", null, "b"} stores {"a", "b"}, and
			// assigning null stores null, which reads back as an empty array.
			set { this.deniedOnly = value == null ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray(); }
		}

		/// <exclude />
		[XmlAttribute("defaultWebUITypeEnabled")]
		public bool DefaultWebUITypeEnabled
		{
			get { return this.defaultWebUITypeEnabled; }
			set { this.defaultWebUITypeEnabled = value; }
		}

		/// <exclude />
		[XmlAttribute("defaultWebUIType")]
		public string DefaultWebUIType
		{
			get { return this.defaultWebUIType; }
			set { this.defaultWebUIType = value; }
		}

		/// <exclude />
		[XmlAttribute("rememberSelectedWebUITypeEnabled")]
		public bool RememberSelectedWebUITypeEnabled
		{
			get { return this.rememberSelectedWebUITypeEnabled; }
			set { this.rememberSelectedWebUITypeEnabled = value; }
		}

		#region COM

		/// <exclude />
		[XmlAttribute("availabilityOption")]
		public int AvailabilityOptionInternal
		{
			// XmlSerializer writes the enum's numeric value through this getter and reads the
			// availabilityOption attribute back through the setter.
			get { return (int)this.availabilityOption; }
			// The cast accepts any int, so after deserialization AvailabilityOption holds whatever
			// number the attribute had.
			set { this.availabilityOption = (ADM_WEBUI_AVAILABLEWEBUI_ENUM)value; }
		}

		#endregion
	}
}
