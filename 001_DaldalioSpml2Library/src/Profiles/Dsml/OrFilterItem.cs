/*
 * Disjunction node for the DSML "or" element, holding any number of child filter items. Its
 * children are read and written by MultipleFilterItem; this type only fixes the element name and
 * adds a type check to equality.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class OrFilterItem : MultipleFilterItem
	{
		public const string ElementName = "or";

		#region Construction
		public OrFilterItem()
		{
		}

		public OrFilterItem(IList<FilterItem> items) : base(items)
		{
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// The type check stops a multiple-item node of another kind with the same children
			// from comparing equal to an or item.
			return base.Equals(obj) && obj is OrFilterItem;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ -1193657467;
		}
		#endregion
	}
}
