/*
 * Runs a delegate under a given identity, in one form that returns nothing and one that returns a
 * value.
 */
using System;
using System.Security.Principal;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IImpersonator
	{
		void RunImpersonated(IIdentity identity, Action action);

		T RunImpersonated<T>(IIdentity identity, Func<T> func);
	}
}
