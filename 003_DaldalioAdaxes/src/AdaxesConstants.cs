using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Defines the class that holds constants shared by the Adaxes XML
	/// </summary>
	public static class AdaxesConstants
	{
		/// <summary>
		/// The namespace of the Adaxes XML (see <see cref="XmlSerializationHelper.AdaxesCoreNs"/>)
		/// </summary>
		public const string ADAXES_XML_NAMESPACE = XmlSerializationHelper.AdaxesCoreNs;
	}
}
