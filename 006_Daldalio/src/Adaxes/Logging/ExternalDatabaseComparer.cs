/*
 * Orders external databases so that those on computers in the local computer's site come first.
 * Every other pair compares as equal, so there is no ordering within either group.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging;

internal class ExternalDatabaseComparer : Comparer<ExternalDatabase>
{
	private static readonly ExternalDatabaseComparer instance = new ExternalDatabaseComparer();

	private readonly string currentComputerSiteName;

	public static ExternalDatabaseComparer Instance => instance;

	public ExternalDatabaseComparer()
	{
		// The local site is read once for each comparer, when it is constructed.
		currentComputerSiteName = SafeNativeMethods.GetSiteName(null);
	}

	public override int Compare(ExternalDatabase x, ExternalDatabase y)
	{
		if (x == null)
		{
			throw new ArgumentNullException("x");
		}
		if (y == null)
		{
			throw new ArgumentNullException("y");
		}
		// A null site never matches, so a database with an unknown site sorts with the remote
		// ones. Example: with local site "A", x in site "a" and y unknown, the result is -1
		// because site names are matched case-insensitively.
		bool xIsInCurrentSite = false;
		if (x.ComputerSiteName != null)
		{
			xIsInCurrentSite = StringComparer.OrdinalIgnoreCase.Equals(currentComputerSiteName, x.ComputerSiteName);
		}
		bool yIsInCurrentSite = false;
		if (y.ComputerSiteName != null)
		{
			yIsInCurrentSite = StringComparer.OrdinalIgnoreCase.Equals(currentComputerSiteName, y.ComputerSiteName);
		}
		if (xIsInCurrentSite && !yIsInCurrentSite)
		{
			return -1;
		}
		if (!xIsInCurrentSite && yIsInCurrentSite)
		{
			return 1;
		}
		return 0;
	}
}
