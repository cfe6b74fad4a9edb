using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   The compound schema.
  /// </summary>
  public class DsmlCompoundSchema {
    /// <summary>
    ///   <para>
    ///     Initializes a new instance of
    ///     <see cref="DsmlCompoundSchema"/>.
    ///   </para>
    /// </summary>
    /// <param name="schemas">
    ///   <para>
    ///     The collection of <see cref="Messages.Core.Schema"/>s that will
    ///     be joined into DSML schema.
    ///   </para>
    /// </param>
    public DsmlCompoundSchema(ICollection<Messages.Core.Schema> schemas) {
      // A null collection is rejected here, but an empty one is accepted and yields an empty set
      // of object classes.
      if (schemas == null) {
        throw new ArgumentNullException("schemas");
      }
      // The builder lives only for this call. After Build returns, only its finished object class
      // collection is kept.
      DsmlCompoundSchemaBuilder builder =
        new DsmlCompoundSchemaBuilder(schemas);
      builder.Build();

      // Build has already made each class's Superiors, MustContain and MayContain read-only.
      // Callers can read the graph but cannot change it.
      objectClasses = builder.ObjectClasses;
    }

    /// <summary>
    ///   Gets the collection of object class definitions.
    /// </summary>
    /// <value>
    ///   The collection of object class definitions.
    /// </value>
    public ObjectClassDefinitionCollection ObjectClasses {
      get { return objectClasses; }
    }

    private ObjectClassDefinitionCollection objectClasses;

    /// <summary>
    /// Turns the raw schema definitions into linked ObjectClassDefinition objects. Classes and
    /// attributes are first indexed by name, and the references are wired up only after every name
    /// is known.
    /// </summary>
    private sealed class DsmlCompoundSchemaBuilder {
      /// <summary>
      ///   Initializes a new instance of
      ///   <see cref="DsmlCompoundSchemaBuilder"/>.
      /// </summary>
      /// <param name="schemas">
      ///   <para>
      ///     The collection of <see cref="Messages.Core.Schema"/>s that will be
      ///     joined into DSML schema.
      ///   </para>
      /// </param>
      public DsmlCompoundSchemaBuilder(ICollection<Messages.Core.Schema> schemas) {
        this.schemas = schemas;
      }

      /// <summary>
      ///   Gets the collection of object class definitions.
      /// </summary>
      /// <value>
      ///   The collection of object class definitions.
      /// </value>
      public ObjectClassDefinitionCollection ObjectClasses {
        get { return objectClasses; }
      }

      /// <summary>
      ///   Builds the schema.
      /// </summary>
      public void Build() {
        // The order matters. The supported-entity map must be filled before PopulateObjectClassMap
        // reads it. Both name maps must be complete before ResolveReferences looks names up, so a
        // class can refer to a class or attribute that is defined later or in another schema.
        ReadSchemas();
        PopulateAttributeMap();
        PopulateObjectClassMap();
        ResolveReferences();

        // Classes are added in the order the dictionary enumerates them. Names are unique by then,
        // so the keyed collection cannot meet a duplicate key.
        objectClasses = new ObjectClassDefinitionCollection();
        foreach (KeyValuePair<string, ObjectClassInfo> pair in objectClassMap) {
          ObjectClassDefinition objectClass = pair.Value.ObjectClassDefinition;
          // These collections are frozen only after every reference has been resolved. Freezing
          // them earlier would make the Add calls in ResolveReferences throw
          // InvalidOperationException.
          objectClass.Superiors.TurnIntoReadOnly();
          objectClass.MustContain.TurnIntoReadOnly();
          objectClass.MayContain.TurnIntoReadOnly();

          objectClasses.Add(objectClass);
        }
      }

      #region Util members
      /// <summary>
      ///   Gathers all the <see cref="RawDsmlSchema"/>s from the original
      ///   <see cref="Messages.Core.Schema"/>s.
      /// </summary>
      private void ReadSchemas() {
        // The capacity is only a hint. One schema may carry zero or several raw DSML schemas.
        rawDsmlSchemas = new List<RawDsmlSchema>(schemas.Count);
        supportedSchemaEntities = new Dictionary<string, SchemaEntityRef>();

        foreach (Messages.Core.Schema schema in schemas) {
          // Collect supported entities
          foreach (SchemaEntityRef schemaEntity in schema.SupportedSchemaEntities) {
            // If several schemas list the same entity name, the first SchemaEntityRef is kept and
            // later ones only produce a warning. Its IsContainer value is therefore the one that
            // counts.
            if (supportedSchemaEntities.ContainsKey(schemaEntity.EntityName)) {
              // Log warning that the schema entity definition appears more than once
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.MultipleSupportedSchemaEntityTemplate,
                schemaEntity.EntityName);
              SpmlLogger.Log(MessageType.Warning, message);
            } else {
              supportedSchemaEntities.Add(schemaEntity.EntityName, schemaEntity);
            }
          }

          // Collect raw schemas
          IEnumerable<RawDsmlSchema> rawSchemas = schema.GetOpenContentElements<RawDsmlSchema>(false);
          foreach (RawDsmlSchema rawSchema in rawSchemas) {
            rawDsmlSchemas.Add(rawSchema);
          }
        }
      }

      /// <summary>
      ///   Builds the attribute map.
      /// </summary>
      /// <remarks>
      ///   If there are more than one attribute with the same name, the
      ///   first one wins.
      /// </remarks>
      private void PopulateAttributeMap() {
        attributeMap = new Dictionary<string, AttributeDefinition>();

        foreach (RawDsmlSchema rawSchema in rawDsmlSchemas) {
          foreach (RawAttributeDefinition rawAttr in rawSchema.AttributeDefinitions) {
            AttributeDefinition attr;
            // If a name appears again, the first definition is kept, whether it came from the same
            // raw schema or a later one. Later duplicates are logged and dropped, even if their
            // type or description differ.
            if (attributeMap.ContainsKey(rawAttr.Name)) {
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.MultipleAttrDefinitionTemplate,
                rawAttr.Name);

              SpmlLogger.Log(MessageType.Warning, message);
            } else {
              // The raw Type getter returns the default type when none was given. So every
              // attribute in the map has a type and a matching TypeCode.
              attr = new AttributeDefinition(
                rawAttr.Name,
                rawAttr.Type,
                rawAttr.TypeCode,
                rawAttr.Description,
                rawAttr.IsMultivalued);

              attributeMap.Add(attr.Name, attr);
            }
          }
        }
      }

      /// <summary>
      ///   Builds the object class map.
      /// </summary>
      /// <remarks>
      ///   If there are more than one object class with the same name, the
      ///   first one wins.
      /// </remarks>
      private void PopulateObjectClassMap() {
        objectClassMap = new Dictionary<string, ObjectClassInfo>();

        foreach (RawDsmlSchema rawSchema in rawDsmlSchemas) {
          foreach (RawObjectClassDefinition rawObjectClass
            in rawSchema.ObjectClassDefinitions) {
            // Log multiple definition warning if appropriate
            if (objectClassMap.ContainsKey(rawObjectClass.Name)) {
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.MultipleObjClassDefinitionTemplate,
                rawObjectClass.Name);

              SpmlLogger.Log(MessageType.Warning, message);
              continue;
            }

            bool isContainer;
            bool isSupported;
            // Check whether the object class is supported
            if (supportedSchemaEntities.Count > 0) {
              SchemaEntityRef schemaEntity;
              if (supportedSchemaEntities.TryGetValue(rawObjectClass.Name,
                out schemaEntity)) {
                isSupported = true;
                isContainer = schemaEntity.IsContainer;
              } else {
                isSupported = false;
                isContainer = false;
              }
            } else {
              // When no schema lists supported entities, every class counts as supported and none
              // as a container.
              isContainer = false;
              // It is considered to be supported if the Schema
              // is was found but doesn't have SupportedSchemaEntities
              // (or was not found at all)
              isSupported = true;
            }

            ObjectClassInfo objectClassInfo =
              new ObjectClassInfo(
                new ObjectClassDefinition(
                  rawObjectClass.Name,
                  rawObjectClass.Description,
                  isContainer,
                  isSupported)
                );

            // SuperiorClasses is not created lazily, so it can be null when the element was
            // absent.
            if (rawObjectClass.SuperiorClasses != null) {
              foreach (RawObjectClassDefinitionReference reference in rawObjectClass.SuperiorClasses.References) {
                // Only names are recorded here. They are turned into definitions in
                // ResolveReferences, once all classes are known.
                objectClassInfo.Superiors.Add(reference.Name);
              }
            }

            // MemberAttributes creates an empty instance on read, so this check normally passes
            // and an absent element yields no references.
            if (rawObjectClass.MemberAttributes != null) {
              foreach (RawAttributeDefinitionReference reference in rawObjectClass.MemberAttributes.References) {
                // The required flag decides which list the name goes to: required names become
                // must-contain, the rest may-contain.
                if (reference.IsRequired) {
                  objectClassInfo.MustContainReferences.Add(reference.Name);
                } else {
                  objectClassInfo.MayContainReferences.Add(reference.Name);
                }
              }
            }

            // only the first definition is taken
            objectClassMap.Add(rawObjectClass.Name, objectClassInfo);
          }
        }
      }

      /// <summary>
      ///   Resolves the references.
      /// </summary>
      private void ResolveReferences() {
        foreach (KeyValuePair<string, ObjectClassInfo> pair in objectClassMap) {
          foreach (string superior in pair.Value.Superiors) {
            ObjectClassInfo info;
            // A superior name with no definition in any schema is logged and left out, so the
            // class simply has fewer superiors.
            if (objectClassMap.TryGetValue(superior, out info) == false) {
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.ObjectClassReferenceNotResolvedTemplate,
                superior);

              SpmlLogger.Log(MessageType.Warning, message);
            } else {
              // The lookup is by class name, the key of the collection. It stops a superior that
              // is listed twice from being added twice, which would throw on a duplicate key.
              if (!pair.Value.ObjectClassDefinition.Superiors.Contains(superior)) {
                pair.Value.ObjectClassDefinition.
                  Superiors.Add(info.ObjectClassDefinition);
              }
            }
          }

          foreach (string mustContain in pair.Value.MustContainReferences) {
            AttributeDefinition attribute;
            // An unknown attribute name is logged and skipped. The class is still built without
            // it.
            if (attributeMap.TryGetValue(mustContain, out attribute) == false) {
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.AttributeReferenceNotResolvedTemplate,
                mustContain);

              SpmlLogger.Log(MessageType.Warning, message);
            } else {
              // The check is by attribute name, so an attribute that is listed twice as
              // must-contain is added only once.
              if (!pair.Value.ObjectClassDefinition.MustContain.Contains(mustContain)) {
                pair.Value.ObjectClassDefinition.
                  MustContain.Add(attribute);
              }
            }
          }

          foreach (string mayContain in pair.Value.MayContainReferences) {
            AttributeDefinition attribute;
            if (attributeMap.TryGetValue(mayContain, out attribute) == false) {
              string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.AttributeReferenceNotResolvedTemplate,
                mayContain);

              SpmlLogger.Log(MessageType.Warning, message);
            } else {
              // The check is by attribute name, so repeated may-contain names are added only once.
              if (!pair.Value.ObjectClassDefinition.MayContain.Contains(mayContain)) {
                pair.Value.ObjectClassDefinition.MayContain.Add(attribute);
              }
            }
          }
        }
      }

      /// <summary>
      ///   A class that encapsulates <see cref="ObjectClassDefinition"/> along with
      ///   its raw references.
      /// </summary>
      private class ObjectClassInfo {
        /// <summary>
        ///   Initializes a new instance of <see cref="ObjectClassInfo"/>.
        /// </summary>
        public ObjectClassInfo(ObjectClassDefinition objectClassDefinition) {
          // Holds the definition together with the still-unresolved names that were read from the
          // raw XML. The names are turned into objects in a later pass.
          this.objectClassDefinition = objectClassDefinition;
          mustContainReferences = new List<string>();
          mayContainReferences = new List<string>();
          superiors = new List<string>();
        }

        /// <summary>
        ///   Gets <see cref="ObjectClassDefinition"/>.
        /// </summary>
        public ObjectClassDefinition ObjectClassDefinition {
          get { return objectClassDefinition; }
        }

        /// <summary>
        ///   Gets a collection of must contain references.
        /// </summary>
        public List<string> MustContainReferences {
          get { return mustContainReferences; }
        }

        /// <summary>
        ///   Gets a collection of may contain references.
        /// </summary>
        public List<string> MayContainReferences {
          get { return mayContainReferences; }
        }

        /// <summary>
        ///   Gets a collection of superior references.
        /// </summary>
        public List<string> Superiors {
          get { return superiors; }
        }

        #region Finals

        /// <summary>
        ///   The object class definition being encapsulated.
        /// </summary>
        private ObjectClassDefinition objectClassDefinition;

        /// <summary>
        ///   The must contain references.
        /// </summary>
        private List<string> mustContainReferences;

        /// <summary>
        ///   The may contain references.
        /// </summary>
        private List<string> mayContainReferences;

        /// <summary>
        ///   The superior class references.
        /// </summary>
        private List<string> superiors;

        #endregion
      }
      #endregion

      #region Finals
      /// <summary>
      ///   The schemas being joined.
      /// </summary>
      private ICollection<Messages.Core.Schema> schemas;
      /// <summary>
      ///   The resulting object class definitions.
      /// </summary>
      private ObjectClassDefinitionCollection objectClasses;
      /// <summary>
      ///   The raw dsml schemas to join.
      /// </summary>
      List<RawDsmlSchema> rawDsmlSchemas;

      /// <summary>
      ///   The map of attributes by name.
      /// </summary>
      private Dictionary<string, AttributeDefinition> attributeMap;
      /// <summary>
      ///   The map of object classes by name.
      /// </summary>
      private Dictionary<string, ObjectClassInfo> objectClassMap;

      /// <summary>
      ///   All schema entities supported by the provider.
      /// </summary>
      private Dictionary<string, SchemaEntityRef> supportedSchemaEntities;
      #endregion
    }
  }
}
