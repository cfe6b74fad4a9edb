/*
 * Records changes made against a snapshot of another dictionary so that PassChanges can later
 * apply them to a target. The constructor copies only entries with string or primitive keys whose
 * values are null, strings, primitives, or ICollectableValue (stored as the GetCollectObject
 * result), and marks them unchanged. Writes mark entries Modified. Removals leave Deleted
 * tombstones instead of dropping keys, so reads, Count and enumeration hide those entries while
 * PassChanges can still replay each deletion. The wrapper does no locking of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
    [SuppressMessage("Microsoft.Maintainability", "CA1500",
        Justification = "Class library design.")]
    public sealed class CollectDictionary : IDictionary
    {
        /// <summary>
        /// None means copied from the prototype and untouched. Modified means it will be written to
        /// the target. Deleted means it will be removed from the target.
        /// </summary>
        enum CollectDictionaryItemAction
        {
            None,
            Modified,
            Deleted
        }

        sealed class CollectDictionaryItem
        {
            CollectDictionaryItemAction action;
            object itemValue;

            public CollectDictionaryItem(CollectDictionaryItemAction action, object value)
            {
                this.action = action;
                this.itemValue = value;
            }

            public CollectDictionaryItemAction Action
            {
                get { return action; }
                set { action = value; }
            }

            public object Value
            {
                get { return itemValue; }
                set { itemValue = value; }
            }

            public bool IsDeleted
            {
                get { return Action == CollectDictionaryItemAction.Deleted; }
            }
        }

        /// <summary>
        /// Keys are never removed from this map. Deletion only marks them, so tombstones stay for
        /// PassChanges.
        /// </summary>
        Dictionary<object, CollectDictionaryItem> dictionary;

        public CollectDictionary(IDictionary prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            this.dictionary = new Dictionary<object, CollectDictionaryItem>(prototype.Count);

            foreach (DictionaryEntry entry in prototype)
            {
                Type keyType = entry.Key.GetType();
                // Entries whose key is any other type are skipped and are not visible through this
                // wrapper.
                if (keyType != typeof(string) && !keyType.IsPrimitive)
                    continue;

                if (entry.Value == null)
                {
                    this.dictionary.Add(entry.Key, new CollectDictionaryItem(
                        CollectDictionaryItemAction.None, null));
                    continue;
                }
                Type valueType = entry.Value.GetType();
                if (valueType == typeof(string) || valueType.IsPrimitive)
                {
                    this.dictionary.Add(entry.Key, new CollectDictionaryItem(
                        CollectDictionaryItemAction.None, entry.Value));
                    continue;
                }
                // Values of any other type that do not implement ICollectableValue are dropped.
                // For collectable values the stored value is what GetCollectObject returns, not
                // the original object.
                ICollectableValue protoValue = entry.Value as ICollectableValue;
                if (protoValue != null)
                {
                    this.dictionary.Add(entry.Key, new CollectDictionaryItem(
                        CollectDictionaryItemAction.None, protoValue.GetCollectObject()));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call walks every entry and counts only the ones not deleted. For example, a
        /// three-entry snapshot after one Remove reports 2.
        /// </summary>
        public int Count
        {
            get
            {
                int result = 0;
                foreach (KeyValuePair<object, CollectDictionaryItem> pair in dictionary)
                {
                    if (!pair.Value.IsDeleted)
                        result++;
                }
                return result;
            }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool Contains(object key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            CollectDictionaryItem item;
            if (!dictionary.TryGetValue(key, out item))
                return false;

            return !item.IsDeleted;
        }

        /// <summary>
        /// Re-adding a deleted key revives its tombstone as Modified. Adding a live key throws
        /// ArgumentException, as IDictionary.Add requires.
        /// </summary>
        public void Add(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            CollectDictionaryItem item;
            if (dictionary.TryGetValue(key, out item))
            {
                if (!item.IsDeleted)
                    throw new ArgumentException(Strings.ErrorElementWithKeyExist, "key");

                item.Action = CollectDictionaryItemAction.Modified;
                item.Value = value;
            }
            else
            {
                dictionary.Add(key, new CollectDictionaryItem(CollectDictionaryItemAction.Modified, value));
            }
        }

        /// <summary>
        /// The map is not emptied. Every known key becomes a tombstone, so PassChanges removes each
        /// of them from the target. Target keys that were never in this map are left alone.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<object, CollectDictionaryItem> pair in dictionary)
            {
                pair.Value.Value = null;
                pair.Value.Action = CollectDictionaryItemAction.Deleted;
            }
        }

        /// <summary>
        /// Enumerates a Hashtable copy of the live entries. Changes made during enumeration
        /// therefore neither throw nor show up in it.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            Hashtable result = new Hashtable();
            foreach (KeyValuePair<object, CollectDictionaryItem> pair in dictionary)
            {
                if (pair.Value.IsDeleted)
                    continue;

                result.Add(pair.Key, pair.Value.Value);
            }
            return result.GetEnumerator();
        }

        /// <summary>
        /// Removing an unknown key still records a tombstone, so PassChanges removes that key from
        /// the target even though it was not in the snapshot.
        /// </summary>
        public void Remove(object key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            CollectDictionaryItem item;
            if (!dictionary.TryGetValue(key, out item))
            {
                item = new CollectDictionaryItem(CollectDictionaryItemAction.Deleted, null);
                dictionary.Add(key, item);
                return;
            }

            item.Action = CollectDictionaryItemAction.Deleted;
            item.Value = null;
        }

        /// <summary>
        /// Returns null for a missing key, a deleted key and a stored null alike, so callers cannot
        /// tell these cases apart.
        /// </summary>
        public object this[object key]
        {
            get
            {
                if (key == null)
                    throw new ArgumentNullException("key");

                CollectDictionaryItem item;
                if (!dictionary.TryGetValue(key, out item))
                    return null;

                if (item.IsDeleted)
                    return null;

                return item.Value;
            }
            // Every assignment marks the entry Modified, even when the value is unchanged, so
            // PassChanges writes it back.
            set
            {
                if (key == null)
                    throw new ArgumentNullException("key");

                CollectDictionaryItem item;
                if (!dictionary.TryGetValue(key, out item))
                {
                    dictionary.Add(key, new CollectDictionaryItem(
                        CollectDictionaryItemAction.Modified, value));
                    return;
                }

                item.Action = CollectDictionaryItemAction.Modified;
                item.Value = value;
            }
        }

        /// <summary>
        /// Keys and Values are not supported. Use GetEnumerator to list live entries.
        /// </summary>
        public ICollection Keys
        {
            get { throw new NotSupportedException(); }
        }

        public ICollection Values
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Replays the recorded changes: Deleted entries are removed from the target and Modified
        /// entries are written through its indexer. The actions are not reset, so a second call
        /// replays them again. For example, with snapshot {a:1, b:2}, then this["a"]=5,
        /// Remove("b"), Add("c",3), the target ends with a=5 and c=3 and no b.
        /// </summary>
        public void PassChanges(IDictionary target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            foreach (KeyValuePair<object, CollectDictionaryItem> pair in dictionary)
            {
                if (pair.Value.Action == CollectDictionaryItemAction.None)
                    continue;
                if (pair.Value.Action == CollectDictionaryItemAction.Deleted)
                {
                    target.Remove(pair.Key);
                }
                if (pair.Value.Action == CollectDictionaryItemAction.Modified)
                {
                    target[pair.Key] = pair.Value.Value;
                }
            }
        }
    }
}
