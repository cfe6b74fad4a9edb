using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   A collection of references to the unresolved object class definitions.
  /// </summary>
  public class RawObjectClassDefinitionReferences : Extensible {
    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinitionReferences"/> class.
    /// </summary>
    public RawObjectClassDefinitionReferences() { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinitionReferences"/> class
    ///   with the given values of <see cref="References"/>.
    /// </summary>
    /// <param name="references">
    ///   <para>
    ///     A collection of references to an object class.
    ///   </para>
    /// </param>
    public RawObjectClassDefinitionReferences(
      IList<RawObjectClassDefinitionReference> references) {
      // Unlike the attribute reference list, a null argument here gives an empty collection right
      // away. A non-null list is wrapped, not copied.
      this.references = references != null
        ? new Collection<RawObjectClassDefinitionReference>(references)
        : new Collection<RawObjectClassDefinitionReference>();
    }

    /// <summary>
    ///   Gets or sets the collection of object class reference.
    /// </summary>
    /// <value>
    ///   <para>
    ///     Collection of object class reference.
    ///   </para>
    /// </value>
    [XmlElement(
      ElementName = "objectClassDefinitionReference")]
    public Collection<RawObjectClassDefinitionReference> References {
      // A null collection, whether never set or set to null, reads as a new empty one.
      get {
        if (references == null) {
          references = new Collection<RawObjectClassDefinitionReference>();
        }
        return references;
      }
      set { references = value; }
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
    ///     same type and represent the same value; otherwise,
    ///     <c>false</c>.
    ///   </para>
    /// </returns>
    public override bool Equals(object obj) {
      if (obj == this) {
        return true;
      }

      if (obj == null) {
        return false;
      }

      RawObjectClassDefinitionReferences other =
        obj as RawObjectClassDefinitionReferences;

      if (other == null) {
        return false;
      }

      if (!base.Equals(obj)) {
        return false;
      }

      CollectionEqualityComparer<RawObjectClassDefinitionReference> comparer =
        new CollectionEqualityComparer<RawObjectClassDefinitionReference>();

      // The comparison goes through AreEquivalent, so a never-set collection and an empty one are
      // compared in the same way.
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
      CollectionEqualityComparer<RawObjectClassDefinitionReference> comparer =
        new CollectionEqualityComparer<RawObjectClassDefinitionReference>();

      // The hash uses the same members as Equals.
      return base.GetHashCode()
        ^ comparer.GetHashCode(References);
    }

    /// <summary>
    ///   The references to object classes.
    /// </summary>
    private Collection<RawObjectClassDefinitionReference> references;
  }
}
