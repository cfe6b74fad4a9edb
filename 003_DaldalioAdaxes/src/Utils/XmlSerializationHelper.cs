using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides helper methods for serializing and deserializing types to and from XML.
	/// </summary>
	public static class XmlSerializationHelper
	{
		#region Public constants

		/// <summary>
		/// Specifies the namespace for the type-safe Adaxes XML on the server (Adaxes XML service)
		/// and clients (Adaxes .NET API).
		/// </summary>
		public const string AdaxesCoreNs = "http://vendor.example/adaxes";

		/// <summary>
		/// Specifies the namespace for the Adaxes XML; the same as <see cref="AdaxesCoreNs"/>.
		/// </summary>
		public const string AdaxesNamespace = AdaxesCoreNs;

		/// <summary>
		/// Specifies the namespace for the Adaxes XML; the same as <see cref="AdaxesCoreNs"/>.
		/// </summary>
		public const string AdaxesCoreNamespace = AdaxesCoreNs;

		/// <summary>
		/// The Adaxes CORE namespace; the same as <see cref="AdaxesCoreNs"/>.
		/// </summary>
		public const string AdaxesXmlNamespace = AdaxesCoreNs;

		/// <summary>
		/// The Adaxes CORE namespace; the same as <see cref="AdaxesCoreNs"/>.
		/// </summary>
		public const string NSAdaxesCore = AdaxesCoreNs;

		/// <summary>
		/// Specifies the namespace for the Adaxes log files.
		/// </summary>
		public const string AdaxesLoggingNs = "http://vendor.example/adaxes/logging";

		/// <summary>
		/// Specifies the namespace for the Adaxes configuration.
		/// </summary>
		public const string AdaxesConfigNs = "http://vendor.example/adaxes/config";

		/// <summary>
		/// Specifies the namespace for the Adaxes backup and restore services
		/// </summary>
		public const string AdaxesBackupRestoreNs = "http://vendor.example/adaxes/backuprestore";

		/// <summary>
		/// Specifies the namespace for the Adaxes attribute aliases.
		/// </summary>
		public const string DaldalioAttributeAliasesNs = "http://vendor.example/2007/LDAP/attributeAliases";

		/// <summary>
		/// Specifies the namespace for the Adaxes attribute friendly names.
		/// </summary>
		public const string DaldalioAttributeFriendlyNamesNs = "http://vendor.example/2008/LDAP/friendlyNames";

		/// <summary>
		/// Specifies the namespace for the Adaxes attribute aliases; the same as <see cref="DaldalioAttributeAliasesNs"/>.
		/// </summary>
		public const string DaldalioAttributeAliasesNamespace = DaldalioAttributeAliasesNs;

		/// <summary>
		/// Specifies the namespace for the Adaxes attribute friendly names; the same as <see cref="DaldalioAttributeFriendlyNamesNs"/>.
		/// </summary>
		public const string DaldalioAttributeFriendlyNamesNamespace = DaldalioAttributeFriendlyNamesNs;

		/// <summary>
		/// Specifies the namespace for the framework XML class library schema for instances (<b>http://www.w3.org/2001/XMLSchema-instance</b>).
		/// </summary>
		public const string SchemaInstanceNs = "http://www.w3.org/2001/XMLSchema-instance";

		#endregion

		#region Private constants

		/// <summary>
		/// The schema file names are passed to FileFinder when a schema is first requested.
		/// </summary>
		private const string adaxesCoreSchemaFile = "Adaxes.Core.xsd";
		private const string adaxesLoggingSchemaFile = "Adaxes.Logging.xsd";
		private const string adaxesConfigSchemaFile = "Adaxes.Config.xsd";
		private const string attributeAliasesSchemaFile = "Daldalio.AttributeAliases.xsd";
		private const string attributeFriendlyNamesSchemaFile = "Daldalio.AttributeFriendlyNames.xsd";
		/// <summary>
		/// These local names are the wire format of the attributes. Renaming any of them breaks
		/// reading of XML written with the old name.
		/// </summary>
		private const string attributeType = "type";
		private const string attributeVersion = "ver";
		private const string attributeHResult = "hresult";
		private const string attributeMessage = "message";

		#endregion

		#region Private static fields

		/// <summary>
		/// A single lock guards the lazy load of all five schemas, so the first load of one schema
		/// briefly blocks the first load of another.
		/// </summary>
		private static readonly object schemasSyncRoot = new object();

		private static XmlSchema adaxesCoreSchema;
		private static XmlSchema adaxesLoggingSchema;
		private static XmlSchema adaxesConfigSchema;
		private static XmlSchema attributeAliasesSchema;
		private static XmlSchema attributeFriendlyNamesSchema;

		#endregion

		#region Public static properties

		/// <summary>
		/// Returns the Adaxes CORE XML schema for reading.
		/// </summary>
		/// <value>The Adaxes CORE <see cref="XmlSchema"/>.</value>
		public static XmlSchema AdaxesCoreSchema
		{
			get
			{
				// The outer check skips the lock once the schema is loaded. The inner check stops
				// two racing threads from both reading the file. If ReadSchema throws, the field
				// stays null and the next access tries again.
				if (adaxesCoreSchema == null)
				{
					lock (schemasSyncRoot)
					{
						if (adaxesCoreSchema == null)
							adaxesCoreSchema = ReadSchema(adaxesCoreSchemaFile);
					}
				}
				return adaxesCoreSchema;
			}
		}

		/// <summary>
		/// Returns the XML schema of the attribute aliases (<see cref="DaldalioAttributeAliasesNs"/>) for reading.
		/// </summary>
		public static XmlSchema DaldalioAttributeAliasesSchema
		{
			get
			{
				// Same lazy, lock-protected load as AdaxesCoreSchema.
				if (attributeAliasesSchema == null)
				{
					lock (schemasSyncRoot)
					{
						if (attributeAliasesSchema == null)
							attributeAliasesSchema = ReadSchema(attributeAliasesSchemaFile);
					}
				}
				return attributeAliasesSchema;
			}
		}

		/// <summary>
		/// Returns the XML schema of the attribute friendly names (<see cref="DaldalioAttributeFriendlyNamesNs"/>) for reading.
		/// </summary>
		public static XmlSchema DaldalioAttributeFriendlyNamesSchema
		{
			get
			{
				// Same lazy, lock-protected load as AdaxesCoreSchema.
				if (attributeFriendlyNamesSchema == null)
				{
					lock (schemasSyncRoot)
					{
						if (attributeFriendlyNamesSchema == null)
							attributeFriendlyNamesSchema = ReadSchema(attributeFriendlyNamesSchemaFile);
					}
				}
				return attributeFriendlyNamesSchema;
			}
		}

		/// <summary>
		/// Returns the Adaxes logging XML schema for reading.
		/// </summary>
		/// <value>The Adaxes logging <see cref="XmlSchema"/>.</value>
		public static XmlSchema AdaxesLoggingSchema
		{
			get
			{
				// Same lazy, lock-protected load as AdaxesCoreSchema.
				if (adaxesLoggingSchema == null)
				{
					lock (schemasSyncRoot)
					{
						if (adaxesLoggingSchema == null)
							adaxesLoggingSchema = ReadSchema(adaxesLoggingSchemaFile);
					}
				}
				return adaxesLoggingSchema;
			}
		}

		/// <summary>
		/// Returns the Adaxes config XML schema for reading.
		/// </summary>
		/// <value>The Adaxes config <see cref="XmlSchema"/>.</value>
		public static XmlSchema AdaxesConfigSchema
		{
			get
			{
				// Same lazy, lock-protected load as AdaxesCoreSchema.
				if (adaxesConfigSchema == null)
				{
					lock (schemasSyncRoot)
					{
						if (adaxesConfigSchema == null)
							adaxesConfigSchema = ReadSchema(adaxesConfigSchemaFile);
					}
				}
				return adaxesConfigSchema;
			}
		}

		#endregion

		#region Public read/write methods

		/// <summary>
		/// Reads the value of an attribute without a namespace; <b>null</b> if it is not found.
		/// </summary>
		public static string ReadStringAttribute(XmlReader reader, string localName)
		{
			return ReadStringAttribute(reader, localName, null, false);
		}

		/// <summary>
		/// Reads the value of an attribute; <b>null</b> if it is not found.
		/// </summary>
		public static string ReadStringAttribute(XmlReader reader, string localName, string ns)
		{
			return ReadStringAttribute(reader, localName, ns, false);
		}

		/// <summary>
		/// Reads the integer value of an attribute without a namespace; 0 if it is not found.
		/// </summary>
		public static int ReadIntAttribute(XmlReader reader, string localName)
		{
			return ReadIntAttribute(reader, localName, null, false);
		}

		/// <summary>
		/// Reads the boolean value of an attribute without a namespace; <b>false</b> if it is not found.
		/// </summary>
		public static bool ReadBoolAttribute(XmlReader reader, string localName)
		{
			return ReadBoolAttribute(reader, localName, null, false);
		}

		/// <summary>
		/// Reads a date or a value reference from an attribute without a namespace; <b>null</b> if it is not found.
		/// </summary>
		public static object ReadDateTimeAttributeWithValueReference(XmlReader reader, string localName)
		{
			return ReadDateTimeAttributeWithValueReference(reader, localName, null, false);
		}

		/// <summary>
		/// Reads string value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>null</b>
		/// if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>
		/// If <i>reader</i> is not specified to the first element node exception is thrown.
		/// </remarks>
		public static string ReadStringAttribute(this XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			// Attributes are read only from an element node. On any other node type this throws
			// ArgumentException rather than returning null.
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			// The namespaced lookup comes first, with a fallback to the attribute by local name
			// alone, so an unqualified attribute is still accepted when ns is given.
			string result = reader[localName, ns] ?? reader[localName];
			if (result == null && throwIfNotFound)
				throw new SerializationException(ExceptionHelper.FormatMessage(
					Strings.ErrorElementNotHaveAttributeTemplate, reader.Name, localName));
			return result;
		}

		/// <summary>
		/// Reads integer value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or 0 if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>
		/// If <i>reader</i> is not specified to the first element node exception is thrown.
		/// </remarks>
		public static int ReadIntAttribute(this XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			// A missing attribute gives 0, which looks the same as a stored 0; use
			// ReadInt32Attribute when absence matters. Parsing uses the invariant culture: "1.5"
			// throws FormatException, and a value beyond Int32 throws OverflowException.
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return 0;
			return int.Parse(valueString, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads integer value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>null</b>
		/// if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>
		/// If <i>reader</i> is not specified to the first element node exception is thrown.
		/// </remarks>
		public static int? ReadInt32Attribute(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			// Unlike ReadIntAttribute, absence is kept apart from 0 by returning null.
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return null;
			return int.Parse(valueString, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads long value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>null</b>
		/// if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>
		/// If <i>reader</i> is not specified to the first element node exception is thrown.
		/// </remarks>
		public static long? ReadInt64Attribute(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return null;
			// Same rules as ReadInt32Attribute, but with the Int64 range.
			return long.Parse(valueString, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes integer value of attribute.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The value to write.</param>
		public static void WriteIntAttribute(this XmlWriter writer, string localName, string ns, int value)
		{
			// The invariant culture keeps the text free of group separators and local minus signs,
			// so int.Parse on the read side accepts it.
			writer.WriteAttributeString(localName, ns, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes long value of attribute.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The value to write.</param>
		public static void WriteInt64Attribute(XmlWriter writer, string localName, string ns, long value)
		{
			writer.WriteAttributeString(localName, ns, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads boolean value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>false</b> if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>
		/// If <i>reader</i> is not specified to the first element node exception is thrown.<br/>
		/// Integer 0 is read as <b>false</b> and any integer that is not 0 as <b>true</b>.
		/// </remarks>
		public static bool ReadBoolAttribute(this XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			// Any non-zero integer reads as true, for example "2" or "-1". Text such as "true"
			// throws FormatException because the value goes through int.Parse. A missing attribute
			// reads as false.
			return ReadIntAttribute(reader, localName, ns, throwIfNotFound) != 0;
		}

		/// <summary>
		/// Writes integer value of boolean attribute.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The value to write.</param>
		/// <remarks><b>false</b> is written as 0 and <b>true</b> as 1.</remarks>
		public static void WriteBoolAttribute(this XmlWriter writer, string localName, string ns, bool value)
		{
			// Writes "1" or "0", not the "true"/"false" of ConvertBoolToStr, because
			// ReadBoolAttribute parses an integer.
			WriteIntAttribute(writer, localName, ns, value ? 1 : 0);
		}

		/// <summary>
		/// Reads GUID value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>Guid.Empty</b> if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>If <i>reader</i> is not specified to the first element node exception is thrown.</remarks>
		public static Guid ReadGuidAttribute(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return Guid.Empty;
			// A missing attribute gives Guid.Empty, the same as a stored empty GUID. Text that is
			// not a GUID throws FormatException.
			return new Guid(valueString);
		}

		/// <summary>
		/// Writes GUID value of attribute.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The value to write.</param>
		public static void WriteGuidAttribute(XmlWriter writer, string localName, string ns, Guid value)
		{
			// The "D" format gives 32 hex digits in 8-4-4-4-12 groups, joined by hyphens and
			// without braces.
			writer.WriteAttributeString(localName, ns, value.ToString("D", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes DateTime value of attribute in round-trip format.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The value to write.</param>
		public static void WriteDateTimeAttribute(XmlWriter writer, string localName, string ns, DateTime value)
		{
			// The "o" format keeps all seven fractional digits and the Kind. A UTC value ends in
			// "Z", a local value ends in its offset, and an unspecified value has no suffix.
			string valueString = value.ToString("o", CultureInfo.InvariantCulture);
			writer.WriteAttributeString(localName, ns, valueString);
		}

		/// <summary>
		/// Writes DateTime attribute or a string that contains a reference (for example, EDateTime).
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="value">The DateTime value or string to write.</param>
		public static void WriteDateTimeAttributeWithValueReference(XmlWriter writer, string localName, string ns, object value)
			{
			// Only a string or a DateTime gets past this check.
			ExceptionHelper.ThrowIfNotStringAndNotTypeOf<DateTime>(value, isRequired: false);

			// A string is written verbatim so that a reference expression survives. A DateTime
			// uses the same round-trip form as WriteDateTimeAttribute.
			string valueString = value as string ??
				((DateTime)value).ToString("o", CultureInfo.InvariantCulture);

			writer.WriteAttributeString(localName, ns, valueString);
		}

		/// <summary>
		/// Reads DateTime value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>null</b>
		/// if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>If <i>reader</i> is not specified to the first element node exception is thrown.</remarks>
		public static DateTime? ReadDateTimeAttribute(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return null;
			// RoundtripKind restores the Kind from the "Z" or offset suffix, so a value written by
			// WriteDateTimeAttribute reads back with the same Kind. Text that is not a date throws
			// FormatException.
			return DateTime.Parse(valueString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		/// <summary>
		/// Reads an attribute value and returns it as DateTime if it can be parsed; otherwise, as string
		/// that contains a reference (for example, EDateTime).
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>DateTime value, string value or <b>null</b> if attribute is not found.</returns>
		public static object ReadDateTimeAttributeWithValueReference(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return null;
			DateTime dateTime_result;
			// Anything that parses as a date comes back as a DateTime, and anything else as the
			// raw string. A reference string that happens to parse as a date therefore comes back
			// as a DateTime.
			if (DateTime.TryParse(valueString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime_result))
				return dateTime_result;
			else
				return valueString;
		}

		/// <summary>
		/// Reads TimeSpan value of attribute.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="localName">Local name of the attribute.</param>
		/// <param name="ns">The namespace URI of the attribute.</param>
		/// <param name="throwIfNotFound"><b>true</b> to throw exception if attribute is not found; otherwise, <b>false</b>.</param>
		/// <returns>
		/// Value of attribute or <b>null</b>
		/// if attribute is not found and <i>throwIfNotFound</i> is <b>false</b>.
		/// </returns>
		/// <exception cref="SerializationException">
		/// If attribute is not found and <i>throwIfNotFound</i> is <b>true</b>.
		/// </exception>
		/// <remarks>If <i>reader</i> is not specified to the first element node exception is thrown.</remarks>
		public static TimeSpan? ReadTimeSpanAttribute(XmlReader reader, string localName, string ns, bool throwIfNotFound)
		{
			string valueString = ReadStringAttribute(reader, localName, ns, throwIfNotFound);
			if (valueString == null)
				return null;
			// The invariant format is [-][d.]hh:mm[:ss[.fffffff]]. For example, "1.02:03:04" is 1
			// day, 2 hours, 3 minutes and 4 seconds.
			return TimeSpan.Parse(valueString, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes XML attribute with CLR type name.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="type">The CLR type to write its name in the attribute.</param>
		public static void WriteClrTypeAttribute(XmlWriter writer, Type type)
		{
			// Writes "FullName,AssemblyName" with no version, culture or key token, so reading
			// resolves whichever version of that assembly gets loaded. The attribute has no
			// namespace.
			writer.WriteAttributeString(attributeType, type.FullName + "," + type.Assembly.GetName().Name);
		}

		/// <summary>
		/// Reads XML attribute 'type' and gets the CLR type with the specified name.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <returns>CLR type.</returns>
		public static Type ReadClrTypeAttribute(XmlReader reader)
		{
			return ReadClrTypeAttribute(reader, null);
		}

		/// <summary>
		/// Reads XML attribute 'type' and gets the CLR type with the specified name.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="typeResolver">The resolver to get the CLR type with the specified name in XML attribute 'type'.</param>
		/// <returns>CLR type.</returns>
		public static Type ReadClrTypeAttribute(XmlReader reader, XmlTypeResolver typeResolver)
		{
			// throwIfNotFound is true, so a missing type attribute throws SerializationException
			// before any type lookup happens.
			string typeName = ReadStringAttribute(reader, attributeType, null, true);
			// Without a resolver, Type.GetType throws if the type cannot be loaded. A resolver may
			// return null under its contract, and that null is passed on to the caller.
			return typeResolver == null ? Type.GetType(typeName, true) : typeResolver.ResolveType(typeName);
		}

		/// <summary>
		/// Writes standard XML schema instance attribute.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="type">The XML qualified type.</param>
		public static void WriteXsiTypeAttribute(XmlWriter writer, XmlQualifiedName type)
		{
			// This writes the xsi:type attribute in the schema-instance namespace. It shares its
			// local name with the unqualified CLR "type" attribute but is a different attribute.
			writer.WriteStartAttribute(attributeType, SchemaInstanceNs);
			writer.WriteQualifiedName(type.Name, type.Namespace);
			writer.WriteEndAttribute();
		}

		/// <summary>
		/// Writes XML attribute with object version.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="version">The version.</param>
		/// <remarks>
		/// This method can be used if a type have different versions of serialized data
		/// on server and client, actual only for local service.
		/// </remarks>
		public static void WriteVersionAttribute(this XmlWriter writer, string version)
		{
			writer.WriteAttributeString(attributeVersion, version);
		}

		/// <summary>
		/// Reads binary data encoded as Base64 as byte array from reader.
		/// This method behaves with the system like XmlReader.ReadElementContentAsBase64.
		/// </summary>
		/// <param name="reader">The XML reader to read from.</param>
		/// <returns>Binary data.</returns>
		public static byte[] ReadBinaryAsBase64(XmlReader reader)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Content is read in 200-byte chunks. ReadContentAsBase64 returns 0 at the end of
				// the text content, which ends the loop. The whole payload is held in memory.
				byte[] buffer = new byte[200];
				int bytesRead;
				while ((bytesRead = reader.ReadContentAsBase64(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, bytesRead);
				}
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Writes byte array to writer as binary data encoded as Base64.
		/// </summary>
		/// <param name="writer">The XML writer to write to.</param>
		/// <param name="binary">Binary data to write.</param>
		public static void WriteBinaryAsBase64(XmlWriter writer, byte[] binary)
		{
			// A null array throws NullReferenceException here, before anything is written.
			writer.WriteBase64(binary, 0, binary.Length);
		}

		/// <summary>
		/// Reads serialized object as base64.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <returns>Deserialized object.</returns>
		public static object ReadSerializedObjectAsBase64(XmlReader reader)
		{
			// The element content is decoded from Base64 and then read back with BinaryFormatter,
			// matching WriteSerializedObjectAsBase64.
			using (MemoryStream ms = new MemoryStream(XmlSerializationHelper.ReadBinaryAsBase64(reader)))
			{
				IFormatter formatter = new BinaryFormatter();
				return formatter.Deserialize(ms);
			}
		}

		/// <summary>
		/// Writes serialized object as base64.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="obj">Object to serialize.</param>
		public static void WriteSerializedObjectAsBase64(XmlWriter writer, object obj)
		{
			IFormatter formatter = new BinaryFormatter();
			using (MemoryStream ms = new MemoryStream())
			{
				formatter.Serialize(ms, obj);
				XmlSerializationHelper.WriteBinaryAsBase64(writer, ms.ToArray());
			}
		}

		/// <summary>
		/// Serializes the object to byte array as text encoded in Base64.
		/// </summary>
		/// <param name="obj">Object to serialize.</param>
		/// <returns>The string contained Base64 encoded text.</returns>
		public static string SerializeObjectAsBase64(object obj)
		{
			IFormatter formatter = new BinaryFormatter();
			using (MemoryStream ms = new MemoryStream())
			{
				formatter.Serialize(ms, obj);
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		/// <summary>
		/// Deserializes the object from byte array that contains Base64 encoded text.
		/// </summary>
		/// <param name="serializedValue">The string contained Base64 encoded text.</param>
		/// <returns>Deserialized object.</returns>
		public static object DeserializeObjectFromBase64(string serializedValue)
		{
			using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(serializedValue)))
			{
				IFormatter formatter = new BinaryFormatter();
				return formatter.Deserialize(ms);
			}
		}

		/// <summary>
		/// Reads DirectoryComException object.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <returns>DirectoryComException object.</returns>
		public static DirectoryComException ReadComException(XmlReader reader)
		{
			// Both hresult and message are required, and a missing one throws
			// SerializationException. The attribute names must match WriteComException.
			int errorCode = XmlSerializationHelper.ReadIntAttribute(reader, attributeHResult, null, true);
			string message = XmlSerializationHelper.ReadStringAttribute(reader, attributeMessage, null, true);
			return new DirectoryComException(message, errorCode);
		}

		/// <summary>
		/// Writes DirectoryComException object.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="exception">Exception to write.</param>
		public static void WriteComException(XmlWriter writer, DirectoryComException exception)
		{
			// Writes the same two unqualified attributes that ReadComException requires.
			WriteIntAttribute(writer, attributeHResult, null, exception.ErrorCode);
			writer.WriteAttributeString(attributeMessage, exception.Message);
		}

		#endregion

		#region Public serialize/deserialize methods

		/// <summary>
		/// Serializes an object.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <param name="writer">XML writer to write serialized object to.</param>
		/// <exception cref="ArgumentException">
		/// Throws if object not implement <see cref="IXmlSerializable"/> interface.
		/// </exception>
		/// <remarks>This method also writes root element specified by XmlRootAttribute custom attribute.</remarks>
		public static void SerializeObject(object obj, XmlWriter writer)
		{
			SerializeObject(obj, writer, true);
		}

		/// <summary>
		/// Serializes an object.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <returns>Byte array contained serialized object.</returns>
		/// <exception cref="ArgumentException">
		/// Throws if object not implement <see cref="IXmlSerializable"/> interface.
		/// </exception>
		public static byte[] SerializeObject(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				// Encoding.UTF8 emits a byte order mark, so the returned bytes start with one.
				settings.Encoding = System.Text.Encoding.UTF8;
				settings.Indent = false;
				// Characters that are not valid in XML are written rather than rejected.
				// DeserializeObject(byte[]) also turns off the check so it can read them back.
				settings.CheckCharacters = false;
				// Line breaks are written as character references, so newlines inside attribute
				// values survive a round trip without being normalized to spaces.
				settings.NewLineHandling = NewLineHandling.Entitize;

				// The writer is disposed before ToArray so that buffered output is flushed into
				// the stream.
				using (XmlWriter writer = XmlWriter.Create(ms, settings))
					SerializeObject(obj, writer);

				return ms.ToArray();
			}
		}

		/// <summary>
		/// Serializes an object.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <param name="writer">XML writer to write serialized object to.</param>
		/// <param name="writeRootNode">
		/// <b>true</b> to write root element specified by XmlRootAttribute custom attribute;
		/// otherwise, <b>false</b>.
		/// </param>
		/// <exception cref="ArgumentException">
		/// Throws if object not implement <see cref="IXmlSerializable"/> interface.
		/// </exception>
		public static void SerializeObject(object obj, XmlWriter writer, bool writeRootNode)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			if (writer == null)
				throw new ArgumentNullException("writer");

			// The type is checked before anything is written, so a rejected object leaves the
			// writer untouched.
			IXmlSerializable serializableObj = obj as IXmlSerializable;
			if (serializableObj == null)
			{
				throw new ArgumentException(ExceptionHelper.FormatMessage(
					Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IXmlSerializable).FullName),
					"obj");
			}

			if (writeRootNode)
			{
				// The root name comes from XmlRootAttribute when one is present; otherwise it is
				// the type's short name, with no namespace.
				XmlQualifiedName root = GetRootElementName(obj);
				writer.WriteStartElement(root.Name, root.Namespace);
			}

			// The CLR type attribute goes on the element that is currently open, either the root
			// or the caller's element when writeRootNode is false. It must come before WriteXml
			// writes any child content, because DeserializeObject reads it from that same element
			// to choose the type.
			WriteClrTypeAttribute(writer, obj.GetType());
			serializableObj.WriteXml(writer);

			if (writeRootNode)
			{
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="reader">XML reader to read serialized object.</param>
		public static object DeserializeObject(XmlReader reader)
		{
			return DeserializeObject(reader, true, null);
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="reader">XML reader to read serialized object.</param>
		/// <param name="typeResolver">The resolver to get CLR type.</param>
		public static object DeserializeObject(XmlReader reader, XmlTypeResolver typeResolver)
		{
			return DeserializeObject(reader, true, typeResolver);
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="binaryXml">XML encoded as binary.</param>
		public static object DeserializeObject(byte[] binaryXml)
		{
			return DeserializeObject(binaryXml, null);
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="binaryXml">XML encoded as binary.</param>
		/// <param name="typeResolver">The resolver to get CLR type.</param>
		public static object DeserializeObject(byte[] binaryXml, XmlTypeResolver typeResolver)
		{
			using (MemoryStream ms = new MemoryStream(binaryXml))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				// No validation runs here and comments are skipped. CheckCharacters is off to
				// match the writer settings in SerializeObject(object).
				settings.ValidationType = ValidationType.None;
				settings.IgnoreComments = true;
				settings.CheckCharacters = false;

				using (XmlReader reader = XmlReader.Create(ms, settings))
					return DeserializeObject(reader, typeResolver);
			}
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="reader">XML reader to read serialized object.</param>
		/// <param name="readRootElement"><b>true</b> to read root element; otherwise, <b>false</b>.</param>
		/// <remarks>
		/// If the <i>readRootElement</i> is <b>true</b> the <i>reader</i> must point to the element
		/// the containing serialized object or reader will be successively moved untill an element node is found.<br/>
		/// <b>Important</b>: If the <i>readRootElement</i> is <b>false</b> the <i>reader</i> must be
		/// the following state (adapted from Microsoft's DOTNETFX 'System.Collections.DictionaryEntry.DeserializeDictionaryEntry' internal method):
		/// <code>
		/// // assume GetDictEntry is related object to dictionary entry
		/// bool isEmpty = this.GetDictEntry.IsEmptyElement; 
	    ///
		/// reader.Read(); // Advance from GetDictEntry element to Key or Value element
	    ///
		/// if (!isEmpty) 
		/// {
		///     while (reader.NodeType != XmlNodeType.EndElement)
		///     {
		///         switch(reader.LocalName)
		///         {
		///             case "Key":
		///                 Key = reader.DeserializeObject(false);
		///                 break;
		///             case "Value":
		///                 Value = reader.DeserializeObject(false);
		///                 break;
		///             default:
		///                 reader.Read();
		///                 break;
		///         }
		///     }
		///     reader.Read(); // Advance from the EndElement of GetDictEntry that
		///     // DeserializeObject left us at
		/// }
		/// else 
		/// {
		///     reader.Read(); // Advance from GetDictEntry to next element
		/// }
		/// </code>
		/// </remarks>
		public static object DeserializeObject(XmlReader reader, bool readRootElement)
		{
			return DeserializeObject(reader, readRootElement, null);
		}

		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="reader">XML reader from to read serialized object.</param>
		/// <param name="readRootElement"><b>true</b> to read root element; otherwise, <b>false</b>.</param>
		/// <param name="typeResolver">The resolver to get CLR type.</param>
		/// <exception cref="ArgumentNullException">Throws if <i>reader</i> is a null reference (Nothing in Visual Basic).</exception>
		public static object DeserializeObject(XmlReader reader, bool readRootElement, XmlTypeResolver typeResolver)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (readRootElement)
			{
				// Moves past the declaration, whitespace and other non-element nodes to the first
				// element.
				while (reader.NodeType != XmlNodeType.Element)
					reader.Read();
			}
			else
			{
				// When not reading the root, the caller must already be positioned on the object's
				// element.
				if (reader.NodeType != XmlNodeType.Element)
					throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			Type type = ReadClrTypeAttribute(reader, typeResolver);
			// The named type needs a public parameterless constructor; without one this throws
			// MissingMethodException.
			object obj = Activator.CreateInstance(type);
			// The cast throws InvalidCastException for a type that does not implement
			// IXmlSerializable.
			IXmlSerializable objectAsXmlSerializable = (IXmlSerializable)obj;
			if (objectAsXmlSerializable == null)
			{
				throw new SerializationException(ExceptionHelper.FormatMessage(
					Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IXmlSerializable).FullName));
			}
			// ReadXml runs on the element that carries the type attribute.
			objectAsXmlSerializable.ReadXml(reader);

			// Only the root-element path steps past the object here. With readRootElement false,
			// the caller advances the reader, as in the example in the remarks.
			if (readRootElement)
			{
				// move to next node after deserialized object
				reader.Read();
			}
			return obj;
		}

		/// <summary>
		/// Converts an object to XML string.
		/// </summary>
		/// <param name="objToSerialize">Object to serialize.</param>
		/// <param name="omitXmlDeclaration">If <b>false</b>, code generator adds XML declaration before serialized XML.</param>
		/// <param name="omitNamespaces">If <b>true</b>, code generator generates no namespaces for serialized XML.</param>
		/// <returns>XML string.</returns>
		/// <remarks>
		/// This method is similar to XmlSerializer.Serialize() but in contrast encoding declared as UTF-8 and
		/// usage of no-BOM UTF-8 encoding.
		/// </remarks>
		public static string SerializeObjectByXmlSerializer(object objToSerialize, bool omitXmlDeclaration = false, bool omitNamespaces = false)
		{
			// The serializer is built from the runtime type, not a declared one. A null object
			// throws NullReferenceException here.
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(objToSerialize.GetType());

			using (var stream = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings()
				{
					Encoding = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false),
					OmitXmlDeclaration = omitXmlDeclaration,
					CheckCharacters = false,
				};

				using (XmlWriter writer = XmlWriter.Create(stream, settings))
				{
					System.Xml.Serialization.XmlSerializerNamespaces ns = null;
					// A namespace set that holds only the empty name suppresses the default xsi
					// and xsd declarations that XmlSerializer adds. Passing null keeps them.
					if (omitNamespaces)
					{
						// Do not write namespaces.
						ns = new System.Xml.Serialization.XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
					}

					serializer.Serialize(writer, objToSerialize, ns);
				}

				// Decoded with UTF-8, the same encoding the writer used.
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// Converts an object to XML bytes.
		/// </summary>
		/// <param name="objToSerialize">Object to serialize.</param>
		/// <param name="stream">Stream to write serialized XML to.</param>
		/// <param name="omitXmlDeclaration">If <b>false</b>, code generator adds XML declaration before serialized XML.</param>
		/// <param name="omitNamespaces">If <b>true</b>, code generator generates no namespaces for serialized XML.</param>
		/// <remarks>
		/// This method is similar to XmlSerializer.Serialize() but in contrast encoding declared as UTF-8 and
		/// usage of no-BOM UTF-8 encoding.
		/// </remarks>
		public static void SerializeObjectByXmlSerializer(object objToSerialize, Stream stream,
			bool omitXmlDeclaration = false, bool omitNamespaces = false)
		{
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(objToSerialize.GetType());

			// Unlike the string overload, CheckCharacters keeps its default here, so characters
			// that are not valid in XML throw.
			XmlWriterSettings settings = new XmlWriterSettings()
			{
				Encoding = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false),
				OmitXmlDeclaration = omitXmlDeclaration
			};

			// XmlWriter.Create leaves CloseOutput false by default, so the caller's stream stays
			// open after the writer is disposed.
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				System.Xml.Serialization.XmlSerializerNamespaces ns = null;
				if (omitNamespaces)
				{
					// Do not write namespaces.
					ns = new System.Xml.Serialization.XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
				}

				serializer.Serialize(writer, objToSerialize, ns);
			}
		}

		/// <summary>
		/// Converts an XML string to object.
		/// </summary>
		/// <typeparam name="T">Type to deserialize XML to.</typeparam>
		/// <param name="xmlDocument">XML to deserialize.</param>
		public static T DeserializeObjectByXmlSerializer<T>(string xmlDocument)
		{
			// The string is encoded as UTF-8 with no byte order mark, and the reader detects that
			// encoding from the bytes.
			using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlDocument)))
			{
				return DeserializeObjectByXmlSerializer<T>(stream);
			}
		}

		/// <summary>
		/// Converts an XML to object.
		/// </summary>
		/// <typeparam name="T">Type to deserialize XML to.</typeparam>
		/// <param name="stream">XML bytes to deserialize.</param>
		public static T DeserializeObjectByXmlSerializer<T>(Stream stream)
		{
			System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			// CheckCharacters is off so that output from the string SerializeObjectByXmlSerializer
			// overload, which may hold such characters, can be read back.
			XmlReaderSettings settings = new XmlReaderSettings() { CheckCharacters = false };

			using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				return (T)deserializer.Deserialize(reader);
			}
		}

		#endregion

		#region Public conversion methods

		/// <summary>
		/// Converts bool to string.
		/// </summary>
		/// <param name="val">The bool value to convert.</param>
		/// <returns>true or false strings.</returns>
		public static string ConvertBoolToStr(bool val)
		{
			// Lowercase text matches the lexical form of xs:boolean. WriteBoolAttribute does not
			// use this method; it writes 1 and 0.
			return val ? "true" : "false";
		}

		#endregion

		#region Private helper methods

		private static XmlQualifiedName GetRootElementName(object obj)
		{
			Type type = obj.GetType();

			// The goal to check if this type is serialized as nested element.
			// If this is true, try get custom XML serialization attributes.
			object[] customAttributes = type.GetCustomAttributes(
				typeof(System.Xml.Serialization.XmlRootAttribute), false);
			if (customAttributes.Length > 0)
			{
				System.Xml.Serialization.XmlRootAttribute xmlRootAttribute =
					(System.Xml.Serialization.XmlRootAttribute)customAttributes[0];
				return new XmlQualifiedName(xmlRootAttribute.ElementName, xmlRootAttribute.Namespace);
			}

			// Falls back to the short name with no namespace; for example, type Ns.Foo gives
			// element Foo.
			return new XmlQualifiedName(type.Name);
		}

		private static XmlSchema ReadSchema(string schemaFileName)
		{
			string fileName = FileFinder.FindFile(schemaFileName);
			// A null result from FileFinder means the file was not found, which is reported as an
			// XmlException.
			if (fileName == null)
			{
				throw new XmlException(ExceptionHelper.FormatMessage(
					Strings.ErrorSchemaFileInNotFoundTemplate, schemaFileName));
			}
			// With no resolver, external references in the schema file are not fetched. The null
			// validation handler makes schema errors throw.
			using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings { XmlResolver = null }))
				return XmlSchema.Read(reader, null);
		}

		#endregion
	}
}
