/*
 * Models an SPML bulk modify request: a search query that chooses the PSOs and a list of
 * modifications to apply to them, both serialized as XML elements in their own namespaces. The
 * widest constructor hands requestId and executionMode to Request, stores the query as given and
 * copies any supplied modifications into a new Collection. Modifications is created on first read,
 * so callers and Equals see a non-null list. Equality adds the modification list and the query to
 * the base Request fields, and GetHashCode mixes the same values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Search;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Bulk
{
	/// <summary>
	/// Used to perform modify operations on unspecified number of PSOs.
	/// The PSOs to be modified should be obtained using the 
	/// request's constituent search query.
	/// </summary>	
	[XmlRoot(ElementName = "bulkModifyRequest", Namespace = "urn:oasis:names:tc:SPML:2:0:bulk")]
	public class BulkModifyRequest : Request
	{
		public const string ElementName = "bulkModifyRequest";

		private SearchQuery query;
		private Collection<Modification> modifications;

		public BulkModifyRequest()
		{
		}

		/// <summary>
		/// Builds the request with no request id and ExecutionMode.None.
		/// </summary>
		public BulkModifyRequest(SearchQuery query, IList<Modification> modifications)
			: this(query, modifications, null, ExecutionMode.None)
		{
		}

		public BulkModifyRequest(
			SearchQuery query, IList<Modification> modifications,
			string requestId, ExecutionMode executionMode)
			: base(requestId, executionMode)
		{
			this.Query = query;
			// Copying item by item keeps later changes to the caller's list out of this request. A
			// null list leaves the field null until the getter creates an empty one.
			if (modifications != null)
			{
				this.modifications = new Collection<Modification>();
				foreach (var modification in modifications)
					this.modifications.Add(modification);
			}
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			BulkModifyRequest other = obj as BulkModifyRequest;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			// The two lists are read through the getter, so neither side reaches the comparer as
			// null.
			CollectionEqualityComparer<Modification> collectionComparer =
				new CollectionEqualityComparer<Modification>();
			if (!collectionComparer.AreEquivalent(this.Modifications, other.Modifications))
				return false;
			// object.Equals treats two null queries as equal and otherwise defers to
			// SearchQuery.Equals.
			return object.Equals(this.Query, other.Query);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<Modification> collectionComparer =
				new CollectionEqualityComparer<Modification>();
			// Built from the same three parts Equals checks, so equal requests hash alike. A null
			// query contributes 0.
			return base.GetHashCode()
				^ ((this.Query == null) ? 0 : this.Query.GetHashCode())
				^ ((this.Modifications == null) ? 0 :
					collectionComparer.GetHashCode(this.Modifications))
				^ -1845848671;
		}

		/// <summary>
		/// Query to specify objects to be modified
		/// </summary>
		[XmlElement(ElementName = "query", Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
		public SearchQuery Query
		{
			get { return this.query; }
			set { this.query = value; }
		}

		/// <summary>
		/// Modifications to be applied to the target objects.
		/// </summary>
		[XmlElement(ElementName = "modification", Namespace = "urn:oasis:names:tc:SPML:2:0")]
		public Collection<Modification> Modifications
		{
			get
			{
				Contract.Ensures(Contract.Result<Collection<Modification>>() != null);
				return this.modifications
					?? (this.modifications = new Collection<Modification>());
			}
			// Accepts null, and the next read of Modifications then replaces it with a new empty
			// collection.
			set
			{
				this.modifications = value;
			}
		}
	}
}
