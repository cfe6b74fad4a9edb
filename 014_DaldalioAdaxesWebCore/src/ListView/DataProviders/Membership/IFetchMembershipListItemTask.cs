/*
 * Disposable task that is told each time another page of membership items is needed.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
	public interface IFetchMembershipListItemTask : IDisposable
	{
		void NotifyNextPageRequired();
	}
}
