namespace Daldalio.Adaxes
{
	/// <summary>
	/// Defines the class that holds the namespaces of the Adaxes data contracts
	/// </summary>
	public static class AdaxesDataContractNamespaces
	{
		/// <summary>
		/// The namespace of the Web interface configuration data contracts
		/// </summary>
		public const string WebInterfaceConfiguration = "http://daldalio.com/adaxes/webinterfaceconfiguration";
	}
}
