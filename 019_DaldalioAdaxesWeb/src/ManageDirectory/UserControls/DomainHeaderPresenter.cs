/*
 * Presents a domain's header: its functional level, its forest's name and functional level, its
 * manager and, where the user may raise either level, the higher levels to offer. Load runs the
 * base header load, then the domain step, then the forest step. Each step stores the level it read
 * in a field, and the list of higher levels starts one step above that stored level. The two raise
 * methods write the chosen level to the domain object or to the forest's cross-reference container
 * and commit with SetInfo. They then display the result and redirect to the current URL, so the
 * page reloads with fresh values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

 namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public class DomainHeaderPresenter : SimpleDirectoryObjectHeaderPresenter<IDomainHeaderControl>
	{
		public DomainHeaderPresenter(IDomainHeaderControl view) : base(view)
		{
		}


		public override void Load()
		{
			//loads general info
			base.Load();

			//loads domain info
			LoadDomainInformation();

			//loads forest info
			LoadForestInformation();
		}


		public void RaiseDomainFunctionalLevel(int level)
		{
			try
			{
				IAdmDomain admDomain = (IAdmDomain)View.TargetObjectInfo.AdmObject;
				ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevelEnum = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)level;
				admDomain.DomainFunctionalLevel = functionalLevelEnum;
				((IADs)admDomain).SetInfo();

				OperationResult operationResult = OperationResult.CreateSuccessOperationResult(
					AdsiHelper.GetLastOperationInfo(View.TargetObjectInfo.AdmObject));

				//displays the operation result
				View.Page.DisplayResult(operationResult);
			}
			catch (COMException comEx)
			{
				//initializes the operation result
				OperationResult operationResult = OperationResult.CreateErrorOperationResult(comEx,
					AdsiHelper.GetLastOperationInfo(View.TargetObjectInfo.AdmObject));

				//displays the operation result
				View.Page.DisplayResult(operationResult);
			}
			// Success and failure both end in a redirect to the raw request URL, so the page
			// reloads and shows the level as it now stands beside the displayed result.
			View.Context.Response.Redirect(View.Context.Request.RawUrl);
		}


		public void RaiseForestFunctionalLevel(int level)
		{
			ADM_FOREST_FUNCTIONAL_LEVEL_ENUM functionalLevelEnum = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)level;
			// Declared outside the try so the catch can tell whether the container was reached; if
			// getting it failed, the error result carries no operation info.
			IAdmCrossRefContainer forestCrossRef = null;
			try
			{
				IAdmDomain admDomain = (IAdmDomain)View.TargetObjectInfo.AdmObject;
				forestCrossRef = admDomain.ForestCrossRefContainer;
				forestCrossRef.ForestFunctionalLevel = functionalLevelEnum;
				((IADs)forestCrossRef).SetInfo();

				OperationResult operationResult = OperationResult.CreateSuccessOperationResult(
					AdsiHelper.GetLastOperationInfo(forestCrossRef));

				//displays the operation result
				View.Page.DisplayResult(operationResult);
			}
			catch (COMException comEx)
			{
				IAdmOperationInfo lastOperationInfo = null;
				if (forestCrossRef != null)
					lastOperationInfo = AdsiHelper.GetLastOperationInfo(forestCrossRef);

				//initializes the operation result
				OperationResult operationResult = OperationResult.CreateErrorOperationResult(comEx,
					lastOperationInfo);

				//displays the operation result
				View.Page.DisplayResult(operationResult);
			}
			View.Context.Response.Redirect(View.Context.Request.RawUrl);
		}


		public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
				throw new ArgumentNullException("propertiesToLoad");

			base.AddPropertiesToLoad(propertiesToLoad);
			// The domain details use nTMixedDomain and msDS-Behavior-Version; managedBy is read by
			// DetermineManagedByPath.
			propertiesToLoad.Add("nTMixedDomain");
			propertiesToLoad.Add("msDS-Behavior-Version");

			propertiesToLoad.Add("managedBy");
			propertiesToLoad.Add("masteredBy");
		}


		/// <summary>
		/// Allows raising only when msDS-Behavior-Version is among the properties the current user
		/// may modify on the given object, compared case-insensitively; an empty list gives false.
		/// Both the domain object and the forest cross-reference container are checked this way.
		/// </summary>
		private static bool CanBehaviorVersionBeModified(IAdmTop admTop)
		{
			//asks for allowed to modify properties
			IAdmAllowedOperationsInfo modifyInfo = (IAdmAllowedOperationsInfo)admTop;
			string[] propertiesAllowedToModify = (string[])modifyInfo.PropertiesAllowedToModify;

			//loads info if direct modification of the behavior version property is allowed
			for (int i = 0; i < propertiesAllowedToModify.Length; i++)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(propertiesAllowedToModify[i], "msDS-Behavior-Version"))
				{
					return true;
				}
			}

			//no info found
			return false;
		}


		private void LoadDomainInformation()
		{
			IAdmDomain admDomain = (IAdmDomain)View.TargetObjectInfo.AdmObject;

			//gets the domain level
			try
			{
				// If reading the level throws, the field keeps its earlier value and the label
				// shows Unknown, but the checks below still run.
				domainFunctionalLevel = admDomain.DomainFunctionalLevel;
				View.DomainFunctionalLevel = ConvertDomainFunctionalLevelToString(domainFunctionalLevel);
			}
			catch (COMException)
			{
				View.DomainFunctionalLevel = ManageDirectoryStrings.Unknown;
			}

			//manages the controls according to the current level
			if (domainFunctionalLevel == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008)
			{
				// The 2008 level is treated as the highest, so no raise is offered; for any other
				// level the offer depends on the user's write access.
				View.CanRaiseDomainFunctionalLevel = false;
			}
			else
			{
				//checks if the behavior version may be modified
				View.CanRaiseDomainFunctionalLevel = CanBehaviorVersionBeModified(View.TargetObjectInfo.AdmObject);
			}
			if (View.CanRaiseDomainFunctionalLevel)
			{
				ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM allowedLevel;
				object additionalInfo;
				// CanRaiseFunctionalLevel reports the highest level the domain can reach, plus
				// additional info that is cast to a string array for the view.
				admDomain.CanRaiseFunctionalLevel(out allowedLevel, out additionalInfo);

				string[] additionalInfoArray = (string[])additionalInfo;
				Dictionary<int, string> allowedLevels = new Dictionary<int, string>();
				// Walks each integer level from one above the current level up to and including
				// the allowed level, keyed by its integer value; if the allowed level is not
				// higher, the list stays empty.
				for (int level = (int)domainFunctionalLevel + 1; level <= (int)allowedLevel; ++level)
				{
					ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM currentLevel = (ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM)level;

					//the mixed mode is removed from the list
					if (currentLevel != ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED)
					{
						//skip the interim level
						if (currentLevel == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM)
							continue;

						allowedLevels.Add(level, ConvertDomainFunctionalLevelToString(currentLevel));
					}
				}

				RaiseDomainFunctionalLevelInfo raiseLevelInfo = new RaiseDomainFunctionalLevelInfo(
					allowedLevels, additionalInfoArray);

				View.DataBindRaiseDomainLevelInfo(raiseLevelInfo);
			}

			// Set whether or not raising is allowed, because the manager link does not depend on
			// the level.
			View.ManagedByPath = DetermineManagedByPath(View.TargetObjectInfo);
		}


		private static string ConvertDomainFunctionalLevelToString(ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level)
		{
			switch (level)
			{
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED: return ManageDirectoryStrings.Windows2000Mixed;
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE: return ManageDirectoryStrings.Windows2000Native;
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM: return ManageDirectoryStrings.Windows2003Interim;
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003: return ManageDirectoryStrings.Windows2003;
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008: return ManageDirectoryStrings.Windows2008;
				// Levels without a case fall back to the general Unknown text instead of the
				// ManageDirectory one used when reading fails.
				default: return Strings.Unknown;
			}
		}


		private AdsPath DetermineManagedByPath(BoundDirectoryObjectInfo targetObjectInfo)
		{
			string managedBy = targetObjectInfo.GetPropertyValue<string>("managedBy");

			// An unset managedBy yields no path; otherwise the stored DN is paired with the server
			// of the domain's own path, so the link resolves through the same server.
			if (managedBy == null)
				return null;
			else
				return new AdsPath(View.TargetObjectInfo.Path.Server, managedBy);
		}

	
		private void LoadForestInformation()
		{
			// Gets the forest name
			View.Forest = DetermineForestName();

			//encapsulates the object
			IAdmDomain admDomain = (IAdmDomain)View.TargetObjectInfo.AdmObject;

			IAdmCrossRefContainer forestCrossRef;
			// Each failure point returns early with Unknown and no raise option, so the level
			// check and the raise check run only once both the container and its level were read.
			try
			{
				forestCrossRef = admDomain.ForestCrossRefContainer;
			}
			catch (COMException)
			{
				View.ForestFunctionalLevel = ManageDirectoryStrings.Unknown;
				View.CanRaiseForestFunctionalLevel = false;
				return;
			}

			//gets the forest level
			try
			{
				forestFunctionalLevel = forestCrossRef.ForestFunctionalLevel;
				View.ForestFunctionalLevel = ConvertForestLevelToString(forestFunctionalLevel);
			}
			catch (COMException)
			{
				View.ForestFunctionalLevel = ManageDirectoryStrings.Unknown;
				View.CanRaiseForestFunctionalLevel = false;
				return;
			}

			//manages the controls
			if (forestFunctionalLevel == ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008)
			{
				View.CanRaiseForestFunctionalLevel = false;
			}
			else
			{
				//checks if the behavior version may be modified
				View.CanRaiseForestFunctionalLevel = CanBehaviorVersionBeModified(forestCrossRef);
			}


			if (View.CanRaiseForestFunctionalLevel)
			{
				ADM_FOREST_FUNCTIONAL_LEVEL_ENUM allowedLevel;
				object dc2000, dc2003Interim, dc2003;
				// Besides the highest reachable level, the call returns three values that are
				// passed to the view as string arrays alongside the level list.
				forestCrossRef.CanRaiseForestFunctionalLevel(out allowedLevel, out dc2000, out dc2003Interim,
					out dc2003);

				Dictionary<int, string> allowedLevels = new Dictionary<int, string>();
				int currentLevel = (int)forestFunctionalLevel;
				int allowedLevelIndex = (int)allowedLevel;

				// Same walk as the domain list, except that only the interim level is skipped.
				for (int levelIndex = currentLevel + 1; levelIndex <= allowedLevelIndex; levelIndex++)
				{
					ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level = (ADM_FOREST_FUNCTIONAL_LEVEL_ENUM)levelIndex;
					if (level != ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM)
						allowedLevels.Add(levelIndex, ConvertForestLevelToString(level));
				}

				RaiseForestFunctionalLevelInfo raiseLevelInfo = new RaiseForestFunctionalLevelInfo(
					allowedLevels, (string[])dc2000, (string[])dc2003Interim, (string[])dc2003);

				View.DataBindRaiseForestLevelInfo(raiseLevelInfo);
			}
		}


		private static string ConvertForestLevelToString(ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level)
		{
			switch (level)
			{
				case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000: return ManageDirectoryStrings.Windows2000;
				case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM: return ManageDirectoryStrings.Windows2003Interim;
				case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003: return ManageDirectoryStrings.Windows2003;
				case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008: return ManageDirectoryStrings.Windows2008;
				default: return Strings.Unknown;
			}
		}

		
		private string DetermineForestName()
		{
			// Extracts the domain name from the domain's DN and returns the first forest whose
			// domain list contains it, compared case-insensitively; with no match the forest name
			// shows as Unknown.
			ManagedDomainCache forestCache = new ManagedDomainCache(NearestService);
			Adaxes.Ldap.DN dn = new Adaxes.Ldap.DN(View.TargetObjectInfo.Path.DN);
			string domainName = Transform.ExtractDomainNameFromDN(dn);
			IEnumerable<ManagedForest> forests = forestCache.GetForests();

			foreach (var forest in forests)
			{
			    foreach (var domain in forest.Domains)
			    {
			        if (StringComparer.OrdinalIgnoreCase.Equals(domainName, domain.Name))
			        {
			            return forest.Name;
			        }    
			    }
			}

		    return ManageDirectoryStrings.Unknown;
		}


		/// <summary>
		/// Both fields are filled during Load and read by the later checks that build the list of
		/// higher levels.
		/// </summary>
		private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM domainFunctionalLevel;
		private ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestFunctionalLevel;
	}
}
