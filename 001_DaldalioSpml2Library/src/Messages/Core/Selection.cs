/*
 * Describes an SPML select clause: a path to an element, that element's namespace URI and any
 * namespace prefix mappings the path needs, serialized as attributes and child elements. The full
 * constructor checks path and namespaceUri through ExceptionHelper, then copies any prefix
 * mappings into a new collection. The Path and NamespaceUri setters reject null but take any other
 * string. The parameterless constructor leaves both null until they are assigned.
 * NamespacePrefixMaps is created on first read, so it is never null to callers, Equals or
 * GetHashCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// Identifies an attribute of an object or a set of object
	/// to be modified or managed.
	/// </summary>
	[XmlRoot(ElementName = "select", Namespace = "urn:oasis:names:tc:SPML:2:0")]
	public class Selection : QueryClause
	{
		public const string ElementName = "select";

		private Collection<NamespacePrefixMapping> namespacePrefixMaps;
		private string path;
		private string namespaceUri;

		public Selection()
		{
		}

		/// <summary>
		/// Builds a selection with no prefix mappings, and the same checks on path and namespaceUri
		/// apply.
		/// </summary>
		public Selection(string path, string namespaceUri)
			: this(path, namespaceUri, null)
		{
		}

		public Selection(
			string path, string namespaceUri, IList<NamespacePrefixMapping> namespacePrefixMaps)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
			ExceptionHelper.ThrowIfNullOrEmpty(namespaceUri, "namespaceUri");

			this.path = path;
			this.namespaceUri = namespaceUri;
			// A null list leaves the field null, and an empty list gives an empty collection.
			// Either way the getter returns a list with no mappings.
			if (namespacePrefixMaps != null)
			{
				this.namespacePrefixMaps = new Collection<NamespacePrefixMapping>();
				foreach (var namespacePrefixMap in namespacePrefixMaps)
					this.namespacePrefixMaps.Add(namespacePrefixMap);
			}
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			Selection other = obj as Selection;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			CollectionEqualityComparer<NamespacePrefixMapping> collectionComparer =
				new CollectionEqualityComparer<NamespacePrefixMapping>();
			if (!collectionComparer.AreEquivalent(
				this.NamespacePrefixMaps, other.NamespacePrefixMaps))
				return false;
			// Ordinal comparison, so paths that differ only in case are different selections.
			return StringComparer.Ordinal.Equals(this.Path, other.Path)
				&& StringComparer.Ordinal.Equals(this.NamespaceUri, other.NamespaceUri);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<NamespacePrefixMapping> collectionComparer =
				new CollectionEqualityComparer<NamespacePrefixMapping>();
			// Null strings contribute 0, which covers a selection built by the parameterless
			// constructor.
			return base.GetHashCode()
				^ collectionComparer.GetHashCode(this.NamespacePrefixMaps)
				^ ((this.Path == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.Path))
				^ ((this.NamespaceUri == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.NamespaceUri))
				^ 291588324;
		}

		/// <summary>
		/// 0 or more prefix-namespaceURI mappings, for XPath expressions.
		/// </summary>
		[XmlElement(ElementName = "namespacePrefixMap")]
		public Collection<NamespacePrefixMapping> NamespacePrefixMaps
		{
			get
			{
				Contract.Ensures(Contract.Result<Collection<NamespacePrefixMapping>>() != null);
				return this.namespacePrefixMaps
					?? (this.namespacePrefixMaps = new Collection<NamespacePrefixMapping>());
			}
			set
			{
				this.namespacePrefixMaps = value;
			}
		}

		/// <summary>
		/// The path to the element to be modified or managed.
		/// </summary>
		[XmlAttribute("path")]
		public string Path
		{
			get
			{
				return this.path;
			}
			set 
			{
				// Only null is rejected here, so an empty path can be set after construction.
				if (value == null)
					throw new ArgumentNullException("value");
				this.path = value;
			}
		}

		/// <summary>
		/// Identifies the namespace of the selected element.
		/// </summary>
		[XmlAttribute("namespaceURI")]
		public string NamespaceUri
		{
			get
			{
				return this.namespaceUri;
			}
			set 
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.namespaceUri = value;
			}
		}
	}
}
