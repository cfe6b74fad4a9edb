using System;
using System.Xml.Serialization;

using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   An element that represents an object class definition.
  /// </summary>
  public class RawObjectClassDefinition : Extensible {
    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinition"/> class.
    /// </summary>
    public RawObjectClassDefinition() { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinition"/> class
    ///   with the given name.
    /// </summary>
    /// <param name="name">
    ///   <para>
    ///     The object class name.
    ///   </para>
    /// </param>
    /// <exception cref="ArgumentException">
    ///   <para>
    ///     The value of <paramref name="name"/> is <c>null</c> or an empty
    ///     string (&quot;&quot;).
    ///   </para>
    /// </exception>
    public RawObjectClassDefinition(string name) : this(name, null) { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinition"/> class
    ///   with the given values of <see cref="Name"/>
    ///   and <see cref="Description"/>.
    /// </summary>
    /// <param name="name">
    ///   <para>
    ///     The object class name.
    ///   </para>
    /// </param>
    /// <param name="description">
    ///   <para>
    ///     An object class description.
    ///   </para>
    /// </param>
    /// <exception cref="ArgumentException">
    ///   <para>
    ///     The value of <paramref name="name"/> is <c>null</c> or an empty
    ///     string (&quot;&quot;).
    ///   </para>
    /// </exception>
    public RawObjectClassDefinition(string name, string description)
      : this(name, null, null, description) { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinition"/> class
    ///   with the given values of <see cref="Name"/>,
    ///   <see cref="Description"/>, <see cref="MemberAttributes"/>
    ///   and <see cref="SuperiorClasses"/>.
    /// </summary>
    /// <param name="name">
    ///   <para>
    ///     The object class name.
    ///   </para>
    /// </param>
    /// <param name="memberAttributes">
    ///   <para>
    ///     A collection of references to attribute definitions.
    ///   </para>
    /// </param>
    /// <param name="superiorClasses">
    ///   <para>
    ///     A collection of the references to superiorClass.
    ///   </para>
    /// </param>
    /// <param name="description">
    ///   <para>
    ///     An object class description.
    ///   </para>
    /// </param>
    /// <exception cref="ArgumentException">
    ///   <para>
    ///     The value of <paramref name="name"/> is <c>null</c> or an empty
    ///     string (&quot;&quot;).
    ///   </para>
    /// </exception>
    public RawObjectClassDefinition(string name,
      RawAttributeDefinitionReferences memberAttributes,
      RawObjectClassDefinitionReferences superiorClasses,
      string description) {
      // Only this constructor checks the name. The Name setter and XmlSerializer accept null,
      // although ObjectClassDefinition later rejects a null or empty name.
      ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
      this.name = name;
      // Either reference set may be null here. MemberAttributes turns null into an empty set when
      // read, but SuperiorClasses stays null.
      this.memberAttributes = memberAttributes;
      this.superiorClasses = superiorClasses;
      this.description = description;
    }

    /// <summary>
    ///   Gets or sets a collection of
    ///   <see cref="RawAttributeDefinitionReference"/>s.
    /// </summary>
    /// <value>
    ///   <para>
    ///     A collection of
    ///     <see cref="RawAttributeDefinitionReference"/>s.
    ///   </para>
    /// </value>
    [XmlElement(ElementName = "memberAttributes")]
    public RawAttributeDefinitionReferences MemberAttributes {
      // Reading MemberAttributes creates an empty instance. After that read, the value is never
      // null, even if it was never set.
      get {
        if (memberAttributes == null) {
          memberAttributes = new RawAttributeDefinitionReferences();
        }
        return memberAttributes;
      }
      set { memberAttributes = value; }
    }

    /// <summary>
    ///   Gets or sets a collection of the
    ///   <see cref="RawObjectClassDefinitionReference"/> elements.
    /// </summary>
    /// <value>
    ///   <para>
    ///     A collection of the
    ///     <see cref="RawObjectClassDefinitionReference"/> elements.
    ///   </para>
    /// </value>
    [XmlElement(ElementName = "superiorClasses")]
    public RawObjectClassDefinitionReferences SuperiorClasses {
      // SuperiorClasses is not created lazily, so callers must handle null.
      get { return superiorClasses; }
      set { superiorClasses = value; }
    }

    /// <summary>
    ///   Gets or sets an object class name.
    /// </summary>
    /// <value>
    ///   <para>
    ///     An object class name.
    ///   </para>
    /// </value>
    [XmlAttribute("name")]
    public string Name {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    ///   Gets or sets an object class description.
    /// </summary>
    /// <value>
    ///   <para>
    ///     An object class description.
    ///   </para>
    /// </value>
    [XmlAttribute("description")]
    public string Description {
      get { return description; }
      set { description = value; }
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

      RawObjectClassDefinition other = obj as RawObjectClassDefinition;
      if (other == null) {
        return false;
      }

      if (!base.Equals(obj)) {
        return false;
      }

      // MemberAttributes is never null after the getter runs, so member attributes are always
      // compared. SuperiorClasses match only when both are null or both are equal.
      return
        StringComparer.Ordinal.Equals(Description, other.Description) &&
        StringComparer.Ordinal.Equals(Name, other.Name) &&
        (MemberAttributes != null
           ? MemberAttributes.Equals(other.MemberAttributes)
           : true) &&
        (SuperiorClasses != null
           ? SuperiorClasses.Equals(other.SuperiorClasses)
           : other.SuperiorClasses == null);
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
      // The hash uses the same members as Equals.
      return base.GetHashCode()
        ^ (MemberAttributes != null ? MemberAttributes.GetHashCode() : 0)
        ^ (SuperiorClasses != null ? SuperiorClasses.GetHashCode() : 0)
        ^ (Description != null ? StringComparer.Ordinal.GetHashCode(Description) : 0)
        ^ (Name != null ? StringComparer.Ordinal.GetHashCode(Name) : 0);
    }

    #region Finals

    /// <summary>
    ///   The references to the member attributes.
    /// </summary>
    private RawAttributeDefinitionReferences memberAttributes;

    /// <summary>
    ///   The references to the superior classes.
    /// </summary>
    private RawObjectClassDefinitionReferences superiorClasses;

    /// <summary>
    ///   The object class name.
    /// </summary>
    private string name;

    /// <summary>
    ///   The object class description.
    /// </summary>
    private string description;

    #endregion
  }
}
