using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	/// <summary>
	/// Filter element that tests whether an attribute is less than or equal to a value.
	/// </summary>
	[XmlRoot(ElementName = LessOrEqualFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class LessOrEqualFilterItem : AttributeValueAssertion
	{
		public const string ElementName = "lessOrEqual";

		#region Construction
		public LessOrEqualFilterItem()
		{
		}

		public LessOrEqualFilterItem(string name, DsmlValue value) : base(name, value)
		{
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// Only equal to another lessOrEqual with the same name and value.
			return base.Equals(obj) && obj is LessOrEqualFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ 909835306;
		}
		#endregion
	}
}
