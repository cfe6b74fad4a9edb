namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// The XML namespace of the web interface and web UI configuration documents (settings,
	/// operations, actions, sections) that the configuration objects store.
	/// </summary>
	public static class AdaxesXml
	{
		/// <summary>
		/// The namespace URI that the configuration elements are written in: the one the client
		/// side's web UI settings classes write (003, Management.WebUI.Constants).
		/// </summary>
		public const string NamespaceUri = WebUI.Constants.NamespaceUri;
	}
}
