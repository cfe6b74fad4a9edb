/*
 * Maps a compound criteria item and its nested children to and from XML. The logical operator is
 * stored as an integer attribute. Each child becomes a simpleItem, advancedItem or compoundItem
 * element, and that element name picks the model class used to read it back. On writing, the Items
 * getter wraps every child in a new model, which recurses through nested compound items. On
 * reading, the setter unwraps each deserialized model with GetItem and adds it to the live item.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [XmlRoot(CompoundCriteriaItemXmlRoot)]
    public class CompoundCriteriaItemXmlModel : CriteriaItemXmlModelBase
    {
        public const string CompoundCriteriaItemXmlRoot = "compoundItem";

        /// <summary>
        /// XmlSerializer uses this parameterless constructor, so deserialization starts from an
        /// empty compound item.
        /// </summary>
        public CompoundCriteriaItemXmlModel()
        {
            item = new CompoundCriteriaItem();
        }

        public CompoundCriteriaItemXmlModel(CompoundCriteriaItem item)
        {
            this.item = item;
        }

        [XmlAttribute("logicalOperator")]
        public int LogicalOperator
        {
            get { return (int)item.LogicalOperator; }
            // The integer is cast to the enum without a range check, so any number read from XML
            // is stored as is.
            set { item.LogicalOperator = (LogicalOperator)value; }
        }

        [XmlElement("simpleItem", Type = typeof(SimpleCriteriaItemXmlModel))]
        [XmlElement("advancedItem", Type = typeof(AdvancedCriteriaItemXmlModel))]
        [XmlElement("compoundItem", Type = typeof(CompoundCriteriaItemXmlModel))]
        public CriteriaItemXmlModelBase[] Items
        {
            // New wrappers are built on every read and share the underlying child items, so a
            // change made through a wrapper reaches the tree.
            get { return item.Items.Select(CreateItemModel).ToArray(); }
            set
            {
                // The existing children are cleared first, so the children from XML replace them
                // instead of adding to them. A null or empty array leaves the item with no
                // children.
                item.Items.Clear();

                if (value != null && value.Length > 0)
                {
                    foreach (CriteriaItemXmlModelBase i in value)
                    {
                        item.Items.Add(i.GetItem());
                    }
                }
            }
        }

        public override CriteriaItem GetItem()
        {
            return item;
        }

        private static CriteriaItemXmlModelBase CreateItemModel(CriteriaItem item)
        {
            switch (item)
            {
                case SimpleCriteriaItem simpleItem:
                    return new SimpleCriteriaItemXmlModel(simpleItem);

                case AdvancedCriteriaItem advancedItem:
                    return new AdvancedCriteriaItemXmlModel(advancedItem);

                case CompoundCriteriaItem compoundItem:
                    return new CompoundCriteriaItemXmlModel(compoundItem);

                default:
                    // A child of any other item type cannot be written and stops serialization
                    // here.
                    throw new NotSupportedException();
            }
        }

        private readonly CompoundCriteriaItem item;
    }
}
