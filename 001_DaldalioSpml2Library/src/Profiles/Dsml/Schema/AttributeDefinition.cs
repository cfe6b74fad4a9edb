/*
 * Describes one schema attribute in a fixed form: its name, its type name and XML type code, a
 * description and whether it can hold several values. Everything is set once in the constructor
 * and exposed through read-only properties.
 */
namespace Daldalio.Spml2Library.Profiles.Dsml.Schema
{
	using System;
	using System.Xml.Schema;
	using Daldalio.Spml2Library.Utils;
	using System.Diagnostics.Contracts;

	public class AttributeDefinition
	{
		private string name;
		private string type;
		private XmlTypeCode typeCode;
		private string description;
		private bool isMultivalued;

		public AttributeDefinition(string name, string type, XmlTypeCode typeCode, string description, bool isMultivalued)
		{
			// Only the name is checked; the type name, type code and description are stored as
			// given, and nothing checks that the type name and type code agree.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			this.type = type;
			this.typeCode = typeCode;
			this.description = description;
			this.isMultivalued = isMultivalued;
		}

		public string Description
		{
			get { return this.description; }
		}

		public bool IsMultivalued
		{
			get { return this.isMultivalued; }
		}

		public string Name
		{
			get { return this.name; }
		}

		public string Type
		{
			get { return this.type; }
		}

		public XmlTypeCode TypeCode
		{
			get { return this.typeCode; }
		}
	}
}
