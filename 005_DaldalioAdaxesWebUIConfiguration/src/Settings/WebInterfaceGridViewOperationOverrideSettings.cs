using System;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryGridViewOperationOverrideElement"/> class.
    /// </summary>
    internal class WebInterfaceGridViewOperationOverrideSettings :
        WebInterfaceBaseGridViewOperationSettings
    {
        private DirectoryGridViewUsage usage;
        private DirectoryGridViewOperationOverrideElement overrideElement;

        public WebInterfaceGridViewOperationOverrideSettings(string configurationType)
            : base(configurationType)
        {
        }

        /// <summary>
        /// Determines whether this operation is displayed in the context menu or as a button
        /// only for the owner grid or for the hierarchy.
        /// </summary>
        /// <returns>
        /// Either <see cref="DirectoryGridViewUsage.OwnGrid"/> or
        /// <see cref="DirectoryGridViewUsage.Hierarchy"/>
        /// </returns>
        public DirectoryGridViewUsage Usage
        {
            get
            {
                return usage;
            }
            set
            {
                usage = value;
            }
        }

        public override object ConfigurationObject
        {
            get
            {
                return overrideElement;
            }
            set
            {
                overrideElement = value as DirectoryGridViewOperationOverrideElement;
                if (overrideElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryGridViewOperationOverrideElement));
                }
                // The base class gets the same element, so the common operation settings are read
                // from and written to it.
                base.ConfigurationObject = overrideElement;
            }
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(overrideElement);
            // Usage is read before the base settings load.
            usage = overrideElement.Usage;
            base.Load();
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (overrideElement == null)
            {
                // Usage is written only when the element is created; on an existing element a
                // changed Usage is not saved by this method.
                overrideElement = new DirectoryGridViewOperationOverrideElement();
                overrideElement.Usage = usage;

                // Binds the base class to the new element before base.Save writes the shared
                // settings into it.
                base.ConfigurationObject = overrideElement;
            }

            base.Save();
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceGridViewOperationOverrideSettings settings = copy as WebInterfaceGridViewOperationOverrideSettings;
            if (settings == null)
            {
                return;
            }

            // Usage is copied here, the remaining settings by the base class.
            settings.usage = usage;

            base.CopyTo(copy);
        }
    }
}
