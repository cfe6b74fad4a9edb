namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// The XML namespace of the web interface and web UI configuration documents (settings,
	/// operations, actions, sections) that the configuration objects store.
	/// </summary>
	public static class AdaxesXml
	{
		/// <summary>
		/// The namespace URI that the configuration elements are written in.
		/// </summary>
		public const string NamespaceUri = "http://daldalio.com/adaxes";
	}
}
