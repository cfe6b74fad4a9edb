using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   A collection of a references to
  ///   <see cref="RawAttributeDefinition"/>s.
  /// </summary>
  public class RawAttributeDefinitionReferences : Extensible {
    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawAttributeDefinitionReferences"/> class.
    /// </summary>
    public RawAttributeDefinitionReferences() { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawAttributeDefinitionReferences"/> class
    ///   with the given values of <see cref="References"/>.
    /// </summary>
    /// <param name="references">
    ///   <para>
    ///     A collection of a references to
    ///     <see cref="RawAttributeDefinition"/>s.
    ///   </para>
    /// </param>
    public RawAttributeDefinitionReferences(
      System.Collections.Generic.IList<RawAttributeDefinitionReference> references) {
      // A null list leaves the field null, and the References getter then creates an empty
      // collection. Items are copied into a new collection, so later changes to the caller's list
      // are not seen.
      if (references != null) {
        this.references = new Collection<RawAttributeDefinitionReference>();
        foreach(RawAttributeDefinitionReference
          reference in references) {
          this.references.Add(reference);
        }
      }
    }

    /// <summary>
    ///   Gets or sets the references collection.
    /// </summary>
    /// <value>
    ///   <para>
    ///     References collection.
    ///   </para>
    /// </value>
    [XmlElement(
      ElementName = "attributeDefinitionReference")]
    public Collection<RawAttributeDefinitionReference> References {
      // References is created on first read, so it is never null for XmlSerializer or for the code
      // that reads it.
      get {
        if (references == null) {
          references = new Collection<RawAttributeDefinitionReference>();
        }
        return references;
      }
      set {
        references = value;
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

      RawAttributeDefinitionReferences other = obj as RawAttributeDefinitionReferences;
      if (other == null) {
        return false;
      }

      if (!base.Equals(obj)) {
        return false;
      }

      CollectionEqualityComparer<RawAttributeDefinitionReference> comparer =
        new CollectionEqualityComparer<RawAttributeDefinitionReference>();

      // The comparison goes through AreEquivalent on both References, so a never-set collection
      // and an empty one are compared in the same way.
      return comparer.AreEquivalent(
        References,
        other.References);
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
      CollectionEqualityComparer<RawAttributeDefinitionReference> comparer =
        new CollectionEqualityComparer<RawAttributeDefinitionReference>();

      // The hash uses the same members as Equals.
      return base.GetHashCode()
             ^ comparer.GetHashCode(References);
    }

    /// <summary>
    ///   The references to attribute definitions.
    /// </summary>
    private Collection<RawAttributeDefinitionReference> references;
  }
}
