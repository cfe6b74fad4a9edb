/*
 * Provides a generic list of configuration containers that callers handle through the interface
 * type TIItem while the list stores the concrete type TItem. Items can be added, read by index,
 * removed and created. An out-of-range index raises a COM exception built from a fixed error code.
 * The stored items are reported as child containers after the base class's own children.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    public class AdmWebUISettingsGenericCollection<TIItem, TItem> : AdmWebUIConfigurationSettingsContainer, IEnumerable
        where TIItem : class
        where TItem : AdmWebUIConfigurationSettingsContainer, TIItem, new()
    {
        private readonly List<TItem> container = new List<TItem>();


        public IEnumerator GetEnumerator()
        {
            return container.GetEnumerator();
        }


        #region AdmWebUIConfigurationSettingsContainer Overrides

        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException("children");

            base.AddChildContainers(children);

            foreach (TItem configItem in container)
                children.Add(configItem);
        }


        #endregion


        public int Count
        {
            get
            {
                return container.Count;
            }
        }

        public void Add(TIItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // The cast to TItem throws InvalidCastException when the object implements TIItem but
            // is not the concrete stored type.
            container.Add((TItem)item);
        }

        public void Add(object item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Casting to TItem first rejects any object that is not the concrete type before it
            // reaches the typed overload.
            Add((TIItem)(TItem)item);
        }

        public void Clear()
        {
            container.Clear();
        }

        public TIItem GetItem(int index)
        {
            if (index < 0 || index >= container.Count)
                throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();

            return (TIItem)container[index];
        }

        public void Remove(int index)
        {
            if (index < 0 || index >= container.Count)
                throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();

            container.RemoveAt(index);
        }

        /// <summary>
        /// Returns a new item without adding it; the caller must pass it to Add to make it part of
        /// the collection.
        /// </summary>
        public TIItem Create()
        {
            return new TItem();
        }
    }


    public class AdmWebUIObjectTypeConfigurationsCollection : AdmWebUISettingsGenericCollection<
        IAdmWebUIObjectTypeConfiguration, AdmWebUIObjectTypeConfiguration>,
        IAdmWebUIObjectTypeConfigurationsCollection
    {
    }
}
