/*
 * Holds browsing filter options: an enabled flag, a filter string, and an array of object-type
 * settings. ObjectTypes is the interface view of that array and ObjectTypesInternal is the XML
 * view of it; both share the objectTypes field, so changes through either one show up in the
 * other.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Linq;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("browsingFilterOptionsSettings", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIBrowsingFilterOptionsSettings : AdmWebUIConfigurationSettingsContainer,
		IAdmWebUIBrowsingFilterOptionsSettings
	{
		[XmlIgnore]
		public IAdmWebUIBrowsingObjectTypeSettings[] ObjectTypes
		{
			get
			{
				if (objectTypes == null)
				{
					return new IAdmWebUIBrowsingObjectTypeSettings[0];
				}
				// Never returns null; returns a new array on each call.
				return objectTypes.Cast<IAdmWebUIBrowsingObjectTypeSettings>().ToArray();
			}
			set
			{
				// Nulls are dropped. Any item that is not an AdmWebUIBrowsingObjectTypeSettings
				// throws InvalidCastException when ToArray runs.
				objectTypes = value == null ? null : value.Where(item => item != null).Cast<
					AdmWebUIBrowsingObjectTypeSettings>().ToArray();
			}
		}

		/// <summary>
		/// Written as an "objectType" wrapper element holding one "add" element per item; null
		/// elements are not filtered here.
		/// </summary>
		[XmlArray("objectType", Namespace="http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(AdmWebUIBrowsingObjectTypeSettings))]
		public AdmWebUIBrowsingObjectTypeSettings[] ObjectTypesInternal
		{
			get
			{
				return objectTypes;
			}
			set
			{
				objectTypes = value;
			}
		}
		private AdmWebUIBrowsingObjectTypeSettings[] objectTypes;

		[XmlAttribute("filterEnabled")]
		public bool FilterEnabled
		{
			get
			{
				return filterEnabled;
			}
			set
			{
				filterEnabled = value;
			}
		}
		private bool filterEnabled;

		[XmlAttribute("filter")]
		public string Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}
		private string filter;
	}
}
