namespace Daldalio.Adaxes.Web.ManageDirectory
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Contains an information about a certain item in a property pattern.
    /// </summary>
    public class PropertyPatternItemInfo
    {
        #region Fields

        // A list of display names that belongs to a pattern window, that current item belongs to.
        private List<string> propertyPatternDisplayNames = new List<string>();

        // This field stores an instance of object that contains information about this item
        // default value property.
        private PropertyPatternDefaultValueInfo defaultValueInfo;

        // This field stores information about item IsPropertyRequired property.
        private bool isPropertyRequired;

        // This field stores information about item Constraints property.
        private List<PropertyPatternConstraintInfo> constraints;

        // A hint to display.
        private string hint;

        // Specifies whether standard or custom help should be displayed.
        private ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode;

        // A custom help text to display.
        private string customHelpText;

        // Indicates whether the item data is being set for the first time.
        private bool creatingNewItem = true;

        // Indicate whether current default value is the same as default value from another item.
        private bool similarDefaultValue = true;

        // Indicate whether current IsPropertyRequired property is the same as IsPropertyRequired
        // property from another item.
        private bool similarIsPropertyRequired = true;

        // Indicate whether current StringSubstitutionConstraintInfo property is the same as
        // StringSubstitutionConstraintInfo property from another item.
        private bool similarStringConstraint = true;

        // Indicate whether current ValueLengthConstraintInfoObject property is the same as
        // ValueLengthConstraintInfoObject property from another item.
        private bool similarValueLengthConstraint = true;

        // Indicate whether current ValueRangeConstraintInfoObject property is the same as
        // ValueRangeConstraintInfoObject property from another item.
        private bool similarValueRangeConstraint = true;

        /// <summary>
        /// Chooses which default-value generation flag applies in SetItemData; only set by the
        /// private constructor.
        /// </summary>
        private OperationType operationType;

        /// <summary>
        /// When true, no default value is collected, so every merged item contributes a null
        /// default.
        /// </summary>
        private bool ignoreDefaultValueDeneration;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this property is required.
        /// </summary>
        public bool IsPropertyRequired
        {
            get
            {
                return isPropertyRequired;
            }
        }

        /// <summary>
        /// Gets an information about this item default value.
        /// </summary>
        public PropertyPatternDefaultValueInfo DefaultValueInfo
        {
            get
            {
                return defaultValueInfo;
            }
        }

        /// <summary>
        /// Gets an information about constraints defined for this property.
        /// </summary>
        public ReadOnlyCollection<PropertyPatternConstraintInfo> Constraints
        {
            get
            {
                // Created lazily because the protected constructor never calls SetConstraints,
                // leaving the list null.
                if (constraints == null)
                {
                    constraints = new List<PropertyPatternConstraintInfo>();
                }

                return constraints.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the display name of a pattern window, that contains this item.
        /// </summary>
        public string PropertyPatternDisplayName
        {
            get
            {
                // Only the first pattern name is exposed here; merged items append further names
                // after it.
                if (propertyPatternDisplayNames.Count == 0)
                {
                    return string.Empty;
                }

                return propertyPatternDisplayNames[0];
            }
        }

        public ReadOnlyCollection<string> PropertyPatternDisplayNames
        {
            get { return propertyPatternDisplayNames.AsReadOnly(); }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyPatternItemInfo"/> class.
        /// </summary>
        /// <param name="propertyPatternDisplayName">
        /// Name of a pattern window, that contains this item.
        /// </param>
        protected PropertyPatternItemInfo(string propertyPatternDisplayName)
        {
            // The protected constructor skips SetItemData, so derived items carry only the name
            // and standard help mode until they fill their own data.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            this.propertyInfoMode = ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_PATTERNINFO;

            this.propertyPatternDisplayNames.Add(propertyPatternDisplayName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyPatternItemInfo"/> class.
        /// Use this constructor to create item info structure, and fill item data by using
        /// IAdmMetabase.GetPropertyPatternItemInfo method.
        /// </summary>
        /// <param name="item">Item data.</param>
        /// <param name="operationType">
        /// Specifies an operation for which item properties are considered.
        /// </param>
        /// <param name="ignoreDefaultValueDeneration">
        /// Indicates whether value of object default value should be used when
        /// comparing different objects properties.
        /// </param>
        /// <param name="propertyPatternDisplayName">
        /// Name of a pattern window, that contains this item.
        /// </param>
        private PropertyPatternItemInfo(IAdmPropertyPatternItemInfo item, bool ignoreDefaultValueDeneration, string propertyPatternDisplayName, OperationType operationType)
        {
            // Both fields must be set before SetItemData, which reads them to decide whether a
            // default value is generated.
            this.operationType = operationType;
            this.ignoreDefaultValueDeneration = ignoreDefaultValueDeneration;

            SetItemData(item, propertyPatternDisplayName);
            // Cleared only after the first SetItemData, so the first call assigns values and every
            // later call from Merge combines them.
            this.creatingNewItem = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a hint to display.
        /// </summary>
        public string Hint
        {
            get
            {
                return hint;
            }
        }

        /// <summary>
        /// Gets a value specifying whether standard help should be displayed or not.
        /// </summary>
        public ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode
        {
            get
            {
                return propertyInfoMode;
            }
        }

        /// <summary>
        /// Gets a help to display to end user.
        /// </summary>
        public string CustomHelpText
        {
            get
            {
                return customHelpText;
            }
        }

        #endregion Properties

        #region Public methods

        public static PropertyPatternItemInfo CreateForCreator(
            IAdmPropertyPatternItemInfo item,
            bool ignoreDefaultValueDeneration,
            string propertyPatternDisplayName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            return CreatePropertyPatternItemInfo(item, ignoreDefaultValueDeneration, propertyPatternDisplayName, OperationType.Create);
        }

        public static PropertyPatternItemInfo CreateForEditor(
            IAdmPropertyPatternItemInfo item,
            bool ignoreDefaultValueDeneration,
            string propertyPatternDisplayName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            return CreatePropertyPatternItemInfo(item, ignoreDefaultValueDeneration, propertyPatternDisplayName, OperationType.Edit);
        }

        /// <summary>
        /// Merges currently stored information about this item with information from another item.
        /// If any of stored properties differ from properties in given item - it will be set to
        /// 'something that can't be'.
        /// If property would not take part in comparison - it will be ignored.
        /// For example, it doesn't make any sense to compair IsPropertyRequired property when last
        /// is considering default value for a Create operation.
        /// </summary>
        /// <param name="item">Item to merge with current item.</param>
        /// <param name="propertyPatternDisplayName">
        /// Name of a pattern window, that contains this item.
        /// </param>
        public virtual void Merge(IAdmPropertyPatternItemInfo item, string propertyPatternDisplayName)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            SetItemData(item, propertyPatternDisplayName);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Creates an item info object of the type that corresponds to the given item.
        /// </summary>
        /// <param name="item">Item data.</param>
        /// <param name="ignoreDefaultValueDeneration">
        /// Indicates whether the default value should be ignored.
        /// </param>
        /// <param name="propertyPatternDisplayName">
        /// Name of a pattern window, that contains this item.
        /// </param>
        /// <param name="operationType">
        /// Specifies an operation for which item properties are considered.
        /// </param>
        private static PropertyPatternItemInfo CreatePropertyPatternItemInfo(
            IAdmPropertyPatternItemInfo item,
            bool ignoreDefaultValueDeneration,
            string propertyPatternDisplayName,
            OperationType operationType)
        {
            // Mailbox storage items get their own type, which ignores the operation type and
            // default value flag.
            var mailboxItem = item as IAdmMailboxStoragePropertyPatternItemInfo;
            if (mailboxItem != null)
            {
                return new MailboxStoragePropertyPatternItemInfo(mailboxItem, propertyPatternDisplayName);
            }

            return new PropertyPatternItemInfo(item, ignoreDefaultValueDeneration, propertyPatternDisplayName, operationType);
        }

        /// <summary>
        /// Normalizes the default value retrieved from the property pattern to simplify later use.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="defaultValue">The default value.</param>
        private static object CorrectDefaultValue(string propertyName, object defaultValue)
        {
            // A password default arrives as the raw unicodePwd bytes and is converted to a string
            // so it can be shown and compared.
            if (StringComparer.OrdinalIgnoreCase.Equals("unicodePwd", propertyName))
            {
                var value = defaultValue as byte[];
                if (value != null)
                {
                    return Adsi.Utils.AdsiConvert.ConvertPasswordFromUnicodePwd(value);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets item data.
        /// </summary>
        /// <param name="item">Items to use as a data source.</param>
        /// <param name="propertyPatternDisplayName">
        /// Name of a pattern window, that contains this item.
        /// </param>
        private void SetItemData(IAdmPropertyPatternItemInfo item, string propertyPatternDisplayName)
        {
            this.propertyPatternDisplayNames.Add(propertyPatternDisplayName);

            PropertyPatternDefaultValueInfo newDefaultValueInfo = null;

            if (!ignoreDefaultValueDeneration)
            {
                // Only the flag matching the current operation counts, for example a default
                // generated during creation is ignored in an edit.
                if ((OperationType.Create == this.operationType && item.GenerateDefaultValueDuringCreating) ||
                    (OperationType.Edit == operationType && item.GenerateDefaultValueDuringEditing))
                {
                    object defaultValue = null;
                    try
                    {
                        // A failure reading the default value is treated the same as having no
                        // default value.
                        defaultValue = item.DefaultValue;
                    }
                    catch (COMException)
                    {
                    }

                    if (defaultValue != null)
                    {
                        defaultValue = CorrectDefaultValue(item.PropertyName , defaultValue);

                        newDefaultValueInfo = new PropertyPatternDefaultValueInfo(defaultValue);
                    }
                }
            }

            // The first item sets values directly; later items are combined so that any
            // disagreement clears the value.
            if (creatingNewItem)
            {
                defaultValueInfo = newDefaultValueInfo;
            }
            else
            {
                MergeDefaultValue(newDefaultValueInfo);
            }

            if (creatingNewItem)
            {
                isPropertyRequired = item.IsPropertyRequired;
            }
            else
            {
                MergeIsPropertyRequired(item.IsPropertyRequired);
            }

            // Older service objects may not support the second interface even if the cast
            // succeeds, so a failed ping disables hint and help handling for this item.
            var item2 = item as IAdmPropertyPatternItemInfo2;
            if (item2 != null)
            {
                try
                {
                    item2.PingIAdmPropertyPatternItemInfo2();
                }
                catch (Exception)
                {
                    item2 = null;
                }
            }

            if (item2 != null)
            {
                if (creatingNewItem)
                {
                    this.hint = item2.Hint;
                    this.propertyInfoMode = item2.PropertyInfoMode;
                    if (this.propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP)
                    {
                        this.customHelpText = item2.CustomHelpText;
                    }
                }
                else
                {
                    MergeHintHelp(item2.Hint, item2.PropertyInfoMode, item2.CustomHelpText);
                }
            }

            // Never null; an item without constraints yields an empty list.
            List<PropertyPatternConstraintInfo> newConstraintList = GetConstraintsList(item);

            if (creatingNewItem)
            {
                SetConstraints(newConstraintList);
            }
            else
            {
                MergeConstraints(newConstraintList);
            }
        }

        /// <summary>
        /// Merges currently compared object default value property with another one.
        /// </summary>
        /// <param name="newDefaultValue">Another object default value.</param>
        private void MergeDefaultValue(PropertyPatternDefaultValueInfo newDefaultValue)
        {
            // Ignore this property, if it's already known, that it's been changed.
            if (!similarDefaultValue)
            {
                return;
            }

            // A missing default value in either item also counts as a difference, so the merged
            // default survives only when every item has an equal one.
            if (defaultValueInfo != null && newDefaultValue != null) 
            {
                if (!AreDefaultValuesEqual(defaultValueInfo.DefaultValue, newDefaultValue.DefaultValue))
                {
                    defaultValueInfo = null;
                    similarDefaultValue = false;
                }
            }
            else
            {
                defaultValueInfo = null;
                similarDefaultValue = false;
            }
        }

        /// <summary>
        /// If type of default values are different - returns <c>false</c>,
        /// otherwise - compares default values. If they are objects - compares their
        /// string representations.
        /// </summary>
        /// <param name="value1">The value1.</param>
        /// <param name="value2">The value2.</param>
        private static bool AreDefaultValuesEqual(object value1, object value2)
        {
            if (value1 == null || value2 == null)
            {
                // Both null are equal; one null is not.
                return value1 == value2;
            }

            if (value1.GetType() != value2.GetType())
            {
                return false;
            }

            var bytes1 = value1 as byte[];
            var bytes2 = value2 as byte[];
            if (bytes1 != null && bytes2 != null)
            {
                if (bytes1.Length != bytes2.Length)
                {
                    return false;
                }

                // Two empty arrays of the same type are equal.
                if (bytes1.Length == 0)
                {
                    return true;
                }

                for (int i = 0; i < bytes1.Length; i++)
                {
                    if (bytes1[i] != bytes2[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            // Non-array values of the same type are compared with the ordinal string comparer.
            return StringComparer.Ordinal.Equals(value1, value2);
        }

        /// <summary>
        /// Merges information about item hint to display, and whether standard help should be displayed.
        /// </summary>
        /// <param name="propertyHint">A hint property of item to merge.</param>
        /// <param name="newPropertyInfoMode">A propertyInfoMode property of item to merge.</param>
        /// <param name="newCustomHelpText">A CustomHelpText property of item to merge.</param>
        private void MergeHintHelp(string propertyHint, ADM_PROPERTYPATTERNINFOMODE_ENUM newPropertyInfoMode, string newCustomHelpText)
        {
            // The first non-empty hint wins; later hints never replace it.
            if (string.IsNullOrEmpty(hint))
            {
                hint = propertyHint;
            }

            // Custom help wins over standard help: the mode only changes away from standard, never
            // back.
            if (this.propertyInfoMode != newPropertyInfoMode && this.propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_PATTERNINFO)
            {
                this.propertyInfoMode = newPropertyInfoMode;
            }

            // The first non-empty custom help text is kept once custom mode is in effect.
            if (this.propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP && string.IsNullOrEmpty(customHelpText))
            {
                this.customHelpText = newCustomHelpText;
            }
        }

        /// <summary>
        /// Merges currently stored IsPropertyRequired property of compared item
        /// with IsPropertyRequired property from another item.
        /// </summary>
        /// <param name="newIsPropertyRequired">Another IsPropertyRequired property value.</param>
        private void MergeIsPropertyRequired(bool newIsPropertyRequired)
        {
            // Once items disagree the property becomes not required for good, because the similar
            // flag is never set back.
            if (similarIsPropertyRequired && (isPropertyRequired != newIsPropertyRequired))
            {
                isPropertyRequired = false;
                similarIsPropertyRequired = false;
            }
        }

        /// <summary>
        /// Sets given constraints as compared object constraints
        /// (when no initial data avaliable).
        /// </summary>
        /// <param name="newConstraints">New constraints.</param>
        private void SetConstraints(List<PropertyPatternConstraintInfo> newConstraints)
        {
            this.constraints = newConstraints;

            // With no constraints the similar flags stay true, so the first later item that has a
            // constraint type is accepted in MergeConstraint.
            if (newConstraints.Count == 0)
            {
                return;
            }

            // A type is marked similar only if the first item defines it; a type it lacks cannot
            // be added later.
            similarValueRangeConstraint = (null != GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE));
            similarValueLengthConstraint = (null != GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH));
            similarStringConstraint = (null != GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE));
        }

        /// <summary>
        /// Merges current item constraints with constraints from another item.
        /// </summary>
        /// <param name="newConstraints">Another item constraints.</param>
        private void MergeConstraints(List<PropertyPatternConstraintInfo> newConstraints)
        {
            // An item without constraints leaves the current set unchanged instead of clearing it.
            if (newConstraints.Count == 0)
            {
                return;
            }

            MergeConstraint(
                newConstraints,
                ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE,
                ref similarValueRangeConstraint);
            MergeConstraint(
                newConstraints,
                ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH,
                ref similarValueLengthConstraint);
            MergeConstraint(
                newConstraints,
                ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE,
                ref similarStringConstraint);
        }

        /// <summary>
        /// Updates constraint of given type from currently stored object constraints
        /// witch another object constraint.
        /// </summary>
        /// <param name="newConstraints">A list of constraints of new items to merge.</param>
        /// <param name="constraintType">Type of constraint.</param>
        /// <param name="isSimilar">
        /// An indicator whether constraint can be merged.
        /// </param>
        private void MergeConstraint(
            List<PropertyPatternConstraintInfo> newConstraints,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
            ref bool isSimilar)
        {
            PropertyPatternConstraintInfo currentConstraint = GetConstraintByType(constraints, constraintType);
            PropertyPatternConstraintInfo newConstraint = GetConstraintByType(newConstraints, constraintType);

            if (isSimilar)
            {
                // Similar only if the current item lacks this type and the new one has it, or both
                // have it and they match.
                isSimilar = false;

                if (null == currentConstraint && null != newConstraint)
                {
                    isSimilar = true;
                }
                else if (null != currentConstraint && null != newConstraint && currentConstraint.IsSimilar(newConstraint))
                {
                    isSimilar = true;
                }
            }

            // The current constraint is always removed and re-added only as the new one when
            // similar, so a differing type disappears from the merged set.
            constraints.Remove(currentConstraint);
            
            // If constraints are similar - set the new value.
            // Constraints that differ between items are removed.
            if (isSimilar)
            {
                constraints.Add(newConstraint);
            }
        }

        /// <summary>
        /// Gets a list object that contains constraint objects
        /// received from given item.
        /// </summary>
        /// <param name="item">Item whose constraints will be
        /// placed in result list.</param>
        private static List<PropertyPatternConstraintInfo> GetConstraintsList(IAdmPropertyPatternItemInfo item)
        {
            IAdmPropertyPatternConstraintInfo[] constraints = item.GetConstraints();

            List<PropertyPatternConstraintInfo> constraintList;

            if (constraints != null)
            {
                constraintList = new List<PropertyPatternConstraintInfo>(constraints.Length);

                foreach (IAdmPropertyPatternConstraintInfo constraint in constraints)
                {
                    PropertyPatternConstraintInfo constraintInfo = PropertyPatternConstraintInfo.Create(constraint);

                    constraintList.Add(constraintInfo);
                }
            }
            else
            {
                constraintList = null;
            }

            if (constraintList != null)
            {
                // A copy is returned so later changes to the list do not affect the array-built
                // list.
                return new List<PropertyPatternConstraintInfo>(constraintList);
            }

            // If constraintList is null - create simple empty list and return it.
            return new List<PropertyPatternConstraintInfo>(new PropertyPatternConstraintInfo[0]);
        }

        /// <summary>
        /// Returns a constraint with a given type from a given list of
        /// contraints objects.
        /// </summary>
        /// <param name="constraintList">List of constraints.</param>
        /// <param name="constraintType">Excepted type of constraint.</param>
        /// <returns>
        /// A constraint, or <c>null</c> if no constraint with given type exist in
        /// given list.
        /// </returns>
        private static PropertyPatternConstraintInfo GetConstraintByType(
            List<PropertyPatternConstraintInfo> constraintList,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType)
        {
            // Returns the first constraint of the type; later duplicates of the same type are
            // ignored.
            foreach (PropertyPatternConstraintInfo constraint in constraintList)
            {
                if (constraint.ConstraintType == constraintType)
                {
                    return constraint;
                }
            }

            return null;
        }

        #endregion Private methods
    }
}
