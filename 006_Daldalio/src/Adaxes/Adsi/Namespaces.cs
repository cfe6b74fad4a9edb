using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// XML namespaces that the directory object classes write their XML forms in.
	/// </summary>
	internal static class Namespaces
	{
		/// <summary>
		/// The product's core XML namespace (the one <see cref="XmlSerializationHelper.AdaxesNamespace"/> names).
		/// </summary>
		public const string Adaxes = XmlSerializationHelper.AdaxesNamespace;
	}
}
