/*
 * Ordered, non-generic collection of redirection conditions that rejects null items and reports
 * bad indexes as a COM exception. Create builds an empty condition of a given known type. For XML,
 * ToHolders wraps each condition in a holder, and RestoreFromHolders rebuilds the list from
 * holders, replacing any previous content. The conditions are also reported as child containers of
 * this configuration container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
    /// <summary>
    /// Typed collection of redirection conditions.
    /// </summary>
    public class RedirectionConditionCollection : ConfigurationSettingsContainer, IEnumerable
    {
        #region Properties

        /// <summary>
        /// Insertion order is kept; GetItem and Remove index directly into this list.
        /// </summary>
        private readonly List<RedirectionConditionBase> container = [];

        /// <summary>
        /// Gets the count of items.
        /// </summary>
        public int Count => container.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new item to the container.
        /// </summary>
        /// <param name="itemArg">Item to add.</param>
        public void Add(RedirectionConditionBase itemArg)
        {
            if (itemArg == null)
            {
                throw new ArgumentNullException(nameof(itemArg));
            }

            container.Add(itemArg);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            container.Clear();
        }

        /// <summary>
        /// Gets a item by index.
        /// </summary>
        /// <param name="indexArg">Index of the item.</param>
        public RedirectionConditionBase GetItem(int indexArg)
        {
            if (indexArg < 0 ||
                indexArg >= container.Count)
            {
                // GetItem and Remove throw the same COM exception for any index outside
                // 0..Count-1, e.g. index 3 when Count is 3.
                throw new ComExceptionBuilder(-2147463160, null).CreateException();
            }

            return container[indexArg];
        }

        /// <summary>
        /// Removes a item from the collection.
        /// </summary>
        /// <param name="indexArg">The index of the item to remove.</param>
        public void Remove(int indexArg)
        {
            if (indexArg < 0 ||
                indexArg >= container.Count)
            {
                throw new ComExceptionBuilder(-2147463160, null).CreateException();
            }

            container.RemoveAt(indexArg);
        }

        /// <summary>
        /// Only the five listed types are mapped; any other value, including Unknown, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static RedirectionConditionBase Create(Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType conditionTypeArg)
        {
            return conditionTypeArg switch
            {
                Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType.GroupMember => new GroupMemberRedirectionCondition(),
                Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType.BusinessUnitMember => new BusinessUnitRedirectionCondition(),
                Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType.PropertyRelationValue => new AttrOperatorValueRedirectionCondition(),
                Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType.SpecificUser => new UserRedirectionCondition(),
                Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType.Location => new LocationRedirectionCondition(),
                _ => throw new ArgumentOutOfRangeException(nameof(conditionTypeArg))
            };
        }

        /// <summary>
        /// Each holder wraps the live condition object, not a copy.
        /// </summary>
        internal RedirectionConditionHolder[] ToHolders()
        {
            return container
                .Select(x => new RedirectionConditionHolder(x))
                .ToArray();
        }

        internal void RestoreFromHolders(RedirectionConditionHolder[] holders)
        {
            // Clears first, so a null holders array leaves the collection empty.
            container.Clear();
            if (holders == null)
            {
                return;
            }

            foreach (var holder in holders)
            {
                // Holders whose XML carried neither a recognized nor an unknown condition have a
                // null Instance and are skipped.
                if (holder?.Instance != null)
                {
                    container.Add(holder.Instance);
                }
            }
        }

        #endregion

        #region ConfigurationSettingsContainer

        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            // The base children are added first, followed by the conditions in list order.
            base.AddChildContainers(children);

            foreach (var condition in container)
            {
                children.Add(condition);
            }
        }

        #endregion

        #region IEnumerable

        public IEnumerator GetEnumerator()
        {
            // Returns the List enumerator, so adding or removing items during enumeration throws
            // InvalidOperationException.
            return container.GetEnumerator();
        }

        #endregion
    }
}
