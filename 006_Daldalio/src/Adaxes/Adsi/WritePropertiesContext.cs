/*
 * Collects the property modifications about to be written to an object, keyed case-insensitively
 * by property name. CreateContext gathers them from the object's pending property list and, for an
 * object that already exists, rewrites masked integer updates so only the masked bits change and
 * all other bits keep their current directory values. A copy of the set as first gathered is kept
 * beside the working set, so the values before that rewrite remain available.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi;

public class WritePropertiesContext : PropertiesOperationContextBase
{
    /// <summary>
    /// Pairs a requested integer value with the mask of bits it is meant to change; equality
    /// compares both fields.
    /// </summary>
    private readonly struct PropertyValueWithMask
    {
        private readonly int value;

        private readonly int mask;

        public int Value => value;

        public int Mask => mask;

        public PropertyValueWithMask(int value, int mask)
        {
            this.value = value;
            this.mask = mask;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj.GetType() != typeof(PropertyValueWithMask))
            {
                return false;
            }
            return Equals((PropertyValueWithMask)obj);
        }

        public bool Equals(PropertyValueWithMask other)
        {
            return other.value == value && other.mask == mask;
        }

        public override int GetHashCode()
        {
            return (value * 397) ^ mask;
        }
    }

    private readonly bool isObjectBeingCreated;

    /// <summary>
    /// Dictionary copy taken at construction; later changes to PropertiesToWrite, including the
    /// mask rewrite, don't show here, though both share the same modification objects.
    /// </summary>
    private readonly Dictionary<string, PropertyModification> originalPropertiesToWrite;

    /// <summary>
    /// The caller's dictionary itself, not a copy, so its key comparer is whatever the caller
    /// chose.
    /// </summary>
    private readonly Dictionary<string, PropertyModification> propertiesToWrite;

    private readonly HashSet<string> extraPropertiesToReset;

    public bool IsObjectBeingCreated => isObjectBeingCreated;

    public Dictionary<string, PropertyModification> PropertiesToWrite => propertiesToWrite;

    public Dictionary<string, PropertyModification> OriginalPropertiesToWrite => originalPropertiesToWrite;

    public HashSet<string> ExtraPropertiesToReset => extraPropertiesToReset;

    internal WritePropertiesContext(AdmObject targetObject, bool isObjectBeingCreated, Dictionary<string, PropertyModification> propertiesToWrite)
        : base(targetObject)
    {
        this.isObjectBeingCreated = isObjectBeingCreated;
        this.propertiesToWrite = propertiesToWrite ?? throw new ArgumentNullException("propertiesToWrite");
        originalPropertiesToWrite = new Dictionary<string, PropertyModification>(propertiesToWrite, StringComparer.OrdinalIgnoreCase);
        extraPropertiesToReset = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    public static WritePropertiesContext CreateContext(AdmObject admObject, string[] propertiesToModify)
    {
        if (admObject == null)
        {
            throw new ArgumentNullException("admObject");
        }
        Dictionary<string, PropertyModification> propertiesToWrite = new Dictionary<string, PropertyModification>(StringComparer.OrdinalIgnoreCase);
        // An object not yet bound to the directory is treated as being created.
        bool isObjectBeingCreated = !admObject.ObjectInfo.Bound;
        // With no names given, every pending entry with a nonzero control code is taken.
        if (propertiesToModify == null)
        {
            for (int i = 0; i < admObject.PropertyList.PropertyCount; i++)
            {
                AdsPropertyEntry entryWithoutCloning = admObject.PropertyList.GetEntryWithoutCloning(i);
                if (entryWithoutCloning.ControlCode != 0)
                {
                    PropertyModification modification = new PropertyModification(entryWithoutCloning.Name, entryWithoutCloning.ADsType, entryWithoutCloning.ControlCode, entryWithoutCloning.ExtractRawValues<object>(useCloning: false));
                    propertiesToWrite.Add(entryWithoutCloning.Name, modification);
                }
            }
        }
        else
        {
            // Named entries absent from the pending list, or with a zero control code, are
            // skipped. Keys use the caller's spelling, and a name listed twice, even in a
            // different case, makes Add throw.
            foreach (string name in propertiesToModify)
            {
                if (!admObject.PropertyList.ContainsEntry(name))
                {
                    continue;
                }
                AdsPropertyEntry entryWithoutCloning = admObject.PropertyList.GetEntryWithoutCloning(name);
                if (entryWithoutCloning.ControlCode != 0)
                {
                    PropertyModification modification = new PropertyModification(entryWithoutCloning.Name, entryWithoutCloning.ADsType, entryWithoutCloning.ControlCode, entryWithoutCloning.ExtractRawValues<object>(useCloning: false));
                    propertiesToWrite.Add(name, modification);
                }
            }
        }
        WritePropertiesContext writePropertiesContext = new WritePropertiesContext(admObject, isObjectBeingCreated, propertiesToWrite);
        // Masks need current directory values, which a new object doesn't have, so they apply only
        // to existing objects.
        if (!isObjectBeingCreated)
        {
            UpdatePropertyEntriesWithMasks(writePropertiesContext);
        }
        return writePropertiesContext;
    }

    /// <summary>
    /// Rewrites each qualifying masked integer update by merging it with the object's current
    /// value, read in one base-scope search without referral chasing.
    /// </summary>
    private static void UpdatePropertyEntriesWithMasks(WritePropertiesContext context)
    {
        Dictionary<string, PropertyValueWithMask> maskedValues = new Dictionary<string, PropertyValueWithMask>(StringComparer.OrdinalIgnoreCase);
        foreach (KeyValuePair<string, PropertyModification> item in context.PropertiesToWrite)
        {
            // Only single-valued integer updates with a mask qualify; a null value or one that
            // doesn't unbox to int is left as requested.
            if (context.TargetObject.PropertyList.ContainsMask(item.Key) && item.Value.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE && item.Value.PropertyType == ADSTYPEENUM.ADSTYPE_INTEGER && item.Value.Values.Count == 1)
            {
                object rawValue = item.Value.Values[0];
                if (rawValue == null)
                {
                    continue;
                }
                int newValue;
                try
                {
                    newValue = (int)rawValue;
                }
                catch (InvalidCastException)
                {
                    continue;
                }
                int propertyItemMask = context.TargetObject.PropertyList.GetPropertyItemMask(item.Key);
                maskedValues.Add(item.Key, new PropertyValueWithMask(newValue, propertyItemMask));
            }
        }
        if (maskedValues.Count == 0)
        {
            return;
        }
        string[] propertyNames = new string[maskedValues.Count];
        maskedValues.Keys.CopyTo(propertyNames, 0);
        DirectorySearcher directorySearcher = new DirectorySearcherBuilder().BaseObjectPath(context.TargetObject.ObjectInfo.Path).Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE).ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER).DNRecover(new AdmObjectDNRecover(context.TargetObject))
            .AddPropertiesToLoad(propertyNames)
            .Build();
        // For userAccountControl the computed companion attribute is also read, because one of its
        // bits is merged into the current value below.
        if (maskedValues.ContainsKey("userAccountControl") && !maskedValues.ContainsKey("msDS-User-Account-Control-Computed"))
        {
            directorySearcher.SearchParameters.PropertiesToLoad.Add("msDS-User-Account-Control-Computed");
        }
        AdmSearchResult admSearchResult;
        using (ISearchResultIterator searchResultIterator = directorySearcher.ExecuteSearch())
        {
            AdmSearchResult[] results = searchResultIterator.FetchAll();
            // Without exactly one result, every modification stays as requested, unmasked.
            if (results.Length != 1)
            {
                return;
            }
            admSearchResult = results[0];
        }
        foreach (KeyValuePair<string, PropertyValueWithMask> maskedValue in maskedValues)
        {
            string key = maskedValue.Key;
            int mask = maskedValue.Value.Mask;
            int newValue = maskedValue.Value.Value;
            // A missing or non-single-integer current value counts as zero.
            int currentValue = 0;
            if (admSearchResult.Properties.Contains(key))
            {
                AdmSearchResultProperty admSearchResultProperty = admSearchResult.Properties[key];
                if (admSearchResultProperty.AdsType == ADSTYPEENUM.ADSTYPE_INTEGER && admSearchResultProperty.Values.Count == 1)
                {
                    currentValue = (int)admSearchResultProperty.Value;
                }
            }
            if (StringComparer.OrdinalIgnoreCase.Equals("userAccountControl", key) && admSearchResult.ContainsProperty("msDS-User-Account-Control-Computed"))
            {
                int computedValue = (int)AdmSearchResult.ExtractValue(admSearchResult, "msDS-User-Account-Control-Computed");
                // ORs bit 0x10 of the computed attribute into the current value.
                currentValue |= computedValue & 0x10;
            }
            // Bits inside the mask come from the requested value, bits outside it from the current
            // one. For example, mask 0x2, requested 0x2, current 0x200: (~0x2 | 0x2) is all ones,
            // (0x2 | 0x200) is 0x202, so 0x202 is written.
            newValue = (~mask | newValue) & (mask | currentValue);
            // The entry is replaced with a full update carrying the merged value.
            context.PropertiesToWrite[key] = new PropertyModification(key, ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { newValue });
        }
    }
}
