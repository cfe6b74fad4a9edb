/*
 * Root XML shape of criteria: one type element per object type, each holding a compound item tree.
 * A case-insensitive dictionary from object type name to compound item sits between the XML and
 * Criteria. The constructor fills it from Criteria, the Types setter fills it from XML, and
 * GetCriteria turns it back into Criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [XmlRoot(XmlRoot)]
    public class CriteriaXmlModel
    {
        public const string XmlRoot = "criteria";

        public CriteriaXmlModel()
        {
        }

        public CriteriaXmlModel(Adaxes.Directory.Criteria.Criteria criteria)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException(XmlRoot);
            }

            // Type names are compared without regard to case, so types differing only in case
            // collapse to the last one copied.
            this.objectTypes = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);

            foreach (string type in criteria.ObjectTypes)
            {
                objectTypes[type] = criteria[type];
            }
        }

        [XmlElement("type")]
        public CriteriaObjectTypeXmlModel[] Types
        {
            get
            {
                // A model made by the parameterless constructor, with no types ever set,
                // serializes with no type elements.
                return objectTypes == null
                    ? Array.Empty<CriteriaObjectTypeXmlModel>()
                    : objectTypes
                        .Select(item => new CriteriaObjectTypeXmlModel
                        {
                            Type = item.Key,
                            Items = new CompoundCriteriaItemXmlModel(item.Value)
                        }).ToArray();
            }
            set
            {
                // A missing or null array leaves an empty map. Each type element must carry an
                // items element, because its GetItem result is read here.
                objectTypes = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);

                foreach (CriteriaObjectTypeXmlModel t in value ?? Array.Empty<CriteriaObjectTypeXmlModel>())
                {
                    objectTypes[t.Type] = (CompoundCriteriaItem)t.Items.GetItem();
                }
            }
        }

        public Adaxes.Directory.Criteria.Criteria GetCriteria()
        {
            // Without any types set, an empty Criteria is returned rather than one built from a
            // null map.
            return objectTypes == null
                ? new Adaxes.Directory.Criteria.Criteria()
                : new Adaxes.Directory.Criteria.Criteria(objectTypes);
        }

        public class CriteriaObjectTypeXmlModel
        {
            [XmlAttribute("objectType")]
            public string Type { get; set; }

            [XmlElement("items")]
            public CompoundCriteriaItemXmlModel Items { get; set; }
        }

        private Dictionary<string, CompoundCriteriaItem> objectTypes;
    }
}
