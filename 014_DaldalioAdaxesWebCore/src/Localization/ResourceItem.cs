using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	/// <summary>
	/// Defines a single resource item. The <see cref="ResourceItem"/> class is usually used to display localizable texts.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Adaxes web interface is a multitenant solution with users interacting with one Tenant. For each user, Adaxes
	/// must process the hierarchy of .resx files to load the desired translations in the phrase-to-phrase basis.
	/// </para>
	/// <para>
	/// For our purposes, we have four layers of translation grouped in the order of decreasing priority:
	/// <list type="bullet">
	/// <item>pair tenant/user</item>
	/// <item>tenant</item>
	/// <item>pair default/user</item>
	/// <item>portal</item>
	/// </list>
	/// </para>
	/// <para>For a user from tenant T1 the search for translations, for example, for SAML authentication
	/// is performed in the hierarchy as follows:
	/// </para>
	/// <list type="bullet">
	/// <item><c>Web/bin/GUI/Resources/Strings.T1.resx</c></item>
	/// <item><c>Web/bin/GUI/Resources/Strings.resx</c></item>
	/// <item><c>Web/bin/GUI/Resources/Strings.default.resx</c></item>
	/// <item><c>Web/bin/GUI/Resources/Strings.portal.resx</c></item>
	/// </list>
	/// </remarks>
	[Serializable]
	public class ResourceItem
	{
		private readonly string key;
		private readonly string value;
		private readonly string comment;
		private readonly string defaultValue;

		/// <summary>
		/// Resource name suffix in a *.resx file for server-based resources, which are unavailable for table views or dialogs.
		/// </summary>
		private const string serverOnlySuffix = "_Srv";

		/// <summary>
		/// Resource name prefix that is used to mark resources to translate on the server side.
		/// </summary>
		private const string adsiInjectablePrefix = "AdsiInjectable.";

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceItem"/> class.
		/// </summary>
		public ResourceItem(string key, string value, string defaultValue) : this(key, value, null, defaultValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceItem"/> class.
		/// </summary>
		[JsonConstructor]
		public ResourceItem(string key, string value, string comment, string defaultValue) 
		{
			// Key must be non-empty because GetHashCode and IsServerOnlyResource use it without a
			// null check.
			ExceptionHelper.ThrowIfNullOrEmpty(key, nameof(key));

			this.key = key;
			this.value = value;
			this.comment = comment;
			this.defaultValue = defaultValue;
		}

		/// <summary>
		/// Indicated whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="obj">An object to compare with this object.</param>
		/// <returns><see langword="true"/>if the current object is equal to the <paramref name="obj"/> parameter; otherwise, <see langword="false"/>.</returns>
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

			if (!(obj is ResourceItem other))
			{
				return false;
			}

			// Comment is left out of equality, so items differing only in comment compare equal;
			// keep GetHashCode in step.
			return string.Equals(this.key, other.key, StringComparison.Ordinal)
				&& string.Equals(this.value, other.value, StringComparison.Ordinal)
				&& string.Equals(this.defaultValue, other.defaultValue, StringComparison.Ordinal);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="ResourceItem"/>.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Uses the same three fields as Equals; 397 is a mixing multiplier and unchecked
				// lets overflow wrap.
				var hashCode = this.key.GetHashCode();
				hashCode = (hashCode * 397) ^ (this.value != null ? this.value.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (this.defaultValue != null ? this.defaultValue.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Gets the key (identifier) of the resource item.
		/// </summary>
		public string Key
		{
			get { return this.key; }
		}

		/// <summary>
		/// Gets the value of the resource item.
		/// </summary>
		public string Value
		{
			get { return this.value; }
		}

		/// <summary>
		/// Gets the comment of the resource item.
		/// </summary>
		public string Comment
		{
			get { return this.comment; }
		}

		/// <summary>
		/// Gets the default value of the resource item, which is used when the <see cref="ResourceItem.Value"/> is not set or null.
		/// </summary>
		public string DefaultValue
		{
			get { return this.defaultValue; }
		}

		/// <summary>
		/// Gets or sets a value that indicates that this item is a server only resource that should not be visible for users. 
		/// For instance, it can be error message for COM-servers or server side-defined columns. This flag reads resource key to define if it is a server only resource.
		/// </summary>
		[JsonIgnore]
		public bool IsServerOnlyResource
		{
			get
			{
				// For example "Error_Srv" and "AdsiInjectable.X" are both server only, ignoring
				// case.
				return this.key.EndsWith(serverOnlySuffix, StringComparison.OrdinalIgnoreCase)
					|| this.key.StartsWith(adsiInjectablePrefix, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Gets the value of this resource item by merging non-null <see cref="ResourceItem.Value"/> and <see cref="ResourceItem.DefaultValue"/>.
		/// </summary>
		public string GetMergedValue()
		{
			// An empty string value counts as set and wins over the default; only null falls
			// through.
			if (this.value != null)
			{
				return this.value;
			}

			if (!string.IsNullOrEmpty(this.defaultValue))
			{
				return this.defaultValue;
			}

			// Never returns null.
			return string.Empty;
		}
	}
}
