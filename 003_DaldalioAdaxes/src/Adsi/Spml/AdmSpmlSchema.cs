/*
 * Builds a schema view from a DSML compound schema, attaching SPML capabilities to each supported
 * object class. The constructor first splits the capabilities into global ones and a per-entity
 * lookup table. It then walks the object classes and skips unsupported ones. For each remaining
 * class it merges the global and entity-specific capabilities and wraps its must-contain and
 * may-contain attributes. The resulting AdmSpmlSchemaObjectClass entries are stored in an
 * AdsCollection keyed by class name, which ObjectClasses returns.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Adaxes.Utils;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Profiles.Dsml.Schema;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Provides SPML provider schema information.
    /// </summary>
    [Serializable]
    internal class AdmSpmlSchema : IAdmSpmlSchema
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlSchema"/> class.
        /// </summary>
        /// <param name="schema">The provider schema.</param>
        /// <param name="capabilities">List of schema entity capabilities.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><I>schema</I> is null reference.</para>
        /// </exception>
        public AdmSpmlSchema(DsmlCompoundSchema schema, CapabilitiesList capabilities)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            // Entity names are compared case-insensitively, so a capability that applies to "User"
            // also matches a class named "user". A capability listed under several entities is
            // added to each of their lists.
            Dictionary<string, List<Capability>> capabilitiesLookupTable
                = new Dictionary<string, List<Capability>>(StringComparer.OrdinalIgnoreCase);

            List<Capability> globalCapabilities = new List<Capability>();

            // A null list, or one whose Capabilities is null, leaves both tables empty, so each
            // class is created with null capabilities.
            if (capabilities != null && capabilities.Capabilities != null)
            {
                foreach (Capability item in capabilities.Capabilities)
                {
                    // A capability with no AppliesTo entries is treated as global and applies to
                    // every supported class.
                    if (item.AppliesTo.Count == 0)
                    {
                        globalCapabilities.Add(item);
                        continue;
                    }

                    foreach (SchemaEntityRef er in item.AppliesTo)
                    {
                        if (!capabilitiesLookupTable.ContainsKey(er.EntityName))
                        {
                            capabilitiesLookupTable.Add(er.EntityName,
                                new List<Capability>());
                        }

                        capabilitiesLookupTable[er.EntityName].Add(item);
                    }
                }
            }

            // The initial capacity counts all object classes, including unsupported ones that are
            // skipped below.
            classes = new AdsCollection(schema.ObjectClasses.Count);

            foreach (ObjectClassDefinition oc in schema.ObjectClasses)
            {
                if (!oc.IsSupported)
                {
                    continue;
                }

                List<Capability> ocCaps = null;

                // With only global capabilities, ocCaps is the shared globalCapabilities list
                // itself, so those classes receive the same list instance. A class with only
                // specific capabilities likewise receives the lookup table's list.
                if (globalCapabilities.Count > 0)
                {
                    ocCaps = globalCapabilities;
                }

                if (capabilitiesLookupTable.ContainsKey(oc.Name))
                {
                    if (ocCaps == null)
                    {
                        ocCaps = capabilitiesLookupTable[oc.Name];
                    }
                    else
                    {
                        // A new list is built so that adding class-specific entries does not grow
                        // the shared global list seen by other classes. Example: globals {Async}
                        // and "user" with {Search} give "user" the list {Async, Search}, while the
                        // global list stays {Async}.
                        List<Capability> tmp = new List<Capability>();
                        tmp.AddRange(ocCaps);
                        tmp.AddRange(capabilitiesLookupTable[oc.Name]);
                        ocCaps = tmp;
                    }
                }

                AdmSpmlSchemaObjectClass aocd = new AdmSpmlSchemaObjectClass(
                    oc.Name,
                    oc.Description,
                    oc.IsContainer,
                    ocCaps);

                foreach (AttributeDefinition at in oc.MustContain)
                {
                    AdmSpmlSchemaAttribute attribute = new AdmSpmlSchemaAttribute(
                        at.Name,
                        at.Description,
                        at.IsMultivalued,
                        at.Type,
                        at.TypeCode);

                    // The true flag marks must-contain attributes; the may-contain loop below
                    // passes false.
                    aocd.AddAttribute(attribute, true);
                }

                foreach (AttributeDefinition at in oc.MayContain)
                {
                    AdmSpmlSchemaAttribute attribute = new AdmSpmlSchemaAttribute(
                        at.Name,
                        at.Description,
                        at.IsMultivalued,
                        at.Type,
                        at.TypeCode);

                    aocd.AddAttribute(attribute, false);
                }

                classes.Add(oc.Name, aocd);
            }
        }

        #region IAdmSpmlSchema Members

        /// <summary>
        /// Gets an AdsCollection object that contains a list of all objectClasses
        /// in the schema.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the <b>ObjectClasses</b> property
        /// of the SPML Schema (<A HREF="#AdmSpmlSchema">AdmSpmlSchema</A>) object.
        /// </remarks>
        public IADsCollection ObjectClasses
        {
            get
            {
                return classes;
            }
        }

        #endregion

        private AdsCollection classes;
    }
}
