using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Provides a presenter for a controls that displays detailed information on a domain.
    /// </summary>
    public class DomainHeaderPresenter : SimpleDirectoryObjectHeaderPresenter<IDomainHeaderControl>
    {
        /// <summary>
        /// This field is set in Load and used later by DetermineManagedByPath and
        /// DetermineForestName, so those methods require Load to have run first.
        /// </summary>
        private AdsPath targetObjectPath;

        /// <summary>
        /// These keep their default values when reading the level throws, and the later comparisons
        /// use them as they stand.
        /// </summary>
        private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM domainFunctionalLevel;
        private ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestFunctionalLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainHeaderPresenter"/> class.
        /// </summary>
        /// <param name="view">An <see cref="IDomainHeaderControl"/> instance.</param>
        public DomainHeaderPresenter(IDomainHeaderControl view) : base(view)
        {
        }

        /// <inheritdoc/>
        /// <exception cref="COMException">
        /// An error has occurred when working with ADSI.
        /// Further information is provided in the <see cref="COMException.ErrorCode"/> property.
        /// </exception>
        public override void Load()
        {
            // The base Load runs first so that the snapshot used below is available; the Snapshot
            // property throws if no snapshot was created.
            base.Load();

            targetObjectPath = new AdsPath(View.TargetObjectContext.Snapshot.AdsPath);

            View.Name = Transform.ExtractDomainNameFromDN(new DN(targetObjectPath.DN));
            LoadDomainInformation();
            // Domain information is loaded before forest information, and both use
            // targetObjectPath, which is set just above.
            LoadForestInformation();
        }

        /// <summary>
        /// Raises the functional level of the domain.
        /// </summary>
        /// <param name="level">A value from the <see cref="ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM"/> enumeration.</param>
        public void RaiseDomainFunctionalLevel(int level)
        {
            // Success and failure both end with View.Reload, so the displayed levels and raise
            // options are re-read after any attempt.
            try
            {
                IAdmDomain domain = (IAdmDomain)View.TargetObjectContext.DirectoryObject;
                // The integer comes from the view's list, whose keys are the enum values built in
                // LoadDomainInformation.
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM newLevel = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)level;
                domain.DomainFunctionalLevel = newLevel;
                ((IADs)domain).SetInfo();

                OperationResult result = new OperationResult(null, AdsiHelper.GetLastOperationInfo(View.TargetObjectContext.DirectoryObject));
                View.DisplayResult(result);
            }
            catch (COMException e)
            {
                OperationResult result = new OperationResult(e, AdsiHelper.GetLastOperationInfo(View.TargetObjectContext.DirectoryObject));
                View.DisplayResult(result);
            }
            // The reload runs outside the try block. An exception other than COMException skips it
            // and propagates.
            View.Reload();
        }

        /// <summary>
        /// Raises the functional level of the forest, to which the domain belongs.
        /// </summary>
        /// <param name="level">A value from the <see cref="ADM_FOREST_FUNCTIONAL_LEVEL_ENUM"/> enumeration.</param>
        public void RaiseForestFunctionalLevel(int level)
        {
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM newLevel = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)level;

            IAdmCrossRefContainer crossRefContainer = null;

            try
            {
                // If getting the cross-reference container throws, crossRefContainer stays null
                // and no operation info is available for the result.
                crossRefContainer = ((IAdmDomain)View.TargetObjectContext.DirectoryObject).ForestCrossRefContainer;

                crossRefContainer.ForestFunctionalLevel = newLevel;

                ((IADs)crossRefContainer).SetInfo();
                OperationResult result = new OperationResult(null, AdsiHelper.GetLastOperationInfo(crossRefContainer));
                View.DisplayResult(result);
            }
            catch (COMException e)
            {
                IAdmOperationInfo operationInfo = null;
                if (crossRefContainer != null)
                    operationInfo = AdsiHelper.GetLastOperationInfo(crossRefContainer);
                OperationResult result = new OperationResult(e, operationInfo);
                View.DisplayResult(result);
            }
            View.Reload();
        }


        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><paramref name="propertiesToLoad"/> is <b>null</b>.</exception>
        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            // The null check happens before the base call so that neither the base nor this method
            // adds to a null collection.
            if (propertiesToLoad == null)
                throw new ArgumentNullException("propertiesToLoad");

            base.AddPropertiesToLoad(propertiesToLoad);
            // These attributes are requested so that they are part of the snapshot; managedBy is
            // read from the snapshot by DetermineManagedByPath.
            propertiesToLoad.Add("nTMixedDomain");
            propertiesToLoad.Add("msDS-Behavior-Version");
            propertiesToLoad.Add("managedBy");
            propertiesToLoad.Add("masteredBy");

        }


        /// <summary>
        /// Determines if the <b>msDS-Behavior-Version</b> attribute
        /// of the specified <see cref="IAdmTop"/> object can be modified.
        /// </summary>
        /// <param name="admTop">An <see cref="IAdmTop"/> object to check the attribute in.</param>
        /// <returns>
        /// If the <paramref name="admTop"/> has the attribute that can be modified,
        /// <b>true</b> is returned; otherwise, <b>false</b>.
        /// </returns>
        private static bool CanBehaviorVersionBeModified(IAdmTop admTop)
        {
            // Modifiability is decided by the permission list for this object; the attribute name
            // is compared without regard to case.
            IAdmAllowedOperationsInfo info = (IAdmAllowedOperationsInfo)admTop;
            string[] propNames = (string[])info.PropertiesAllowedToModify;
            for (int i = 0; i < propNames.Length; ++i)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(propNames[i], "msDS-Behavior-Version"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the domain information.
        /// </summary>
        private void LoadDomainInformation()
        {
            IADsPropertyList targetPropertyList = View.TargetObjectContext.Snapshot.PropertyList;

            IAdmDomain domain = (IAdmDomain)View.TargetObjectContext.DirectoryObject;

            try
            {
                // If this read fails, domainFunctionalLevel keeps its previous value, which is
                // then used in the checks below.
                domainFunctionalLevel = domain.DomainFunctionalLevel;
                View.DomainFunctionalLevel = ConvertDomainFunctionalLevelToString(domainFunctionalLevel);
            }
            catch (COMException)
            {
                View.DomainFunctionalLevel = ManageDirectoryStrings.Unknown;
            }

            // The highest level this code can name cannot be raised further, so the permission
            // check is skipped.
            if (domainFunctionalLevel == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008)
            {
                View.CanRaiseDomainFunctionalLevel = false;
            }
            else
            {
                View.CanRaiseDomainFunctionalLevel = CanBehaviorVersionBeModified(View.TargetObjectContext.DirectoryObject);
            }
            if (View.CanRaiseDomainFunctionalLevel)
            {
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM levelsToRaiseTo;
                object messages;
                // The messages are returned as an object and cast to string[]; the cast throws if
                // they come back in another form.
                domain.CanRaiseFunctionalLevel(out levelsToRaiseTo, out messages);

                string[] warnings = (string[])messages;

                Dictionary<int, string> items = new Dictionary<int, string>();
                // Levels are enumerated by integer value from one above the current level up to
                // the reported maximum, inclusive. For example, current 0 with maximum 3 tries 1,
                // 2 and 3 and then drops the skipped values below.
                for (int level = (int)domainFunctionalLevel + 1; level <= (int)levelsToRaiseTo; ++level)
                {
                    ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM enumLevel = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)level;
                    switch (enumLevel)
                    {
                    // The mixed and interim levels are never offered as raise targets, even when
                    // they fall inside the range.
                    case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
                    case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM:
                        continue;
                    }

                    items.Add(level, ConvertDomainFunctionalLevelToString(enumLevel));
                }

                RaiseDomainFunctionalLevelInfo raiseDomainInfo = new RaiseDomainFunctionalLevelInfo(items, warnings);
                View.DataBindRaiseDomainLevelInfo(raiseDomainInfo);
            }

            // The managed-by path is set even when the level could not be read.
            View.ManagedByPath = DetermineManagedByPath(targetPropertyList);
        }

        /// <summary>
        /// Converts the specified functional level of a domain to its friendly textual representation.
        /// </summary>
        /// <param name="level">A value from the <see cref="ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM"/> enumeration.</param>
        /// <returns>A string that describes the value of the <paramref name="level"/> argument in friendly terms.</returns>
        private static string ConvertDomainFunctionalLevelToString(ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level)
        {
            switch (level)
            {
            case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
                return ManageDirectoryStrings.Windows2000Mixed;
            case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE:
                return ManageDirectoryStrings.Windows2000Native;
            case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM:
                return ManageDirectoryStrings.Windows2003Interim;
            case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003:
                return ManageDirectoryStrings.Windows2003;
            case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008:
                return ManageDirectoryStrings.Windows2008;
            default:
                return Strings.Unknown;
            }
        }

        /// <summary>
        /// Determines the path to the owner of the currently displayed directory object.
        /// </summary>
        /// <param name="targetPropertyList">
        /// A <see cref="IADsPropertyList"/> object with the properties of the currently displayed
        /// directory object.
        /// </param>
        /// <returns>An <see cref="AdsPath"/> instance that denotes the owner of the object.</returns>
        private AdsPath DetermineManagedByPath(IADsPropertyList targetPropertyList)
        {
            string managedBy = AdsiHelper.GetSinglePropertyValue<string>(targetPropertyList, "managedBy");
            if (managedBy == null)
                return null;
            // managedBy holds only a DN, so the path reuses the server of the domain's own path.
            // For example, server dc1 with DN CN=x gives a path on dc1 to CN=x.
            return new AdsPath(targetObjectPath.Server, managedBy);
        }

        /// <summary>
        /// Loads the forest information.
        /// </summary>
        private void LoadForestInformation()
        {
            View.Forest = DetermineForestName();

            IAdmDomain domain = (IAdmDomain)View.TargetObjectContext.DirectoryObject;
            IAdmCrossRefContainer crossRefContainer;
            try
            {
                // If the container cannot be reached, the forest level is shown as unknown and
                // raising is disabled.
                crossRefContainer = domain.ForestCrossRefContainer;
            }
            catch (COMException)
            {
                View.ForestFunctionalLevel = ManageDirectoryStrings.Unknown;
                View.CanRaiseForestFunctionalLevel = false;
                return;
            }

            try
            {
                forestFunctionalLevel = crossRefContainer.ForestFunctionalLevel;
                View.ForestFunctionalLevel = ConvertForestLevelToString(forestFunctionalLevel);
            }
            catch (COMException)
            {
                View.ForestFunctionalLevel = ManageDirectoryStrings.Unknown;
                View.CanRaiseForestFunctionalLevel = false;
                return;
            }

            if (forestFunctionalLevel == ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008)
            {
                View.CanRaiseForestFunctionalLevel = false;
            }
            else
            {
                View.CanRaiseForestFunctionalLevel = CanBehaviorVersionBeModified(crossRefContainer);
            }
            if (View.CanRaiseForestFunctionalLevel)
            {
                ADM_FOREST_FUNCTIONAL_LEVEL_ENUM levelsToRaiseTo;
                object warnings, unupgradedDomains, upgradedDomains;
                // The out values are COM variants; the string[] casts below throw if any of them
                // comes back as something else.
                crossRefContainer.CanRaiseForestFunctionalLevel(out levelsToRaiseTo, out warnings, out unupgradedDomains, out upgradedDomains);
                Dictionary<int, string> items = new Dictionary<int, string>();
                int currentLevel = (int)forestFunctionalLevel;
                int canRaiseTo = (int)levelsToRaiseTo;

                // This works the same way as the domain range: from one above the current level up
                // to the maximum, inclusive, leaving out only the interim level.
                for (int level = currentLevel + 1; level <= canRaiseTo; ++level)
                {
                    ADM_FOREST_FUNCTIONAL_LEVEL_ENUM enumLevel = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)level;
                    if (enumLevel == ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM)
                        continue;
                    items.Add(level, ConvertForestLevelToString(enumLevel));
                }

                RaiseForestFunctionalLevelInfo raiseForestInfo = new RaiseForestFunctionalLevelInfo(items, (string[])warnings, (string[])unupgradedDomains, (string[])upgradedDomains);
                View.DataBindRaiseForestLevelInfo(raiseForestInfo);
            }
        }


        /// <summary>
        /// Converts the specified functional level of a forest to its friendly textual representation.
        /// </summary>
        /// <param name="level">A value from the <see cref="ADM_FOREST_FUNCTIONAL_LEVEL_ENUM"/> enumeration.</param>
        /// <returns>A string that describes the value of the <paramref name="level"/> argument in friendly terms.</returns>
        private static string ConvertForestLevelToString(ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level)
        {
            switch (level)
            {
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000:
                    return ManageDirectoryStrings.Windows2000;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM:
                    return ManageDirectoryStrings.Windows2003Interim;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003:
                    return ManageDirectoryStrings.Windows2003;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008:
                    return ManageDirectoryStrings.Windows2008;
                default:
                    return Strings.Unknown;
            }
        }

        /// <summary>
        /// Determines the name of the forest to which the domain being presented belongs.
        /// </summary>
        /// <returns>If the name was successfully determined, the forest name; otherwise, the corresponding message.</returns>
        private string DetermineForestName()
        {
            // The forest is found by matching domain names from the DN against the managed domain
            // cache, compared without regard to case. The first forest that contains the domain
            // wins.
            ManagedDomainCache domainCache = new ManagedDomainCache(View.ExecutionContext.NearestService);
            DN dn = new DN(targetObjectPath.DN);
            string ourDomain = Transform.ExtractDomainNameFromDN(dn);

            ICollection<ManagedForest> forests = domainCache.GetForests();

            foreach (ManagedForest forest in forests)
            {
                foreach (ManagedDomain domain in forest.Domains)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(ourDomain, domain.Name))
                        return forest.Name;
                }
            }

            // The fallback is a display string, not null, so callers always receive text.
            return ManageDirectoryStrings.Unknown;
        }
    }
}
