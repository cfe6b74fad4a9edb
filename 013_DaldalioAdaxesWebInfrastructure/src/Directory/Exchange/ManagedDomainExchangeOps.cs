/*
 * Finds the Exchange servers available to a managed domain and wraps each returned directory
 * object as an IExchangeServer through the context's object creator, keeping the collection's
 * order.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Web.Core.Directory.Exchange;
	using Daldalio.Adaxes.Web.Core.Utils.DI;
	using Daldalio.Adaxes.Web.Infrastructure.Common;


	[ServiceRegistration(typeof(IManagedDomainExchangeOps))]
	public class ManagedDomainExchangeOps : BaseAdmTopAdapter<IAdmManagedDomainExchangeOps>, IManagedDomainExchangeOps
	{
		public ManagedDomainExchangeOps(IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
		{
		}

		public IExchangeServer[] FindAvailableExchangeServers()
		{
			var adsiExchangeServers = Adaptee.FindAvailableExchangeServers();

			int count = adsiExchangeServers.Count;
			// The array is sized from Count, so an empty result gives an empty array.
			IExchangeServer[] exchangeServers = new IExchangeServer[count];
			for (int i = 0; i < count; i++) {
				// Each wrapper receives this adapter's context.
				exchangeServers[i] = Context.ObjectCreator.Create<IExchangeServer>(adsiExchangeServers.GetObject(i), Context);
			}
			return exchangeServers;
		}
	}
}
