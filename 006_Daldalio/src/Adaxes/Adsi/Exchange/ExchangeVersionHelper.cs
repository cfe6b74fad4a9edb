/*
 * Derives Exchange versions from directory data and maps them onto the ADM_EXCHANGE_VERSION enum.
 * A recipient's msExchVersion large integer is unpacked field by field into a four-part version,
 * and a textual serial number is parsed by a small state machine. Either result can be bucketed by
 * ConvertVersionToEnum against the minimum-version thresholds declared at the top.
 * GetMaxPossibleExchangeVersion may raise that bucket to the newest release the on-premises
 * organization reports servers for.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange;

internal static class ExchangeVersionHelper
{
    /// <summary>
    /// Minimum versions for each release, listed newest first; ConvertVersionToEnum tests them in
    /// that order, and 2013 through 2019 share major version 15.
    /// </summary>
    public static readonly AdmVersion Exchange2019MinVersion = new AdmVersion(15, 2);
    public static readonly AdmVersion Exchange2016MinVersion = new AdmVersion(15, 1);
    public static readonly AdmVersion Exchange2013MinVersion = new AdmVersion(15, 0);
    public static readonly AdmVersion Exchange2010MinVersion = new AdmVersion(14, 0);
    public static readonly AdmVersion Exchange2007MinVersion = new AdmVersion(8, 0);
    public static readonly AdmVersion Exchange2003MinVersion = new AdmVersion(6, 5);

    /// <summary>
    /// Reads msExchVersion from the non-pipelined form of the object; a missing attribute is not an
    /// error and yields the default version instead.
    /// </summary>
    public static AdmVersion GetRecepientExchangeVersion(IAdmObject obj)
    {
        IAdmObject nonPipelinedObject = obj.AsNonPipelined();

        Interop.Adsi.DataTypes.IADsLargeInteger msExchVersion = null;
        try
        {
            msExchVersion = (Interop.Adsi.DataTypes.IADsLargeInteger)nonPipelinedObject.Get("msExchVersion");
        }
        catch (System.Runtime.InteropServices.COMException ex)
        {
            if (ex.ErrorCode == (int)Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
            {
                // msExchVersion is still null at this point, so the conversion returns the
                // 6.5.6944.0 default.
                return ConvertBuildNumberToVersion(msExchVersion);
            }

            throw;
        }

        return ConvertBuildNumberToVersion(msExchVersion);
    }

    public static AdmVersion ConvertBuildNumberToVersion(Interop.Adsi.DataTypes.IADsLargeInteger buildNumber)
    {
        // A null value is treated as build number 0, which selects the default version.
        return ConvertBuildNumberToVersion(buildNumber == null ? 0L : AdsLargeInteger.ToInt64(buildNumber));
    }

    public static AdmVersion ConvertBuildNumberToVersion(long buildNumber)
    {
        // The default value for the version is 6.5.6944.0.
        if (buildNumber == 0)
        {
            return new AdmVersion(new Version(6, 5, 6944, 0));
        }

        // Unpacks bit fields: major from bits 34-41, minor from bits 26-33, build from bits 10-25
        // and revision from bits 0-9. For example, (15 << 34) | (1 << 26) | (2507 << 10) | 6
        // decodes to 15.1.2507.6.
        return new AdmVersion(new Version((byte)((buildNumber >> 34) & 0xFF), (byte)((buildNumber >> 26) & 0xFF), (ushort)((buildNumber >> 10) & 0xFFFF), (ushort)((buildNumber >> 0) & 0x3FF)));
    }

    /// <summary>
    /// For a version with major 14 or higher, asks the organization about 2019, then 2016, then
    /// 2013 servers, passing the configured allowed remote servers, and returns the first release
    /// it reports; otherwise the version's own bucket is used. For example, 14.3 in an organization
    /// reporting a 2016 server but no 2019 server gives ADM_EXCHANGE_2016, while 8.1 skips the
    /// checks and gives ADM_EXCHANGE_2007. The version must not be null here, even though
    /// ConvertVersionToEnum accepts null.
    /// </summary>
    public static ADM_EXCHANGE_VERSION GetMaxPossibleExchangeVersion(AdmVersion version, OnPremiseExchangeOrganization organization)
    {
        var allowedRemoteServers = ExchangeConfigurationSettings.Instance.PowerShellSettings.AllowedRemoteServers;

        if (version.Major >= Exchange2010MinVersion.Major)
        {
            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019, allowedRemoteServers))
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019;
            }

            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016, allowedRemoteServers))
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016;
            }

            if (organization.ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013, allowedRemoteServers))
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013;
            }
        }

        return ConvertVersionToEnum(version);
    }

    /// <summary>
    /// Returns the newest release whose minimum the version reaches, so the checks must stay in
    /// descending order. For example, 15.1.2507.6 fails the 15.2 test and passes 15.1, giving
    /// ADM_EXCHANGE_2016. A null version or anything below 6.5 gives NOT_SET.
    /// </summary>
    public static ADM_EXCHANGE_VERSION ConvertVersionToEnum(AdmVersion admVersion)
    {
        if (admVersion != null)
        {
            if (admVersion >= Exchange2019MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019;
            }

            if (admVersion >= Exchange2016MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016;
            }

            if (admVersion >= Exchange2013MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013;
            }

            if (admVersion >= Exchange2010MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010;
            }

            if (admVersion >= Exchange2007MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007;
            }

            if (admVersion >= Exchange2003MinVersion)
            {
                return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003;
            }
        }

        return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET;
    }

    /// <summary>
    /// Equal enum values match directly, including two NOT_SET values. Otherwise both values must
    /// map to a known minimum version and share its major number, so 2013, 2016 and 2019 all
    /// compare equal (major 15) while 2010 and 2013 do not.
    /// </summary>
    public static bool AreMajorVersionEqual(ADM_EXCHANGE_VERSION x, ADM_EXCHANGE_VERSION y)
    {
        if (x == y)
        {
            return true;
        }

        var xMinVersion = GetMinVersion(x);
        var yMinVersion = GetMinVersion(y);

        if (xMinVersion == null || yMinVersion == null)
        {
            return false;
        }

        return xMinVersion.Major == yMinVersion.Major;
    }

    /// <summary>
    /// Scans the text once. It skips leading non-digits, reads major digits up to a dot, and reads
    /// minor digits up to any non-digit. It then skips non-digits until the build digits, reads
    /// build digits up to a dot, and reads revision digits up to any non-digit. For example,
    /// "Version 15.1 (Build 2507.6)" yields 15.1.2507.6. A missing minor, build or revision becomes
    /// 0, and text with no major digits throws FormatException.
    /// </summary>
    public static AdmVersion ConvertSerialNumberToVersion(IEnumerable<char> serialNumber)
    {
        string major = string.Empty;
        string minor = string.Empty;
        string build = string.Empty;
        string revision = string.Empty;

        ParseExchangeVersionState state = ParseExchangeVersionState.WaitVersion;
        foreach (char symbol in serialNumber)
        {
            switch (state)
            {
            case ParseExchangeVersionState.WaitVersion:
                if (char.IsDigit(symbol))
                {
                    major += symbol;
                    state = ParseExchangeVersionState.ReadMajor;
                }
                break;

            // Non-digit characters other than a dot are skipped without leaving the major state;
            // ReadBuild treats the build the same way.
            case ParseExchangeVersionState.ReadMajor:
                if (char.IsDigit(symbol))
                {
                    major += symbol;
                }
                else if ('.' == symbol)
                {
                    state = ParseExchangeVersionState.ReadMinor;
                }
                break;

            case ParseExchangeVersionState.ReadMinor:
                if (char.IsDigit(symbol))
                {
                    minor += symbol;
                }
                else
                {
                    state = ParseExchangeVersionState.WaitBuild;
                }
                break;

            case ParseExchangeVersionState.WaitBuild:
                if (char.IsDigit(symbol))
                {
                    build += symbol;
                    state = ParseExchangeVersionState.ReadBuild;
                }
                break;

            case ParseExchangeVersionState.ReadBuild:
                if (char.IsDigit(symbol))
                {
                    build += symbol;
                }
                else if ('.' == symbol)
                {
                    state = ParseExchangeVersionState.ReadRevision;
                }
                break;

            case ParseExchangeVersionState.ReadRevision:
                if (char.IsDigit(symbol))
                {
                    revision += symbol;
                }
                else
                {
                    state = ParseExchangeVersionState.Done;
                }
                break;
            }

            // Stops as soon as the revision ends, so any trailing text is ignored.
            if (ParseExchangeVersionState.Done == state)
            {
                break;
            }
        }

        if (string.IsNullOrEmpty(major))
        {
            throw new FormatException(string.Format(CultureInfo.CurrentCulture, Strings.FailedToParseExchangeVersionTemplate, serialNumber));
        }

        if (string.IsNullOrEmpty(minor))
        {
            minor = "0";
        }

        if (string.IsNullOrEmpty(build))
        {
            build = "0";
        }

        if (string.IsNullOrEmpty(revision))
        {
            revision = "0";
        }

        // A digit run too large for int makes int.Parse throw OverflowException.
        return new AdmVersion(new Version(
                int.Parse(major, NumberStyles.Integer, CultureInfo.InvariantCulture),
                int.Parse(minor, NumberStyles.Integer, CultureInfo.InvariantCulture),
                int.Parse(build, NumberStyles.Integer, CultureInfo.InvariantCulture),
                int.Parse(revision, NumberStyles.Integer, CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// NOT_SET, UNKNOWN and unlisted values have no minimum version, so AreMajorVersionEqual
    /// reports them unequal to anything but themselves.
    /// </summary>
    private static AdmVersion GetMinVersion(ADM_EXCHANGE_VERSION versionEnum)
    {
        switch (versionEnum)
        {
        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET:
            return null;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003:
            return Exchange2003MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
            return Exchange2007MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
            return Exchange2010MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
            return Exchange2013MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016:
            return Exchange2016MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019:
            return Exchange2019MinVersion;

        case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN:
            return null;

        default:
            return null;
        }
    }

    private enum ParseExchangeVersionState
    {
        WaitVersion,
        ReadMajor,
        ReadMinor,
        WaitBuild,
        ReadBuild,
        ReadRevision,
        Done
    }
}
