/*
 * Holds one LDAP schema extension: a name starting with X- and an optional list of string values,
 * which it can render back as schema text. Every constructor requires the X- prefix, compared
 * case-insensitively, and stores its own copy of the values. Empty input is kept as a null array,
 * and Values, HasValue and ToString all treat that null as having no values. The merging
 * constructor builds a new extension from two extensions with the same name and does not change
 * either input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;
using Strings = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Directory.Schema.OnPremise
{
	/// <summary>
	/// Represents LDAP-schema extension (X-NAME 'values').
	/// </summary>
	[Serializable]
	public class LdapSchemaExtension
	{
		private string extensionName;
		/// <summary>
		/// Null when there are no values. It is never an empty array, because every constructor
		/// skips the allocation when the input is empty.
		/// </summary>
		private string[] extensionValues;


		public string Name
		{
			get
			{
				return extensionName;
			}
		}


		public ReadOnlyCollection<string> Values
		{
			get
			{
				// Creates a new read-only wrapper on each call, and a null array gives an empty
				// collection, so callers cannot modify the stored values through this property.
				return new ReadOnlyCollection<string>(extensionValues ?? Array.Empty<string>());
			}
		}


		/// <summary>
		/// Initializes a new instance of LdapSchemaExtension class.
		/// </summary>
		/// <param name="name">X-NAME.</param>
		/// <param name="values">Array of values in format 'value1' 'value2' ...</param>
		public LdapSchemaExtension(string name, string[] values)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (!name.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(Strings.ErrorWrongSchemaExtensionName);
			}

			extensionName = name;

			// Copies the caller's array, so later changes to that array do not affect this
			// instance.
			if (values != null && values.Length != 0)
			{
				extensionValues = new String[values.Length];
				values.CopyTo(extensionValues, 0);
			}
		}


		/// <summary>
		/// Merges two extensions' values and creates a new instance.
		/// </summary>
		/// <param name="e1">First extension.</param>
		/// <param name="e2">Second extension.</param>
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

			// Names are compared case-insensitively, so X-ORIGIN and x-origin can be merged. The
			// merged extension keeps the first extension's spelling.
			if (!StringComparer.OrdinalIgnoreCase.Equals(e1.Name, e2.Name))
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorCantMergeItemsWithDifferentNames, e1.Name, e2.Name));
			}

			if (!e1.Name.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(Strings.ErrorWrongSchemaExtensionName);
			}

			extensionName = e1.Name;

			// Ordinal keys remove exact duplicates across both inputs: the values 'a','b' and
			// 'b','c' give three values. Values that differ only in case are both kept.
			Dictionary<string, string> mergedValues = new Dictionary<string, string>(StringComparer.Ordinal);

			if (e1.extensionValues != null && e1.extensionValues.Length != 0)
			{
				foreach (string val in e1.extensionValues)
				{
					mergedValues[val] = val;
				}
			}

			if (e2.extensionValues != null && e2.extensionValues.Length != 0)
			{
				foreach (string val in e2.extensionValues)
				{
					mergedValues[val] = val;
				}
			}

			// If neither input had values, the array stays null.
			if (mergedValues.Count != 0)
			{
				extensionValues = new String[mergedValues.Count];
				mergedValues.Keys.CopyTo(extensionValues, 0);
			}
		}

		
		/// <summary>
		/// Copies a LdapSchemaExtension object.
		/// </summary>
		public LdapSchemaExtension(LdapSchemaExtension other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			extensionName = other.extensionName;

			if (other.extensionValues != null && other.extensionValues.Length != 0)
			{
				extensionValues = new String[other.extensionValues.Length];
				other.extensionValues.CopyTo(extensionValues, 0);
			}
		}	


		/// <summary>
		/// Indicates whether the specified value exists in the extension values (ordinal comparison).
		/// </summary>
		/// <param name="value">Value to locate.</param>
		public bool HasValue(string value)
		{
			return HasValue(value, StringComparer.Ordinal);
		}


		/// <summary>
		/// Indicates whether the specified value exists in the extension values with respect to StringComparer.
		/// </summary>
		public bool HasValue(string value, StringComparer comparer)
		{
			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}

			if (extensionValues != null)
			{
				foreach (string extVal in extensionValues)
				{
					if (comparer.Equals(extVal, value))
					{
						return true;
					}
				}
			}

			return false;
		}

		
		public override string ToString()
		{
			// Produces the name followed by '' when there are no values, 'v' for one value, or (
			// 'v1' 'v2' ) for several. For example, X-ORIGIN with the values a and b gives
			// X-ORIGIN ( 'a' 'b' ). Values are inserted as they are, with no escaping of quotes.
			StringBuilder result = new StringBuilder(128);

			result.Append(extensionName);
			result.Append(" ");
			if (extensionValues == null || extensionValues.Length == 0)
			{
				result.Append("''");
			}
			else
			{
				if (extensionValues.Length == 1)
				{
					result.AppendFormat(CultureInfo.CurrentCulture, "'{0}'", extensionValues[0]);
				}
				else
				{
					result.Append("( ");

					for (int i = 0; i < extensionValues.Length; i++)
					{
						result.AppendFormat(CultureInfo.CurrentCulture, "'{0}' ", extensionValues[i]);
					}

					result.Append(")");
				}
			}

			return result.ToString();
		}
	}
}
