using System.Security.Principal;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.SpmlWebService.Utils
{
	/// <summary>
	/// Runs request work under the Windows account of the authenticated caller.
	/// </summary>
	internal static class HttpContextExtensions
	{
		/// <summary>
		/// Impersonates the context's Windows user while <paramref name="func"/> runs; a caller
		/// that is not a Windows user runs it under the process account.
		/// </summary>
		public static Task<T> RunAsContextUser<T>(this HttpContext context, Func<Task<T>> func)
		{
			if (context.User?.Identity is WindowsIdentity identity)
			{
				return WindowsIdentity.RunImpersonatedAsync(identity.AccessToken, func);
			}

			return func();
		}

		/// <summary>
		/// The same for controller actions, whose branches return different result types.
		/// </summary>
		public static Task<IActionResult> RunAsContextUser(this HttpContext context, Func<Task<IActionResult>> func)
		{
			return RunAsContextUser<IActionResult>(context, func);
		}
	}
}
