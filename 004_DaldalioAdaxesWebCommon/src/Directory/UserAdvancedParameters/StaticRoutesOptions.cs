/*
 * Describes static routes: each StaticRouteInfo holds a destination, a mask, a metric and a
 * gateway, and StaticRoutesOptions pairs a list of them with a flag for applying the routes.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	/// <summary>
	/// Unlike the other option classes, every property here has a setter, so a route can be changed
	/// after construction. The gateway is kept as a string rather than an IPAddress.
	/// </summary>
	public class StaticRouteInfo
	{
		private System.Net.IPAddress destinationIpAddress;
		private System.Net.IPAddress maskIpAddress;
		private int metric;
		private string gatewayAddress;

		public StaticRouteInfo(
			System.Net.IPAddress destinationIpAddress,
			System.Net.IPAddress maskIpAddress,
			int metric,
			string gatewayAddress )
		{
			this.destinationIpAddress = destinationIpAddress;
			this.maskIpAddress = maskIpAddress;
			this.metric = metric;
			this.gatewayAddress = gatewayAddress;
		}

		public System.Net.IPAddress DestinationIpAddress
		{
			get
			{
				return this.destinationIpAddress;
			}
			set
			{
				this.destinationIpAddress = value;
			}
		}

		public System.Net.IPAddress MaskIpAddress
		{
			get
			{
				return this.maskIpAddress;
			}
			set
			{
				this.maskIpAddress = value;
			}
		}

		public int Metric
		{
			get
			{
				return this.metric;
			}
			set
			{
				this.metric = value;
			}
		}

		public string GatewayAddress
		{
			get
			{
				return this.gatewayAddress;
			}
			set
			{
				this.gatewayAddress = value;
			}
		}
	}

	public class StaticRoutesOptions
	{
		private bool applyStaticRoutes;
		private IList<StaticRouteInfo> routes;

		public StaticRoutesOptions(
			bool applyStaticRoutes,
			IList<StaticRouteInfo> routes )
		{
			this.applyStaticRoutes = applyStaticRoutes;
			// The list is stored by reference, not copied, so later changes made through it show
			// up in Routes.
			this.routes = routes;
		}

		public bool ApplyStaticRoutes
		{
			get
			{
				return this.applyStaticRoutes;
			}
		}

		public IList<StaticRouteInfo> Routes
		{
			get
			{
				return this.routes;
			}
		}
	}
}
