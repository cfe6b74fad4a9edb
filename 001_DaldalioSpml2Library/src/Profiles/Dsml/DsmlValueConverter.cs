/*
 * Holds a static, lock-guarded registry of value converters and sends each string-to-object or
 * object-to-string conversion to the first registered converter that accepts the schema type. If
 * no converter accepts the type, or the type is null or empty, the work goes to
 * DefaultDsmlValueConverter.Instance. Subclasses supply CanConvert and the two conversions;
 * callers register and unregister them at runtime, and registration order sets priority.
 */
namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Xml.Serialization;
	using Daldalio.Spml2Library.Utils;
	using System.Diagnostics.Contracts;

	public abstract class DsmlValueConverter
	{
		/// <summary>
		/// Shared by every caller and used as its own lock object for every read and change.
		/// </summary>
		private static List<DsmlValueConverter> converters = new List<DsmlValueConverter>();

		public static string ConvertValueToString(object value, string type)
		{
			DsmlValueConverter converter = GetConverterByType(type);
			return converter.ConvertToString(value, type);
		}

		public static object ConvertValueToObject(string value, string type)
		{
			DsmlValueConverter converter = GetConverterByType(type);
			return converter.ConvertToObject(value, type);
		}

		public static string GetXsdType(string type)
		{
			if (String.IsNullOrEmpty(type))
				return type;

			// Keeps the text after the last colon as the local name: "xsd:string" has its colon at
			// index 3 and gives "string", and "a:b:int" gives "int"; a type with no colon is
			// returned unchanged, as is a null or empty one.
			int index = type.LastIndexOf(":", StringComparison.Ordinal);
			if (index != -1)
				return type.Substring(index + 1);
			else
				return type;
		}

		#region Converters' registration
		public static bool RegisterConverter(DsmlValueConverter converter)
		{
			if (converter == null)
				throw new ArgumentNullException("converter");

			InstanceOfTypeChecker<DsmlValueConverter> checker = new InstanceOfTypeChecker<DsmlValueConverter>(converter.GetType());
			// The duplicate test is a predicate built from the new converter's runtime type,
			// checked against every converter already registered.
			return RegisterConverter(converter, checker.IsInstanceOfType);
		}

		public static bool RegisterConverter(DsmlValueConverter converter, Predicate<DsmlValueConverter> condition)
		{
			if (converter == null)
				throw new ArgumentNullException("converter");
			if (condition == null)
				throw new ArgumentNullException("condition");

			lock(converters)
			{
				// The check and the Add happen under one lock, so two threads can't both pass the
				// test and both register.
				if (converters.Exists(condition))
					return false;

				converters.Add(converter);
				return true;
			}
		}
		#endregion Converters' registration

		#region Converters' unregistration
		public static int UnregisterConverters(Predicate<DsmlValueConverter> predicate)
		{
			if (predicate == null)
				throw new ArgumentNullException("predicate");

			lock(converters)
			{
				// Returns how many converters were removed, 0 when none matched.
				return converters.RemoveAll(predicate);
			}
		}

		public static int UnregisterConverters(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			return UnregisterConverters(new InstanceOfTypeChecker<DsmlValueConverter>(type).IsInstanceOfType);
		}
		#endregion Converters' unregistration

		private static DsmlValueConverter GetConverterByType(string type)
		{
			if (!String.IsNullOrEmpty(type))
			{
				lock(converters)
				{
					// Linear scan in registration order; a converter registered earlier wins over
					// a later one that also accepts the type.
					for(int i = 0; i < converters.Count; i++)
					{
						if (converters[i].CanConvert(type))
							return converters[i];
					}
				}
			}

			// Reached for a null or empty type, or when no registered converter accepts it.
			return DefaultDsmlValueConverter.Instance;
		}

		protected abstract string ConvertToString(object value, string type);

		protected abstract object ConvertToObject(string value, string type);

		protected abstract bool CanConvert(string type);
	}
}
