/*
 * Serializable, COM-visible value holder that pairs a policy type with an identity string; both
 * properties read and write their fields without validation, and identity starts out null.
 */
using Daldalio.Adaxes.Interop.Adsi;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	[Guid("01DB6F91-0565-4A03-B1B4-0BA98EC82A77")]
	[ComVisible(true)]
	public class AdmLyncPolicy : IAdmLyncPolicy
	{
		private ADM_LYNCPOLICY_ENUM type;

		private string identity;

		public ADM_LYNCPOLICY_ENUM Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public string Identity
		{
			get
			{
				return this.identity;
			}
			set
			{
				this.identity = value;
			}
		}
	}
}
