using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapSchemaExtension

	/// <summary>
	/// LDAP schema extension.
	/// </summary>
	/// <seealso cref='https://tools.ietf.org/html/rfc4512#section-4.1'/>
	[Serializable]
	public class LdapSchemaExtension
	{
		private string extensionName;
		private string[] extensionValues;

		/// <summary>
		/// Gets name of the extension.
		/// </summary>
		public string Name
		{
			get { return this.extensionName; }
		}

		/// <summary>
		/// Gets values of the extension.
		/// </summary>
		public ReadOnlyCollection<string> Values
		{
			get { return new ReadOnlyCollection<string>(this.extensionValues ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Initializes new instance of the LdapSchemaExtension class.
		/// </summary>
		/// <param name="name">Name of the extension. It must be start with 'X-'.</param>
		/// <param name="values">Values of the extension.</param>
		/// <exception cref="System.ArgumentNullException"><c>name</c> is null.</exception>
		/// <exception cref="System.ArgumentException"><c>name</c> does not start with 'X-'.</exception>
		public LdapSchemaExtension(string name, string[] values)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			// The 'X-' prefix is checked case-insensitively, so 'x-' is accepted too.
			if (!name.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(Strings.ErrorWrongSchemaExtensionName);
			}

			this.extensionName = name;
			// An empty values array is stored as null, which Values reports as an empty
			// collection.
			if (values != null && values.Length != 0)
			{
				this.extensionValues = new string[values.Length];
				values.CopyTo(this.extensionValues, 0);
			}
		}

		/// <summary>
		/// Initializes new instance of the LdapSchemaExtension class by merging
		/// two instances of the LdapSchemaExtension class.
		/// </summary>
		/// <param name="e1">First extension instance. Must have the same name as
		/// the second.</param>
		/// <param name="e2">Second extension. Must have the same name as
		/// the first.</param>
		/// <exception cref="System.ArgumentNullException"><c>e1</c> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><c>e2</c> is null.</exception>
		/// <exception cref="System.ArgumentException">The names of the e1 and the e2
		/// objects do not match or start with 'X-'.</exception>
		public LdapSchemaExtension(LdapSchemaExtension e1, LdapSchemaExtension e2)
		{
			if (e1 == null)
			{
				throw new ArgumentNullException("e1");
			}
			if (e2 == null)
			{
				throw new ArgumentNullException("e2");
			}
			// Names must match ignoring case; the merged extension keeps e1's spelling.
			if (!StringComparer.OrdinalIgnoreCase.Equals(e1.Name, e2.Name))
			{
				throw new ArgumentException(String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorCantMergeItemsWithDifferentNames,
					e1.Name, e2.Name));
			}
			if (!e1.Name.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(Strings.ErrorWrongSchemaExtensionName);
			}
			this.extensionName = e1.Name;

			// Values are deduplicated with ordinal, case-sensitive comparison, so "a" and "A" both
			// remain; a dictionary does not guarantee the order of the result.
			Dictionary<string, string> longValues =
				new Dictionary<string, string>(StringComparer.Ordinal);
			if (e1.extensionValues != null && e1.extensionValues.Length != 0)
			{
				foreach (string s in e1.extensionValues)
				{
					longValues[s] = s;
				}
			}
			if (e2.extensionValues != null && e2.extensionValues.Length != 0)
			{
				foreach (string s in e2.extensionValues)
				{
					longValues[s] = s;
				}
			}
			// If neither side has values, extensionValues stays null.
			if (longValues.Count != 0)
			{
				this.extensionValues = new string[longValues.Count];
				longValues.Keys.CopyTo(this.extensionValues, 0);
			}
		}

		/// <summary>
		/// Initializes new instance of the LdapSchemaExtension class by copying
		/// the specified LdapSchemaExtension instance.
		/// </summary>
		/// <param name="other">The instance to copy.</param>
		/// <exception cref="System.ArgumentNullException"><c>other</c> is null.</exception>
		public LdapSchemaExtension(LdapSchemaExtension other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			this.extensionName = other.extensionName;
			if (other.extensionValues != null && other.extensionValues.Length != 0)
			{
				this.extensionValues = new string[other.extensionValues.Length];
				other.extensionValues.CopyTo(this.extensionValues, 0);
			}
		}

		/// <summary>
		/// Checks whether the extension has the specified value.
		/// </summary>
		/// <param name="value">Value to search for.</param>
		/// <returns>true, if the extension has the specified value; otherwise, false.</returns>
		public bool HasValue(string value)
		{
			// The default comparison is ordinal and case-sensitive.
			return HasValue(value, StringComparer.Ordinal);
		}

		/// <summary>
		/// Checks whether the extension has the specified value.
		/// </summary>
		/// <param name="value">Value to search for.</param>
		/// <param name="comparer">Instance of the StringComparer class to use to compare
		/// the specified value with the extension values.</param>
		/// <returns>true, if the extension has the specified value; otherwise, false.</returns>
		/// <exception cref="System.ArgumentNullException"><c>comparer</c> is null.</exception>
		public bool HasValue(string value, StringComparer comparer)
		{
			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}
			if (this.extensionValues != null)
			{
				foreach (string ourval in this.extensionValues)
				{
					if (comparer.Equals(ourval, value))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gets string representation of the extension.
		/// </summary>
		/// <returns>String representation of the extension.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(128);
			sb.Append(this.extensionName);
			sb.Append(" ");
			if (this.extensionValues == null || this.extensionValues.Length == 0)
			{
				sb.Append("''");
			}
			else if (this.extensionValues.Length == 1)
			{
				sb.AppendFormat(CultureInfo.CurrentCulture, "'{0}'", this.extensionValues[0]);
			}
			else
			{
				sb.Append("( ");
				for (int i = 0; i < this.extensionValues.Length; i++)
				{
					sb.AppendFormat(CultureInfo.CurrentCulture, "'{0}' ", this.extensionValues[i]);
				}
				sb.Append(")");
			}
			return sb.ToString();
		}
	}
	#endregion	//	LdapSchemaExtension
}
