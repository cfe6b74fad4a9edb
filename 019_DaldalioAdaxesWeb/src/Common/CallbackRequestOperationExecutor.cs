using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Executes specific callback operation.
	/// </summary>
	public abstract class CallbackRequestOperationExecutor
	{
		/// <summary>
		/// Gets the name of the operation.
		/// </summary>
		public abstract string OperationName { get; }

		/// <summary>
		/// Performs the operation.
		/// </summary>
		/// <param name="arguments">The arguments required for the operation.</param>
		/// <param name="context">The context of the request.</param>
		/// <returns>The data returned by the operation.</returns>
		public abstract object Execute(IDictionary<string, object> arguments, IHttpContext context);
	}
}
