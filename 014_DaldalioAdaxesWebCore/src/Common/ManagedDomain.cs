/*
 * Describes one managed domain: its names, naming context, functional level, status, Exchange
 * organization types and recycle bin and on-premises Exchange flags. The constructor always
 * requires a name, and requires the other names when the status has one particular value. Equals
 * compares names case-insensitively together with the enum and flag values. Guid takes no part in
 * equality, so two domains differing only by Guid are equal. GetHashCode uses the same
 * case-insensitive string hashing, so case variants of a name hash alike.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public class ManagedDomain
	{
		private Guid guid;
		private string name;
		private string netbiosName;
		private string forestName;
		private ADM_MANAGEDDOMAINSTATUS_ENUM status;
		private string defaultNamingContext;
		private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode;
		private ADM_EXCHANGE_ORGTYPE_ENUM? availableExchangeOrganizationTypes;
		private bool isRecycleBinEnabled;

		private bool isExchangeOnPremise;

		public ManagedDomain(Guid guid, string name, string netbiosName, string forestName,
			ADM_MANAGEDDOMAINSTATUS_ENUM status, string defaultNamingContext, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode,
			ADM_EXCHANGE_ORGTYPE_ENUM? availableExchangeOrganizationTypes, bool isRecycleBinEnabled, bool isExchangeOnPremise)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

			// Only when the status is numerically 2 must the NetBIOS name, forest name and default
			// naming context be non-empty; with other statuses they may be null.
			if (status == (ADM_MANAGEDDOMAINSTATUS_ENUM)2)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(netbiosName, nameof(netbiosName));
				ExceptionHelper.ThrowIfNullOrEmpty(forestName, nameof(forestName));
				ExceptionHelper.ThrowIfNullOrEmpty(defaultNamingContext, nameof(defaultNamingContext));
			}

			this.guid = guid;
			this.name = name;
			this.netbiosName = netbiosName;
			this.forestName = forestName;
			this.status = status;
			this.defaultNamingContext = defaultNamingContext;
			this.mode = mode;
			this.availableExchangeOrganizationTypes = availableExchangeOrganizationTypes;
			this.isRecycleBinEnabled = isRecycleBinEnabled;
			this.isExchangeOnPremise = isExchangeOnPremise;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Any non-ManagedDomain object, and null, fail this cast and give false.
			var other = obj as ManagedDomain;
			if (other == null)
			{
				return false;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(Name, other.Name))
			{
				return false;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(NetbiosName, other.NetbiosName))
			{
				return false;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(ForestName, other.ForestName))
			{
				return false;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(DefaultNamingContext, other.DefaultNamingContext))
			{
				return false;
			}

			if (Mode != other.Mode)
			{
				return false;
			}

			if (AvailableExchangeOrganizationTypes != other.AvailableExchangeOrganizationTypes)
			{
				return false;
			}

			if (IsRecycleBinEnabled != other.IsRecycleBinEnabled)
			{
				return false;
			}

			if (Status != other.Status)
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Starts from a fixed seed and XORs each part in. Null strings are skipped, so a null
			// and a missing name contribute nothing.
			int result = 1342463109;
			if (Name != null)
			{
				result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
			}

			if (NetbiosName != null)
			{
				result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(NetbiosName);
			}

			if (ForestName != null)
			{
				result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(ForestName);
			}

			if (DefaultNamingContext != null)
			{
				result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(DefaultNamingContext);
			}

			result ^= Mode.GetHashCode();
			result ^= Status.GetHashCode();
			if (AvailableExchangeOrganizationTypes != null)
			{
				// Hashes the nullable wrapper, which for a value equals the underlying enum's
				// hash.
				result ^= AvailableExchangeOrganizationTypes.GetHashCode();
			}

			result ^= IsRecycleBinEnabled.GetHashCode();
			result ^= IsExchangeOnPremise.GetHashCode();
			return result;
		}

		public Guid Guid => guid;
		public string Name => name;
		public string NetbiosName => netbiosName;
		public string ForestName => forestName;
		public ADM_MANAGEDDOMAINSTATUS_ENUM Status => status;
		public string DefaultNamingContext => defaultNamingContext;
		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode => mode;

		/// <summary>
		/// The only settable member; changing it alters Equals and GetHashCode, so an instance used
		/// as a hash key would then be looked up under a different hash.
		/// </summary>
		public ADM_EXCHANGE_ORGTYPE_ENUM? AvailableExchangeOrganizationTypes
		{
			set => availableExchangeOrganizationTypes = value;
			get => availableExchangeOrganizationTypes;
		}

		public bool IsRecycleBinEnabled => isRecycleBinEnabled;

		/// <summary>
		/// Left out of Newtonsoft JSON output.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsExchangeOnPremise => isExchangeOnPremise;
	}
}
