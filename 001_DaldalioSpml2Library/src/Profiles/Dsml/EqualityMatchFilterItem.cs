/*
 * Equality-match filter leaf for the DSML "equalityMatch" element. Name and value handling come
 * from AttributeValueAssertion; this type only fixes the element name and adds a type check to
 * equality.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = EqualityMatchFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class EqualityMatchFilterItem : AttributeValueAssertion
	{
		public const string ElementName = "equalityMatch";

		#region Constructors
		public EqualityMatchFilterItem()
		{
		}

		public EqualityMatchFilterItem(string name, DsmlValue value) : base(name, value)
		{ }
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// The type check stops a greaterOrEqual or lessOrEqual item with the same name and
			// value from comparing equal to this one.
			return base.Equals(obj) && obj is EqualityMatchFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ -2006402027;
		}
		#endregion
	}
}
