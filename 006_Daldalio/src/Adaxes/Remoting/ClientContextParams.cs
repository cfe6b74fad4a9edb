using System;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// Encapsulates some client parameters used to prepare Adaxes client context.
	/// </summary>
	internal class ClientContextParams
	{
		/// <summary>
		/// Both values are optional and default to null.
		/// </summary>
		public string CustomClientDnsHostName
		{
			get; set;
		}

		public Version ClientVersion
		{
			get; set;
		}
	}
}
