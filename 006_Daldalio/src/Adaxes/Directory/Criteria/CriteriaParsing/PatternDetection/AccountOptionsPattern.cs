/*
 * Builds criteria from a matched userAccountControl template. It works in one of two modes, chosen
 * by which constructor is used. With a virtual attribute name, it yields a single eq item on that
 * attribute. With a boolean and a logical operator, it reads the captured bit mask, maps each set
 * flag to a virtual search attribute compared eq to the boolean, and joins these items in a
 * compound. A mask with any bit missing from the map makes the pattern fail.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class AccountOptionsPattern : Pattern
{
    /// <summary>
    /// When this is null, TryCreateCriteria takes the mask branch.
    /// </summary>
    private readonly string? virtualAttributeName;
    private readonly bool value;
    private readonly LogicalOperator? logicalOperator;

    public AccountOptionsPattern(PatternInfo patternInfo, string virtualAttributeName, bool value = true)
        : base(patternInfo)
    {
        this.virtualAttributeName = virtualAttributeName;
        this.value = value;
    }

    /// <summary>
    /// This constructor leaves virtualAttributeName null, which selects the mask branch. That
    /// branch requires logicalOperator to have a value.
    /// </summary>
    public AccountOptionsPattern(PatternInfo patternInfo, bool value, LogicalOperator? logicalOperator)
        : base(patternInfo)
    {
        this.value = value;
        this.logicalOperator = logicalOperator;
    }

    protected override Criteria? TryCreateCriteria(DetectPatternContext context)
    {
        var criteria = new Criteria();

        if (virtualAttributeName != null)
        {
            var item = new SimpleCriteriaItem() { Property = virtualAttributeName, Operator = "eq", Values = { value } };
            criteria.AddType("*", item);
        }
        else
        {
            // The local value shadows the field. The mask is converted as a userAccountControl
            // value and cast to int, while this.value below is still the boolean from the
            // constructor.
            if (!context.TryGetParameterAsAttrValue(ValueParamName, "userAccountControl", out var value))
            {
                return null;
            }
            // If any bit in the mask has no mapped attribute, no criteria are produced, so the
            // filter is not misread as a partial set of options.
            if (!TryGetAttributeNames((int)value!, out var attributeNames))
            {
                return null;
            }

            var compound = criteria.CreateCompound();
            compound.LogicalOperator = logicalOperator!.Value;
            foreach (var attribute in attributeNames!)
            {
                var item = new SimpleCriteriaItem() { Property = attribute, Operator = "eq", Values = { this.value } };
                compound.Add(item);
            }
            criteria.AddType("*", compound);
        }

        return criteria;
    }

    /// <summary>
    /// Walks the map, adds the name of each flag present in the mask, and clears that flag from
    /// remainingFlags. Any bits left over mean the mask is rejected. For example, 2 gives the
    /// disabled-account attribute and true, while 514 (512 + 2) leaves 512 unmapped and gives
    /// false. A mask of 0 gives an empty array and true.
    /// </summary>
    private static bool TryGetAttributeNames(int filterValue, out string[]? result)
    {
        var attributeNames = new List<string>();
        var remainingFlags = (ADS_USER_FLAG_ENUM)filterValue;
        foreach (var pair in Flag2AttributeMap)
        {
            if ((remainingFlags & pair.Key) != 0)
            {
                attributeNames.Add(pair.Value);
                remainingFlags &= ~pair.Key;
            }
        }
        if (remainingFlags != 0)
        {
            result = null;
            return false;
        }
        result = attributeNames.ToArray();
        return true;
    }

    /// <summary>
    /// Maps each of 14 single-bit userAccountControl flags to its virtual search attribute. Only
    /// these flags can be expressed through the mask branch.
    /// </summary>
    public readonly static Dictionary<ADS_USER_FLAG_ENUM, string> Flag2AttributeMap = new() {
            { ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, "adm-SearchAttrAccountDisabled" },
            { ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED, "adm-SearchAttrSmartCardRequired" },
            { ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD, "adm-SearchAttrPasswordNotRequired" },
            { ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, "adm-SearchAttrPasswordNeverExpires" },
            { ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, "adm-SearchAttrReversiblePasswordEncryption" },
            { ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED, "adm-SearchAttrHomeDirectoryRequired" },
            { ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, "adm-SearchAttrMNSLogonAccount" },
            { ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, "adm-SearchAttrTrustedForDelegation" },
            { ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED, "adm-SearchAttrNotDelegated" },
            { ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, "adm-SearchAttrUseDesKeyOnly" },
            { ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH, "adm-SearchAttrDoNotRequirePreAuthentication" },
            { ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION, "adm-SearchAttrTrustedToAuthenticateForDelegation" },
            { ADS_USER_FLAG_ENUM.ADS_UF_TEMP_DUPLICATE_ACCOUNT, "adm-SearchAttrTemporaryDuplicateAccount" },
            { ADS_USER_FLAG_ENUM.ADS_UF_NO_AUTH_DATA_REQUIRED, "adm-SearchAttrPacMustNotBeIncluded" }
        };
}
