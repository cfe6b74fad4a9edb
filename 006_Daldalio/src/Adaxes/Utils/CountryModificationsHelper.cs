/*
 * Reads pending changes to c, co and countryCode from a property cache and returns a helper only
 * when the attributes present are all being cleared or all being set. Each attribute becomes a
 * value holder only for a clear or a single-value update, and anything else ends the load with
 * null. A held value of null or 0 counts as a clear, so setting countryCode to 0 looks the same as
 * clearing it. An attribute that is absent leaves its holder null, which the Specified properties
 * report.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Utils;
#nullable enable

public class CountryModificationsHelper
{
    private readonly ValueHolder<string>? cValue;
    private readonly ValueHolder<string>? coValue;
    private readonly ValueHolder<int>? countryCodeValue;

    private CountryModificationsHelper(
        ValueHolder<string>? cValue, ValueHolder<string>? coValue, ValueHolder<int>? countryCodeValue)
    {
        this.cValue = cValue;
        this.coValue = coValue;
        this.countryCodeValue = countryCodeValue;
    }

    public string? CValue => cValue?.Value;
    [MemberNotNullWhen(true, nameof(cValue))]
    public bool CSpecified => cValue != null;
    public string? CoValue => coValue?.Value;
    [MemberNotNullWhen(true, nameof(coValue))]
    public bool CoSpecified => coValue != null;

    /// <summary>
    /// Gives 0 both when countryCode is absent and when it is cleared; CountryCodeSpecified tells
    /// them apart.
    /// </summary>
    public int CountryCodeValue => countryCodeValue?.Value ?? 0;
    [MemberNotNullWhen(true, nameof(countryCodeValue))]
    public bool CountryCodeSpecified => countryCodeValue != null;

    /// <summary>
    /// I.e. all country code attributes either cleared or set in an uniform way.
    /// </summary>
    public static CountryModificationsHelper? LoadIfAllSimilar(IAdmPropertyList list)
    {
        // Null until the first attribute present decides clear or set. Each later attribute must
        // agree, so co cleared with c set to a value returns null.
        bool? isBeingCleared = null;
        ValueHolder<string>? co = null;

        if (AdmPropertyList.IsEntryInCache(list, "co"))
        {
            var entry = (IADsPropertyEntry)((IADsPropertyList)list).Item("co");
            if (TryCreateStringValue(entry, out co) == false)
            {
                return null;
            }
            isBeingCleared = co!.IsBeingCleared;
        }

        ValueHolder<string>? c = null;
        if (AdmPropertyList.IsEntryInCache(list, "c"))
        {
            var entry = (IADsPropertyEntry)((IADsPropertyList)list).Item("c");
            if (TryCreateStringValue(entry, out c) == false)
            {
                return null;
            }

            if (isBeingCleared != null && isBeingCleared.Value != c!.IsBeingCleared)
            {
                return null;
            }
            isBeingCleared = c!.IsBeingCleared;
        }

        ValueHolder<int>? countryCode = null;
        if (AdmPropertyList.IsEntryInCache(list, "countryCode"))
        {
            var entry = (IADsPropertyEntry)((IADsPropertyList)list).Item("countryCode");
            if (TryCreateCountryCodeValue(entry, out countryCode) == false)
            {
                return null;
            }

            if (isBeingCleared != null && isBeingCleared.Value != countryCode!.IsBeingCleared)
            {
                return null;
            }
            isBeingCleared = countryCode!.IsBeingCleared;
        }

        // None of the three attributes is in the cache, so there is nothing to describe.
        if (isBeingCleared == null)
        {
            return null;
        }

        return new CountryModificationsHelper(c, co, countryCode);
    }

    private class ValueHolder<T>
    {
        private readonly T value;

        public ValueHolder(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }

        public bool IsBeingCleared
        {
            // default(T) is null for string and 0 for int.
            get { return object.Equals(value, default(T)); }
        }
    }

    private static bool TryCreateStringValue(IADsPropertyEntry entry, out ValueHolder<string>? result)
    {
        if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
        {
            // A clear is held as a null value so that IsBeingCleared reports true.
            result = new ValueHolder<string>(null!);
            return true;
        }
        else if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
        {
            var newValue = AdsPropertyEntry.ExtractRawValues<string>(entry, false);
            // An update with zero or several values, or any other control code, falls through and
            // fails.
            if (newValue.Length == 1)
            {
                result = new ValueHolder<string>(newValue[0]);
                return true;
            }
        }

        result = null;
        return false;
    }

    private static bool TryCreateCountryCodeValue(IADsPropertyEntry entry, out ValueHolder<int>? result)
    {
        if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
        {
            // A clear is held as 0, the same value an update to 0 would hold.
            result = new ValueHolder<int>(0);
            return true;
        }
        else if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
        {
            var newValue = AdsPropertyEntry.ExtractRawValues<int>(entry, false);
            if (newValue.Length == 1)
            {
                result = new ValueHolder<int>(newValue[0]);
                return true;
            }
        }

        result = null;
        return false;
    }
}
