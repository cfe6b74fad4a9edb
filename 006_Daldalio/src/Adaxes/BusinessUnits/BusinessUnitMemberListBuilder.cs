/*
 * Collects the members of a business unit as rules are applied in turn. Each include adds or
 * overwrites a GUID entry with an optional path, and each exclude removes one, so the result
 * depends on call order. GUID keys are compared by content. BuildMemberGuids and BuildMembers then
 * read the accumulated set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
	public sealed class BusinessUnitMemberListBuilder : AdmMarshalByRefObject, IAdmBusinessUnitMemberListBuilder
	{
		/// <summary>
		/// Created on first use with a content comparer, so two arrays holding the same bytes are
		/// one key.
		/// </summary>
		private Dictionary<byte[], AdsPath> memberGuids = null;
		private readonly ClientContext clientContext;
		private readonly bool pipelined;
		private readonly CancellationToken cancellationToken;

		public BusinessUnitMemberListBuilder(ClientContext clientContext, bool pipelined, CancellationToken cancellationToken)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
			this.cancellationToken = cancellationToken;
		}

		#region IAdmBusinessUnitMemberListBuilder Members

		public void Include(byte[] guidBytes, String path)
		{
			IncludeWithAdsPath(guidBytes, new AdsPath(path));
		}

		public void Exclude(byte[] guidBytes)
		{
			// Removing a GUID that was never included does nothing.
			MemberGuids.Remove(guidBytes);
		}

		public object[] BuildMemberGuids()
		{
			object[] result = new object[MemberGuids.Count];
			int i = 0;
			foreach (var kvp in MemberGuids)
			{
				result[i++] = kvp.Key;
			}

			return result;
		}

		public IAdmBusinessUnitMembers BuildMembers()
		{
			BusinessUnitMembers result = new BusinessUnitMembers(MemberGuids.Count, ClientContext, Pipelined);
			foreach (var kvp in MemberGuids)
			{
				cancellationToken.ThrowIfCancellationRequested();
				// The path is preferred for later binding; the GUID bytes are the fallback when no
				// path was given.
				object memberPath = kvp.Value != null ? (object) kvp.Value : kvp.Key;
				result.Members.Add(new BusinessUnitMembers.BusinessUnitMemberInfo(memberPath));
			}

			return result;
		}

		#endregion

		#region Internal members

		internal int MemberCount
		{
			get
			{
				return MemberGuids.Count;
			}
		}

		#endregion
		
		Dictionary<byte[], AdsPath> MemberGuids
		{
			get
			{
				if (memberGuids == null)
					memberGuids = new Dictionary<byte[], AdsPath>(ByteArrayComparer.Default);
				return memberGuids;
			}
		}

		ClientContext ClientContext
		{
			get
			{
				return clientContext;
			}
		}

		bool Pipelined
		{
			get
			{
				return pipelined;
			}
		}

		internal void IncludeWithAdsPath(byte[] guidBytes, AdsPath path)
		{
			// Accounts that the unmanaged-accounts cache reports are never added.
			if (UnmanagedAccountsCache.Instance.IsAccountUnmanaged(guidBytes))
				return;

			// Indexer assignment replaces the path for a GUID already present rather than adding a
			// duplicate.
			MemberGuids[guidBytes] = path;
		}
	}
}
