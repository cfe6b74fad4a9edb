using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Represent reset account request
	/// </summary>
	public class ResetAccountRequest : DirectoryObjectRequestBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResetAccountRequest"/> class.
		/// </summary>
		/// <param name="directoryObject">Account to reset</param>
		public ResetAccountRequest(DirectoryObjectKey directoryObject)
			: base(directoryObject)
		{ }
	}
}
