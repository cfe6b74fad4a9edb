/*
 * An immutable localized resource entry that holds a key, a current value, an optional comment and
 * a default value, with value equality and a merged value that prefers the set value over the
 * default.
 */
using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Utils
{
	public class ResourceItemDto
	{
		public string Key { get; }

		public string Value { get; }

		public string Comment { get; }

		public string DefaultValue { get; }

		public ResourceItemDto(string key, string value, string defaultValue) : this(key, value, null, defaultValue)
		{
		}

		[JsonConstructor]
		public ResourceItemDto(string key, string value, string comment, string defaultValue)
		{
			// Null or empty keys are rejected, and GetHashCode relies on this because it calls
			// Key.GetHashCode without a null check.
			ExceptionHelper.ThrowIfNullOrEmpty(key, nameof(key));

			Key = key;
			Value = value;
			Comment = comment;
			DefaultValue = defaultValue;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (!(obj is ResourceItemDto other))
			{
				return false;
			}

			// The comment is ignored in equality, so entries that differ only in their comment are
			// equal, and GetHashCode leaves it out the same way.
			return string.Equals(Key, other.Key, StringComparison.Ordinal) &&
			       string.Equals(Value, other.Value, StringComparison.Ordinal) &&
			       string.Equals(DefaultValue, other.DefaultValue, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = Key.GetHashCode();
				hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (DefaultValue != null ? DefaultValue.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Only a null Value falls back to the default, so an empty Value is returned as it is; a
		/// null Value with a null or empty default gives an empty string.
		/// </summary>
		public string GetMergedValue()
		{
			if (Value != null)
			{
				return Value;
			}

			if (string.IsNullOrEmpty(DefaultValue))
			{
				return string.Empty;
			}

			return DefaultValue;
		}
	}
}
