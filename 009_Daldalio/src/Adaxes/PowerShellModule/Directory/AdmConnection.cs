/*
 * Directory connection that opens every object through an IAdmService rather than a direct bind,
 * using "Adaxes" paths on the connection's server. OpenObject and the object adapter wrap returned
 * ADSI objects in AdmObjectAdapter, so later container calls stay on this connection. A search is
 * set up from its settings only when enumeration starts, and its results are read by polling the
 * service iterator. Group membership takes two steps: read a GUID list attribute, then search for
 * those GUIDs from the virtual root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class AdmConnection : AdsConnection
	{
		public AdmConnection(string server, System.Net.NetworkCredential credential,
			IAdmService adaxesService)
			: base(server, credential)
		{ this.adaxesService = adaxesService; }

		/// <summary>
		/// The new connection shares this one's credential and service object; only the server name
		/// differs.
		/// </summary>
		public override AdsConnection CreateConnectionToAnotherServer(string server)
		{ return new AdmConnection(server, Credential, AdaxesService); }

		public override AdsObjectAdapter OpenObject(string objectPath, int flags)
		{
			return new AdmObjectAdapter(CreateAdsPath(objectPath), this, flags);
		}

		/// <summary>
		/// Without a credential, null user name and password are passed to the service.
		/// </summary>
		public override IADs OpenAdsObject(string objectPath, int flags)
		{
			string userName = null;
			string password = null;

			if (Credential != null)
			{
				userName = NetworkCredentialHelper.ExtractUserName(Credential);
				password = Credential.Password;
			}

			var path = CreateAdsPath(objectPath);
			// The flags pass through unchanged. The cast to IADs throws if the service returns
			// another type.
			return (IADs)AdaxesService.OpenObject(path.ToString(), userName, password, flags);
		}

		public override DirectoryObjectSearcher CreateSearcher(string baseObjectPath)
		{ return new AdmDirectoryObjectSearcher(baseObjectPath, this); }

		public override AdsMembershipManager CreateMembershipManager()
		{
			return new AdmMembershipManager(this);
		}

		public IAdmService AdaxesService
		{ get { return adaxesService; } }

		private AdsPath CreateAdsPath(string objectPath)
		{ return new AdsPath("Adaxes", Server, objectPath); }

		private readonly IAdmService adaxesService;

		#region AdmDirectoryObjectSearcher

		private class AdmDirectoryObjectSearcher : DirectoryObjectSearcher
		{
			public AdmDirectoryObjectSearcher(string baseObjectPath, AdmConnection connection)
				: base(baseObjectPath, connection)
			{ }

			/// <summary>
			/// No search runs here. Each GetEnumerator call on the returned enumerable opens a new
			/// searcher and searches again, so enumerating twice queries twice.
			/// </summary>
			public override IEnumerable<AdmSearchResult> ExecuteSearch()
			{ return new SearchResultEnumerable(this); }

			#region SearchResultEnumerable

			private class SearchResultEnumerable : IEnumerable<AdmSearchResult>
			{
				public SearchResultEnumerable(AdmDirectoryObjectSearcher searcher)
				{
					this.searcher = searcher;
				}

				public IEnumerator<AdmSearchResult> GetEnumerator()
				{
					// The base object is opened through the connection and must be an
					// IAdmDirectorySearcher, or the cast throws.
					IAdmDirectorySearcher searcher =
						(IAdmDirectorySearcher)this.searcher.Connection.OpenAdsObject(
						this.searcher.Settings.BaseObjectPath, 1);
					searcher.CacheResults = false;
					// PageSize and SizeLimit of 0 count as unset and leave the searcher's own
					// values in place.
					if (this.searcher.Settings.PageSize != 0)
					{ searcher.PageSize = this.searcher.Settings.PageSize; }
					// The loaded-property list is copied into an array because SetPropertiesToLoad
					// takes a string array.
					string[] propertiesToLoad =
						new string[this.searcher.Settings.PropertiesToLoad.Count];
					this.searcher.Settings.PropertiesToLoad.CopyTo(propertiesToLoad, 0);
					searcher.SetPropertiesToLoad(propertiesToLoad);
					// Chasing turns on both external and subordinate referrals; otherwise referral
					// chasing is turned off.
					if (this.searcher.Settings.ChaseReferrals)
					{
						searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.
							ADS_CHASE_REFERRALS_EXTERNAL | ADS_CHASE_REFERRALS_ENUM.
							ADS_CHASE_REFERRALS_SUBORDINATE;
					}
					else
					{
						searcher.ReferralChasing =
							ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
					}
					searcher.Criteria = this.searcher.Settings.Criteria;
					searcher.SearchScope =
						ConvertSearchScope(this.searcher.Settings.SearchScope);
					if (this.searcher.Settings.SizeLimit != 0)
					{ searcher.SizeLimit = this.searcher.Settings.SizeLimit; }
					// Tombstone and VirtualRoot are only switched on here; false leaves the
					// searcher's values unchanged.
					if (this.searcher.Settings.Tombstone)
					{ searcher.Tombstone = true; }
					if (this.searcher.Settings.VirtualRoot)
					{ searcher.VirtualRoot = true; }

					return new SearchResultEnumerator(searcher.ExecuteSearch());
				}

				IEnumerator IEnumerable.GetEnumerator()
				{ return this.GetEnumerator(); }

				private readonly AdmDirectoryObjectSearcher searcher;

				#region SearchResultEnumerator

				/// <summary>
				/// Adapts the service iterator to IEnumerator. It owns the iterator and releases it
				/// on Dispose.
				/// </summary>
				private sealed class SearchResultEnumerator : IEnumerator<AdmSearchResult>
				{
					public SearchResultEnumerator(IAdmSearchResultIterator iterator)
					{
						this.iterator = iterator;
					}

					public void Dispose()
					{
						Dispose(true);
						GC.SuppressFinalize(this);
					}

					/// <summary>
					/// A false MoveNext from the iterator does not mean the end. While
					/// IsSearchCompleted is false, the loop sleeps 10 ms and asks again, so the
					/// caller's thread blocks until a result arrives or the search completes.
					/// </summary>
					public bool MoveNext()
					{
						while (true)
						{
							if (iterator.MoveNext()) return true;
							else if (iterator.IsSearchCompleted) return false;

							System.Threading.Thread.Sleep(10);
						}
					}

					public void Reset()
					{ iterator.Reset(); }

					object IEnumerator.Current
					{
						get
						{ return this.Current; }
					}

					public AdmSearchResult Current
					{
						get
						{ return iterator.Current; }
					}

					/// <summary>
					/// Clearing the field makes a second Dispose do nothing.
					/// </summary>
					private void Dispose(bool disposing)
					{
						if (disposing && this.iterator != null)
						{
							iterator.Dispose();
							iterator = null;
						}
					}

					private IAdmSearchResultIterator iterator;
				}

				#endregion
			}

			#endregion

			/// <summary>
			/// Any value other than Base, OneLevel or Subtree throws ArgumentOutOfRangeException.
			/// </summary>
			private static ADS_SCOPEENUM ConvertSearchScope(ADSearchScope adSearchScope)
			{
				switch (adSearchScope)
				{
					case ADSearchScope.Base:
						return ADS_SCOPEENUM.ADS_SCOPE_BASE;
					case ADSearchScope.OneLevel:
						return ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
					case ADSearchScope.Subtree:
						return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
					default:
						throw new ArgumentOutOfRangeException("adSearchScope");
				}
			}
		}

		#endregion

		#region AdmObjectAdapter

		/// <summary>
		/// Wraps an ADSI object obtained through the service. The container methods rewrap each
		/// returned IADs in a new adapter on the same connection. The Adm interfaces are forwarded
		/// by casting the wrapped object, which throws if it lacks them.
		/// </summary>
		private class AdmObjectAdapter : AdsObjectAdapter, IAdmLastOperationOps,
			IAdmPropertyList
		{
			public AdmObjectAdapter(AdsPath path, AdmConnection connection,
				int openAdsObjectFlags)
				: base(path, connection, openAdsObjectFlags)
			{ }

			public AdmObjectAdapter(IADs adsObject, AdmConnection connection)
				: base(adsObject, connection)
			{ }

			#region IADsContainer Members

			public override IEnumerator GetEnumerator()
			{
				foreach (IADs item in ((IADsContainer)AdsObject))
				{
					yield return new AdmObjectAdapter(item, (AdmConnection)Connection);
				}
			}

			public override object GetObject(string className, string relativeName)
			{
				return new AdmObjectAdapter(
					(IADs)((IADsContainer)AdsObject).GetObject(className, relativeName),
					(AdmConnection)Connection);
			}

			public override object Create(string className, string relativeName)
			{
				return new AdmObjectAdapter(
					(IADs)((IADsContainer)AdsObject).Create(className, relativeName),
					(AdmConnection)Connection);
			}

			public override object CopyHere(string sourcePath, string newName)
			{
				return new AdmObjectAdapter(
					(IADs)((IADsContainer)AdsObject).CopyHere(sourcePath, newName),
					(AdmConnection)Connection);
			}

			public override object MoveHere(string sourceName, string newName)
			{
				return new AdmObjectAdapter(
					(IADs)((IADsContainer)AdsObject).MoveHere(sourceName, newName),
					(AdmConnection)Connection);
			}

			#endregion

			#region IADsDeleteOps

			public override void DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM flags)
			{
				((IADsDeleteOps)AdsObject).DeleteObject(flags);
			}

			#endregion

			#region IAdmPropertyList Members

			public void CopyTo(IAdmPropertyList target)
			{
				((IAdmPropertyList)AdsObject).CopyTo(target);
			}

			public int GetPropertyItemMask(string propName)
			{
				return ((IAdmPropertyList)AdsObject).GetPropertyItemMask(propName);
			}

			public void PutPropertyItemMask(string propName, int propMask)
			{
				((IAdmPropertyList)AdsObject).PutPropertyItemMask(propName, propMask);
			}

			#endregion

			public IAdmOperationInfo GetLastOperationInfo()
			{
				return ((IAdmLastOperationOps)AdsObject).GetLastOperationInfo();
			}

			public override void UpdateAdsPath()
			{
				((IAdmTop)AdsObject).UpdateAdsPath();
			}

			/// <summary>
			/// Support is probed with PingPasswordSelfServiceOps. Any exception from the ping
			/// counts as unsupported and ends in the same NotSupportedException as a missing
			/// interface.
			/// </summary>
			public override PasswordSelfServiceOps GetPasswordSelfServiceOps(
				string objectPath)
			{
				var psOps = AdsObject as IAdmPasswordSelfServiceOps;
				if (psOps != null)
				{
					try
					{
						psOps.PingPasswordSelfServiceOps();
					}
					catch (Exception)
					{
						psOps = null;
					}
				}
				if (psOps == null)
				{ throw new NotSupportedException(Strings.ErrorServiceNotSupportFeature); }
				return new PasswordSelfServiceOps(psOps);
			}

			/// <summary>
			/// Returns the wrapped object itself when it implements IAccountTokenOps.
			/// </summary>
			public override IAccountTokenOps GetAccountTokenOps()
			{
				var tokenOps = AdsObject as IAccountTokenOps;
				if (tokenOps != null)
				{ return tokenOps; }
				throw new NotSupportedException(Strings.ErrorServiceNotSupportFeature);
			}
		}

		#endregion

		#region AdmMembershipManager

		private class AdmMembershipManager : AdsMembershipManager
		{
			public AdmMembershipManager(AdmConnection connection)
				: base(connection)
			{ }

			public override IEnumerable<AdmSearchResult> GetGroupMembers(string groupPath,
				bool includeIndirectMembers, ICollection<string> propertiesToFetch)
			{
				object[] memberGuids = null;
				using (AdsObjectAdapter group = Connection.OpenObject(groupPath))
				{
					// Indirect membership reads adm-MembersGuid; direct membership reads
					// adm-DirectMembersGuid.
					string attribute = (includeIndirectMembers) ?
						"adm-MembersGuid" :
						"adm-DirectMembersGuid";

					// E_ADS_PROPERTY_NOT_FOUND means the attribute is absent and is treated as no
					// members; every other COM error is rethrown. The group object is disposed
					// before the search starts.
					try
					{
						memberGuids = (object[])group.GetEx(attribute);
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
						if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
						{ throw; }
					}
				}
				// With no GUIDs an empty result is returned without a search, so no filter is ever
				// built with no values.
				if (memberGuids == null || memberGuids.Length == 0)
				{ return Array.Empty<AdmSearchResult>(); }

				// The search starts at RootDSE with VirtualRoot, subtree scope and pages of 500.
				// The requested properties are loaded only when a list is given.
				var searcher = Connection.CreateSearcher("RootDSE");
				if (propertiesToFetch != null)
				{ searcher.Settings.PropertiesToLoad.AddRange(propertiesToFetch); }

				searcher.Settings.Criteria = BuildSearchFilter(memberGuids);
				searcher.Settings.SearchScope = ADSearchScope.Subtree;
				searcher.Settings.PageSize = 500;
				searcher.Settings.VirtualRoot = true;
				return searcher.ExecuteSearch();
			}

			/// <summary>
			/// Mirrors GetGroupMembers with adm-MemberOfGuid or adm-DirectMemberOfGuid. No page
			/// size is set here, and GetEnumerator passes the settings' value on only if it is
			/// nonzero.
			/// </summary>
			public override IEnumerable<AdmSearchResult> GetParentGroups(string principalPath,
				bool includeIndirectParentGroups, ICollection<string> propertiesToFetch)
			{
				object[] parentGuids = null;
				using (AdsObjectAdapter principal = Connection.OpenObject(principalPath))
				{
					string attribute = (includeIndirectParentGroups) ?
						"adm-MemberOfGuid" :
						"adm-DirectMemberOfGuid";

					try
					{
						parentGuids = (object[])principal.GetEx(attribute);
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
						if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
						{ throw; }
					}
				}

				if (parentGuids == null || parentGuids.Length == 0)
				{ return Array.Empty<AdmSearchResult>(); }

				var searcher = Connection.CreateSearcher("RootDSE");
				if (propertiesToFetch != null)
				{ searcher.Settings.PropertiesToLoad.AddRange(propertiesToFetch); }

				searcher.Settings.Criteria = BuildSearchFilter(parentGuids);
				searcher.Settings.SearchScope = ADSearchScope.Subtree;
				searcher.Settings.VirtualRoot = true;
				return searcher.ExecuteSearch();
			}

			/// <summary>
			/// Builds one objectGuid equality item whose values are joined with OR, registered
			/// under type "*". For example, three GUIDs match any object whose objectGuid equals
			/// one of the three.
			/// </summary>
			private static Criteria BuildSearchFilter(object[] objectGuids)
			{
				var containGuidsFilter = new SimpleCriteriaItem()
				{
					Property = "objectGuid",
					Operator = "eq",
					ValueLogicalOperator = LogicalOperator.Or
				};
				// Each element must be a byte array, or the foreach cast throws.
				foreach (byte[] guidBytesBase64 in objectGuids)
				{ containGuidsFilter.AddValue(guidBytesBase64); }

				var criteria = new Criteria();
				criteria.AddType("*", containGuidsFilter);
				return criteria;
			}
		}

		#endregion
	}
}
