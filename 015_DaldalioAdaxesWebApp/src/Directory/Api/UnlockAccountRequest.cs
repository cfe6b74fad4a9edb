using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Represents a request to unlock account
	/// </summary>
	public class UnlockAccountRequest : DirectoryObjectRequestBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnlockAccountRequest"/> class.
		/// </summary>
		/// <param name="directoryObject">Account to unlock</param>
		public UnlockAccountRequest(DirectoryObjectKey directoryObject)
			: base(directoryObject)
		{ }
	}
}
