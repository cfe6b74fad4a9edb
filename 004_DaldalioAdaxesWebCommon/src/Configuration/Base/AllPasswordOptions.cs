/*
 * Holds six independent boolean flags that the constructor sets once and get-only properties
 * return unchanged. [Serializable] marks the type for runtime serialization, which persists these
 * private fields. Since they are readonly and no member changes them, an instance keeps the same
 * values for its whole lifetime.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class AllPasswordOptions
    {
        /// <summary>
        /// Readonly, so the constructor is the only place any of these six flags is assigned.
        /// </summary>
        private readonly bool isVisible;
        private readonly bool isReadOnly;
        private readonly bool mustChangePasswordAtNextLogonDefaultValue;
        private readonly bool cannotChangePasswordDefaultValue;
        private readonly bool passwordNeverExpiresDefaultValue;
        private readonly bool loadAccountOptionsForSingleUser;

        /// <summary>
        /// Stores each argument as given without checking combinations; for example IsReadOnly true
        /// with IsVisible false is kept as passed. All six parameters are booleans, so swapping two
        /// compiles silently and the argument order must match the fields.
        /// </summary>
        public AllPasswordOptions(bool isVisible, bool isReadOnly, bool mustChangePasswordAtNextLogonDefaultValue, bool cannotChangePasswordDefaultValue, bool passwordNeverExpiresDefaultValue, bool loadAccountOptionsForSingleUser)
        {
            this.isVisible = isVisible;
            this.isReadOnly = isReadOnly;
            this.mustChangePasswordAtNextLogonDefaultValue = mustChangePasswordAtNextLogonDefaultValue;
            this.cannotChangePasswordDefaultValue = cannotChangePasswordDefaultValue;
            this.passwordNeverExpiresDefaultValue = passwordNeverExpiresDefaultValue;
            this.loadAccountOptionsForSingleUser = loadAccountOptionsForSingleUser;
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

        public bool CannotChangePasswordDefaultValue
        {
            get
            {
                return cannotChangePasswordDefaultValue;
            }
        }

        public bool PasswordNeverExpiresDefaultValue
        {
            get
            {
                return passwordNeverExpiresDefaultValue;
            }
        }

        public bool LoadAccountOptionsForSingleUser
        {
            get
            {
                return loadAccountOptionsForSingleUser;
            }
        }
    }
}
