/*
 * Minimum required version constants, as a release string and as a four-part Version.
 */
using System;

namespace Daldalio.Adaxes.Remoting;

public static class MinRequiredVersionInfo
{
    public const string CommercialVersion = "2025.1";

    public static readonly Version Version = new(3, 17, 0, 0);
}
