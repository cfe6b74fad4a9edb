/*
 * Adds named child parameter containers to the base Exchange parameters container and carries
 * container-wide operations down to them: reset, marking as unmodified, modification checks,
 * loader visits, value reference resolution and copying. Saving and loading go through a property
 * list whose single additional-data slot is shared. Before each child, this container sets or
 * clears that slot, then gathers what the child leaves there into
 * AdmExchangeParameterContainerAdditionalData keyed by the child's name, and it reads the data
 * back the same way on load. Most overrides run the base step first, then visit the children in
 * dictionary order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;


namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represent an Exchange parameters container for ADM Provider objects.
    /// Serves as a base class for ADM Provider parameter containers.
    /// </summary>
    [Serializable]
    public abstract class AdmExchangeParametersContainer : ExchangeParametersContainer
    {
        #region Constructors

        protected AdmExchangeParametersContainer() {}

        #endregion Constructors


        #region 'Public' Properties

        /// <summary>
        /// Short-circuits: the base check runs first, and the loop stops at the first child that
        /// reports changes; with no children the result equals the base result.
        /// </summary>
        protected override bool ContainsModificationsCore
        {
            get
            {
                if (base.ContainsModificationsCore)
                {
                    return true;
                }

                foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
                {
                    if (pair.Value.ContainsModifications)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion 'Public' Properties


        #region Overridden Methods

        /// <summary>
        /// Resets the object and all its child containers to the initial state.
        /// </summary>
        public override void Reset()
        {
            // Resets this container's own state before resetting each child.
            base.Reset();

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                pair.Value.Reset();
            }
        }

        /// <summary>
        /// Marks all the parameters of the object and all its child objects
        /// as unmodified.
        /// </summary>
        public override void MarkAllParametersAsUnmodified()
        {
            base.MarkAllParametersAsUnmodified();

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                pair.Value.MarkAllParametersAsUnmodified();
            }
        }

        /// <summary>
        /// Copies the base state, then, when the source is also an AdmExchangeParametersContainer,
        /// copies the child containers whose keys match; a source of any other type has only its
        /// base state copied.
        /// </summary>
        protected override void CopyFrom(ExchangeParametersContainer source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            base.CopyFrom(source);

            AdmExchangeParametersContainer sourceContainer = source as AdmExchangeParametersContainer;
            if (sourceContainer == null)
            {
                return;
            }

            // Only keys this container already has are copied, so the copy never adds new child
            // containers. Nested containers copy into this container's own child instances.
            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in sourceContainer.ParameterContainers)
            {
                if (this.ParameterContainers.ContainsKey(pair.Key))
                {
                    AdmExchangeParametersContainer targetChild =
                        this.ParameterContainers[pair.Key] as AdmExchangeParametersContainer;
                    ExchangeParametersContainer sourceChild = pair.Value as ExchangeParametersContainer;
                    // A child that is the same instance as the source's child is skipped, and a
                    // child that is not an AdmExchangeParametersContainer cannot recurse, so in
                    // those cases the entry is pointed at the source's child object, leaving both
                    // containers sharing it.
                    if (targetChild != null && sourceChild != null && !ReferenceEquals(targetChild, sourceChild))
                    {
                        targetChild.CopyFrom(sourceChild);
                    }
                    else
                    {
                        this.ParameterContainers[pair.Key] = pair.Value;
                    }
                }
            }
        }

        #endregion Overridden Methods


        #region Overridden Internal Methods

        /// <summary>
        /// Visits the base first, then lets the loader reach each child in turn.
        /// </summary>
        internal override void AcceptExchangeParametersLoader(IExchangeParametersLoader loader)
        {
            base.AcceptExchangeParametersLoader(loader);

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                pair.Value.AcceptExchangeParametersLoader(loader);
            }
        }

        internal override void LoadFromPropertyList(PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            base.LoadFromPropertyList(context, additionalData);

            // A null additionalData casts to null, and every child then loads with no data; an
            // object of another type throws InvalidCastException.
            AdmExchangeParameterContainerAdditionalData castedAdditionalData =
                (AdmExchangeParameterContainerAdditionalData)additionalData;

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                ExchangeParameterContainerAdditionalData currAdditionalData = null;

                // Only a child whose key was saved gets data; for example, key Mailbox finds the
                // entry stored under Mailbox, and every other child gets null.
                if (castedAdditionalData != null && castedAdditionalData.ChildContainerDataItems.ContainsKey(pair.Key))
                {
                    currAdditionalData = castedAdditionalData.ChildContainerDataItems[pair.Key];
                }

                // Sets the shared slot for this child, overwriting whatever the previous child
                // saw.
                context.PropertyList.SetAdditionalData(currAdditionalData);

                pair.Value.LoadFromPropertyList(context);
            }
        }

        internal override void SaveToPropertyList(PropertyListSerializationContext context,
            bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            AdmExchangeParameterContainerAdditionalData castedAdditionalData =
                (AdmExchangeParameterContainerAdditionalData)additionalData;

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                // Clearing the slot first means anything found after the child's save was put
                // there by this child, not left over from the previous one.
                context.PropertyList.SetAdditionalData(null);

                pair.Value.SaveToPropertyList(context, saveModificationsOnly);

                ExchangeParameterContainerAdditionalData currData =
                    (ExchangeParameterContainerAdditionalData)context.PropertyList.GetAdditionalData();

                // A child that stores nothing leaves the slot null and gets no entry.
                if (currData != null)
                {
                    // Stamping the key as Name lets ReadChildElement rebuild the dictionary from
                    // XML, because it files entries by Name and drops entries without a name.
                    currData.Name = pair.Key;
                    castedAdditionalData.ChildContainerDataItems.Add(pair.Key, currData);
                }
            }
        }

        internal override void ResetPropertiesWithoutModifications()
        {
            base.ResetPropertiesWithoutModifications();

            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.ParameterContainers)
            {
                // When this container allows modifications, children keep their modified values;
                // otherwise each child is reset completely.
                if (this.IsModificationEnabled)
                {
                    pair.Value.ResetPropertiesWithoutModifications();
                }
                else
                {
                    pair.Value.Reset();
                }
            }
        }

        /// <summary>
        /// Creates the data type that LoadFromPropertyList and SaveToPropertyList cast their
        /// additionalData to.
        /// </summary>
        internal override ExchangeParameterContainerAdditionalData
            CreateEmptyAdditionalData()
        {
            return new AdmExchangeParameterContainerAdditionalData();
        }

        /// <summary>
        /// Every child adds its messages to the one warnings list passed in.
        /// </summary>
        internal override void ResolveValueReferences(ResolveValueReferenceContext context,
            string targetObjectType, List<string> warnings)
        {
            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.parameterContainers)
            {
                pair.Value.ResolveValueReferences(context, targetObjectType, warnings);
            }
        }

        #endregion Overridden Internal Methods


        #region Internal Properties

        /// <summary>
        /// Live mutable dictionary, not a copy; its keys become the names under which each child's
        /// saved data is filed.
        /// </summary>
        internal IDictionary<string, IExchangeParametersContainer> ParameterContainers
        {
            get { return this.parameterContainers; }
        }

        #endregion Internal Properties


        #region Internal Methods

        /// <summary>
        /// Turns on modifications for every child and, recursively, for all their descendants; this
        /// container's own flag is left unchanged.
        /// </summary>
        internal virtual void EnableChildContainerModifications()
        {
            foreach (KeyValuePair<string, IExchangeParametersContainer> pair in this.ParameterContainers)
            {
                pair.Value.IsModificationEnabled = true;

                AdmExchangeParametersContainer container =
                    pair.Value as AdmExchangeParametersContainer;

                if (container != null)
                {
                    container.EnableChildContainerModifications();
                }
            }
        }

        #endregion Internal Methods


        #region Fiels

        /// <summary>
        /// Ordinal keys match the ordinal dictionary in
        /// AdmExchangeParameterContainerAdditionalData, so child data is found only under exactly
        /// the same casing.
        /// </summary>
        private Dictionary<string, IExchangeParametersContainer> parameterContainers =
            new Dictionary<string, IExchangeParametersContainer>(
                StringComparer.Ordinal);  // Case-sensitive comparison

        #endregion Fiels
    }
}
