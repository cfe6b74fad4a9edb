using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
	/// <summary>
	///   A class that is an ordered collection of AttributeDefinitions
	///   and ObjectClassDefinitions.
	/// </summary>
	[XmlRoot("schema", Namespace = DsmlObjectTypeResolver.DsmlNamespaceUri)]
	public class RawDsmlSchema : Extensible {
		/// <summary>
		///   Initializes a new instance of the <see cref="RawDsmlSchema"/>
		///   class.
		/// </summary>
		public RawDsmlSchema() {
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="RawDsmlSchema"/>
		///   class with the specified class and attribute definitions.
		/// </summary>
		/// <param name="objectClassDefinitions">
		///   <para>
		///     A collection of ObjectClassDefinitions.
		///   </para>
		/// </param>
		/// <param name="attributeDefinitions">
		///   <para>
		///     A collection of AttributeDefinitions.
		///   </para>
		/// </param>
		public RawDsmlSchema(IList<RawObjectClassDefinition> objectClassDefinitions, IList<RawAttributeDefinition> attributeDefinitions) {
			// Null lists leave the fields null, and the getters later replace them with empty
			// collections. Items are copied, so the caller's lists are not shared.
			if (objectClassDefinitions != null) {
				this.objectClassDefinitions = new Collection<RawObjectClassDefinition>();
				foreach (RawObjectClassDefinition rawObjectClassDefinition in objectClassDefinitions) {
					this.objectClassDefinitions.Add(rawObjectClassDefinition);
				}
			}
			if (attributeDefinitions != null) {
				this.attributeDefinitions = new Collection<RawAttributeDefinition>();
				foreach (RawAttributeDefinition rawAttributeDefinition in attributeDefinitions) {
					this.attributeDefinitions.Add(rawAttributeDefinition);
				}
			}
		}

		/// <summary>
		///   Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="obj">
		///   <para>
		///     Another object to compare to.
		///   </para>
		/// </param>
		/// <returns>
		///   <para>
		///     <c>true</c> if <paramref name="obj"/> and this instance are the
		///     same type and represent the same value; otherwise, <c>false</c>.
		///   </para>
		/// </returns>
		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}

			if (obj == null) {
				return false;
			}

			RawDsmlSchema other = obj as RawDsmlSchema;
			if (other == null) {
				return false;
			}

			if (!base.Equals(obj)) {
				return false;
			}

			CollectionEqualityComparer<RawObjectClassDefinition> comparer =
				new CollectionEqualityComparer<RawObjectClassDefinition>();

			// Object classes are compared first. Attribute definitions are compared only when the
			// classes match.
			if (!comparer.AreEquivalent(
				ObjectClassDefinitions,
				other.ObjectClassDefinitions)) {
				return false;
			}

			CollectionEqualityComparer<RawAttributeDefinition> comparer2 =
				new CollectionEqualityComparer<RawAttributeDefinition>();

			return comparer2.AreEquivalent(
				AttributeDefinitions,
				other.AttributeDefinitions);
		}

		/// <summary>
		///   Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		///   <para>
		///     A 32-bit signed integer hash code.
		///   </para>
		/// </returns>
		public override int GetHashCode() {
			CollectionEqualityComparer<RawObjectClassDefinition> comparer =
				new CollectionEqualityComparer<RawObjectClassDefinition>();

			CollectionEqualityComparer<RawAttributeDefinition> comparer2 =
				new CollectionEqualityComparer<RawAttributeDefinition>();

			return base.GetHashCode()
				^ comparer.GetHashCode(ObjectClassDefinitions)
				^ comparer2.GetHashCode(AttributeDefinitions);
		}

		#region Properties

		/// <summary>
		///   Gets or sets a collection of ObjectClassDefinitions.
		/// </summary>
		/// <value>
		///   <para>
		///     A collection of ObjectClassDefinitions.
		///   </para>
		/// </value>
		[XmlElement(ElementName = "objectClassDefinition")]
		public Collection<RawObjectClassDefinition> ObjectClassDefinitions {
			// The collection is created on first read, so the builder can enumerate it even when
			// the XML had no objectClassDefinition elements.
			get {
				if (objectClassDefinitions == null) {
					objectClassDefinitions = new Collection<RawObjectClassDefinition>();
				}

				return objectClassDefinitions;
			}
			set {
				objectClassDefinitions = value;
			}
		}

		/// <summary>
		///   Gets or sets a collection of AttributeDefinitions.
		/// </summary>
		/// <value>
		///   <para>
		///     A collection of AttributeDefinitions.
		///   </para>
		/// </value>
		[XmlElement(ElementName = "attributeDefinition")]
		public Collection<RawAttributeDefinition> AttributeDefinitions {
			// The collection is created on first read, so an absent attributeDefinition list reads
			// as empty.
			get {
				if (attributeDefinitions == null) {
					attributeDefinitions = new Collection<RawAttributeDefinition>();
				}
				return attributeDefinitions;
			}
			set {
				attributeDefinitions = value;
			}
		}

		#endregion

		#region Finals

		/// <summary>
		///   The object class definitions.
		/// </summary>
		private Collection<RawObjectClassDefinition> objectClassDefinitions;

		/// <summary>
		///   The attribute definitions.
		/// </summary>
		private Collection<RawAttributeDefinition> attributeDefinitions;

		#endregion
	}
}
