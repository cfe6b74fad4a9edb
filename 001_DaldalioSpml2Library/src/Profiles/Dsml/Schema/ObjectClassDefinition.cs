using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   A class that encapsulates DSML object class definition.
  /// </summary>
  public class ObjectClassDefinition {
    /// <summary>
    ///   Creates a new instance of <see cref="ObjectClassDefinition"/>.
    /// </summary>
    /// <param name="name">
    ///   The name of the object class.
    /// </param>
    /// <param name="description">
    ///   The description of the object class.
    /// </param>
    /// <param name="isContainer">
    ///   <para>
    ///     Is the entity which is represented by this object class
    ///     a container?
    ///   </para>
    /// </param>
    /// <param name="isSupported">
    ///   <para>
    ///     Is this object class supported by the service provider?
    ///   </para>
    /// </param>
    public ObjectClassDefinition(string name, string description, bool isContainer, bool isSupported) {
      // The name is required because it becomes the key in ObjectClassDefinitionCollection. A
      // description may be null.
      ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

      this.name = name;
      this.description = description;
      this.isContainer = isContainer;
      this.isSupported = isSupported;

      // These collections start empty and writable. DsmlCompoundSchema fills them and then makes
      // them read-only.
      superiors = new ObjectClassDefinitionCollection();
      mustContain = new AttributeDefinitionCollection();
      mayContain = new AttributeDefinitionCollection();
    }

    /// <summary>
    ///   Gets the description of this class.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The description of this class.
    ///   </para>
    /// </value>
    public string Description {
      get { return description; }
    }

    /// <summary>
    ///   Gets the name of this class.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The name of this class.
    ///   </para>
    /// </value>
    public string Name {
      get { return name; }
    }

    /// <summary>
    ///   Gets whether this object class represents a container.
    /// </summary>
    /// <value>
    ///   <para>
    ///     <c>true</c> if this object class represents a container,
    ///     <c>false</c> otherwise.
    ///   </para>
    /// </value>
    public bool IsContainer {
      get { return isContainer; }
    }

    /// <summary>
    ///   Gets whether this object class is supported by the service provider.
    /// </summary>
    /// <value>
    ///   <para>
    ///     <c>true</c> if this object class is supported by the service
    ///     provider, <c>false</c> otherwise.
    ///   </para>
    /// </value>
    public bool IsSupported {
      get { return isSupported; }
    }

    /// <summary>
    ///   Gets the collection of the superior object class definitions.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The collection of the superior object class definitions.
    ///   </para>
    /// </value>
    public ObjectClassDefinitionCollection Superiors {
      get { return superiors; }
    }

    /// <summary>
    ///   Gets the collection of the must contain attribute definitions.
    /// </summary>
    /// <value>
    ///   <para>
    ///     Gets the collection of the must contain attribute definitions.
    ///   </para>
    /// </value>
    public AttributeDefinitionCollection MustContain {
      get { return mustContain; }
    }

    /// <summary>
    ///   Gets the collection of the may contain attribute definitions.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The collection of the may contain attribute definitions.
    ///   </para>
    /// </value>
    public AttributeDefinitionCollection MayContain {
      get { return mayContain; }
    }

    #region Finals
    /// <summary>
    ///   The description of this object class definition.
    /// </summary>
    private string description;
    /// <summary>
    ///   The name of this object class definition.
    /// </summary>
    private string name;
    /// <summary>
    ///   Superior object class definitions.
    /// </summary>
    private ObjectClassDefinitionCollection superiors;
    /// <summary>
    ///   Must contain attribute definitions.
    /// </summary>
    private AttributeDefinitionCollection mustContain;
    /// <summary>
    /// May contain attribute definitions.
    /// </summary>
    private AttributeDefinitionCollection mayContain;

    /// <summary>
    ///   Whether this object class represents a container.
    /// </summary>
    private bool isContainer;
    /// <summary>
    ///   Whether this object class is supported by the service provider.
    /// </summary>
    private bool isSupported;
    #endregion Finals
  }
}
