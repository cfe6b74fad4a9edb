using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents the Exchange admin group. Exposes IAdmExchangeAdministrativeGroup
	/// interface for programmatic access.
	/// </summary>
	[ComVisible(true)]
	public class AdmExchangeAdministrativeGroupPipelined :
		AdmContainerPipelined, IAdmExchangeAdministrativeGroup
	{

		#region Public construction

		/// <summary>
		/// Accepts only the non-pipelined Exchange admin group and hands it to the container base,
		/// so this wrapper always sits over an object of that type.
		/// </summary>
		public AdmExchangeAdministrativeGroupPipelined(AdmExchangeAdministrativeGroup nonPipelinedObject) :
			base(nonPipelinedObject)
		{

		}

		#endregion

		#region IAdmExchangeAdministrativeGroup Members

		/// <summary>
		/// Gets the name of the Exchange admin group.
		/// </summary>
		public string GroupName
		{
			// Every member passes this pipelined wrapper, not the wrapped object, to
			// AdmExchangeHelper, so the wrapper holds no state of its own.
			get { return AdmExchangeHelper.GetObjectName(this); }
		}

		/// <summary>
		/// Indicates whether the current Exchange admin group is the default one in Exchange Organization.
		/// </summary>
		public bool IsDefaultGroup
		{
            get { return AdmExchangeHelper.IsAdminGroupDefault(this); }
		}

		/// <summary>
		/// Returns the list of Exchange Servers which belong to the current Exchange admin group.
		/// </summary>
		/// <returns>List of objects of class exchangeExchangeServer</returns>
		public Interop.Adsi.IAdmObjects GetExchangeServers()
		{
            return AdmExchangeHelper.GetExchangeServers(this);
		}

		/// <summary>
		/// Exposes the group's full display name, which AdmExchangeHelper builds on each call.
		/// </summary>
		public string BuildFullDisplayName()
		{
			return AdmExchangeHelper.BuildAdminGroupFullDisplayName(this);
		}

		#endregion

	}
}
