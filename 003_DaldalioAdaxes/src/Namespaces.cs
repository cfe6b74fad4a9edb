using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// XML namespaces that the directory object classes (006 AdmContainer) and the web interface's
	/// user settings (019 Profile.UserUISettings) write their XML forms in.
	/// </summary>
	public static class Namespaces
	{
		/// <summary>
		/// The product's core XML namespace (the one <see cref="XmlSerializationHelper.AdaxesNamespace"/> names).
		/// </summary>
		public const string Adaxes = XmlSerializationHelper.AdaxesNamespace;
	}
}
