/*
 * Adds a status column for managed domains. GetRawValue loads only adspath, resolves the domain
 * info through GetDomainInfoFromSearchResult using the service context, and stores its status as
 * an int. FormatValue converts the int back to ADM_MANAGEDDOMAINSTATUS_ENUM and maps it to a
 * localized label. This column never groups its values.
 */
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnManagedDomainStatus

	internal class VirtualColumnManagedDomainStatus : VirtualColumn
	{
		#region Overrides

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnStatus);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Int32;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new[] { "adspath" };
		}

		/// <summary>
		/// The status is stored as an int rather than the enum, matching the Int32 syntax; rows
		/// with no domain info give null.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			IAdmManagedDomainInfo managedDomainInfo = GetDomainInfoFromSearchResult(searchResult, context.ServiceContext);
			if (managedDomainInfo == null)
			{
				return null;
			}
			return (int)managedDomainInfo.Status;
		}

		/// <summary>
		/// Statuses with no resource mapping fall back to the enum's ToString, which is its member
		/// name or, for an undefined value, the number itself.
		/// </summary>
		public override string FormatValue(object value)
		{
			ADM_MANAGEDDOMAINSTATUS_ENUM? managedDomainStatus = ConvertToManagedDomainStatus(value);
			if (managedDomainStatus == null)
			{
				return null;
			}

			InjectableResourceId? injectableResourceId = GetInjectableResourceId(managedDomainStatus.Value);
			if (injectableResourceId == null)
			{
				return managedDomainStatus.ToString();
			}
			return LocalizationContext.Current.GetString(injectableResourceId.Value);
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The value is unboxed as int, so it must be the boxed int produced by GetRawValue; any
		/// other boxed type throws InvalidCastException.
		/// </summary>
		private static ADM_MANAGEDDOMAINSTATUS_ENUM? ConvertToManagedDomainStatus(object value)
		{
			return value == null ? null : (ADM_MANAGEDDOMAINSTATUS_ENUM?)((int)value);
		}

		/// <summary>
		/// Only the operating, inactive and unregistered statuses have localized labels; every
		/// other status returns null.
		/// </summary>
		private static InjectableResourceId? GetInjectableResourceId(ADM_MANAGEDDOMAINSTATUS_ENUM managedDomainStatus)
		{
			switch (managedDomainStatus)
			{
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING:
					return InjectableResourceId.DomainStatusOperational;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE:
					return InjectableResourceId.DomainStatusInactive;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED:
					return InjectableResourceId.DomainStatusUnregistered;
				default:
					return null;
			}
		}

		#endregion
	}
	#endregion
}
