namespace Daldalio.Adaxes
{
	/// <summary>
	/// XML namespaces of the product's serialized settings: the service's configuration file
	/// sections and the data kept in the directory.
	/// </summary>
	internal static class WebConstants
	{
		/// <summary>
		/// The namespace of the "daldalio.adaxes/..." sections of the configuration file.
		/// </summary>
		public const string AdaxesConfigNamespace = "http://daldalio.com/adaxes/config";

		/// <summary>
		/// The namespace of the product's XML data.
		/// </summary>
		public const string AdaxesNamespace = "http://daldalio.com/adaxes";
	}
}
