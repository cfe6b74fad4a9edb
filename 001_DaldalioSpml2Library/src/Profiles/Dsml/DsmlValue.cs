/*
 * Holds one DSML value as plain text, which XmlSerializer writes as the element's text content.
 * The typed constructor and GetValue send conversions through DsmlValueConverter using a schema
 * type name, so a value can be built from a .NET object and read back as one. Equality and hashing
 * use only the stored string, compared ordinally.
 */
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	public class DsmlValue
	{
		private string stringValue;

		#region Constructors
		public DsmlValue()
		{
		}

		public DsmlValue(string value)
		{
			this.stringValue = value;
		}

		public DsmlValue(object value, string schemaType)
		{
			// Picks a converter by schemaType and stores its string result; with no match for the
			// type the default converter is used.
			this.stringValue = DsmlValueConverter.ConvertValueToString(value, schemaType);
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			DsmlValue other = obj as DsmlValue;
			if (other == null)
				return false;

			return StringComparer.Ordinal.Equals(this.StringValue, other.StringValue);
		}

		public override int GetHashCode()
		{
			// A null string hashes to 0; any other string gets its ordinal hash XORed with a fixed
			// constant.
			return (this.StringValue == null)
				?	0
				:	StringComparer.Ordinal.GetHashCode(this.StringValue) ^ -1784773687;
		}

		public override string ToString()
		{
			// Can return null when no text was ever set.
			return this.StringValue;
		}
		#endregion

		#region StringValue
		[XmlText]
		public string StringValue
		{
			get { return this.stringValue; }
			set { this.stringValue = value; }
		}
		#endregion

		public object GetValue(string schemaType)
		{
			// Parsing happens again on each call; nothing is cached.
			return DsmlValueConverter.ConvertValueToObject(this.stringValue, schemaType);
		}
	}
}
