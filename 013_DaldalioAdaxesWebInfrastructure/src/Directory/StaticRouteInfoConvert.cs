/*
 * Converts static route settings to and from one text line of the form "destination/prefix gateway
 * metric". Writing turns an IPv4 mask into a prefix length and fills an empty gateway with the
 * unspecified address of the route's family. Reading splits the line at the slash and spaces, and
 * for IPv4 rebuilds the mask from the prefix. Parse returns null for malformed lines, and the
 * public readers pass that null through.
 */
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

internal class StaticRouteInfoConvert
{
	private class StaticRoutePersistInfo
	{
		private string destination;
		private int prefixLength;
		private string gateway;
		private int metrics;

		public StaticRoutePersistInfo() { }

		public StaticRoutePersistInfo(StaticRouteInfo routeInfo)
		{
			if (routeInfo.Type == StaticRouteType.IpV4)
			{
				destination = routeInfo.IpV4Destination;
				if (!string.IsNullOrEmpty(routeInfo.IpV4Mask))
				{
					try
					{
						// If the mask is not a valid address, Parse throws before the loop and
						// prefixLength stays 0.
						byte[] maskBytes = IPAddress.Parse(routeInfo.IpV4Mask).GetAddressBytes();
						for (var i = 0; i < maskBytes.Length; i++)
						{
							int bit = 0;
							byte octet = maskBytes[i];
							while (octet != 0)
							{
								++prefixLength;
								octet = (byte)(255 & (maskBytes[i] << ++bit));
							}
						}
					}
					catch (FormatException) { }
				}
			}
			else
			{
				destination = routeInfo.IpV6Address;
				prefixLength = routeInfo.IpV6Prefix;
			}

			gateway = routeInfo.Gateway;
			if (string.IsNullOrEmpty(gateway))
			{
				// The unspecified address stands in for a missing gateway so the line still has
				// four fields.
				gateway = routeInfo.Type == StaticRouteType.IpV4 ? "0.0.0.0" : "::";
			}

			metrics = routeInfo.Metric;
		}

		public override string ToString()
		{
			var format = CultureInfo.InvariantCulture;

			return string.Format(format, "{0}/{1} {2} {3}",
				destination,
				prefixLength,
				gateway,
				metrics
			);
		}

		public StaticRouteInfo ToV4Route()
		{
			// A prefix above 32 cannot form an IPv4 mask, so the line is rejected.
			if (prefixLength > 32)
			{
				return null;
			}

			// Builds a 32-bit value with prefixLength leading ones, so 20 gives 0xFFFFF000. Zero
			// is special-cased because C# masks a shift count of 32 to 0, which would yield all
			// ones.
			byte[] maskBytes = BitConverter.GetBytes(prefixLength <= 0 ? 0 : -1 << 32 - prefixLength);
			// BitConverter uses machine byte order; on little-endian machines reversing puts the
			// high byte first, so 0xFFFFF000 prints as 255.255.240.0.
			Array.Reverse(maskBytes);
			return new StaticRouteInfo
			{
				Type = StaticRouteType.IpV4,
				IpV4Destination = destination,
				IpV4Mask = new IPAddress(maskBytes).ToString(),
				Gateway = gateway,
				Metric = metrics
			};
		}

		public StaticRouteInfo ToV6Route()
		{
			return new StaticRouteInfo
			{
				Type = StaticRouteType.IpV6,
				IpV6Address = destination,
				IpV6Prefix = prefixLength,
				Gateway = gateway,
				Metric = metrics
			};
		}

		public static StaticRoutePersistInfo Parse(string str)
		{
			var result = new StaticRoutePersistInfo();

			int indexPrefEnd = str.IndexOf('/');
			if (indexPrefEnd == -1 || indexPrefEnd == str.Length - 1)
			{
				return null;
			}

			result.destination = str.Substring(0, indexPrefEnd);

			int indexGatewayEnd = str.IndexOf(' ', indexPrefEnd);
			if (indexGatewayEnd == -1 || indexGatewayEnd == str.Length - 1)
			{
				return null;
			}

			try
			{
				result.prefixLength = int.Parse(str.Substring(indexPrefEnd + 1, indexGatewayEnd - indexPrefEnd - 1),
					NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return null;
			}

			// The last space starts the metric, so everything between the first and last space
			// becomes the gateway. A line with only one space is rejected.
			int indexMetricsStart = str.LastIndexOf(' ');
			if (indexMetricsStart == -1 || indexMetricsStart == str.Length - 1 || indexMetricsStart <= indexGatewayEnd)
			{
				return null;
			}

			result.gateway = str.Substring(indexGatewayEnd + 1, indexMetricsStart - indexGatewayEnd - 1);

			try
			{
				result.metrics = int.Parse(str.Substring(indexMetricsStart + 1),
					NumberStyles.Number, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return null;
			}

			return result;
		}
	}

	public static StaticRouteInfo ParseIpV4(string str)
	{
		return StaticRoutePersistInfo.Parse(str)?.ToV4Route();
	}

	public static StaticRouteInfo ParseIpV6(string str)
	{
		return StaticRoutePersistInfo.Parse(str)?.ToV6Route();
	}

	public static string ToString(StaticRouteInfo value)
	{
		return new StaticRoutePersistInfo(value).ToString();
	}
}
