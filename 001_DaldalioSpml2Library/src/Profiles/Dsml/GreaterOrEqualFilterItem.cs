using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	/// <summary>
	/// Filter element that tests whether an attribute is greater than or equal to a value.
	/// </summary>
	[XmlRoot(ElementName = GreaterOrEqualFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class GreaterOrEqualFilterItem : AttributeValueAssertion
	{
		public const string ElementName = "greaterOrEqual";

		#region Construction
		public GreaterOrEqualFilterItem()
		{
		}

		public GreaterOrEqualFilterItem(string name, DsmlValue value) : base(name, value)
		{
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// Only equal to another greaterOrEqual with the same name and value.
			return base.Equals(obj) && obj is GreaterOrEqualFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ 1143846637;
		}
		#endregion
	}
}
