namespace Daldalio.Adaxes.Web.Common
{
				using System;

using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Utils;

	using ADM_MANAGEDDOMAINSTATUS_ENUM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM;
	using ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM;

	/// <summary>
	/// Describes the domain which is managed by Adaxes Service.
	/// </summary>
	public class ManagedDomain
		: IComparable<ManagedDomain>
	{
		private string name;
		private string netbiosName;
		private ADM_MANAGEDDOMAINSTATUS_ENUM status;
		private string defaultNamingContext;
		private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode;
		private bool isExchangeSupported;
		private bool isDefaultContextBindable;


		/// <summary>
		/// Initializes a new instance of the <see cref="ManagedDomain"/> class.
		/// </summary>
		/// <param name="name">Display name.</param>
		/// <param name="netbiosName">NetBIOS name.</param>
		/// <param name="status">Domain status.</param>
		/// <param name="defaultNamingContext">Default naming context (distinguished name).</param>
		/// <param name="mode">Domain mode.</param>
		/// <param name="isExchangeSupported">Is Exchange Server supported for accounts from the domain.</param>
		/// <param name="isDefaultContextBindable">Is default context bindable.</param>
		public ManagedDomain(string name, string netbiosName, ADM_MANAGEDDOMAINSTATUS_ENUM status, string defaultNamingContext, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode, bool isExchangeSupported, bool isDefaultContextBindable)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			// A NetBIOS name and naming context are required only for a domain in normal status;
			// in any other status they may be null.
			if (status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(defaultNamingContext, "defaultNamingContext");
				ExceptionHelper.ThrowIfNullOrEmpty(netbiosName, "netbiosName");
			}

			this.name = name;
			this.netbiosName = netbiosName;
			this.status = status;
			this.defaultNamingContext = defaultNamingContext;
			this.mode = mode;
			this.isExchangeSupported = isExchangeSupported;
			this.isDefaultContextBindable = isDefaultContextBindable;
		}


		/// <summary>
		/// Compares current <see cref="ManagedDomain"/> to another one.
		/// </summary>
		/// <param name="other"><see cref="ManagedDomain"/> to compare current with.</param>
		/// <returns>Comparison result.</returns>
		public int CompareTo(ManagedDomain other)
		{
			if (other == null)
			{
				// Any instance sorts after null.
				return 1;
			}

			// Fields are compared in a fixed order, names without regard to case, with status
			// last, so equal instances agree on every field.
			int result = StringComparer.OrdinalIgnoreCase.Compare(Name, other.Name);
			if (result != 0)
			{
				return result;
			}

			result = StringComparer.OrdinalIgnoreCase.Compare(NetbiosName, other.NetbiosName);
			if (result != 0)
			{
				return result;
			}

			result = StringComparer.OrdinalIgnoreCase.Compare(DefaultNamingContext, other.DefaultNamingContext);
			if (result != 0)
			{
				return result;
			}

			result = mode.CompareTo(other.Mode);
			if (result != 0)
			{
				return result;
			}

			result = isExchangeSupported.CompareTo(other.IsExchangeSupported);
			if (result != 0)
			{
				return result;
			}

			result = isDefaultContextBindable.CompareTo(other.isDefaultContextBindable);
			if (result != 0)
			{
				return result;
			}


			// Status is compared even after all other fields match, so two domains that differ
			// only in status are not equal.
			result = Status.CompareTo(other.Status);

			return result;
		}


		/// <summary>
		/// Compares current <see cref="ManagedDomain"/> to another object.
		/// </summary>
		/// <param name="obj">Object to compare current instance with.</param>
		/// <returns>Comparison result.</returns>
		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			// The test below checks obj and not other, so an object of another type reaches
			// CompareTo with a null other and returns false through the result 1.
			var other = obj as ManagedDomain;
			if (obj == null)
			{
				return false;
			}
			else 
			{
				return this.CompareTo(other) == 0;
			}
		}

		/// <summary>
		/// Returns hash code.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			// Null names are skipped because they may be absent for domains not in normal status;
			// the other fields are mixed in with XOR.
			int hashCode = 1342463109;

			if (this.Name != null)
			{
				// The case-insensitive hash matches CompareTo, so instances that compare equal
				// give the same hash code.
				hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
			}

			if (this.NetbiosName != null)
			{
				hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.NetbiosName);
			}

			if (this.DefaultNamingContext != null)
			{
				hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.DefaultNamingContext);
			}

			hashCode ^= this.mode.GetHashCode();
			hashCode ^= this.Status.GetHashCode();
			hashCode ^= this.IsExchangeSupported.GetHashCode();
			hashCode ^= this.IsDefaultContextBindable.GetHashCode();

			return hashCode;
		}


		/// <summary>
		/// Display name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// NetBIOS name.
		/// </summary>
		public string NetbiosName
		{
			get
			{
				return this.netbiosName;
			}
		}

		/// <summary>
		/// Domain status.
		/// </summary>
		public ADM_MANAGEDDOMAINSTATUS_ENUM Status
		{
			get
			{
				return this.status;
			}
		}
		
		/// <summary>
		/// Default naming context (distinguished name).
		/// </summary>
		public string DefaultNamingContext
		{
			get
			{
				return this.defaultNamingContext;
			}
		}

		/// <summary>
		/// Domain mode.
		/// </summary>
		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode
		{
			get
			{
				return this.mode;
			}
		}

		/// <summary>
		/// Is Exchange Server supported for accounts from the domain.
		/// </summary>
		public bool IsExchangeSupported
		{
			get
			{
				return this.isExchangeSupported;
			}
		}

		/// <summary>
		/// Is default context bindable.
		/// </summary>
		public bool IsDefaultContextBindable
		{
			get
			{
				return this.isDefaultContextBindable;
			}
		}


		/// <summary>
		/// Binds to managed domain's object.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns>Instance of <see cref="IAdmManagedDomain"/>.</returns>
		public IAdmManagedDomain BindToObject(IHttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// The path is built under the ManagedDomains configuration container of the nearest
			// service.
			IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
			string managedDomainsContainerPath = service.Backend.GetConfigurationContainerPath(
				"ManagedDomains");

			AdsPath containerAdsPath = new AdsPath(managedDomainsContainerPath);
			// The child is named by a dc RDN built from the display name, so Name must match the
			// stored object's name.
			Rdn nameRdn = new Rdn("dc", Name);

			AdsPath domainAdsPath = containerAdsPath.CreateChildPath(nameRdn.ToString());

			return AdmObjectFactory.GetObject<IAdmManagedDomain>(domainAdsPath, context, default(ADS_AUTHENTICATION_ENUM));
		}
	}
}
