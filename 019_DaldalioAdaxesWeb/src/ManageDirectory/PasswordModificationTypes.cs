using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Keeps flags assigned to a directory user in the Account Options section
    /// of the Reset Password page.
    /// </summary>
    public struct ResetPasswordAccountOptions
    {
        #region Fields

        bool passwordCantBeChanged;
        bool passwordMustBeChanged;
        bool passwordNeverExpires;

        #endregion

        #region Constructor

        /// <summary>
        /// The parameter order (must change, cannot change, never expires) differs from the field
        /// order. Positional callers must follow the parameters.
        /// </summary>
        public ResetPasswordAccountOptions(
            bool passwordMustBeChanged,
            bool passwordCantBeChanged,
            bool passwordNeverExpires)
        {
            this.passwordCantBeChanged = passwordCantBeChanged;
            this.passwordMustBeChanged = passwordMustBeChanged;
            this.passwordNeverExpires = passwordNeverExpires;
        }

        #endregion

        #region Overrided methods

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Exact type check: a boxed value of any other type never equals this struct.
            if (obj.GetType() != typeof (ResetPasswordAccountOptions))
            {
                return false;
            }

            return Equals((ResetPasswordAccountOptions) obj);
        }

        public override int GetHashCode()
        {
            // Each bool hashes to 1 or 0. All three true gives ((1*397^1)*397)^1 = 157213, and all
            // false gives 0.
            int result = passwordCantBeChanged.GetHashCode();
            result = result*397 ^ passwordMustBeChanged.GetHashCode();
            result = result*397 ^ passwordNeverExpires.GetHashCode();
            return result;
        }

        #endregion

        #region Properties

        public bool PasswordCantBeChanged
        {
            get { return passwordCantBeChanged; }
        }

        public bool PasswordMustBeChanged
        {
            get { return passwordMustBeChanged; }
        }

        public bool PasswordNeverExpires
        {
            get { return passwordNeverExpires; }
        }

        #endregion

        #region Public methods

        public bool Equals(ResetPasswordAccountOptions other)
        {
            return other.passwordCantBeChanged.Equals(passwordCantBeChanged) &&
                   other.passwordMustBeChanged.Equals(passwordMustBeChanged) &&
                   other.passwordNeverExpires.Equals(passwordNeverExpires);
        }

        #endregion

        #region Static methods

        public static ResetPasswordAccountOptions CreateFromDirectoryObject(
            DirectoryObjectInfo directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException("directoryObject");
            }

            // The must-change flag comes from a helper rather than a single attribute. The
            // cannot-change flag comes from adm-CanNotChangePassword.
            bool passwordMustBeChanged = AdsiHelper.GetUserMustChangePasswordFlag(directoryObject);

            bool passwordCantBeChanged =
                directoryObject.GetPropertyValue<bool>("adm-CanNotChangePassword");

            Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM userAccountControl =
                directoryObject.GetPropertyValue<Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM>(
                "userAccountControl");

            // Never-expires is taken from one bit of userAccountControl, and the other bits are
            // ignored.
            bool passwordNeverExpires =
                (userAccountControl & Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
                != 0;

            return new ResetPasswordAccountOptions(
                passwordMustBeChanged, passwordCantBeChanged, passwordNeverExpires);
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares two instances of <see cref="ResetPasswordAccountOptions"/>.
        /// </summary>
        /// <param name="left">This instance is compared.</param>
        /// <param name="right">The second instance.</param>
        /// <returns>true, if both instances contain the same information, else false.</returns>
        public static bool operator ==(ResetPasswordAccountOptions left, ResetPasswordAccountOptions right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two instances of <see cref="ResetPasswordAccountOptions"/>.
        /// </summary>
        /// <param name="left">This instance is compared.</param>
        /// <param name="right">The second instance.</param>
        /// <returns>true, if both instances contain different information, else false.</returns>
        public static bool operator !=(ResetPasswordAccountOptions left, ResetPasswordAccountOptions right)
        {
            return !left.Equals(right);
        }

        #endregion
    }

    /// <summary>
    /// Keeps settings of reset password operation in UI.
    /// </summary>
    public struct ResetPasswordOptions
    {
        #region Fields

        ResetPasswordAccountOptions accountOptions;
        bool unlockAccount;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="ResetPasswordOptions"/>.
        /// </summary>
        /// <param name="accountOptions">Settings for reset password operation.</param>
        /// <param name="unlockAccount">Specifies whether to unlock user accounts while their password is reset.</param>
        public ResetPasswordOptions(ResetPasswordAccountOptions accountOptions, bool unlockAccount)
        {
            this.accountOptions = accountOptions;
            this.unlockAccount = unlockAccount;
        }

        #endregion

        #region Overrided methods

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (obj.GetType() != typeof(ResetPasswordOptions))
            {
                return false;
            }

            return Equals((ResetPasswordOptions)obj);
        }

        public override int GetHashCode()
        {
            // XOR with the unlock flag only toggles the lowest bit. Default account options hash
            // to 0 without unlock and 1 with it.
            int result = accountOptions.GetHashCode();
            result = result ^ unlockAccount.GetHashCode();
            return result;
        }

        #endregion

        #region Properties

        public ResetPasswordAccountOptions AccountOptions
        {
            get { return accountOptions; }
        }

        public bool UnlockAccount
        {
            get { return unlockAccount; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Compares this instance to <paramref name="other"/> instance of <see cref="ResetPasswordOptions"/>.
        /// </summary>
        /// <param name="other">The specified instance of <see cref="ResetPasswordOptions"/>.</param>
        /// <returns>true, if both instances contain the same information, otherwise false.</returns>
        public bool Equals(ResetPasswordOptions other)
        {
            return other.accountOptions.Equals(accountOptions) && other.unlockAccount.Equals(unlockAccount);
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares two instances of <see cref="ResetPasswordOptions"/>.
        /// </summary>
        /// <param name="left">This instance is compared.</param>
        /// <param name="right">The second instance.</param>
        /// <returns>true, if both instances contain the same information, else false.</returns>
        public static bool operator ==(ResetPasswordOptions left, ResetPasswordOptions right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two instances of <see cref="ResetPasswordOptions"/>.
        /// </summary>
        /// <param name="left">This instance is compared.</param>
        /// <param name="right">The second instance.</param>
        /// <returns>true, if both instances contain different information, else false.</returns>
        public static bool operator !=(ResetPasswordOptions left, ResetPasswordOptions right)
        {
            return !left.Equals(right);
        }

        #endregion
    }

    /// <summary>
    /// Represents a modification of property that is described
    /// by object of <see cref="PropertyModification"/> class.
    /// </summary>
    public class PropertyModification
    {
        #region Fields

        /// <summary>
        /// Null means the property is to be cleared. Otherwise this holds the new values in order.
        /// </summary>
        private string propertyName;
        private object[] values;

        /// <summary>
        /// Set only by the mask constructors. TryMergeModification refuses any modification without
        /// one.
        /// </summary>
        private int? mask;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of <see cref="PropertyModification"/>
        /// with the specified name of the propert to clear.
        /// </summary>
        /// <param name="propertyName">The name of the
        /// property, that is going to be cleared.</param>
        public PropertyModification(string propertyName)
            : this(propertyName, (ICollection<object>)null)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="PropertyModification"/>
        /// with the specified name of the propert and the collection of
        /// values, that should be set instead of the original values
        /// of the property.
        /// </summary>
        /// <param name="propertyName">The name of the property,
        /// that is going to be modified.</param>
        /// <param name="values">The collection of new values of the property.</param>
        public PropertyModification(string propertyName, ICollection<object> values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            this.propertyName = propertyName;

            // A null collection means the property is cleared. An empty collection gives an empty
            // array, which is a different case.
            if (values != null)
            {
                this.values = new object[values.Count];
                // Values are copied, so later changes to the caller's collection do not affect
                // this modification.
                values.CopyTo(this.values, 0);
            }
        }


        /// <summary>
        /// Initializes a new instance of <see cref="PropertyModification"/>
        /// with the specified name of the property and value that should be
        /// set instead of the original value of the property.
        /// </summary>
        /// <param name="propertyName">The name of the property,
        /// that is going to be modified.</param>
        /// <param name="value">The new value of the property.</param>
        public PropertyModification(string propertyName, object value)
            : this(propertyName, (ICollection<object>)(value == null ? null : new object[] { value }))
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PropertyModification"/>
        /// with the specified name of the property, the new value that should
        /// be set instead of the original value of the property and the
        /// mask that represents bits that should not be affected by changes.
        /// </summary>
        /// <param name="propertyName">The name of the property,
        /// that is going to be modified.</param>
        /// <param name="value">The new value of the property.</param>
        /// <param name="mask">The set of bits that should remain the same.</param>
        public PropertyModification(string propertyName, int value, int mask)
            : this(propertyName, new object[] { value }, mask)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PropertyModification"/>
        /// with the specified name of the property and the new values that should
        /// be set instead of the original values of the property and the
        /// mask that represents bits that should not be affected by changes.
        /// </summary>
        /// <param name="propertyName">The name of the property,
        /// that is going to be modified.</param>
        /// <param name="values">The nes values of the property.</param>
        /// <param name="mask">The set of bits that should remain the same.</param>
        public PropertyModification(string propertyName, ICollection<object> values, int mask)
            : this(propertyName, values)
        {
            // The mask is set after the chained constructor has checked the name and copied the
            // values.
            this.mask = mask;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the name of the property, that should be modified.
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// Returns the collection of new values of the property.
        /// If null is returned, all original values should be cleared.
        /// </summary>
        public object[] Values
        {
            get { return values; }
        }

        /// <summary>
        /// Returns the mask of bits, that should not be affected by the modification.
        /// </summary>
        public int? Mask
        {
            get { return mask; }
        }

        #endregion

        /// <summary>
        /// Tries to merge current modification and specified modification into one.
        /// </summary>
        /// <param name="modification">Modification to merge.</param>
        /// <returns><c>true</c> if merging was completed successfully, <c>false</c> otherwise.</returns>
        public bool TryMergeModification(PropertyModification modification)
        {
            if (modification == null)
            {
                throw new ArgumentNullException("modification");
            }

            // A merge needs both masks and no shared bit. Masks 0x2 and 0x10 merge into 0x12,
            // while 0x2 and 0x3 are refused.
            if (!mask.HasValue || !modification.Mask.HasValue ||
                (mask & modification.mask) != 0)
            {
                return false;
            }

            try
            {
                mask |= modification.mask;
                // Only the first value of each modification is combined. Values that are not boxed
                // ints end in the catch below and return false.
                int value = (int)values[0];
                int modValue = (int)modification.Values[0];
                // Example: value 0x2 under mask 0x2, merged with value 0x0 under mask 0x10, stays
                // 0x2 under mask 0x12.
                value |= modValue;
                values[0] = value;

                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Represents a base class for constraints that are applied
    /// to values of properties of directory objects.
    /// </summary>
    public abstract class PropertyPatternConstraintInfo
    {
        #region Fields

        string description;
        string descriptionXml;

        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType;
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory;

        #endregion

        /// <summary>
        /// Tests whether this constraint is similar to another specified constraint.
        /// </summary>
        /// <param name="newConstraint">The info object to compare with this constraint.</param>
        /// <returns>
        /// <c>true</c> if the objects are the same; otherwise, false.
        /// </returns>
        public abstract bool IsSimilar(PropertyPatternConstraintInfo newConstraint);

        /// <summary>
        /// Initializes a new instance of <see cref="PropertyPatternConstraintInfo"/>
        /// class using the provided info object.
        /// </summary>
        /// <param name="constraintInfo">An info object that describes property constraint.</param>
        protected PropertyPatternConstraintInfo(IAdmPropertyPatternConstraintInfo constraintInfo)
        {
            // All four values are read once here, so later changes to constraintInfo are not seen.
            if (constraintInfo == null)
            {
                throw new ArgumentNullException("constraintInfo");
            }

            this.description = constraintInfo.Description;
            this.descriptionXml = constraintInfo.DescriptionXml;
            this.constraintType = constraintInfo.Type;
            this.constraintCategory = constraintInfo.Category;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PropertyPatternConstraintInfo"/>
        /// class using the provided info object.
        /// </summary>
        /// <param name="description">Gets the human-readable textual description of an object.</param>
        /// <param name="descriptionXml"> Gets the human-readable XML-formatted description of an object.</param>
        /// <param name="constraintType">Getst the type of property constraint.</param>
        /// <param name="constraintCategory">Gets the kind of property constraint.</param>
        protected PropertyPatternConstraintInfo(string description, string descriptionXml,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory)
        {
            this.description = description;
            this.descriptionXml = descriptionXml;
            this.constraintType = constraintType;
            this.constraintCategory = constraintCategory;
        }

        #region Properties

        /// <summary>
        /// Gets the human-readable textual description of an object.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Gets the human-readable XML-formatted description of an object.
        /// </summary>
        public string DescriptionXml
        {
            get { return descriptionXml; }
        }

        /// <summary>
        /// Gets the type of property constraint.
        /// </summary>
        public ADM_PROPERTYCONSTRAINTTYPE_ENUM ConstraintType
        {
            get { return constraintType; }
        }

        /// <summary>
        /// Gets the kind of property constraint.
        /// </summary>
        public ADM_PROPERTYCONSTRAINTCATEGORY_ENUM ConstraintCategory
        {
            get { return constraintCategory; }
        }

        #endregion

        /// <summary>
        /// Creates an instance of specified type using specified COM
        /// interface with serialized constraint data.
        /// </summary>
        /// <param name="constraintInfo">COM interface with serialized constraint data.</param>
        /// <returns>Created instance of specified type.</returns>
        /// <exception cref="ArgumentNullException">constraintInfo argument is a null reference.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// constraintInfo argument references an object, that is not supported.
        /// </exception>
        public static PropertyPatternConstraintInfo Create(IAdmPropertyPatternConstraintInfo constraintInfo)
        {
            if (constraintInfo == null)
            {
                throw new ArgumentNullException("constraintInfo");
            }

            // Each type is cast to its matching interface. A COM object whose Type disagrees with
            // its interface throws InvalidCastException. Unknown types throw
            // ArgumentOutOfRangeException.
            switch (constraintInfo.Type)
            {
                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:
                    return new RegexpConstraintInfo(((IAdmRegexpConstraintInfo)constraintInfo));

                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:
                    return new ValueLengthConstraintInfo(((IAdmValueLengthConstraintInfo)constraintInfo));
                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:
                    return new ValueRangeConstraintInfo(((IAdmValueRangeConstraintInfo)constraintInfo));

                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:
                    return new StringValueConstraintInfo(((IAdmStringValueConstraintInfo)constraintInfo));

                default:
                    throw new ArgumentOutOfRangeException("constraintInfo");
            }
        }
    }

    /// <summary>
    /// Provides information about property default value
    /// and the way a value is generated.
    /// </summary>
    public class PropertyPatternDefaultValueInfo
    {
        #region Fields

        private object defaultValue;
        private PropertyValueWithValueReferences parsedDefaultValue;
        private PropertyPatternGenerateDefaultValueMode generatingMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="PropertyPatternDefaultValueInfo"/>.
        /// </summary>
        /// <param name="defaultValue">The default value of the property.</param>
        /// <exception cref="ArgumentNullException">Invalid argument value.</exception>
        public PropertyPatternDefaultValueInfo(object defaultValue)
        {
            // Only the default value is required. ParsedDefaultValue and GeneratingMode are set
            // later and stay null and default until then.
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue");
            }

            this.defaultValue = defaultValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the constraint default value.
        /// </summary>
        public object DefaultValue
        {
            get { return defaultValue; }
        }

        /// <summary>
        /// Gets parsed default value.
        /// </summary>
        public PropertyValueWithValueReferences ParsedDefaultValue
        {
            get { return parsedDefaultValue; }
            set { parsedDefaultValue = value; }
        }

        /// <summary>
        /// Gets the mode that is used to generate values.
        /// </summary>
        public PropertyPatternGenerateDefaultValueMode GeneratingMode
        {
            get { return generatingMode; }
            set { generatingMode = value; }
        }

        #endregion
    }

    /// <summary>
    /// Represents a regular expression constraint for property of directory objects.
    /// </summary>
    public class RegexpConstraintInfo : PropertyPatternConstraintInfo
    {
        #region Fields

        private string customErrorMessage;
        private string regularExpression;

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="RegexpConstraintInfo"/>
        /// class using the specified info object.
        /// </summary>
        /// <param name="constraintInfo">An info object that describes property constraint.</param>
        public RegexpConstraintInfo(IAdmRegexpConstraintInfo constraintInfo)
            : base(constraintInfo)
        {
            if (constraintInfo == null)
            {
                throw new ArgumentNullException("constraintInfo");
            }

            this.customErrorMessage = constraintInfo.CustomErrorMessage;
            this.regularExpression = constraintInfo.RegularExpression;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RegexpConstraintInfo"/> class.
        /// </summary>
        /// <param name="description">Gets the human-readable textual description of an object.</param>
        /// <param name="descriptionXml"> Gets the human-readable XML-formatted description of an object.</param>
        /// <param name="constraintType">Getst the type of property constraint.</param>
        /// <param name="constraintCategory">Gets the kind of property constraint.</param>
        /// <param name="customErrorMessage">Gets the custom error message of property constraint.</param>
        /// <param name="regularExpression">Gets the regular expression which describe value of property of directory object.</param>
        public RegexpConstraintInfo(string description, string descriptionXml,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory,
            string customErrorMessage, string regularExpression)
            : base(description, descriptionXml, constraintType, constraintCategory)
        {
            this.customErrorMessage = customErrorMessage;
            this.regularExpression = regularExpression;
        }

        #region Properties

        /// <summary>
        /// Gets the custom error message of property constraint.
        /// </summary>
        public string CustomErrorMessage
        {
            get { return customErrorMessage; }
        }

        /// <summary>
        /// Gets the regular expression by which new value of property is verified.
        /// </summary>
        public string RegularExpression
        {
            get { return regularExpression; }
        }

        #endregion

        #region Inherited methods

        /// <summary>
        /// Tests whether this constraint is similar to another specified constraint.
        /// </summary>
        /// <param name="newConstraint">The info object to compare with this constraint.</param>
        /// <returns>
        /// <c>true</c> if the objects are the same; otherwise, false.
        /// </returns>
        public override bool IsSimilar(PropertyPatternConstraintInfo newConstraint)
        {
            // A null argument throws rather than returning false.
            if (newConstraint == null)
            {
                throw new ArgumentNullException("newConstraint");
            }

            RegexpConstraintInfo regexpConstraint = newConstraint as RegexpConstraintInfo;

            // A constraint of any other type is never similar.
            if (regexpConstraint == null)
            {
                return false;
            }

            // Only the expression is compared, ordinally and case-sensitively. Error messages and
            // descriptions may differ.
            return StringComparer.Ordinal.Equals(RegularExpression,
                regexpConstraint.RegularExpression);
        }

        #endregion
    }
}
