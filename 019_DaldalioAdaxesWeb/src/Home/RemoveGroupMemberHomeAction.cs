/*
 * Implements the "remove from group" action. It picks the prompt texts, removes one target from
 * one group through AdsiHelper, and narrows the group search to groups whose member attribute
 * holds a selected target. A target can appear in a group either by its own DN or as a foreign
 * security principal. So the filter ORs the targets' DNs with DNs built from each target's
 * objectSid under CN=ForeignSecurityPrincipals in every managed domain. If that SID lookup fails,
 * the filter still covers the plain DNs.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Reports;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents the home page action "Remove Member From Group".
	/// </summary>
	public class RemoveGroupMemberHomeAction : ChangeGroupMemberHomeAction
	{
		#region Constructor
		public RemoveGroupMemberHomeAction(Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo,
			GroupSelectionInfo groupSelectionInfo)
			: base(id, name, targetObjectSelectionInfo, groupSelectionInfo)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="RemoveGroupMemberHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The config element of the home page action.</param>
		/// <param name="context">The current HTTP context wrapper object.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="actionElement"/> == <see langword="null"/></para>
		/// <para>-or-</para>
		/// <para><paramref name="context"/> == <see langword="null"/></para>
		/// </exception>
		/// <exception cref="AdsiException">
		/// <para>An AD error occured while performing the operation.</para>
		/// </exception>
		/// <exception cref="ComException">
		/// <para>A COM component failed to create an instance of some class.</para>
		/// </exception>
		public RemoveGroupMemberHomeAction(RemoveGroupMemberHomeActionElement actionElement, IHttpContext context)
			: base(actionElement, context)
		{
		}
		#endregion

		#region Public members

		/// <summary>
		/// The text is chosen on two axes: whether several targets may be picked, then forced group
		/// before multiple groups before a single group. For example, multiple targets, no forced
		/// group and multiple groups gives SelectObjectsRemoveGroups.
		/// </summary>
		public override string SelectTargetObjectControlTitle
		{
			get
			{
				if (this.AllowMultipleSelection)
				{
					if (this.GroupSelectionInfo.ForcedSelectedGroupPath != null)
						return Strings.SelectObjectsRemoveTheGroup;
					else if (this.GroupSelectionInfo.AllowMultipleSelection)
						return Strings.SelectObjectsRemoveGroups;
					else
						return Strings.SelectObjectsRemoveGroup;
				}
				else
				{
					if (this.GroupSelectionInfo.ForcedSelectedGroupPath != null)
						return Strings.SelectObjectRemoveTheGroup;
					else if (this.GroupSelectionInfo.AllowMultipleSelection)
						return Strings.SelectObjectRemoveGroups;
					else
						return Strings.SelectObjectRemoveGroup;
				}

			}
		}

		

		/// <summary>
		/// Same 2x2 choice as the target title, but with no forced-group case: target multiplicity
		/// first, then group multiplicity.
		/// </summary>
		public override string SelectGroupControlTitle
		{
			get
			{
				if (this.AllowMultipleSelection)
				{
					if (this.GroupSelectionInfo.AllowMultipleSelection)
						return Strings.SelectGroupsRemoveObjectsFrom;
					else
						return Strings.SelectGroupRemoveObjectsFrom;
				}
				else
				{
					if (this.GroupSelectionInfo.AllowMultipleSelection)
						return Strings.SelectGroupsRemoveObjectFrom;
					else
						return Strings.SelectGroupRemoveObjectFrom;
				}

			}
		}

		protected override string NoGroupsForObjectsErrorMessage
		{
			get { return Strings.ErrorNoGroupsRemoveObjects; }
		}

		protected override string NoGroupsForObjectErrorMessage
		{
			get { return Strings.ErrorNoGroupsRemoveObjectTemplate; }
		}

		public override OperationResult Execute(IAdmGroup group, string targetObjectPath)
		{
			// Delegates to AdsiHelper with null as the third argument and returns its
			// OperationResult unchanged.
			return AdsiHelper.RemoveGroupMember(group, targetObjectPath, null);
		}

		
		#endregion

		#region Private members

		protected override string GetActionSpecificSearchGroupFilter(IList<string> targetObjectPaths, IHttpContext context)
		{
			if (targetObjectPaths == null)
				throw new ArgumentNullException("targetObjectPaths");

			if (context == null)
				throw new ArgumentNullException("context");

			IList<string> fspDNs;
			try
			{
				// Any exception while collecting foreign security principal DNs is swallowed and
				// replaced by an empty list, so the group search degrades to matching direct DNs
				// only.
				fspDNs = GetFspDNs(targetObjectPaths, context);
			}
			catch (Exception)
			{
				// getting the security principals has failed, don't care
				fspDNs = new string[0];
			}

			// The capacity covers every DN that can be added: one per target path plus all foreign
			// security principal DNs.
			List<string> dns = new List<string>(fspDNs.Count + targetObjectPaths.Count);

			foreach (string path in targetObjectPaths)
			{
				// Only the Path part of each AdsPath goes into the member conditions.
				AdsPath adsPath = new AdsPath(path);
				dns.Add(adsPath.Path);
			}
						
			dns.AddRange(fspDNs);

			// Returns null instead of an OR over zero values when there are no targets and no
			// foreign security principal DNs.
			if (dns.Count == 0)
				return null;
			else
				return FilterBuilder.CombineWithOr("member", dns);
		}

		/// <summary>
		/// Produces one DN per domain per target that has objectSid. With 2 managed domains and 3
		/// targets carrying a SID, it returns 6 DNs, and targets without the attribute are skipped.
		/// </summary>
		private static List<string> GetFspDNs(IList<string> targetObjecPaths, IHttpContext context)
		{
			IList<DirectoryObjectInfo> infos = DirectoryObjectSearcher.SearchObjects(
				targetObjecPaths,
				new string[] { "objectSid" },
				null,
				context);

			List<string> dns = new List<string>();
			ManagedDomainCache cache = new ManagedDomainCache(context);
			foreach (ManagedDomain domain in cache.GetDomains(true))
			{
				DN baseDN = new DN(domain.DefaultNamingContext);
				baseDN.AddLeaf("CN=ForeignSecurityPrincipals");

				foreach (DirectoryObjectInfo info in infos)
				{
					if (info.Contains("objectSid"))
					{
						// Only the first objectSid value is used, parsed from byte offset 0.
						byte[] objectsSidData = (byte[])info["objectSid"][0];
						Sid objectSid = new Sid(objectsSidData, 0);
						DN dn = new DN(baseDN);
						// The cn RDN is the SID's string form, placed under the domain's
						// ForeignSecurityPrincipals container.
						dn.AddLeaf(new Rdn("cn", objectSid.ToString()));
						dns.Add(dn.ToString());
					}
				}
			}

			return dns;
		}

		#endregion
	}
}
