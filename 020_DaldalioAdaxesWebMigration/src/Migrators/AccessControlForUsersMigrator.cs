/*
 * Converts an ASP.NET authorization rule collection into Web UI access control settings.
 * MigrateCore gathers user and role names from every allow rule and every deny rule, then derives
 * one access control type from the deny side. It stores the allowed and denied names as object
 * references. The "*" and "?" wildcards are dropped from the name lists, but a "*" in any deny
 * rule's users turns the type into allow-specific. SetDefaultsCore resets the same three settings
 * to allow-all with no specific items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Configuration;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class AccessControlForUsersMigrator: MigratorBase
	{
		private IAdmWebUIAccessControlSettings target;


		public AccessControlForUsersMigrator(
			IAdmWebUIAccessControlSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
		}


		/// <summary>
		/// The source must be an AuthorizationRuleCollection, or the cast throws
		/// InvalidCastException.
		/// </summary>
		protected override void MigrateCore(object source)
		{
			AuthorizationRuleCollection rules =
				(AuthorizationRuleCollection)source;

			var allowedUsers = new List<string>();
			var allowedRoles = new List<string>();

			var deniedUsers = new List<string>();
			var deniedRoles = new List<string>();
			var deniedAnonymous = false;
			
			// Rule order is not kept: each list collects names from every rule with that action,
			// so an allow rule after a deny rule carries no extra weight.
			foreach (AuthorizationRule accessRule in rules)
			{
				switch (accessRule.Action)
				{
					case AuthorizationRuleAction.Deny:
						deniedUsers.AddRange(GetPrincipalsList(accessRule.Users));
						deniedRoles.AddRange(GetPrincipalsList(accessRule.Roles));
						// Once any deny rule lists "*" among its users, the flag stays true for
						// the remaining rules.
						deniedAnonymous = deniedAnonymous || accessRule.Users.Contains("*");
						break;
					case AuthorizationRuleAction.Allow:
						allowedUsers.AddRange(GetPrincipalsList(accessRule.Users));
						allowedRoles.AddRange(GetPrincipalsList(accessRule.Roles));
						break;
				}
			}			
						
			using (new SectionMark("AccessControlType"))
			{
				// Examples: allow "alice" plus deny "*" gives allow-specific, with alice in the
				// allowed items. Deny "bob" alone gives deny-specific. No deny names gives
				// allow-all, and any allowed names are still written below.
				if (deniedAnonymous)
				{
					target.AccessControlType =
						ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.adwatAllowSpecific;
				}
				else if (deniedUsers.Count > 0 || deniedRoles.Count > 0)
				{
					target.AccessControlType =
						ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.adwatDenySpecific;
				}
				else
				{
					target.AccessControlType =
						ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.adwatAllowAll;
				}
			}

			using (new SectionMark("AllowedSpecificItems"))
			{
				var allowedItems = new List<IAdmObjectReference>();
				allowedItems.AddRange(GetObjectReferencesList(allowedUsers));
				allowedItems.AddRange(GetObjectReferencesList(allowedRoles));
				
				// With no names, the target's current AllowedSpecificItems is left as it is rather
				// than cleared.
				if (allowedItems.Count > 0)
				{
					target.AllowedSpecificItems = allowedItems.ToArray();
				}
			}
			
			using (new SectionMark("DeniedSpecificItems"))
			{
				var deniedItems = new List<IAdmObjectReference>();
				deniedItems.AddRange(GetObjectReferencesList(deniedUsers));
				deniedItems.AddRange(GetObjectReferencesList(deniedRoles));
				
				if (deniedItems.Count > 0)
				{
					target.DeniedSpecificItems = deniedItems.ToArray();
				}
			}
		}


		protected override void SetDefaultsCore()
		{
			using (new SectionMark("AccessControlType"))
			{
				target.AccessControlType =
					ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.adwatAllowAll;
			}

			using (new SectionMark("AllowedSpecificItems"))
			{
				target.AllowedSpecificItems = null;
			}

			using (new SectionMark("DeniedSpecificItems"))
			{
				target.DeniedSpecificItems = null;
			}
		}


		/// <summary>
		/// Each name becomes a reference carrying only UnknownObjectId, so names are passed on as
		/// raw text and are not resolved here.
		/// </summary>
		private List<IAdmObjectReference> GetObjectReferencesList(
			List<string> principalsList)
		{
			List<IAdmObjectReference> references =
				new List<IAdmObjectReference>();

			foreach (string principalName in principalsList)
			{
				AdmObjectReference reference = new AdmObjectReference();

				reference.UnknownObjectId = principalName;
				references.Add(reference);
			}

			return references;
		}
		

		/// <summary>
		/// Matching is ordinal, so only exact "*" and "?" are skipped; other names, including
		/// duplicates, are kept in order.
		/// </summary>
		private List<string> GetPrincipalsList(
			StringCollection principalsCollection)
		{
			List<string> siList = new List<string>();

			foreach (string principalName in principalsCollection)
			{
				if (StringComparer.Ordinal.Equals(principalName, "*"))
					continue;

				if (StringComparer.Ordinal.Equals(principalName, "?"))
					continue;

				siList.Add(principalName);
			}

			return siList;
		}
	}
}
