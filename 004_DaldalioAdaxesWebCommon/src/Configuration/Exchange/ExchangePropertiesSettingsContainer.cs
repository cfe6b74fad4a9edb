using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange
{
    /// <summary>
    /// Provides the base class for Recipient Type's settings.
    /// </summary>
    [Serializable]
    public abstract class ExchangePropertiesSettingsContainer
    {
        private bool isReadOnly;
        /// <summary>
        /// Keys are free-form strings with ordinal, case-sensitive comparison; a missing key reads
        /// as disabled.
        /// </summary>
        private Dictionary<string, bool> settings;

        #region .Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="Daldalio.Adaxes.Web.Common.Configuration.Exchange.ExchangePropertiesSettingsContainer" /> class.
        /// </summary>
        /// <param name="isReadOnly">A value specifying whether container's setting can be changed or not.</param>
        protected ExchangePropertiesSettingsContainer(bool isReadOnly)
        {
            this.isReadOnly = isReadOnly;
            this.settings = new Dictionary<string, bool>();
        }
        #endregion .Ctor

        #region Public methods
        /// <summary>
        /// Merges this instance of Recipient Type's settings and another one into current.
        /// </summary>
        /// <param name="instance">The instance of Recipient Type's settings to merge with current instance.</param>
        public void MergeWith(ExchangePropertiesSettingsContainer instance)
        {
            // Checked here before the virtual merge, so subclasses do not each need their own
            // check.
            this.EnsureNotReadOnly();
            this.MergeWithCore(instance);
        }

        /// <summary>
        /// Returns a value indicating whether at least one of this instance of RecipientType's properties is enabled.
        /// </summary>
        public virtual bool isAtLeastOneSettingsEnabled()
        {
            // An empty container reports false, and so does one whose keys are all false.
            foreach (var keyValuePair in this.settings)
            {
                if (keyValuePair.Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Protected method. Merges this instance of Recipient Type's settings and another one into current.
        /// </summary>
        /// <param name="instance">The instance of Recipient Type's settings to merge with current instance.</param>
        protected abstract void MergeWithCore(ExchangePropertiesSettingsContainer instance);

        /// <summary>
        /// Returns a value indicating whether a concrete settings is enabled.
        /// </summary>
        /// <param name="settingsKey">The key that represents a concrete setting. For example, "Email".</param>
        protected bool GetSettings(string settingsKey)
        {
            // A key never set reads as false, the same as one set to false.
            bool result;
            if (this.settings.TryGetValue(settingsKey, out result))
            {
                return result;
            }
            // default value
            return false;
        }

        /// <summary>
        /// Sets a value indicating a concrete setting of this Recipient Type. 
        /// </summary>
        /// <param name="settingsKey">The key that represents a concrete setting. For example, "Email".</param>
        /// <param name="value">The value indicating whether a setting is enabled.</param>
        protected void SetSettings(string settingsKey, bool value)
        {
            // Adds a missing key or overwrites an existing one; it never throws for a duplicate.
            // It does not check read-only state, so derived setters must call EnsureNotReadOnly
            // themselves.
            if (this.settings.ContainsKey(settingsKey))
            {
                this.settings[settingsKey] = value;
                return;
            }
            this.settings.Add(settingsKey, value);
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Checks whether the container's not read-only.
        /// </summary>
        protected void EnsureNotReadOnly()
        {
            if (this.isReadOnly)
            {
                throw new InvalidOperationException(Strings.ErrorInstanceCannotBeModified);
            }
        }

        /// <summary>
        /// Marks the container as read-only.
        /// </summary>
        public virtual void MakeReadOnly()
        {
            // One-way: nothing here clears the flag, so once read-only a container stays so.
            this.isReadOnly = true;
        }
        #endregion Private methods
    }
}
