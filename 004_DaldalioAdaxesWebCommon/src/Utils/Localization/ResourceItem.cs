/*
 * A translatable string resource made of a required key, a translated value, a translator comment
 * and a default. Equality and hashing use the key, value and default but ignore the comment, so
 * items that differ only in their comment are equal.
 */
using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    [Serializable]
    public class ResourceItem
    {
        private const string serverOnlySuffix = "_Srv";

        /// <summary>
        /// Item's identifying key.
        /// </summary>
        private readonly string key;

        /// <summary>
        /// Translated item's value.
        /// </summary>
        private readonly string value;

        /// <summary>
        /// A comment for the translator regarding the context of the resource, etc.
        /// </summary>
        private readonly string comment;

        /// <summary>
        /// Default item's value to use if the translation is unavailable.
        /// </summary>
        private readonly string defaultValue;

        public ResourceItem(string key, string value, string defaultValue)
            : this(key, value, null, defaultValue)
        {
        }

        /// <summary>
        /// Json.NET builds items through this constructor by matching its parameter names to the
        /// JSON properties, which lets the readonly fields be filled on deserialization.
        /// </summary>
        [JsonConstructor]
        public ResourceItem(string key, string value, string comment, string defaultValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            this.key = key;
            this.value = value;
            this.comment = comment;
            this.defaultValue = defaultValue;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            ResourceItem other = obj as ResourceItem;
            if (other == null)
            {
                return false;
            }

            return string.Equals(key, other.key)
                   && string.Equals(value, other.value)
                   && string.Equals(defaultValue, other.defaultValue);
        }

        public override int GetHashCode()
        {
            // A null value or default contributes 0, and the key is never null because the
            // constructor rejects null and empty keys.
            return (key.GetHashCode() * 397 ^ (value != null ? value.GetHashCode() : 0)) * 397
                   ^ (defaultValue != null ? defaultValue.GetHashCode() : 0);
        }

        public string Key
        {
            get { return key; }
        }

        public string Value
        {
            get { return value; }
        }

        public string Comment
        {
            get { return comment; }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
        }

        /// <summary>
        /// Kept out of JSON because it is derived from the key. Example: "Title_SRV" and
        /// "Title_Srv" both count as server-only, because the suffix match ignores case.
        /// </summary>
        [JsonIgnore]
        public bool IsServerOnlyResource
        {
            get { return key.EndsWith(serverOnlySuffix, StringComparison.OrdinalIgnoreCase); }
        }

        public string GetMergedValue()
        {
            // Any non-null value wins, even an empty one. Only a null value falls back to the
            // default, and an empty or null default gives string.Empty. Example: a null value with
            // default "Save" returns "Save".
            if (value != null)
            {
                return value;
            }

            if (!string.IsNullOrEmpty(defaultValue))
            {
               return defaultValue;
            }

            return string.Empty;
        }
    }
}
