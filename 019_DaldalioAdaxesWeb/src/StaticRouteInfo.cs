using System;
using System.Net;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
	namespace ManageDirectory
	{
		/// <summary>
		/// Class containing the information about a static route.
		/// </summary>
		public class StaticRouteInfo
		{
			private IPAddress destination;
			private IPAddress mask;
			private int metric;
			private string magicString;


			/// <summary>
			/// Gets or sets the destination IP address, which is a host portion of the route to be added.
			/// </summary>
			public IPAddress Destination
			{
				get { return destination; }
				set { destination = value; }
			}


			/// <summary>
			/// Gets or sets the mask.
			/// </summary>
			public IPAddress Mask
			{
				get { return mask; }
				set { mask = value; }
			}


			/// <summary>
			/// Gets or sets the metric.
			/// </summary>
			public int Metric
			{
				get { return metric; }
				set { metric = value; }
			}


			/// <summary>
			/// Gets or sets the magic string indicating the next hop.
			/// </summary>
			public string MagicString
			{
				get { return magicString; }
				set { magicString = value; }
			}


			/// <summary>
			/// Parses the specified string and returns the corresponding StaticRouteInfo.
			/// </summary>
			/// <param name="str">The string representing the static route.</param>
			public static StaticRouteInfo Parse(string str)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

				StaticRouteInfo info = new StaticRouteInfo();

				int slashPos = str.IndexOf('/');
				// A slash that is missing or last leaves no prefix length to read.
				if (slashPos == -1 || slashPos == str.Length - 1)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				try
				{
					info.Destination = IPAddress.Parse(str.Substring(0, slashPos));
				}
				catch (FormatException)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				// The search starts at the slash, so a space before it is not taken as the prefix
				// terminator.
				int spacePos = str.IndexOf(' ', slashPos);
				if (spacePos == -1 || spacePos == str.Length - 1)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				int metricSize;
				try
				{
					metricSize = Int32.Parse(str.Substring(slashPos + 1, spacePos - (slashPos + 1)), NumberStyles.Integer, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				// Only values up to 32 are accepted, so the mask is always IPv4; a negative length
				// yields an empty mask because the loop does not run.
				if (metricSize > 32)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				// Creates IPAddress from int32
				long ip = 0;
				long big = 128;
				long small = 255;
				for (int i = 0; i < metricSize; i++)
				{
					// Each pass adds one more leading one bit, filling the current byte from its
					// top bit down; when the byte fills, small and big move on to the next byte.
					// The ones build up from the low byte because IPAddress(long) reads the value
					// in network order; for example a length of 8 produces 255.0.0.0.
					ip = (ip >> 1) | big;
					if ((ip & small) == small)
					{
						small = (small << 8) | small;
						big = (big << 8) | ip;
					}
				}
				info.Mask = new IPAddress(ip);

				// The last space separates the metric; everything between the first space and the
				// last one becomes the next hop, even if it holds spaces itself.
				int secondSpacePos = str.LastIndexOf(' ');
				if (secondSpacePos == -1 || secondSpacePos == str.Length - 1 || secondSpacePos <= spacePos)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}
				info.MagicString = str.Substring(spacePos + 1, secondSpacePos - spacePos - 1);

				try
				{
					// NumberStyles.Number lets the metric contain a thousands separator or
					// surrounding white space.
					info.Metric = Int32.Parse(str.Substring(secondSpacePos + 1), NumberStyles.Number, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					throw new FormatException(Strings.ErrorStringInvalid);
				}

				return info;
			}


			/// <summary>
			/// Returns a <see cref="System.String"/> that represents this instance.
			/// </summary>
			/// <returns>
			/// A <see cref="System.String"/> that represents this instance.
			/// </returns>
			public override string ToString()
			{
				byte[] bytes = Mask.GetAddressBytes();
				int maskSize = 0;
				// Counts leading one bits in each mask byte by shifting left until the byte is
				// zero; for example 0xF0 counts 4. Bits after a zero bit are not counted if the
				// mask has gaps.
				for (int i = 0; i < bytes.Length; i++)
				{
					int j = 0;
					int b = bytes[i];
					while (b != 0)
					{
						maskSize++;
						b = (bytes[i] << (++j)) & 0xFF;
					}
				}

				return String.Format(CultureInfo.InvariantCulture, "{0}/{1} {2} {3}", Destination, maskSize, String.IsNullOrEmpty(MagicString) ? "0.0.0.0" : MagicString, Metric);
			}
		}
	}
}
