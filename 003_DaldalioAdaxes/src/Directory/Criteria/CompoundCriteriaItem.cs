/*
 * Groups child criteria items under one logical operator, which is And by default, and acts as
 * their container. Cloning and DTO conversion recurse through the child tree. Add attaches a child
 * and calls OnItemAdded on it. RemoveItem takes it out of the list and then calls OnItemRemoved.
 * String items are parsed with a parser resolved when needed: the one set through SetParser, then
 * the container's, then the default.
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Adsi;
    using Models.Directory.Criteria;
    using Utils;

    [Serializable]
    public sealed class CompoundCriteriaItem : CriteriaItem, Interop.Adsi.Criteria.IAdmCompoundCriteriaItem, ICriteriaItemContainer
    {
        private readonly List<CriteriaItem> items = new List<CriteriaItem>();

        private LogicalOperator logicalOperator = LogicalOperator.And;

        /// <summary>
        /// Left out of binary serialization, so a deserialized item finds its parser through the
        /// fallback chain in Parser.
        /// </summary>
        [NonSerialized]
        private ICriteriaItemParser? parser;

        // IAdmCompoundCriteriaItem

        int Interop.Adsi.Criteria.IAdmCompoundCriteriaItem.ItemCount => items.Count;

        public LogicalOperator LogicalOperator
        {
            get => logicalOperator;
            set => logicalOperator = value;
        }

        void Interop.Adsi.Criteria.IAdmCompoundCriteriaItem.AddItem(Interop.Adsi.Criteria.IAdmCriteriaItem itemArg)
        {
            if (itemArg == null)
                throw new ArgumentNullException(nameof(itemArg));

            Add((CriteriaItem)itemArg);
        }

        Interop.Adsi.Criteria.IAdmCriteriaItem Interop.Adsi.Criteria.IAdmCompoundCriteriaItem.GetItem(int indexArg)
        {
            return GetItem(indexArg);
        }

        void Interop.Adsi.Criteria.IAdmCompoundCriteriaItem.RemoveItem(int indexArg)
        {
            RemoveItem(indexArg);
        }

        void Interop.Adsi.Criteria.IAdmCompoundCriteriaItem.RemoveAllItems()
        {
            RemoveAllItems();
        }

        // ICriteriaItemContainer

        ICriteriaItemParser ICriteriaItemContainer.Parser => Parser;

        // CriteriaItem

        public override CriteriaItemType ItemType => CriteriaItemType.Compound;

        public override CriteriaItem Clone()
        {
            var item = new CompoundCriteriaItem
            {
                LogicalOperator = logicalOperator
            };

            // Each child is copied through its own Clone, so compound children recurse and the
            // copy holds new child objects rather than the originals.
            foreach (CriteriaItem itemTmp in items)
            {
                item.Items.Add(itemTmp.Clone());
            }

            return item;
        }

        internal override void AcceptVisitor(CriteriaVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override CriteriaItemDtoBase ToDto()
        {
            return new CompoundCriteriaItemDto
            {
                Items = Items.Select(i => i.ToDto()).ToArray(),
                LogicalOperator = this.LogicalOperator
            };
        }

        public override void FromDto(CriteriaItemDtoBase dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            var compoundCriteriaItemDto = (CompoundCriteriaItemDto)dto;

            // Existing children are cleared first, so the result reflects only the DTO. A null or
            // empty Items array leaves this item with no children.
            Items.Clear();

            if (compoundCriteriaItemDto.Items?.Length > 0)
            {
                foreach (var subItemDto in compoundCriteriaItemDto.Items)
                {
                    Items.Add(CreateFromDto(subItemDto));
                }
            }

            this.LogicalOperator = compoundCriteriaItemDto.LogicalOperator;
        }

        // implementation

        public IList<CriteriaItem> Items => items;

        internal ICriteriaItemParser Parser
        {
            get
            {
                // For example, a nested item with no parser of its own uses its container's
                // Parser. If there is no container either, it gets the shared default.
                return parser
                       ?? Container?.Parser
                       ?? CriteriaItemParser.DefaultParser;
            }
        }

        public CompoundCriteriaItem Add(CriteriaItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            items.Add(item);
            item.OnItemAdded(this);

            return this;
        }

        public CompoundCriteriaItem Add(string item)
        {
            // The string is parsed by whichever parser Parser resolves, so the accepted syntax
            // depends on SetParser, the container or the default.
            CriteriaItem itemObj = Parser.Parse(item);

            return Add(itemObj);
        }

        /// <summary>
        /// Adds an "eq" item on the property that matches any of the values.
        /// </summary>
        public CompoundCriteriaItem Add<T>(string property, IEnumerable<T> values)
        {
            return Add(SimpleCriteriaItem.CombineWithOr(property, values));
        }

        public CriteriaItem GetItem(int index)
        {
            return items[index];
        }

        public CompoundCriteriaItem RemoveItem(int index)
        {
            // The child is read before RemoveAt so it can still be notified after leaving the
            // list. An index outside 0 to Count-1 throws from the list.
            CriteriaItem removedItem = items[index];
            items.RemoveAt(index);
            removedItem.OnItemRemoved();

            return this;
        }

        public CompoundCriteriaItem RemoveAllItems()
        {
            // Walks from the last index down so that each removal leaves the lower indexes valid.
            // With three children it removes 2, then 1, then 0, and notifies each one.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                RemoveItem(i);
            }

            return this;
        }

        public CompoundCriteriaItem SetLogicalOperator(LogicalOperator value)
        {
            logicalOperator = value;
            return this;
        }

        public CompoundCriteriaItem MergeWith(CompoundCriteriaItem other, LogicalOperator mergeOperator)
        {
            ExceptionHelper.ThrowIfNull(other, nameof(other));

            CompoundCriteriaItem merged;

            switch (mergeOperator)
            {
                case LogicalOperator.Or:
                    merged = this.Or(other);
                    break;
                case LogicalOperator.And:
                    merged =this.And(other);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mergeOperator), mergeOperator, null);
            }

            // The merged item gets this item's resolved parser, so strings added to it later parse
            // the same way even though it has no container.
            merged.SetParser(this.Parser);
            return merged;
        }

        internal void SetParser(ICriteriaItemParser parserArg)
        {
            this.parser = parserArg;
        }
    }
}
