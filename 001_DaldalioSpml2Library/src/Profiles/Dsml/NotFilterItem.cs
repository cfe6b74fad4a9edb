/*
 * Negation node for the DSML "not" element, holding a single child filter item. Its child is read
 * and written by SingleFilterItem; this type only fixes the element name and adds a type check to
 * equality.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class NotFilterItem : SingleFilterItem
	{
		public const string ElementName = "not";

		#region Construction
		public NotFilterItem()
		{
		}

		public NotFilterItem(FilterItem item) : base(item)
		{
		}

		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// The type check stops a root filter with the same child from comparing equal to a not
			// item.
			return base.Equals(obj) && obj is NotFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ 2005491493;
		}

		#endregion
	}
}
