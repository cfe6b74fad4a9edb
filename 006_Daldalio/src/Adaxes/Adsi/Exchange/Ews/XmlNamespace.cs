namespace Daldalio.Adaxes.Adsi.Exchange.Ews
{
	/// <summary>
	/// Members take implicit values by position, so inserting one shifts the value of every later
	/// member.
	/// </summary>
	internal enum XmlNamespace
	{
		/// <summary>
		/// Unknown namespace.
		/// </summary>
		NotSpecified,

		/// <summary>
		/// Messages namespace.
		/// </summary>
		Messages,

		/// <summary>
		/// Types namespace.
		/// </summary>
		Types,

		/// <summary>
		/// Errors namespace.
		/// </summary>
		Errors,

		/// <summary>
		/// SOAP namespace.
		/// </summary>
		Soap,

		/// <summary>
		/// SOAP 1.2 namespace.
		/// </summary>
		Soap12,

		/// <summary>
		/// XSI namespace.
		/// </summary>
		XmlSchemaInstance,

		PassportSoapFault,

		WSTrustFebruary2005,

		WSAddressing,

		/// <summary>
		/// Namespace used by Autodiscover.
		/// </summary>
		Autodiscover
	}
}
