/*
 * Pairs a trustee SID with the activity scope it is granted over. Both values are fixed at
 * construction. Role matches the SID against the user's or special SIDs and applies the scope.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using System.Diagnostics;

namespace Daldalio.Adaxes.AccessControl
{
	internal sealed class RoleAssignment
	{
		private readonly Sid trusteeSid;
		private readonly ActivityScope scope;

		public RoleAssignment(Sid trusteeSid, ActivityScope scope)
		{
			this.trusteeSid = trusteeSid;
			this.scope = scope;
		}

		public Sid TrusteeSid
		{
			[DebuggerStepThrough]
			get
			{
				return trusteeSid;
			}
		}

		public ActivityScope Scope
		{
			[DebuggerStepThrough]
			get
			{
				return scope;
			}
		}
	}
}
