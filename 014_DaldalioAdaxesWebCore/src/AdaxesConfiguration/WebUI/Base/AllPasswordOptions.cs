/*
 * An immutable holder for six flags that set how a group of password options is presented: whether
 * it is shown, whether it can be edited, the starting state of three options, and one further
 * switch. The single constructor fixes every value and the properties only return it, so nothing
 * on an instance changes after construction.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class AllPasswordOptions
    {
        #region Private Fields

        /// <summary>
        /// Every field here is readonly and only the constructor writes it.
        /// </summary>
        private readonly bool isVisible;
        private readonly bool isReadOnly;

        /// <summary>
        /// These flags give only the starting state of their options. Nothing in the class relates
        /// them to each other or to isReadOnly, so any of the eight combinations is stored as
        /// given.
        /// </summary>
        private readonly bool mustChangePasswordAtNextLogonDefaultValue;
        private readonly bool cannotChangePasswordDefaultValue;
        private readonly bool passwordNeverExpiresDefaultValue;

        /// <summary>
        /// The class only carries this flag and applies no logic to it.
        /// </summary>
        private readonly bool loadAccountOptionsForSingleUser;

        #endregion

        #region ctor

        /// <summary>
        /// All six parameters are positional bools, so two swapped arguments still compile; named
        /// arguments keep calls readable and in order.
        /// </summary>
        public AllPasswordOptions(
            bool isVisible,
            bool isReadOnly,
            bool mustChangePasswordAtNextLogonDefaultValue,
            bool cannotChangePasswordDefaultValue,
            bool passwordNeverExpiresDefaultValue,
            bool loadAccountOptionsForSingleUser)
        {
            this.isVisible = isVisible;
            this.isReadOnly = isReadOnly;

            this.mustChangePasswordAtNextLogonDefaultValue = mustChangePasswordAtNextLogonDefaultValue;
            this.cannotChangePasswordDefaultValue = cannotChangePasswordDefaultValue;
            this.passwordNeverExpiresDefaultValue = passwordNeverExpiresDefaultValue;

            this.loadAccountOptionsForSingleUser = loadAccountOptionsForSingleUser;
        }

        #endregion

        #region Public Properties

        public bool IsVisible
        {
            get { return this.isVisible; }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        public bool MustChangePasswordAtNextLogonDefaultValue
        {
            get { return this.mustChangePasswordAtNextLogonDefaultValue; }
        }

        public bool CannotChangePasswordDefaultValue
        {
            get { return this.cannotChangePasswordDefaultValue; }
        }

        public bool PasswordNeverExpiresDefaultValue
        {
            get { return this.passwordNeverExpiresDefaultValue; }
        }

        public bool LoadAccountOptionsForSingleUser
        {
            get { return this.loadAccountOptionsForSingleUser; }
        }

        #endregion
    }
}
