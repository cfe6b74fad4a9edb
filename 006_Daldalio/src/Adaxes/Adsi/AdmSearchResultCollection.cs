using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// An ordered list of search results: what a search hands to the pipeline (the results of the
	/// process search results action, which custom logic may clear or replace) and what a finished
	/// search is read into.
	/// </summary>
	public class AdmSearchResultCollection : List<AdmSearchResult>, IAdmSearchResults, IXmlSerializable
	{
		private const string elementSearchResult = "searchResult";

		public AdmSearchResultCollection()
		{
		}

		public AdmSearchResultCollection(int capacity)
			: base(capacity)
		{
		}

		public AdmSearchResultCollection(IEnumerable<AdmSearchResult> searchResults)
			: base(searchResults)
		{
		}

		/// <summary>
		/// Runs the search and reads all of its results, so a built searcher can stand where its
		/// results are wanted.
		/// </summary>
		public static implicit operator AdmSearchResultCollection(DirectorySearcher searcher)
		{
			if (searcher == null)
			{
				return null;
			}
			return new AdmSearchResultCollection(searcher);
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads the results written by <see cref="WriteXml"/>; the reader stands on the element
		/// that wraps them and is left after its end.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			Clear();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			reader.ReadStartElement();
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.LocalName == elementSearchResult)
				{
					string serialized = reader.ReadElementContentAsString();
					Add((AdmSearchResult)XmlSerializationHelper.DeserializeObjectFromBase64(serialized));
				}
				else
				{
					reader.Skip();
				}
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Writes one element per result, in order, each holding the result serialized as Base64.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			foreach (AdmSearchResult searchResult in this)
			{
				writer.WriteElementString(elementSearchResult, XmlSerializationHelper.SerializeObjectAsBase64(searchResult));
			}
		}

		#endregion
	}
}
