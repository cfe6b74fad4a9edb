/*
 * Manages a sync root directory object whose ownership can be lent to another service host and
 * later given back. LendOwnership moves the owner and saves the previous owner's host name in an
 * extra attribute. ReturnLentOwnership restores that host and clears the saved name. Both stage
 * values with Put through a shared helper, then write only the owner-related attributes in one
 * SetInfoEx call. The class also adds the saved-owner attribute to the base attribute list and
 * supplies an ordering for choosing a successor service.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
	/// <summary>
	/// Provides access to the adm-AzureADDomainSyncRoot adObject in AD DS.
	/// </summary>
	internal class AzureADDomainSyncRoot : CrossServiceSyncRoot
	{
		#region Constructors
		
		public AzureADDomainSyncRoot(IAdmObject targetObject)
			: base(targetObject) { }
	
		public AzureADDomainSyncRoot(IAdmObject targetObject, IAdamInfrastructureQueries infrastructureQueries)
			: base(targetObject, infrastructureQueries) { }
		
		#endregion

		#region Implementation

		/// <summary>
		/// Returns the base attributes followed by the saved-owner attribute, so a base of 4 names
		/// yields 5.
		/// </summary>
		protected override string[] GetAllAttributes()
		{
			string[] baseAttributes = base.GetAllAttributes();

			int i = 0;
			string[] resultAttributes = new string[1 + baseAttributes.Length];

			new ReadOnlySpan<string>(baseAttributes)
				.CopyTo(resultAttributes.AsSpan(i, baseAttributes.Length));
			i += baseAttributes.Length;
			resultAttributes[i] = "adm-SyncRootOriginalOwnerDnsHostName";

			return resultAttributes;
		}

		protected override Comparison<AdaxesServiceMonitoringData> GetComparerForServicesForSuccessor()
		{
			// Sorts by supported schema version first, highest first, then by publish time, newest
			// first; if x maps to 3 and y to 5, the result is positive and y sorts ahead of x.
			return (x, y) =>
			{
				int[] ver = AzureADSyncSchemaUpdates.Instance.ToSupportedSchemaVersions(new Version[] { x.Version, y.Version });
				int result = ver[1].CompareTo(ver[0]);
				if (result != 0)
				{
					return result;
				}
				return DateTime.Compare(y.PublishTimeUtc, x.PublishTimeUtc);
			};
		}
		#endregion

		#region Public Members

		public string OriginalOwnerDnsHostName
		{
			get { return AdsiHelper.GetAttributeValue<string>(TargetObject, "adm-SyncRootOriginalOwnerDnsHostName", null, false); }
			set
			{
				// An empty name is stored as null, which clears the attribute instead of saving an
				// empty string.
				if (string.IsNullOrEmpty(value))
				{
					((IADs)TargetObject).Put("adm-SyncRootOriginalOwnerDnsHostName", null);
				}
				else
				{
					((IADs)TargetObject).Put("adm-SyncRootOriginalOwnerDnsHostName", value);
				}
			}
		}

		public bool LendOwnership(string newOwnerDnsHostName = null)
		{
			// A null argument means the current service takes ownership.
			if (newOwnerDnsHostName == null)
			{
				newOwnerDnsHostName = CurrentServiceDnsHostName;
			}

			string oldOwnerDnsHostName = OwnerServiceDnsHostName;
			if (StringComparer.OrdinalIgnoreCase.Equals(oldOwnerDnsHostName, newOwnerDnsHostName))
			{
				// Nothing is staged or written when the owner already matches, compared
				// case-insensitively.
				return false;
			}

			SetChangeOwnerAttributes(newOwnerDnsHostName);

			// The first saved owner is kept across repeated loans, so a later loan never
			// overwrites it.
			if (string.IsNullOrEmpty(OriginalOwnerDnsHostName))
			{
				OriginalOwnerDnsHostName = oldOwnerDnsHostName;
			}

			CommitChangeOwnerAttributes("adm-SyncRootOriginalOwnerDnsHostName");
			return true;
		}

		public void ReturnLentOwnership()
		{
			string oldOwnerDnsHostName = OriginalOwnerDnsHostName;
			if (string.IsNullOrEmpty(oldOwnerDnsHostName))
			{
				return;
			}

			string newOwnerDnsHostName = OwnerServiceDnsHostName;

			// The owner is reset only when it differs, but the saved name is cleared and committed
			// in both cases.
			if (!StringComparer.OrdinalIgnoreCase.Equals(newOwnerDnsHostName, oldOwnerDnsHostName))
			{
				SetChangeOwnerAttributes(oldOwnerDnsHostName);
			}

			OriginalOwnerDnsHostName = null;
			
			CommitChangeOwnerAttributes("adm-SyncRootOriginalOwnerDnsHostName");
		}

		#endregion

		#region Helpers

		private void SetChangeOwnerAttributes(string ownerDnsHostName)
		{
			OwnerServiceDnsHostName = ownerDnsHostName;
			((IADs)TargetObject).Put("adm-SyncRootLastAccessTime", DateTime.UtcNow);
			((IADs)TargetObject).Put("adm-SyncRootOwnerPermanent", false);

			((IADs)TargetObject).Put("adm-SyncRootLastChangeOwnerTime", DateTime.UtcNow);
		}

		/// <summary>
		/// Commits the five fixed owner attributes plus any extra names passed in.
		/// </summary>
		private void CommitChangeOwnerAttributes(params string[] additionalAttrs)
		{
			List<string> attributes = new List<string>(5 + additionalAttrs?.Length ?? 0)
			{
				"adm-SyncRootOwnerDnsHostName",
				"adm-SyncRootOwnerDN",
				"adm-SyncRootLastAccessTime",
				"adm-SyncRootLastChangeOwnerTime",
				"adm-SyncRootOwnerPermanent",
			};
			if (!additionalAttrs.IsNullOrEmpty())
			{
				attributes.AddRange(additionalAttrs);
			}
			((IAdmTop)TargetObject).SetInfoEx(attributes.ToArray());
		}

		#endregion
	}
}
