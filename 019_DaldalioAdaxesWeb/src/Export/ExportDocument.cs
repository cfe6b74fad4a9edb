/*
 * Turns a collection of directory objects into a table for export, with a header row and one row
 * of strings per object. Both parts are built on first access and then kept, so later changes to
 * the source do not show up. The first column is the object name and the rest follow the first
 * object's property names. Each cell joins a property's values, and the nested AdsValue classes
 * choose a formatter from each value's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Web.Export
{
	public class ExportDocument
	{
		public ExportDocument(ICollection<DirectoryObjectInfo> source)
		{
			if (source == null)
			{
				throw new ArgumentNullException();
			}
			this.source = source;
		}

		#region Properties
		/// <summary>
		/// Columns come only from the first enumerated object, so rows line up with the headers
		/// only when every object lists the same property names in the same order. An empty source
		/// gives an empty header list, with no Name column.
		/// </summary>
		public ICollection<string> Headers
		{
			get
			{
				if (headers == null)
				{
					headers = new List<string>();
					if (source.Count > 0)
					{
						headers.Add(nameHeader);
						foreach (DirectoryObjectInfo obj in source)
						{
							headers.AddRange(obj.PropertyNames);
							break;
						}
					}
				}
				return headers;
			}
		}
		public IDictionary<int, ICollection<string>> Fields
		{
			get
			{
				if (fields == null)
				{
					// Keys are row numbers counted from 0 in the order the source enumerates.
					fields = new Dictionary<int, ICollection<string>>(source.Count);
					int i = 0;
					foreach (DirectoryObjectInfo obj in source)
					{
						Collection<string> strs = new Collection<string>();
						strs.Add(obj.Name);
						foreach (string propertyName in obj.PropertyNames)
						{
							IList propertyValues = obj[propertyName];
							strs.Add(GetPropertyValueDescription(propertyValues));
						}
						fields.Add(i++, strs);
					}
				}
				return fields;
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Multiple values are joined with ";", so "a" and "b" give "a;b". The separator is added
		/// only after something has been written, so [null, "x"] gives "x", because null renders as
		/// an empty string.
		/// </summary>
		private static string GetPropertyValueDescription(IList values)
		{
			if (values == null || values.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder result = new StringBuilder();
			foreach (object val in values)
			{
				if (result.Length != 0)
				{
					result.Append(";");
				}
				AdsValue adsVal = AdsValue.GetAdsValue(val);
				result.Append(adsVal.ToString(val));
			}
			return result.ToString();
		}
		#endregion

		#region Fields
		private const string nameHeader = "Name";
		private ICollection<DirectoryObjectInfo> source;
		private List<string> headers;
		private IDictionary<int, ICollection<string>> fields;
		#endregion

		#region AdsValue
		abstract class AdsValue
		{
			/// <summary>
			/// Types are compared exactly, so subclasses of the listed types fall through, while
			/// the two COM interfaces are matched with is. Anything unmatched, including null, maps
			/// to the unknown type, which renders as an empty string.
			/// </summary>
			public static AdsValue GetAdsValue(object value)
			{
				if (value == null)
				{
					return GetAdsValue(ADSTYPEENUM.ADSTYPE_UNKNOWN);
				}
				else
				{
					Type type = value.GetType();
					if (type == typeof(string))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
					}
					else if (type == typeof(int) || type == typeof(short) ||
						type == typeof(long))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_INTEGER);
					}
					else if (type == typeof(DateTime))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_UTC_TIME);
					}
					else if (type == typeof(bool))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_BOOLEAN);
					}
					else if (type == typeof(byte[]))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_OCTET_STRING);
					}
					else if (value is IADsLargeInteger)
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_LARGE_INTEGER);
					}
					else if (value is IADsSecurityDescriptor)
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR);
					}
					else if (type == typeof(DNWithBinary))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY);
					}
					else if (type == typeof(DNWithString))
					{
						return GetAdsValue(ADSTYPEENUM.ADSTYPE_DN_WITH_STRING);
					}
					return GetAdsValue(ADSTYPEENUM.ADSTYPE_UNKNOWN);
				}
			}
			/// <summary>
			/// The string, boolean and integer types share SimpleAdsValue. Invalid and unknown
			/// types render as empty. Any type not listed falls to NotSupportedAdsValue, which also
			/// renders as empty.
			/// </summary>
			public static AdsValue GetAdsValue(ADSTYPEENUM type)
			{
				switch (type)
				{
					case ADSTYPEENUM.ADSTYPE_DN_STRING:
					case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
					case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
					case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
					case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
					case ADSTYPEENUM.ADSTYPE_BOOLEAN:
					case ADSTYPEENUM.ADSTYPE_INTEGER:
						return new SimpleAdsValue();
					case ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
						return new DNWithBinaryAdsValue();
					case ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
						return new DNWithStringAdsValue();
					case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
						return new LargeIntegerAdsValue();
					case ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
						return new SecurityDescriptorAdsValue();
					case ADSTYPEENUM.ADSTYPE_OCTET_STRING:
						return new BinaryAdsValue();
					case ADSTYPEENUM.ADSTYPE_UTC_TIME:
						return new DateTimeAdsValue();
					case ADSTYPEENUM.ADSTYPE_INVALID:
					case ADSTYPEENUM.ADSTYPE_UNKNOWN:
						return new UnknownAdsValue();
					default:
						return new NotSupportedAdsValue();
				}
			}
			/// <summary>
			/// Every typed override also rejects null. Only the unknown and not-supported
			/// formatters accept it.
			/// </summary>
			public virtual string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return value.ToString();
			}
		}
		private class SimpleAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Numbers are formatted with the current culture.
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			}
		}
		private class DateTimeAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Date and time text also follows the current culture.
				return ((DateTime)value).ToString(CultureInfo.CurrentCulture);
			}
		}
		private class BinaryAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Binary content is never written out, and every byte array becomes this fixed
				// placeholder.
				return "[binary value]";
			}
		}
		private class DNWithBinaryAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new AdsDNWithBinary((DNWithBinary)value).ToString();
			}
		}
		private class DNWithStringAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new AdsDNWithString((DNWithString)value).ToString();
			}
		}
		private class LargeIntegerAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new AdsLargeInteger((IADsLargeInteger)value).ToString();
			}
		}
		private class SecurityDescriptorAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new AdmSecurityDescriptor(value).ToString();
			}
		}
		private class NotSupportedAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				return string.Empty;
			}
		}
		private class UnknownAdsValue : AdsValue
		{
			public override string ToString(object value)
			{
				return string.Empty;
			}
		}
		#endregion
	}
}
