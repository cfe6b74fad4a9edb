/*
 * Disposable task that is told when another page of membership items is needed.
 */
using System;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    public interface IFetchMembershipListItemTask : IDisposable
    {
        void NotifyNextPageRequired();
    }
}
