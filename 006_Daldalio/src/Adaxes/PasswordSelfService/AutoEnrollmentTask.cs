/*
 * Nightly job, run on its own thread, that reconciles enrolled users with the enabled password
 * self-service policies. First it walks the policies in collection order and searches each
 * policy's scope for users. Among enrolled users, it then leaves each one alone, reenrolls them
 * into that policy, or disenrolls them, depending on their current policy and whether their
 * enrollment info meets the policy. A set of processed GUIDs ensures that only the first enabled
 * policy reaching a user decides for that user. A second pass disenrolls users who are not in any
 * enabled policy's scope but still hold an enrollment policy DN that is unknown or disabled.
 * Aborted is checked before each policy and each user of the first pass only.
 */
namespace Daldalio.Adaxes.PasswordSelfService;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

internal class AutoEnrollmentTask : Task
{
    #region Public constants

    /// <summary>
    /// SeparateThread mode runs this task on its own thread.
    /// </summary>
    public override TaskExecutionMode ExecutionMode
    {
        get { return TaskExecutionMode.SeparateThread; }
    }

    #endregion

    #region Public methods

    public override void Execute()
    {
        PasswordSelfServicePolicyCollection policies = PasswordSelfServicePolicyCollection.Create();
        // Lets each user's stored enrollment policy DN be looked up among the current policies.
        Dictionary<DN, PasswordSelfServicePolicy> policiesMap = CreatePoliciesMap(policies);

        // Holds both objectGuid and onPremisesObjectGuid of every user met, and is read again by
        // the second pass to skip those users.
        var processedUsersGuids = new HashSet<Guid>();

        foreach (PasswordSelfServicePolicy policy in policies)
        {
            if (Aborted)
            {
                return;
            }

            if (!policy.Enabled)
            {
                continue;
            }

            foreach (AdmSearchResult searchResult in CreatePolicyUsersSearcher(policy))
            {
                if (Aborted)
                {
                    return;
                }

                // Users without an objectGuid are skipped. Add returns false for a repeat, so a
                // user inside several scopes is handled only by the first enabled policy.
                if (!searchResult.GetObjectGuid().HasValue ||
                    !processedUsersGuids.Add(searchResult.GetObjectGuid().Value))
                {
                    continue;
                }

                Guid? onPremisesObjectGuid = searchResult.GetGuidValue("onPremisesObjectGuid");
                // The objectGuid has already been added at this point. A user whose on-premises
                // GUID was seen before, as another object, is skipped.
                if (onPremisesObjectGuid.HasValue && !processedUsersGuids.Add(onPremisesObjectGuid.Value))
                {
                    continue;
                }

                ProcessUserItem user = CreateProcessUserItem(searchResult, policiesMap);
                // Null means the object could not be used as a self-service user, is not enrolled,
                // or has no enrollment info; such users are left untouched.
                if (user == null)
                {
                    continue;
                }

                // The user is already enrolled under this policy. They are disenrolled only when
                // auto reenrollment is on and their info no longer meets the policy under a
                // non-strict check.
                if (user.IsEnrollmentPolicy(policy))
                {
                    if (policy.AutoReenrollmentEnabled && !policy.DoesEnrollmentInfoMeetPolicy(user.EnrollmentInfo, strictCheck: false))
                    {
                        user.UserAsPssOps.DisenrollUserSafe();
                    }

                    continue;
                }

                // A user enrolled under another enabled policy stays there unless this policy has
                // auto reenrollment on. Users whose policy is missing or disabled go on to the
                // steps below.
                if (user.EnrollmentPolicy != null && user.EnrollmentPolicy.Enabled && !policy.AutoReenrollmentEnabled)
                {
                    continue;
                }

                if (policy.QuestionsAndAnswersInfo == null)
                {
                    // In this case we should disenroll
                    user.UserAsPssOps.DisenrollUserSafe();
                    continue;
                }

                // The user is moved to this policy if the existing answers fit it; otherwise they
                // are disenrolled.
                if (policy.DoesEnrollmentInfoMeetPolicy(user.EnrollmentInfo, strictCheck: false))
                {
                    user.UserAsPssOps.ReenrollUser(policy);
                }
                else
                {
                    user.UserAsPssOps.DisenrollUserSafe();
                }
            }
        }

        // Second pass: users found here were outside every enabled policy's scope in the first
        // pass but still carry an enrollment policy DN.
        foreach (var searchResult in FetchEnrolledUserExtendingObjects())
        {
            if (!searchResult.Properties.Contains("adm-ExtendingObjectGuid"))
            {
                continue;
            }

            Guid extendingObjectGuid = new Guid((byte[])searchResult.Properties["adm-ExtendingObjectGuid"].Value);
            // Users already handled in the first pass are matched by their extending-object GUID
            // and skipped.
            if (processedUsersGuids.Contains(extendingObjectGuid))
            {
                continue;
            }

            if (!searchResult.Properties.Contains("adm-PasswordSelfServiceEnrollmentPolicyDN") ||
                !searchResult.Properties.Contains("adm-PasswordSelfServiceEnrollmentInfo"))
            {
                continue;
            }

            var enrollmentPolicyDN = new DN((string)searchResult.Properties["adm-PasswordSelfServiceEnrollmentPolicyDN"].Value);

            bool shouldDisenroll = false;
            // Disenrolls the user when the DN names no current policy or names a disabled one.
            if (policiesMap.TryGetValue(enrollmentPolicyDN, out PasswordSelfServicePolicy temp))
            {
                if (!temp.Enabled)
                {
                    shouldDisenroll = true;
                }
            }
            else
            {
                shouldDisenroll = true;
            }

            if (shouldDisenroll)
            {
                PssUserDecorator.Disenroll(AdmObjectBinder.BindToObject(searchResult));
            }
        }
    }

    public override string ToString()
    {
        return taskName;
    }

    #endregion

    #region Private constants

    private const int pageSize = 500;
    private const string taskName = "AutoEnrollmentTask";

    #endregion

    private static DirectorySearcher CreatePolicyUsersSearcher(PasswordSelfServicePolicy policy)
    {
        // Searches from RootDSE on the backend server, takes results from the policy's activity
        // scope, keeps only user objects and loads just the three properties the loop reads.
        return DirectorySearcherBuilder
            .Default(new AdsPath(BackendInfo.Instance.Server, "RootDSE"))
            .PageSize(pageSize)
            .DoNotCacheResults()
            .SearchResultSourceFactory(policy.ActivityScope.CreateMembersSearchResultSourceFactory())
            .AddPropertiesToLoad("objectGuid", "objectClass", "onPremisesObjectGuid")
            .Criteria(new Criteria().AddType("user"))
            .Build();
    }

    private static Dictionary<DN, PasswordSelfServicePolicy> CreatePoliciesMap(PasswordSelfServicePolicyCollection policies)
    {
        // When two policies share a DN, the first one in the collection wins.
        var map = new Dictionary<DN, PasswordSelfServicePolicy>(policies.Count);
        foreach (PasswordSelfServicePolicy policy in policies)
        {
            if (!map.ContainsKey(policy.PolicyDN))
            {
                map.Add(policy.PolicyDN, policy);
            }
        }

        return map;
    }

    private class ProcessUserItem
    {
        public ProcessUserItem(IPasswordSelfServiceOps userAsPssOps, EnrollmentInfo enrollmentInfo,
            PasswordSelfServicePolicy enrollmentPolicy)
        {
            this.userAsPssOps = userAsPssOps;
            this.enrollmentInfo = enrollmentInfo;
            this.enrollmentPolicy = enrollmentPolicy;
        }

        public EnrollmentInfo EnrollmentInfo
        {
            get { return enrollmentInfo; }
        }

        public PasswordSelfServicePolicy EnrollmentPolicy
        {
            get { return enrollmentPolicy; }
        }

        public IPasswordSelfServiceOps UserAsPssOps
        {
            get { return userAsPssOps; }
        }

        public bool IsEnrollmentPolicy(PasswordSelfServicePolicy policy)
        {
            // Compares by policy GUID, so a renamed or moved policy still counts as the same one.
            return enrollmentPolicy != null && policy.PolicyGuid == enrollmentPolicy.PolicyGuid;
        }

        private readonly IPasswordSelfServiceOps userAsPssOps;
        private readonly EnrollmentInfo enrollmentInfo;
        private readonly PasswordSelfServicePolicy enrollmentPolicy;
    }

    private static ProcessUserItem CreateProcessUserItem(AdmSearchResult searchResult,
        Dictionary<DN, PasswordSelfServicePolicy> policiesMap)
    {
        // Binding can yield an object without self-service operations; that user is then skipped.
        var userAsPssOps = AdmObjectBinder.BindToObject(searchResult) as IPasswordSelfServiceOps;
        if (userAsPssOps == null)
        {
            return null;
        }

        if (!userAsPssOps.IsEnrolled)
        {
            return null;
        }

        EnrollmentInfo enrollmentInfo = userAsPssOps.EnrollmentInfo;
        if (enrollmentInfo == null)
        {
            return null;
        }

        PasswordSelfServicePolicy enrollmentPolicy = GetEnrollmentPolicy(userAsPssOps, policiesMap);
        return new ProcessUserItem(userAsPssOps, enrollmentInfo, enrollmentPolicy);
    }

    private static PasswordSelfServicePolicy GetEnrollmentPolicy(IPasswordSelfServiceOps userAsPssOps,
        Dictionary<DN, PasswordSelfServicePolicy> policyMap)
    {
        // If reading the DN throws a COM error, the user is treated as having no known enrollment
        // policy, as is a DN that is absent from the map.
        string policyDRString;
        try
        {
            policyDRString = userAsPssOps.EnrollmentPolicyDN;
        }
        catch (COMException)
        {
            return null;
        }

        var policyDN = new DN(policyDRString);
        if (!policyMap.TryGetValue(policyDN, out PasswordSelfServicePolicy policy))
        {
            return null;
        }

        return policy;
    }

    private static IEnumerable<AdmSearchResult> FetchEnrolledUserExtendingObjects()
    {
        var criteria = new Criteria();
        // Selects adm-User extending objects whose enrollment policy DN is not empty.
        criteria.AddType("adm-User", new SimpleCriteriaItem()
        {
            Property = "adm-PasswordSelfServiceEnrollmentPolicyDN",
            Operator = "empty",
            Values = { false }
        });

        string[] propNames =
        [
            "objectGuid",
            "objectClass",
            "adm-PasswordSelfServiceEnrollmentPolicyDN",
            "adm-PasswordSelfServiceEnrollmentInfo",
            "adm-ExtendingObjectGuid"
        ];
        return ExtendingObjectFetcher.Instance.FetchExtendingObjects(criteria, propNames, false);
    }
}
