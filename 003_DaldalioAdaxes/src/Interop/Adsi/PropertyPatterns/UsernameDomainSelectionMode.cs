using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using System.DirectoryServices;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Describes enumerated values for COM interfaces
	/// </summary>
	[ComVisible(true)]
	public enum UsernameDomainSelectionMode
	{
		/// <summary>
		/// Always use the specified default domain for computing and rendering
		/// </summary>
		[XmlEnum("0")]
		AlwaysUseDefault,
		/// <summary>
		/// Always use a specific domain selected by user for computing and rendering
		/// </summary>
		[XmlEnum("1")]
		AlwaysUseSpecific,
		/// <summary>
		/// Show all available domains, including all trusted domains from all active domain controllers
		/// </summary>
		[XmlEnum("2")]
		ShowAll,
		/// <summary>
		/// Show only specified domains from a list selected by the user
		/// </summary>
		[XmlEnum("3")]
		ShowSpecific,
		/// <summary>
		/// Show all available domains, except a number of specific ones that the user selects from a list
		/// </summary>
		[XmlEnum("4")]
		HideSpecific
	}
}
