/*
 * Converts objects to and from JSON through JavaScriptSerializer, and escapes strings by hand for
 * use inside script text. Serialize and Deserialize both get their serializer from
 * CreateSerializer. When neither a resolver nor converters are passed, every call shares one
 * lazily built serializer that uses DefaultJavaScriptTypeResolver.Instance and the converter list
 * below. Passing either one gives a new serializer holding only what was passed. EscapeString uses
 * no serializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace Daldalio.Adaxes.Web.Script
{
	internal static class JavaScriptUtils
	{
		#region Private fields

		private static JavaScriptSerializer defaultSerializer;
		/// <summary>
		/// These converters are registered only on the shared default serializer, so a change here
		/// affects every call that passes neither a resolver nor converters.
		/// </summary>
		private static readonly JavaScriptConverter[] defaultConverters =
			new JavaScriptConverter[]
			{
				new CallbackRequestScriptConverter(),
				new TreeViewNodeInfoConverter(),
				new PageRangeConverter(),
				new ValueReferenceExpressionConverter(),
				new ValueReferenceModificationConverter(),
				new PropertyInfoConverter()
			};

		#endregion


		#region Private properties

		private static JavaScriptSerializer DefaultSerializer
		{
			get
			{
				if (defaultSerializer == null)
				{
					JavaScriptSerializer serializer =
						 new JavaScriptSerializer(DefaultJavaScriptTypeResolver.Instance);
					serializer.RegisterConverters(defaultConverters);
					// If two threads build a serializer at once, CompareExchange keeps whichever
					// was stored first and drops the other. The field is then read again, so every
					// caller gets the same instance.
					System.Threading.Interlocked.CompareExchange(ref defaultSerializer, serializer, null);
				}
				return defaultSerializer;
			}
		}

		#endregion


		#region Public methods

		public static string Serialize(object obj)
		{
			return Serialize(obj, null, null);
		}

		public static string Serialize(object obj, JavaScriptTypeResolver resolver,
				 IEnumerable<JavaScriptConverter> converters)
		{
			JavaScriptSerializer serializer = CreateSerializer(resolver, converters);
			return serializer.Serialize(obj);
		}


		public static T Deserialize<T>(string jsonData)
		{
			return Deserialize<T>(jsonData, null, null);
		}

		public static T Deserialize<T>(string jsonData, JavaScriptTypeResolver resolver,
				 IEnumerable<JavaScriptConverter> converters)
		{
			JavaScriptSerializer serializer = CreateSerializer(resolver, converters);
			return serializer.Deserialize<T>(jsonData);
		}

		public static string EscapeString(string str, bool addQuotes)
		{
			// Null or empty input returns an empty string even when addQuotes is true, so no
			// quotes are written.
			if (String.IsNullOrEmpty(str))
			{
				return String.Empty;
			}

			StringBuilder builder = new StringBuilder();
			if (addQuotes)
			{
				builder.Append("\"");
			}

			foreach (char c in str)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						// Control characters (below 32) and non-ASCII characters (above 127)
						// are written as \u1234 format strings, where
						// 1234 is the hex code of a unicode character (U+1234)
						int i = (int)c;
						if (i < 32 || i > 127)
						{
							builder.AppendFormat("\\u{0:X04}", i);
						}
						else
						{
							builder.Append(c);
						}
						break;

				}
			}
			
			if (addQuotes)
			{
				builder.Append("\"");
			}
			
			return builder.ToString();
		}

		#endregion


		#region Private methods

		private static JavaScriptSerializer CreateSerializer(JavaScriptTypeResolver resolver,
				 IEnumerable<JavaScriptConverter> converters)
		{
			// A resolver passed with null converters gets a serializer that has none of the
			// default converters.
			if (resolver == null && converters == null)
			{
				return DefaultSerializer;
			}

			JavaScriptSerializer serializer = new JavaScriptSerializer(resolver);
			if (converters != null)
			{
				serializer.RegisterConverters(converters);
			}
			return serializer;
		}

		#endregion
	}
}
