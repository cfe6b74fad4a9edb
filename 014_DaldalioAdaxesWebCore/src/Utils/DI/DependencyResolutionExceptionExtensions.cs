/*
 * Unwraps nested Autofac resolution exceptions to the first inner exception of another type, or to
 * the innermost one when every level is a resolution exception.
 */
using System;
using Autofac.Core;

namespace Daldalio.Adaxes.Web.Core.Utils.DI
{
	public static class DependencyResolutionExceptionExtensions
	{
		public static Exception GetReasonException(this DependencyResolutionException e)
		{
			if (e == null)
				return null;

			Exception ex = e;

			while (ex.InnerException != null)
			{
				if (!(ex is DependencyResolutionException))
					break;

				ex = ex.InnerException;
			}

			return ex;
		}
	}
}
