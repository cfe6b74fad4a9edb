/*
 * Holds three boolean flags fixed at construction and marked for runtime serialization. They share
 * their names with three of the six flags in AllPasswordOptions, but the two types are unrelated
 * in code and nothing here converts between them.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class MustChangePasswordOptions
    {
        private readonly bool isVisible;
        private readonly bool isReadOnly;
        private readonly bool mustChangePasswordAtNextLogonDefaultValue;

        /// <summary>
        /// Stores the flags as given, without checking combinations.
        /// </summary>
        public MustChangePasswordOptions(bool isVisible, bool isReadOnly, bool mustChangePasswordAtNextLogonDefaultValue)
        {
            this.isVisible = isVisible;
            this.isReadOnly = isReadOnly;
            this.mustChangePasswordAtNextLogonDefaultValue = mustChangePasswordAtNextLogonDefaultValue;
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }

        public bool MustChangePasswordAtNextLogonDefaultValue
        {
            get
            {
                return mustChangePasswordAtNextLogonDefaultValue;
            }
        }
    }
}
