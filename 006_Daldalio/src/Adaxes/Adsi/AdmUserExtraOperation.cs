/*
 * Base for an extra operation on a user: the user and credential provider are set once at
 * construction for subclasses to use, and each subclass implements Execute.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Logging;

namespace Daldalio.Adaxes.Adsi
{
	abstract class AdmUserExtraOperation
	{
		AdmUser user;
		IAdmObjectOperationCredentialProvider credentialProvider;

		protected AdmUserExtraOperation(AdmUser user, IAdmObjectOperationCredentialProvider credentialProvider)
		{
			this.user = user;
			this.credentialProvider = credentialProvider;
		}

		/// <summary>
		/// Created once per instance and returned by reference, so entries added through LogEntries
		/// accumulate in this same list.
		/// </summary>
		private List<AdmExecutionLogEntry> logEntries = new List<AdmExecutionLogEntry>();
		public List<AdmExecutionLogEntry> LogEntries
		{
			get
			{
				return this.logEntries;
			}
		}

		protected AdmUser User
		{
			get
			{
				return this.user;
			}
		}

		protected IAdmObjectOperationCredentialProvider CredentialProvider
		{
			get
			{
				return this.credentialProvider;
			}
		}

		public abstract object Execute();
	}
}
