using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	/// <summary>
	/// Thrown when data encrypted with the client's RSA public key cannot be decrypted because the
	/// key pair was replaced (the service was updated); the client is answered with Bad Request.
	/// </summary>
	[Serializable]
	public class RsaKeyWasUpdatedException : Exception
	{
		public RsaKeyWasUpdatedException(string message) : base(message)
		{
		}
	}
}
