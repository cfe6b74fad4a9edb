/*
 * Reads, writes and evaluates business unit membership rules for the business unit classes. Rules
 * are stored as XML bytes in a directory attribute. DeserializeMembershipRules and
 * SerializeMembershipRules convert between those bytes and rule collections, and a null byte array
 * yields an empty collection. Every membership check sorts the rules first and then walks them.
 * IsMember and FilterByMembership go from the last rule backwards, so the highest-index matching
 * rule decides, while GetMemberListBuilder feeds rules in index order into a builder that
 * GetMembers turns into a member list. Column settings and member search parameters are read and
 * built for the same business unit object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Strings = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.BusinessUnits;

internal static class AdmBusinessUnitHelper
{
    /// <summary>
    /// Reads the rules stored on the unit itself and builds the full member list without
    /// cancellation.
    /// </summary>
    public static IAdmBusinessUnitMembers GetMembers(IAdmBusinessUnit businessUnit)
    {
        return GetMembers((IAdmObject)businessUnit, businessUnit.GetMembershipRules());
    }

    public static IAdmBusinessUnitMembers GetMembers(IAdmObject rulesHolder,
        IAdmBusinessUnitMembershipRules membershipRules)
    {
        return GetMembers(rulesHolder, membershipRules, CancellationToken.None);
    }

    public static IAdmBusinessUnitMembers GetMembers(IAdmObject rulesHolder,
        IAdmBusinessUnitMembershipRules membershipRules, CancellationToken cancellationToken)
    {
        // All GetMembers overloads end here. The builder is filled from the rules before
        // BuildMembers runs, so a cancelled token stops the rule loop before any list is built.
        return GetMemberListBuilder(rulesHolder, membershipRules, cancellationToken).BuildMembers();
    }

    public static bool IsMember(IAdmBusinessUnit businessUnit, IAdmTop member)
    {
        if (member == null)
        {
            throw new ArgumentNullException("member");
        }

        IAdmBusinessUnitMembershipRules rules;
        // Rules stored as malformed XML make every object a non-member instead of raising an
        // error.
        try
        {
            rules = businessUnit.GetMembershipRules();
        }
        catch (XmlException)
        {
            return false;
        }

        // Sorting fixes rule precedence, and the reverse loop below relies on that order.
        if (!rules.Sorted)
        {
            rules.Sort();
        }

        // The loop starts at the last rule, so the first enabled rule that affects the member,
        // counting backwards, decides. Example: with sorted rules [include an OU, exclude user X]
        // and user X inside that OU, index 1 matches first and the method returns false. Another
        // user in the OU falls through to index 0 and gets true.
        for (int i = rules.Count - 1; i >= 0; i--)
        {
            IBusinessUnitMembershipRule rule = (IBusinessUnitMembershipRule)rules.GetObject(i);

            if (!rule.Disabled && rule.IsObjectAffected(member))
            {
                return !rule.Exclude;
            }
        }

        // No enabled rule affects the object, so it is not a member.
        return false;
    }

    public static ICollection<string> FilterByMembership(IAdmBusinessUnit businessUnit, ICollection<string> dns)
    {
        // Case-insensitive keys collapse DNs that differ only in case or are listed twice, so each
        // distinct DN is tested once.
        Dictionary<string, bool> dnsDictionary = new Dictionary<string, bool>(dns.Count, StringComparer.InvariantCultureIgnoreCase);
        foreach (string dn in dns)
        {
            if (!dnsDictionary.ContainsKey(dn))
                dnsDictionary.Add(dn, false);
        }

        List<string> objectsInMembership = new List<string>();

        IAdmBusinessUnitMembershipRules rules;
        try
        {
            rules = businessUnit.GetMembershipRules();
        }
        catch (XmlException)
        {
            // Malformed rule XML yields an empty result.
            return objectsInMembership;
        }

        if (!rules.Sorted)
        {
            rules.Sort();
        }

        // Rules are visited from last to first, as in IsMember.
        for (int i = rules.Count - 1; i >= 0; i--)
        {
            IBusinessUnitMembershipRule rule = (IBusinessUnitMembershipRule)rules.GetObject(i);
            if (rule.Disabled)
                continue;

            // Only DNs not yet claimed by a higher-index rule are passed in.
            ICollection<string> objectsByRule = rule.FilterByMembership(dnsDictionary.Keys);
            // Removing matched DNs stops lower-index rules from deciding them again. An exclusion
            // at a higher index therefore wins over an inclusion below it, and an inclusion at a
            // higher index wins over an exclusion below it.
            foreach (string path in objectsByRule)
                dnsDictionary.Remove(path);
            // Matches of an exclusion rule leave the pool but are never added to the result.
            if (!rule.Exclude)
                objectsInMembership.AddRange(objectsByRule);
        }

        return objectsInMembership.ToArray();
    }

    /// <summary>
    /// Returns true as soon as one enabled inclusion rule reports it can cover the domain.
    /// Exclusion rules cannot add objects, so they are skipped, and rule order does not matter
    /// here.
    /// </summary>
    public static bool CanHaveObjectsInDomain(IAdmBusinessUnit businessUnit, string domainName)
    {
        IAdmBusinessUnitMembershipRules rules;
        try
        {
            rules = businessUnit.GetMembershipRules();
        }
        catch (XmlException)
        {
            return false;
        }

        foreach (IBusinessUnitMembershipRule rule in rules)
        {
            if (rule.Disabled || rule.Exclude)
                continue;
            if (rule.CanHaveObjectsInDomain(domainName))
                return true;
        }

        return false;
    }

    public static IAdmBusinessUnitMembershipRules DeserializeMembershipRules(IAdmObject rulesHolder,
        IAdmObject objectToResolveValueReferences, byte[] membershipRulesXml)
    {
        // The rules holder supplies the client context and pipelined flag given to the new
        // collection.
        ExceptionHelper.ThrowIfNull(rulesHolder, "rulesHolder");

        return DeserializeMembershipRules(
            objectToResolveValueReferences, membershipRulesXml, rulesHolder.ObjectInfo.ClientContext,
            rulesHolder.Pipelined);
    }

    /// <summary>
    /// Builds rules with no client context and in non-pipelined mode.
    /// </summary>
    internal static IAdmBusinessUnitMembershipRules DeserializeMembershipRules(IAdmObject objectToResolveValueReferences,
        byte[] membershipRulesXml)
    {
        return DeserializeMembershipRules(
            objectToResolveValueReferences, membershipRulesXml, null, false);
    }

    private static IAdmBusinessUnitMembershipRules DeserializeMembershipRules(
        IAdmObject objectToResolveValueReferences,
        byte[] membershipRulesXml, ClientContext clientContext, bool pipelined)
    {
        // A null array means no rules are stored, and the final return then gives an empty
        // collection bound to the same resolver object.
        if (membershipRulesXml != null)
        {
            using (MemoryStream stream = new MemoryStream(membershipRulesXml))
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.ValidationType = ValidationType.None;
                using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                {
                    // Skips ahead to the membershipRules element in the expected namespace. Data
                    // without that element is rejected with a SerializationException rather than
                    // read as empty rules.
                    if (!reader.ReadToFollowing("membershipRules", "http://daldalio.com/adaxes"))
                    {
                        throw new SerializationException(
                            ExceptionHelper.FormatMessage(
                                Strings.ErrorElementNotFoundTemplate, "http://daldalio.com/adaxes",
                                "membershipRules"));
                    }

                    BusinessUnitMembershipRules rules = new BusinessUnitMembershipRules(
                        objectToResolveValueReferences, clientContext, pipelined);
                    // Reading starts with the reader positioned on the membershipRules element.
                    rules.ReadXml(reader);
                    return rules;
                }
            }
        }

        return new BusinessUnitMembershipRules(objectToResolveValueReferences, clientContext,
            pipelined);
    }

    public static byte[] SerializeMembershipRules(IAdmBusinessUnitMembershipRules rules)
    {
        // Null rules give null bytes, the same value DeserializeMembershipRules reads back as an
        // empty collection.
        if (rules == null)
        {
            return null;
        }

        using (MemoryStream stream = new MemoryStream())
        {
            // Serializing by the runtime type writes the concrete rules class, not the interface.
            XmlSerializer serializer = new XmlSerializer(rules.GetType());

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = false;

            // The writer is disposed before ToArray so that its buffered output is flushed into
            // the stream.
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, rules);
            }

            return stream.ToArray();
        }
    }

    /// <summary>
    /// Uses the rules stored on the unit and no cancellation.
    /// </summary>
    public static IAdmBusinessUnitMemberListBuilder GetMemberListBuilder(IAdmBusinessUnit businessUnit)
    {
        return GetMemberListBuilder((IAdmObject)businessUnit, businessUnit.GetMembershipRules(), CancellationToken.None);
    }

    public static IAdmBusinessUnitMemberListBuilder GetMemberListBuilder(
        IAdmObject rulesHolder, IAdmBusinessUnitMembershipRules membershipRules, CancellationToken cancellationToken)
    {
        // The builder takes the holder's client context and pipelined flag.
        BusinessUnitMemberListBuilder memberListBuilder =
            new BusinessUnitMemberListBuilder(rulesHolder.ObjectInfo.ClientContext, rulesHolder.Pipelined,
                cancellationToken);

        if (!membershipRules.Sorted)
        {
            membershipRules.Sort();
        }

        // Every rule receives the same options object, which names the rules holder.
        BusinessUnitIncludeMembersOptions options = new BusinessUnitIncludeMembersOptions
        {
            RulesHolder = rulesHolder
        };

        // Rules are applied in ascending sorted order. Cancellation is checked before each rule,
        // so a cancelled token throws OperationCanceledException between rules.
        for (int i = 0; i < membershipRules.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            IBusinessUnitMembershipRule rule = (IBusinessUnitMembershipRule)membershipRules.GetObject(i);
            if (rule.Disabled)
                continue;
            // An exclusion rule is applied only once the builder holds at least one member. For
            // example, when the first enabled rule is an exclusion, MemberCount is 0 and that rule
            // is skipped.
            if (rule.Exclude == false || (rule.Exclude && memberListBuilder.MemberCount > 0))
            {
                rule.IncludeMembers(memberListBuilder, options, cancellationToken);
            }
        }

        return memberListBuilder;
    }

    public static IAdmBusinessUnitMembershipRules ResolveValueReferences(IAdmObject businessUnit,
        IAdmBusinessUnitMembershipRules rules, out string[] warnings)
    {
        if (businessUnit == null)
        {
            throw new ArgumentNullException("businessUnit");
        }

        if (rules == null)
        {
            throw new ArgumentNullException("rules");
        }

        // Warnings stay null unless some rule reports at least one.
        warnings = null;

        // An empty collection is returned as the same instance.
        if (rules.Count == 0)
        {
            return rules;
        }

        // Each rule's ResolveValueReferences result is gathered into a new collection bound to the
        // business unit's client context and pipelined flag.
        BusinessUnitMembershipRules resultRules =
            new BusinessUnitMembershipRules(businessUnit, businessUnit.ObjectInfo.ClientContext,
                businessUnit.Pipelined);
        List<string> resultWarnings = new List<string>();

        foreach (IAdmBusinessUnitMembershipRule sourceRule in rules)
        {
            string[] ruleWarnings;
            IAdmBusinessUnitMembershipRule resultRule = sourceRule.ResolveValueReferences(out ruleWarnings);
            resultRules.Add(resultRule);

            if (ruleWarnings != null)
            {
                resultWarnings.AddRange(ruleWarnings);
            }
        }

        if (resultWarnings.Count > 0)
        {
            warnings = resultWarnings.ToArray();
        }

        return resultRules;
    }

    /// <summary>
    /// Null input gives null. Otherwise the user's objectSid, read through the non-pipelined
    /// object, yields an access token, and the token's user object is returned, so value references
    /// resolve against the account behind that SID.
    /// </summary>
    public static IAdmObject GetUserAccountToResolveValueReferences(IAdmTop user)
    {
        if (user == null)
        {
            return null;
        }

        Sid userSid = new Sid((byte[])((IADs)(IAdmObject)AdsiHelper.GetPipelined(user, false)).Get("objectSid"), 0);
        AccessToken accessToken =
            AccessTokenFactory.Instance.GetAccessToken(userSid);

        return accessToken.GetUser();
    }

    public static IAdmColumnSettings ReadColumnSettings(IAdmObject businessUnit)
    {
        if (businessUnit == null)
        {
            throw new ArgumentNullException("businessUnit");
        }

        AdmColumnSettings columnSettings;

        // The attribute holds column settings as XML. When the attribute is missing or empty,
        // default settings are returned.
        string xml = AdsiHelper.GetAttributeValue<string>(businessUnit, "adm-ColumnSettings", null, false);
        if (!string.IsNullOrEmpty(xml))
        {
            columnSettings = AdmColumnSettings.FromXml(xml);
        }
        else
        {
            columnSettings = new AdmColumnSettings();
        }

        return columnSettings;
    }

    /// <summary>
    /// IADs.Put only updates the object's property cache, so the XML reaches the directory when the
    /// caller commits the object.
    /// </summary>
    public static void WriteColumnSettings(IAdmObject businessUnit, IAdmColumnSettings columnSettings)
    {
        if (businessUnit == null)
        {
            throw new ArgumentNullException("businessUnit");
        }

        ((IADs)businessUnit).Put("adm-ColumnSettings", AdmColumnSettings.ToXml(columnSettings));
    }

    public static Daldalio.Adaxes.Adsi.Search.SearchParameters GetFindMembersSearchParams(IAdmObject businessUnit,
        IAdmBusinessUnitMembershipRules rules)
    {
        // The search is configured from the non-pipelined form of the unit.
        IAdmObject iAdmObjectNotPipelined = businessUnit.AsNonPipelined();
        BusinessUnitMembersSearchResultSourceFactory resultSourceFactory;
        // Null rules mean the rules stored on the unit are used. Otherwise the caller-supplied
        // rules define the members.
        if (rules == null)
            resultSourceFactory = new BusinessUnitMembersSearchResultSourceFactory(
                iAdmObjectNotPipelined, ((IAdmBusinessUnit)iAdmObjectNotPipelined).GetMembershipRules());
        else
            resultSourceFactory = new BusinessUnitMembersSearchResultSourceFactory(
                iAdmObjectNotPipelined, rules);

        // The search runs from RootDSE on the backend server in pages of 500 and never chases
        // referrals. The result source factory supplies the members.
        Daldalio.Adaxes.Adsi.Search.SearchParameters searchParams = new Daldalio.Adaxes.Adsi.Search.SearchParameters
        {
            SearchResultSourceFactory = resultSourceFactory,
            PageSize = 500,
            BaseObjectPath = new AdsPath(Backend.BackendInfo.Instance.Server, "RootDSE"),
            ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER
        };
        return searchParams;
    }
}
