/*
 * Describes a target schema as a list of supported schema entity references plus an optional ref
 * URI, both mapped to XML. Constructors copy any given references into a new Collection and store
 * the URI as given. A null list leaves the field null until SupportedSchemaEntities is read, which
 * creates an empty list. Equality and hashing add the reference list, judged by
 * CollectionEqualityComparer, and the URI to Extensible's.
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
	/// Contained in targets that shall describe the target schema.
	/// </summary>
	[XmlRoot(ElementName = "schema", Namespace = "urn:oasis:names:tc:SPML:2:0")]
	public class Schema : Extensible
	{
		public const string ElementName = "schema";

		private Collection<SchemaEntityRef> supportedSchemaEntities;
		private string referenceUri;

		public Schema()
		{
		}

		public Schema(IList<SchemaEntityRef> supportedSchemaEntities)
			: this(supportedSchemaEntities, null)
		{
		}

		public Schema(IList<SchemaEntityRef> supportedSchemaEntities, string referenceUri)
		{
			// Items are copied one by one, so later edits to the caller's list do not reach this
			// schema.
			if (supportedSchemaEntities != null)
			{
				this.supportedSchemaEntities = new Collection<SchemaEntityRef>();
				foreach (var supportedSchemaEntity in supportedSchemaEntities)
					this.supportedSchemaEntities.Add(supportedSchemaEntity);
			}
			this.referenceUri = referenceUri;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			Schema other = obj as Schema;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;

			CollectionEqualityComparer<SchemaEntityRef> collectionComparer =
				new CollectionEqualityComparer<SchemaEntityRef>();
			// Uses the getter on both sides, so a never-set list and an empty list compare alike.
			if (!collectionComparer.AreEquivalent(
				this.SupportedSchemaEntities, other.SupportedSchemaEntities))
				return false;

			// object.Equals on strings is an ordinal, case-sensitive match, and two null URIs are
			// equal.
			return object.Equals(this.ReferenceUri, other.ReferenceUri);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<SchemaEntityRef> collectionComparer =
				new CollectionEqualityComparer<SchemaEntityRef>();
			// Mixes the same parts Equals checks. A null ReferenceUri contributes 0.
			return base.GetHashCode()
				^ collectionComparer.GetHashCode(this.SupportedSchemaEntities)
				^ ((this.ReferenceUri == null) ? 0 : this.ReferenceUri.GetHashCode())
				^ -702364454;
		}

		/// <summary>
		/// List of schema names supported by the target.
		/// </summary>
		[XmlElement(ElementName = "supportedSchemaEntity")]
		public Collection<SchemaEntityRef> SupportedSchemaEntities
		{
			get
			{
				Contract.Ensures(Contract.Result<Collection<SchemaEntityRef>>() != null);
				return this.supportedSchemaEntities
					?? (this.supportedSchemaEntities = new Collection<SchemaEntityRef>());
			}
			// Accepts null, and the getter then returns a new empty collection.
			set
			{
				this.supportedSchemaEntities = value;
			}
		}

		/// <summary>
		/// Refers to schema that is available through the operational 
		/// interface of the provider
		/// </summary>
		[XmlAttribute("ref")]
		public string ReferenceUri
		{
			get
			{
				return this.referenceUri;
			}
			set
			{
				this.referenceUri = value;
			}
		}
	}
}
