using System.Net;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents an object that can implicitly provide
	/// credentials to be used within a certain operation.
	/// </summary>
	internal interface IAdmObjectOperationCredentialProvider
	{
		/// <summary>
		/// Returns credentials to be used within the operation with the specified target object.
		/// </summary>
		NetworkCredential GetCredential(IAdmObject targetObject);
	}
}
