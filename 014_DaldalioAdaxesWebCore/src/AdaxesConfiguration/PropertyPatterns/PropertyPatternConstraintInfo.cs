using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;

/// <summary>
/// Represents base information about constraints that are applied to a property value.
/// </summary>
[JsonDerivedType(typeof(RegexpConstraintInfo), "RegexpConstraintInfo")]
[JsonDerivedType(typeof(StringValueConstraintInfo), "StringValueConstraintInfo")]
[JsonDerivedType(typeof(ValueLengthConstraintInfo), "ValueLengthConstraintInfo")]
[JsonDerivedType(typeof(ValueRangeConstraintInfo), "ValueRangeConstraintInfo")]
public abstract class PropertyPatternConstraintInfo
{
    /// <summary>
    /// The JsonDerivedType attributes let System.Text.Json write and read a type discriminator. A
    /// new subclass must be added there too, or it cannot be serialized polymorphically through
    /// this base type.
    /// </summary>
    private readonly string description;
    private readonly string descriptionXml;
    /// <summary>
    /// Type and category are kept apart from the subclass, so consumers can branch on them without
    /// type checks.
    /// </summary>
    private readonly ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType;
    private readonly ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyPatternConstraintInfo"/> class.
    /// </summary>
    protected PropertyPatternConstraintInfo(string description, string descriptionXml,
        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory)
    {
        this.description = description;
        this.descriptionXml = descriptionXml;
        this.constraintType = constraintType;
        this.constraintCategory = constraintCategory;
    }

    /// <summary>
    /// Gets result of the description of the current constraint.
    /// </summary>
    public string Description
    {
        get { return description; }
    }

    /// <summary>
    /// Gets the XML string of the description of the current constraint.
    /// </summary>
    public string DescriptionXml
    {
        get { return descriptionXml; }
    }

    /// <summary>
    /// Gets the type of the current constraint.
    /// </summary>
    public ADM_PROPERTYCONSTRAINTTYPE_ENUM ConstraintType
    {
        get { return constraintType; }
    }

    /// <summary>
    /// Gets the category of the current constraint.
    /// </summary>
    public ADM_PROPERTYCONSTRAINTCATEGORY_ENUM ConstraintCategory
    {
        get { return constraintCategory; }
    }
}

/// <summary>
/// Represents a result of merging property pattern constraints.
/// </summary>
public class PropertyPatternItemMergeResult
{
    /// <summary>
    /// The merged item and the names of the patterns it came from always travel together. The
    /// constructor rejects null for either.
    /// </summary>
    private readonly Dto.PropertyPatternItemBaseDto mergedItem;
    private readonly string[] usedPropertyPatternNames;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyPatternItemMergeResult"/> class.
    /// </summary>
    /// <param name="mergedItem">The merged property pattern.</param>
    /// <param name="usedPropertyPatternNames">Names of property patterns that were used to build the merged property pattern.</param>
    public PropertyPatternItemMergeResult(Dto.PropertyPatternItemBaseDto mergedItem,
        string[] usedPropertyPatternNames)
    {
        if (mergedItem == null)
        {
            throw new ArgumentNullException(nameof(mergedItem));
        }

        // An empty names array is accepted; only null is rejected.
        if (usedPropertyPatternNames == null)
        {
            throw new ArgumentNullException(nameof(usedPropertyPatternNames));
        }

        this.mergedItem = mergedItem;
        // The array is kept as given, not copied, so changes made through UsedPropertyPatternNames
        // are seen by every holder of this instance.
        this.usedPropertyPatternNames = usedPropertyPatternNames;
    }

    /// <summary>
    /// Gets the merged property pattern.
    /// </summary>
    public Dto.PropertyPatternItemBaseDto MergedItem
    {
        get { return mergedItem; }
    }

    /// <summary>
    /// Gets names of property patterns that were used to build the merged property pattern.
    /// </summary>
    public string[] UsedPropertyPatternNames
    {
        get { return usedPropertyPatternNames; }
    }
}

/// <summary>
/// Represents information about property pattern constraint that can be evaluated using a regular expression.
/// </summary>
public class RegexpConstraintInfo : PropertyPatternConstraintInfo
{
    /// <summary>
    /// A null custom error message leaves consumers to build their own text from the description.
    /// </summary>
    private readonly string customErrorMessage;
    private readonly string regularExpression;

    /// <summary>
    /// Initializes a new instance of the <see cref="RegexpConstraintInfo"/> class.
    /// </summary>
    public RegexpConstraintInfo(string description, string descriptionXml,
        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory, string customErrorMessage,
        string regularExpression)
        : base(description, descriptionXml, constraintType, constraintCategory)
    {
        this.customErrorMessage = customErrorMessage;
        // The expression is stored as text and not compiled or checked here. An invalid pattern
        // only fails where it is evaluated.
        this.regularExpression = regularExpression;
    }

    /// <summary>
    /// Gets a custom error message associated with the current constraint.
    /// </summary>
    public string CustomErrorMessage
    {
        get { return customErrorMessage; }
    }

    /// <summary>
    /// Gets a regular expression, which should match the property value to meet property pattern constraint.
    /// </summary>
    public string RegularExpression
    {
        get { return regularExpression; }
    }
}

/// <summary>
/// Represents information about a property pattern constraint that restricts values of a text property.
/// </summary>
public class StringValueConstraintInfo : PropertyPatternConstraintInfo
{
    /// <summary>
    /// Each of the six rules is independent, and any mix may be set at once. A null field means
    /// that rule does not apply, so a constraint with all six null restricts nothing.
    /// </summary>
    private readonly string startWith;
    private readonly string notStartWith;
    private readonly string endWith;
    private readonly string notEndWith;
    private readonly string contain;
    private readonly string notContain;

    /// <summary>
    /// Initializes a new instance of the <see cref="StringValueConstraintInfo"/> class.
    /// </summary>
    public StringValueConstraintInfo(string description, string descriptionXml,
        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory, string startWith, string notStartWith,
        string endWith, string notEndWith, string contain, string notContain)
        : base(description, descriptionXml, constraintType, constraintCategory)
    {
        // Values are stored as given. Null and empty string are different, and only null marks a
        // rule as skipped.
        this.startWith = startWith;
        this.notStartWith = notStartWith;
        this.endWith = endWith;
        this.notEndWith = notEndWith;
        this.contain = contain;
        this.notContain = notContain;
    }

    /// <summary>
    /// Gets the sequence of characters that should be contained at the beginning of a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="StartWith"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string StartWith
    {
        get { return startWith; }
    }

    /// <summary>
    /// Gets the sequence of characters that should not be contained at the beginning of a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="NotStartWith"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string NotStartWith
    {
        get { return notStartWith; }
    }

    /// <summary>
    /// Gets the sequence of characters that should be contained at the end of a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="EndWith"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string EndWith
    {
        get { return endWith; }
    }

    /// <summary>
    /// Gets the sequence of characters that should not be contained at the end of a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="NotEndWith"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string NotEndWith
    {
        get { return notEndWith; }
    }

    /// <summary>
    /// Gets the sequence of characters that should be contained at any position in a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="Contain"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string Contain
    {
        get { return contain; }
    }

    /// <summary>
    /// Gets the sequence of characters that should not be contained at any position in a value.
    /// </summary>
    /// <remarks>
    /// If <see cref="NotContain"/> is <see langword="null"/>, this constraint should be skipped.
    /// </remarks>
    public string NotContain
    {
        get { return notContain; }
    }
}

/// <summary>
/// Represents information about property pattern constraint that restricts a length of a text property value.
/// </summary>
public class ValueLengthConstraintInfo : PropertyPatternConstraintInfo
{
    /// <summary>
    /// Nothing checks that minLength is at most maxLength, or that either is non-negative;
    /// consumers receive the values as stored.
    /// </summary>
    private readonly int maxLength;
    private readonly int minLength;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValueLengthConstraintInfo"/> class.
    /// </summary>
    public ValueLengthConstraintInfo(string description, string descriptionXml,
        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory, int maxLength, int minLength)
        : base(description, descriptionXml, constraintType, constraintCategory)
    {
        // The constructor takes maxLength before minLength. Swapping the arguments at a call site
        // compiles without error because both are int.
        this.maxLength = maxLength;
        this.minLength = minLength;
    }

    /// <summary>
    /// Gets the maximum allowed length of a value.
    /// </summary>
    public int MaxLength
    {
        get { return maxLength; }
    }

    /// <summary>
    /// Gets the minimum allowed length of a value.
    /// </summary>
    public int MinLength
    {
        get { return minLength; }
    }
}

/// <summary>
/// Represents information about a property pattern constraint that restricts values of a property.
/// </summary>
public class ValueRangeConstraintInfo : PropertyPatternConstraintInfo
{
    /// <summary>
    /// The same Values list means either a whitelist or a blacklist, depending on areValuesDenied.
    /// </summary>
    private readonly Models.Directory.DirectoryValueDto[] values;
    private readonly bool areValuesDenied;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValueRangeConstraintInfo"/> class.
    /// </summary>
    public ValueRangeConstraintInfo(string description, string descriptionXml,
        ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory, Models.Directory.DirectoryValueDto[] values,
        bool areValuesDenied)
        : base(description, descriptionXml, constraintType, constraintCategory)
    {
        // With AreValuesDenied false, only the listed values pass. With true, the listed values
        // are rejected and anything else passes.
        this.values = values;
        this.areValuesDenied = areValuesDenied;
    }

    /// <summary>
    /// Gets the values that are allowed or denied.
    /// </summary>
    public Models.Directory.DirectoryValueDto[] Values
    {
        get { return values; }
    }

    /// <summary>
    /// Gets a flag indicating whether the specified <see cref="Values"/> are allowed or denied for
    /// the property.
    /// </summary>
    public bool AreValuesDenied
    {
        get { return areValuesDenied; }
    }
}
