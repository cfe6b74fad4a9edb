/*
 * Root DSML "filter" element that wraps a single filter item, and the only filter type here that
 * implements IOpenContentElement. Its child is carried through the inherited ChildNodes
 * round-trip, and ToXml serializes the whole tree into a caller-supplied writer.
 */
using System.Xml;

using Daldalio.Spml2Library.Messages;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;
	using System.Xml.Serialization;

	[XmlRoot(ElementName = DsmlOceObjectTypeResolver.FilterElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class Filter : SingleFilterItem, IOpenContentElement
	{
		#region Construction
		public Filter()
		{
		}

		public Filter(FilterItem item) : base(item)
		{
		}
		#endregion

		#region IOpenContentElement members
		public void ToXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// Serializing the root reads ChildNodes, which turns the wrapped item, and through it
			// the whole tree, into XML elements.
			XmlSerializationHelper.SerializeObject(this, writer);
		}
		#endregion IOpenContentElement members

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;

			// Keeps a not item with the same child from comparing equal to a filter.
			return obj is Filter;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ 77259604;
		}

		#endregion
	}
}
