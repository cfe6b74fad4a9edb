/*
 * Keeps selected properties of two paired directory objects equal, deciding which side wins from a
 * change log stored on each object in the adm-AttributeChangeLog attribute. Each log entry holds a
 * property name, hashes of the value set and a timestamp built from whenChanged and uSNChanged.
 * When the two sides' values differ, each side's current value is looked up in its own log, and
 * the side with the later timestamp is copied to the other. Every write goes through Put or
 * PutPropertyItem, then SetInfoEx, then a log append. Values are compared as unordered hash sets
 * produced by a chain of per-property handlers, so TOTP enrollment data can be hashed and
 * re-encoded per object. Cleanup runs at the end of each public operation to trim both logs.
 */
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync;

/// <summary>
/// Wraps one directory object and owns its log; the partner is passed into each call and is
/// expected to wrap the other object of the pair.
/// </summary>
internal class ExtendingObjectSyncDecorator
{
    private readonly IAdmObject extendingObj;
    /// <summary>
    /// Created on first use through Log; the constructor parses the stored attribute, and later
    /// appends and cleanups keep this map and the attribute in step.
    /// </summary>
    private ModificationLog? log;
    public ExtendingObjectSyncDecorator(IAdmObject extendingObj) =>
        this.extendingObj = extendingObj;

    public Guid ObjectId => extendingObj.ObjectInfo.ObjectGuid;
    private ModificationLog Log => log ??= new(extendingObj);
    /// <summary>
    /// With reload set to true, whenChanged and uSNChanged are fetched from the server again before
    /// they are read; otherwise the cached values are used.
    /// </summary>
    public ModifyTimestamp GetObjectModifyTimestamp(bool reload = false) =>
        GetObjectModifyTimestamp(extendingObj, reload);

    /// <summary>
    /// Reconciles each listed property in both directions and returns true if any value was
    /// written; partner must not be null here.
    /// </summary>
    public bool SyncProperties
        (IList<string> props, ExtendingObjectSyncDecorator partner)
    {
        // Loads the properties, both timestamp attributes and the log attribute into each object's
        // cache with one call per object, so SyncProperty reads current server values.
        string[] namesToGetInfo =
        [
            ..props,
            "whenChanged",
            "uSNChanged",
            ModificationLog.PropertyName,
        ];
        ((IADs)extendingObj).GetInfoEx(namesToGetInfo, 0);
        ((IADs)partner.extendingObj).GetInfoEx(namesToGetInfo, 0);

        var syncedAnyProperty = false;
        // There is no short-circuit: every property is reconciled even after one has already
        // synced.
        foreach (var prop in props)
        {
            if (SyncProperty(prop, partner))
                syncedAnyProperty = true;
        }
        // Trimming runs once after all properties, so deletions from each log attribute are
        // committed together rather than once per property.
        Log.Cleanup();
        partner.Log.Cleanup();

        return syncedAnyProperty;
    }

    /// <summary>
    /// The dictionary maps property names to values already present on this object; each one is
    /// pushed to the partner when needed. With a null partner, unlogged values are only recorded in
    /// this object's log.
    /// </summary>
    public bool EnsureModificationsSynced
        (IDictionary<string, object[]> modifications, ExtendingObjectSyncDecorator? partner)
    {
        var syncedAnyModification = false;
        foreach (var pair in modifications)
        {
            if (EnsureModificationSynced(pair.Key, pair.Value, partner))
                syncedAnyModification = true;
        }
        Log.Cleanup();
        partner?.Log.Cleanup();

        return syncedAnyModification;
    }

    public void ModifyProperty
        (
            string property,
            ADS_PROPERTY_OPERATION_ENUM controlCode,
            object[] values,
            ExtendingObjectSyncDecorator? partner
        )
    {
        var entry = AdsPropertyEntry.Create(property, controlCode, values);
        ModifyProperties([entry], partner);
    }

    public void ModifyProperties
        (AdsPropertyEntry[] modifications, ExtendingObjectSyncDecorator? partner)
    {
        var propList = new List<string>(modifications.Length);
        foreach (AdsPropertyEntry mod in modifications)
        {
            // Entries with ADS_PROPERTY_NONE are neither put nor added to propList, so they are
            // not committed or logged.
            if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
                continue;

            string prop = mod.Name;
            propList.Add(prop);

            ((IADsPropertyList)extendingObj).PutPropertyItem(mod);

            if (partner != null)
            {
                // Values are converted before they reach the partner, because a handler may
                // re-encode them per object, as the TOTP handler does.
                object?[] values = AdsPropertyEntry.ExtractRawValues<object>(mod, false);
                var convertedValues = PropertyValueHandler.Instance.ConvertValuesFor(prop,
                    values, extendingObj, partner.extendingObj);
                // An append or delete whose converted values are empty would change nothing, so it
                // is skipped; any other control code, such as update or clear, is still put with
                // the empty set. Example: a TOTP append whose source object has no
                // adm-ExtendingObjectGuid converts to [] and is not put.
                bool shouldPut = !convertedValues.IsNullOrEmpty() ||
                    mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
                    mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
                if (shouldPut)
                {
                    //we can't use mod here, because it can have values that should
                    //be converted.
                    var modToPut = new AdsPropertyEntry
                        (mod.Name, mod.ADsType, mod.ControlCode, convertedValues);
                    ((IADsPropertyList)partner.extendingObj).PutPropertyItem(modToPut);
                }
            }
        }

        // If every entry was ADS_PROPERTY_NONE, nothing is committed, logged or cleaned up.
        if (propList.Count == 0)
            return;

        string[] props = propList.ToArray();

        ((IAdmTop)extendingObj).SetInfoEx(props);

        // Rereads the committed values and logs each property with this object's new whenChanged
        // and uSNChanged timestamp.
        IList<SyncPropertyModificationLogItem> appendedItems =
            Log.AppendForCurrentValues(propList);

        if (partner != null)
        {
            ((IAdmTop)partner.extendingObj).SetInfoEx(props);

            List<SyncPropertyModificationLogItem>? itemsToAppendToPartner = null;
            List<string>? propsToUpdateLogForCurrentValueInPartner = null;
            foreach (SyncPropertyModificationLogItem item in appendedItems)
            {
                // The partner's values are read after its commit and hashed with the partner
                // object itself, so per-object encodings hash the same on both sides.
                long[] partnerValueHashes =
                    PropertyValueHandler.Instance.CalculateHash(item.Property,
                        partner.extendingObj.GetAttributeValues<object>(item.Property, false),
                        partner.extendingObj);

                // If the partner ended up with the same value set, it logs the identical item with
                // this side's timestamp, so both logs date the value the same way. Otherwise, for
                // example when conversion dropped values, the partner logs its own current value
                // with its own timestamp.
                if (AreEquivalent(item.ValueHashes, partnerValueHashes))
                {
                    (itemsToAppendToPartner ??=
                    new List<SyncPropertyModificationLogItem>(appendedItems.Count))
                        .Add(item);
                }
                else
                {
                    (propsToUpdateLogForCurrentValueInPartner ??=
                    new List<string>(appendedItems.Count))
                        .Add(item.Property);
                }
            }

            if (itemsToAppendToPartner != null)
            {
                partner.Log.Append(itemsToAppendToPartner);
            }

            if (propsToUpdateLogForCurrentValueInPartner != null)
            {
                partner.Log.AppendForCurrentValues(propsToUpdateLogForCurrentValueInPartner);
            }
        }

        Log.Cleanup();
        partner?.Log.Cleanup();
    }

    /// <summary>
    /// Requires both caches to be loaded already, as SyncProperties does. Returns false when the
    /// hash sets match; otherwise it copies from one side to the other and returns true.
    /// </summary>
    private bool SyncProperty(string prop, ExtendingObjectSyncDecorator partner)
    {
        object[] values =
            extendingObj.GetAttributeValues<object>(prop, false);
        long[] valueHashes =
            PropertyValueHandler.Instance.CalculateHash(prop, values, extendingObj);

        object[] partnerValues =
            partner.extendingObj.GetAttributeValues<object>(prop, false);
        long[] partnerValueHashes =
            PropertyValueHandler.Instance.CalculateHash(prop, partnerValues, partner.extendingObj);

        if (AreEquivalent(partnerValueHashes, valueHashes))
            //nothing to sync, properties values are the same
            return false;

        // GetValueTimestamp returns Zero when the value set was never logged, so two unlogged
        // values also reach the equality branch below.
        ModifyTimestamp partnerTimestamp =
            partner.Log.GetValueTimestamp(prop, partnerValueHashes);
        ModifyTimestamp timestamp =
            Log.GetValueTimestamp(prop, valueHashes);

        // Example: this object is empty, the partner holds ["a"], and neither value is logged;
        // both timestamps are Zero, so the partner's value is copied here. If this side is not
        // empty, this side wins instead.
        if (partnerTimestamp == timestamp)
        {
            //Values vary, but both start at the same point in time.
            //This situation should never occur, but let's assume
            //that it means a value equal to the current partner's value
            //has been set in this object, and currently this object's
            //value is NULL and the property actually was NULL
            //in the past as well, probably a long, long time ago :)
            if (values.IsNullOrEmpty())
                SyncPropertyValuesTo(prop, partner, partnerValues,
                    partnerValueHashes, partnerTimestamp, target: this);
            else
                SyncPropertyValuesTo(prop, this, values, valueHashes,
                    timestamp, target: partner);
            return true;
        }

        // Otherwise the side whose current value was logged later is copied over the other.
        if (partnerTimestamp > timestamp)
            SyncPropertyValuesTo(prop, partner, partnerValues, partnerValueHashes,
                partnerTimestamp, target: this);
        else
            SyncPropertyValuesTo(prop, this, values, valueHashes, timestamp,
                target: partner);

        return true;
    }

    /// <summary>
    /// Copies one property from source to target, then logs the target with the source's timestamp
    /// rather than the target's new whenChanged, so the value keeps the time it was first set.
    /// </summary>
    private static void SyncPropertyValuesTo(string property, ExtendingObjectSyncDecorator source,
        object[] values, long[] valueHashes, ModifyTimestamp timestamp,
        ExtendingObjectSyncDecorator target
    )
    {
        // An unlogged source value gets the source object's cached modify timestamp and is logged
        // on the source too, so both logs hold a matching entry afterwards.
        if (timestamp == ModifyTimestamp.Zero)
        {
            //A modification of value, which corresponds to such a low whenChanged
            //was made to the source, but there was not log item with that value.
            //We don't append it to the parter's log in such case
            //In very rare cases this can lead to modification of both sides
            //if the value actually was set in the partner,
            //approximately in the same second
            timestamp = source.GetObjectModifyTimestamp(false);
            source.Log.Append(property, valueHashes, timestamp);
        }

        // Put replaces the whole value set on the target, and SetInfoEx commits only this
        // property.
        var convertedValues = PropertyValueHandler.Instance.ConvertValuesFor
            (property, values, source.extendingObj, target.extendingObj);
        ((IADs)target.extendingObj).Put(property, convertedValues);
        ((IAdmTop)target.extendingObj).SetInfoEx(new[] { property });
        target.Log.Append(property, valueHashes, timestamp);
    }

    private bool EnsureModificationSynced
        (string property, object[] values, ExtendingObjectSyncDecorator? partner)
    {
        // The values are hashed with this object, because they are values held by this object.
        long[] valueHashes =
            PropertyValueHandler.Instance.CalculateHash(property, values, extendingObj);
        ModifyTimestamp timestamp =
            Log.GetValueTimestamp(property, valueHashes);
        // When the value is not logged, this object's current value is reread and logged only if
        // it still equals the given values. If it has changed since, item is null and nothing is
        // synced.
        if (timestamp == ModifyTimestamp.Zero)
        {
            //Slow path for cases when modifications weren't logged
            //We log here items for modified current values,
            //because otherwise we don't know what value can be
            //current in the target object.
            SyncPropertyModificationLogItem? item =
                Log.AppendForCurrentValuesIfEqual(property, valueHashes);
            if (item == null)
                return false;

            timestamp = item.Timestamp;
            // Here the partner is written without first comparing its current value.
            if (partner != null)
            {
                var converteedValues = PropertyValueHandler.Instance.ConvertValuesFor
                    (property, values, extendingObj, partner.extendingObj);
                ((IADs)partner.extendingObj).Put(property, converteedValues);
                ((IAdmTop)partner.extendingObj).SetInfoEx(new[] { property });
                partner.Log.Append(property, valueHashes, timestamp);
            }
            // Returns true even when partner is null, because a log item was added.
            return true;
        }

        // The value is already logged on this object and there is no partner to update, so nothing
        // changes.
        if (partner == null)
        {
            //timestamp != ModifyTimestamp.Zero whenever we call SetInfoEx,
            //which actually modified anything.
            //But if the current value is the same as the one in log
            //for some property, when SetInfoEx will not modify anything at all,
            //and we won't have any timestamps
            return false;
        }

        //Values, which correspond to the partner's timestamps,
        //were already synced and aren't overridden by any other modifications.
        //Otherwise our Timestamp was ZERO and GetValueTimestamp returned
        //nothing and we wouldn't get here
        if (partner.Log.GetLastValueTimestamp(property) >= timestamp)
            return false;

        object[] partnerValues =
            partner.extendingObj.GetAttributeValues<object>(property, false);
        long[] partnerValueHashes =
            PropertyValueHandler.Instance.CalculateHash(property, partnerValues, partner.extendingObj);
        // The partner already holds the same set, so it is neither written nor logged.
        if (AreEquivalent(valueHashes, partnerValueHashes))
            return false;

        partnerValues = PropertyValueHandler.Instance.ConvertValuesFor(property,
            values, extendingObj, partner.extendingObj);
        ((IADs)partner.extendingObj).Put(property, partnerValues);
        ((IAdmTop)partner.extendingObj).SetInfoEx(new[] { property });
        // The partner logs this object's timestamp for the copied value.
        partner.Log.Append(property, valueHashes, timestamp);
        return true;
    }

    /// <summary>
    /// Treats both arrays as sets of the same size: order is ignored, and two empty arrays are
    /// equivalent. Example: [1,2] and [2,1] are equivalent, while [1] and [1,2] are not.
    /// </summary>
    private static bool AreEquivalent(long[] hashes1, long[] hashes2)
    {
        if (hashes1.Length != hashes2.Length)
            return false;

        foreach (long item in hashes1)
        {
            //fast enough when length is small
            if (Array.IndexOf(hashes2, item) == -1)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Reads whenChanged and uSNChanged from the object's cache, or reloads them first when reload
    /// is true. A missing whenChanged defaults to DateTime.MinValue and becomes 0.
    /// </summary>
    private static ModifyTimestamp GetObjectModifyTimestamp(IAdmObject obj, bool reload)
    {
        if (reload)
            ((IADs)obj).GetInfoEx(new[] { "whenChanged", "uSNChanged" }, 0);
        var filetime = obj.GetAttributeValue
            ("whenChanged", DateTime.MinValue, false);
        long usn = AdsiHelper.GetLargeIntegerValue(obj, "uSNChanged");

        // ToFileTime gives Windows FILETIME ticks, which are 100-nanosecond intervals since 1601.
        long whenChanged = filetime == DateTime.MinValue ? 0 : filetime.ToFileTime();
        return new ModifyTimestamp(whenChanged, usn);
    }

    /// <summary>
    /// A chain of responsibility with one shared static instance: each handler deals with the
    /// properties it recognises and passes every other property to Next.
    /// </summary>
    private abstract class PropertyValueHandler
    {
        private readonly PropertyValueHandler? next;
        private static readonly PropertyValueHandler first = CreateFirst();
        public static PropertyValueHandler Instance => first;
        protected PropertyValueHandler(PropertyValueHandler? next) => this.next = next;
        /// <summary>
        /// The null-forgiving operator is used because only handlers built with a non-null next
        /// call Next.
        /// </summary>
        protected PropertyValueHandler Next => next!;

        /// <summary>
        /// The order matters: the TOTP handler must come before the default handler, which accepts
        /// every property and ends the chain.
        /// </summary>
        private static PropertyValueHandler CreateFirst() =>
            new PropertyValueHandlerTotpEnrollment(
            new PropertyValueHandlerDefault());

        /// <summary>
        /// Returns one hash per usable value, for comparison as an unordered set with
        /// AreEquivalent.
        /// </summary>
        public abstract long[] CalculateHash(string property, object[] values, IAdmObject obj);

        public abstract object?[] ConvertValuesFor(string property, object[] values,
            IAdmObject source, IAdmObject target);
    }

    private class PropertyValueHandlerDefault : PropertyValueHandler
    {
        /// <remarks>
        /// This handler should be the last in chain.
        /// </remarks>
        public PropertyValueHandlerDefault()
            : base(null)
        { }

        /// <summary>
        /// A null or empty value list hashes to [], so a cleared property compares equal to any
        /// other empty hash list.
        /// </summary>
        public override long[] CalculateHash(string property, object[] values, IAdmObject obj)
        {
            if (values.IsNullOrEmpty())
                return [];

            return [..Array.ConvertAll(values, CalculateHash)];
        }

        /// <summary>
        /// Values are passed through unchanged.
        /// </summary>
        public override object?[] ConvertValuesFor(string property, object[] values,
            IAdmObject source, IAdmObject target)
        {
            return values;
        }

        /// <summary>
        /// Strings and byte arrays get a content hash, so equal data read separately still matches.
        /// Large integers use their 64-bit value, and any other type falls back to GetHashCode.
        /// </summary>
        private static long CalculateHash(object value)
        {
            //byte[] is a special syntax sugar for IADsOctetString (octet blob),
            //which typically is a value of Security Descriptor properties
            if (value is byte[] octetString)
                return Fnv64.GetHash(octetString);
            if (value is string str)
                return Fnv64.GetHash(str);
            if (value is IADsLargeInteger largeInt)
                return AdsLargeInteger.ToInt64(largeInt);

            return value.GetHashCode();
        }
    }

    private class PropertyValueHandlerTotpEnrollment : PropertyValueHandler
    {
        public PropertyValueHandlerTotpEnrollment(PropertyValueHandler next)
            : base(next)
        { }

        /// <summary>
        /// Parses each JSON string using the holder's adm-ExtendingObjectGuid and hashes
        /// Application and EnrollmentTime, XORed with the hash of SecretCode. The same enrollment
        /// stored on both objects then hashes equal even when serialized differently. Non-string or
        /// unparsable values are dropped, and a missing guid gives [].
        /// </summary>
        public override long[] CalculateHash(string property, object[] values, IAdmObject obj)
        {
            if (!StringComparer.OrdinalIgnoreCase.Equals(property, "adm-TotpEnrollmentInfo"))
                return Next.CalculateHash(property, values, obj);

            if (values.IsNullOrEmpty())
                return [];

            Guid? objGuid = obj.GetGuidAttributeValue("adm-ExtendingObjectGuid", false);
            if (objGuid == null)
                return [];

            var hashes = new List<long>(values.Length);
            foreach (object value in values)
            {
                if (value is not string json)
                    continue;
                if (TotpEnrollmentInfo.TryParse(json, objGuid.Value, out TotpEnrollmentInfo info))
                    hashes.Add(Fnv64.GetHash(string.Format(CultureInfo.InvariantCulture,
                        "{0}|{1}", info.Application, info.EnrollmentTime)) ^ Fnv64.GetHash(info.SecretCode));
            }
            return hashes.ToArray();
        }

        public override object?[] ConvertValuesFor(string property, object[] values,
            IAdmObject source, IAdmObject target)
        {
            // Re-serializes each enrollment: it is parsed with the source's guid and written with
            // the target's guid. A missing guid on either side, or unparsable input, yields fewer
            // or no values.
            if (!StringComparer.OrdinalIgnoreCase.Equals(property, "adm-TotpEnrollmentInfo"))
                return Next.ConvertValuesFor(property, values, source, target);

            if (values.IsNullOrEmpty())
                return [];

            Guid? sourceGuid = source.GetGuidAttributeValue("adm-ExtendingObjectGuid", false);
            if (sourceGuid == null)
                return [];

            Guid? targetGuid = target.GetGuidAttributeValue("adm-ExtendingObjectGuid", false);
            if (targetGuid == null)
                return [];

            var converted = new List<object>(values.Length);
            foreach (object value in values)
            {
                if (value is not string json)
                    continue;
                if (TotpEnrollmentInfo.TryParse(json, sourceGuid.Value, out TotpEnrollmentInfo info))
                    converted.Add(info.Serialize(targetGuid.Value));
            }
            return converted.ToArray();
        }
    }

    /// <summary>
    /// An in-memory map from property name to entries sorted by ascending timestamp, mirrored as
    /// one serialized string per entry in the holder's multi-valued log attribute. Appends are
    /// written with ADS_PROPERTY_APPEND and removals with ADS_PROPERTY_DELETE, each committed at
    /// once.
    /// </summary>
    internal class ModificationLog
    {
        public const string PropertyName = "adm-AttributeChangeLog";
        /// <summary>
        /// After Cleanup, only the newest entry for each property is kept.
        /// </summary>
        private const int propertyItemMaxCount = 1;
        private readonly IAdmObject holder;
        private readonly Dictionary<string, List<ValueInfo>> items =
            new Dictionary<string, List<ValueInfo>>(StringComparer.OrdinalIgnoreCase);

        public ModificationLog(IAdmObject holder)
        {
            this.holder = holder;
            // A missing attribute is treated as empty, unparsable strings are ignored, and
            // duplicates are collapsed by AddItemToMap.
            foreach (string serialized in holder.GetRangeValue<string>(PropertyName) ?? [])
            {
                if (SyncPropertyModificationLogItem.TryParse(serialized, out var item))
                    AddItemToMap(item.Property, new(item.ValueHashes, item.Timestamp));
            }
        }

        public SyncPropertyModificationLogItem Append
            (string property, long[] valueHashes, ModifyTimestamp timestamp)
        {
            var item = new SyncPropertyModificationLogItem
            {
                Property = property,
                ValueHashes = valueHashes,
                Timestamp = timestamp,
            };
            Append([item]);
            return item;
        }

        /// <summary>
        /// Only items that are new to the map are written, so repeating the same timestamp and
        /// value does not grow the attribute; all new items go out in one append and one commit.
        /// </summary>
        public void Append(IEnumerable<SyncPropertyModificationLogItem> itemsToAdd)
        {
            List<object?>? itemsToPut = null;
            foreach (SyncPropertyModificationLogItem item in itemsToAdd)
            {
                if (AddItemToMap(item.Property, new(item.ValueHashes, item.Timestamp)))
                {
                    (itemsToPut ??= []).Add(item.Serialize());
                }
            }
            if (itemsToPut != null)
            {
                ((IADs)holder).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                    PropertyName, itemsToPut.ToArray());
                ((IAdmTop)holder).SetInfoEx(new[] { PropertyName });
            }
        }

        public IList<SyncPropertyModificationLogItem> AppendForCurrentValues
            (IList<string> properties)
        {
            return AppendForCurrentValuesCore(properties, null);
        }

        /// <summary>
        /// Returns the logged item, or null when the property's current value does not match the
        /// given hashes.
        /// </summary>
        public SyncPropertyModificationLogItem? AppendForCurrentValuesIfEqual
            (string property, long[] valueHashesToCompare)
        {
            var items = AppendForCurrentValuesCore([property],
                item => AreEquivalent(item.ValueHashes, valueHashesToCompare));
            if (items.Count == 0)
                return null;

            return items[0];
        }

        /// <summary>
        /// Example: [A@1, B@2, A@3]. The first pass drops A@1 because A recurs later, leaving [B@2,
        /// A@3]. The trim then drops B@2, leaving [A@3]. All removed entries are deleted from the
        /// attribute with a single PutEx.
        /// </summary>
        public void Cleanup()
        {
            List<string>? newItems = null;
            foreach (var pair in items)
            {
                //remove all values, which were later replaced with the same value
                for (int i = pair.Value.Count - 2; i >= 0; i--)
                {
                    long[] hashes = pair.Value[i].Hashes;
                    bool replacedWithAnotherValue = false;
                    for (int j = i + 1; j < pair.Value.Count; j++)
                    {
                        if (AreEquivalent(hashes, pair.Value[j].Hashes))
                        {
                            replacedWithAnotherValue = true;
                            break;
                        }
                    }
                    if (replacedWithAnotherValue)
                    {
                        (newItems ??= []).Add(ToLogItem(pair.Key, pair.Value[i]).Serialize());
                        pair.Value.RemoveAt(i);
                    }
                }

                // Drops the oldest entries so that at most propertyItemMaxCount remain.
                if (pair.Value.Count > propertyItemMaxCount)
                {
                    newItems ??= [];
                    int j = pair.Value.Count - propertyItemMaxCount;
                    for (int i = 0; i < j; i++)
                    {
                        newItems.Add(ToLogItem(pair.Key, pair.Value[i]).Serialize());
                    }
                    pair.Value.RemoveRange(0, j);
                }
            }

            if (newItems != null)
            {
                ((IADs)holder).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                    PropertyName, newItems.ToArray());
                ((IAdmTop)holder).SetInfoEx(new[] { PropertyName });
            }
        }

        /// <summary>
        /// Scans from newest to oldest and returns the latest time this exact value set was logged,
        /// or Zero if it never was.
        /// </summary>
        public ModifyTimestamp GetValueTimestamp(string property, long[] valueHashes)
        {
            if (items.TryGetValue(property, out var valueInfos))
            {
                for (int i = valueInfos.Count - 1; i >= 0; i--)
                {
                    ValueInfo info = valueInfos[i];
                    if (AreEquivalent(valueHashes, info.Hashes))
                        return info.Timestamp;
                }
            }
            return ModifyTimestamp.Zero;
        }

        /// <summary>
        /// Returns the newest entry's timestamp whatever its value, or Zero if the property has no
        /// entries.
        /// </summary>
        public ModifyTimestamp GetLastValueTimestamp(string property)
        {
            if (items.TryGetValue(property, out var valueInfos) && valueInfos.Count > 0)
                return valueInfos[^1].Timestamp;
            return ModifyTimestamp.Zero;
        }

        /// <summary>
        /// Inserts before the first entry with a strictly later timestamp, so equal timestamps keep
        /// their arrival order. Returns false, leaving the list unchanged, for an exact duplicate
        /// of timestamp and hashes.
        /// </summary>
        private bool AddItemToMap(string property, ValueInfo infoToAdd)
        {
            if (!items.TryGetValue(property, out var valueInfos))
            {
                valueInfos = [];
                items.Add(property, valueInfos);
            }
            for (int i = 0; i < valueInfos.Count; i++)
            {
                ValueInfo info = valueInfos[i];
                if (info.Timestamp == infoToAdd.Timestamp && AreEquivalent(info.Hashes, infoToAdd.Hashes))
                {
                    //don't add modifications with the same timestamp and value hash
                    return false;
                }
                if (valueInfos[i].Timestamp > infoToAdd.Timestamp)
                {
                    valueInfos.Insert(i, infoToAdd);
                    return true;
                }
            }
            valueInfos.Add(infoToAdd);
            return true;
        }

        private static SyncPropertyModificationLogItem ToLogItem
            (string property, ValueInfo valueInfo) => new()
            {
                Property = property,
                ValueHashes = valueInfo.Hashes,
                Timestamp = valueInfo.Timestamp,
            };

        /// <summary>
        /// Refreshes both timestamp attributes and the properties in one GetInfoEx call, stamps
        /// every item with that single object timestamp, and logs the items that pass the
        /// predicate. The returned list also contains items Append skipped as duplicates.
        /// </summary>
        private IList<SyncPropertyModificationLogItem> AppendForCurrentValuesCore
            (
            IList<string> properties,
            Func<SyncPropertyModificationLogItem, bool>? predicate
            )
        {
            string[] props =
            [
                "whenChanged",
                "uSNChanged",
                ..properties,
            ];
            ((IADs)holder).GetInfoEx(props, 0);

            // Read after the refresh, so the timestamp reflects the holder's latest commit.
            ModifyTimestamp timestamp = GetObjectModifyTimestamp(holder, false);
            List<SyncPropertyModificationLogItem>? result = null;
            foreach (var property in properties)
            {
                object[] values = holder.GetAttributeValues<object>(property, false);
                long[] valueHashes =
                    PropertyValueHandler.Instance.CalculateHash(property, values, holder);
                var logItem = new SyncPropertyModificationLogItem
                {
                    Property = property,
                    ValueHashes = valueHashes,
                    Timestamp = timestamp,
                };
                if (predicate == null || predicate(logItem))
                {
                    (result ??= new(properties.Count)).Add(logItem);
                }
            }
            if (result == null)
            {
                return [];
            }

            Append(result);
            return result;
        }

        /// <summary>
        /// A single log entry without its property name, which is the dictionary key.
        /// </summary>
        private readonly struct ValueInfo
        {
            public long[] Hashes { get; }
            public ModifyTimestamp Timestamp { get; }

            public ValueInfo(long[] hashes, ModifyTimestamp timestamp)
            {
                Hashes = hashes;
                Timestamp = timestamp;
            }
        }
    }
}
