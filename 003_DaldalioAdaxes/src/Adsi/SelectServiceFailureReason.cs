using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Specifies reasons of failure of selecting Adaxes service.
	/// </summary>
	[Serializable()]
	public enum SelectServiceFailureReason
	{
		/// <summary>
		/// The service is unavailable.
		/// </summary>
		ServiceUnavailable = 0,
	
		/// <summary>
		/// The version of APIClient is incompatible with the version of Adaxes.
		/// </summary>
		VersionIncompatible,

		/// <summary>
		/// Secure connection failed.
		/// </summary>
		FailedToEstablishSecureConnection,

		/// <summary>
		/// No service was found to connect to.
		/// </summary>
		NotFound,
	}
}
