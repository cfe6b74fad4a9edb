/*
 * Adds the client-context host and the UI host to a password self-service report record. The base
 * record keeps the event date, user and enrollment policy.
 */
using System;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	/// <exclude />
	[Serializable]
	public class AdmPasswordSelfServiceHostReportRecord : AdmPasswordSelfServiceReportRecord, IAdmPasswordSelfServiceHostReportRecord
	{
		private PssReportHostInfo hostInfo;

		/// <summary>
		/// The host info must be non-null for GetHostInfo to work, because it reads hostInfo
		/// without a check.
		/// </summary>
		internal AdmPasswordSelfServiceHostReportRecord(
			DateTime? eventDate,
			PssReportUserInfo userInfo,
			PssReportPolicyInfo enrollmentPolicyInfo,
			PssReportHostInfo hostInfo)
			: base(eventDate, userInfo, enrollmentPolicyInfo)
		{
			this.hostInfo = hostInfo;
		}

		/// <exclude />
		public void GetHostInfo(out string clientContextHostArg, out string uiHostArg)
		{
			clientContextHostArg = hostInfo.ClientContextHost;
			uiHostArg = hostInfo.UIHost;
		}
	}
}
