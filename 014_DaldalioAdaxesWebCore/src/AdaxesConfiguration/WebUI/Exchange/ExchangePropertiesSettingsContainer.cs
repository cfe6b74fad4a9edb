/*
 * Keeps named on/off flags for one group of Exchange property settings in a string-keyed
 * dictionary. Derived classes expose each flag as a property that reads and writes a fixed key. An
 * instance is created either writable or read-only. MergeWith refuses a read-only target and
 * otherwise hands off to the derived MergeWithCore. Nothing here clears the read-only flag once it
 * is set.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Daldalio.Adaxes.Web.Core.Resources;

    public abstract class ExchangePropertiesSettingsContainer
    {
        private bool isReadOnly;
        private Dictionary<string, bool> settings;

        protected ExchangePropertiesSettingsContainer(bool isReadOnly)
        {
            this.isReadOnly = isReadOnly;

            this.settings = new Dictionary<string, bool>();
        }

        /// <summary>
        /// The read-only check runs first, so a read-only target throws InvalidOperationException
        /// even when instance is null or of another type.
        /// </summary>
        public void MergeWith(ExchangePropertiesSettingsContainer instance)
        {
            this.EnsureNotReadOnly();

            this.MergeWithCore(instance);
        }

        /// <summary>
        /// Only entries already stored in the dictionary are seen, so an empty dictionary gives
        /// false.
        /// </summary>
        public virtual bool isAtLeastOneSettingsEnabled()
        {
            foreach (KeyValuePair<string, bool> pair in this.settings)
            {
                if (pair.Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A key that was never set reads as false.
        /// </summary>
        protected bool GetSettings(string settingsKey)
        {
            bool value;
            if (this.settings.TryGetValue(settingsKey, out value))
            {
                return value;
            }
            return false;
        }

        /// <summary>
        /// Adds or overwrites the entry without checking the read-only flag; derived constructors
        /// rely on this to fill flags after calling base(true).
        /// </summary>
        protected void SetSettings(string settingsKey, bool value)
        {
            if (this.settings.ContainsKey(settingsKey))
            {
                this.settings[settingsKey] = value;
                return;
            }

            this.settings.Add(settingsKey, value);
        }

        protected void EnsureNotReadOnly()
        {
            if (this.isReadOnly)
            {
                throw new InvalidOperationException(Strings.ErrorInstanceCannotBeModified);
            }
        }

        /// <summary>
        /// This only sets the flag for this object and does not reach any nested container that a
        /// derived class holds.
        /// </summary>
        public virtual void MakeReadOnly()
        {
            this.isReadOnly = true;
        }

        protected abstract void MergeWithCore(ExchangePropertiesSettingsContainer instance);
    }
}
