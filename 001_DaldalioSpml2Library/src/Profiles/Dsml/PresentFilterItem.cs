/*
 * Presence filter for the DSML "present" element, testing only that the named attribute exists. It
 * holds just the name inherited from NamedFilterItem and adds a type check to equality.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = PresentFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class PresentFilterItem : NamedFilterItem
	{
		public const string ElementName = "present";

		#region Constructors
		public PresentFilterItem()
			: base()
		{
		}

		public PresentFilterItem(string name)
			: base(name)
		{
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// The type check stops a substrings item with the same name from comparing equal to a
			// present item.
			return base.Equals(obj) && obj is PresentFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ -1376522929;
		}
		#endregion
	}
}
