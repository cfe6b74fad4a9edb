/*
 * Holds business unit members as paths or GUID bytes and binds each one to a directory object only
 * when GetObject asks for it by index. BindToMember caches the bound object and drops the stored
 * path, so each entry binds at most once. The client context and pipelined flag given at
 * construction are used for every bind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.BusinessUnits
{
	[ComVisible(true)]
	public sealed class BusinessUnitMembers : AdmMarshalByRefObject, IAdmBusinessUnitMembers
	{
		private List<BusinessUnitMemberInfo> members;

		private ClientContext clientContext;
		private bool pipelined;

		public BusinessUnitMembers()
		{
			// Parameterless construction always throws; one of the constructors that take a client
			// context must be used.
			throw new InvalidOperationException();
		}

		public BusinessUnitMembers(ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
			members = new List<BusinessUnitMemberInfo>();
		}

		public BusinessUnitMembers(int capacity, ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
			members = new List<BusinessUnitMemberInfo>(capacity);
		}

		#region IListable Members

		public int Count
		{
			get
			{
				return members.Count;
			}
		}

		#endregion

		public IAdmTop GetObject(int index)
		{
			if (index < 0 || index >= Members.Count)
			{
				// Out-of-range indexes throw a COM exception with a fixed HRESULT rather than
				// ArgumentOutOfRangeException.
				throw new ComExceptionBuilder(-2147463160, null).CreateException();
			}

			BusinessUnitMemberInfo result = Members[index];
			if (result.Member == null)
				result.BindToMember(clientContext, pipelined);

			return result.Member;
		}

		internal List<BusinessUnitMemberInfo> Members
		{
			get
			{
				return members;
			}
		}

		internal class BusinessUnitMemberInfo
		{
			private IAdmObject member;
			private object path;

			public BusinessUnitMemberInfo(object path)
			{
				this.path = path;
			}

			public IAdmObject Member
			{
				get
				{
					return member;
				}
				private set
				{
					member = value;
				}
			}

			public object MemberPath
			{
				get
				{
					return path;
				}
				private set
				{
					path = value;
				}
			}

			internal void BindToMember(ClientContext clientContext, bool pipelined)
			{
				IAdmObject obj = null;
				// An AdsPath is bound directly; GUID bytes are turned into a Guid and bound by
				// GUID.
				AdsPath p = MemberPath as AdsPath;
				if (p != null)
				{
					obj = AdmObjectBinder.BindToObject(p, clientContext, pipelined, null);
				}
				else
				{
					byte[] guid = MemberPath as byte[];
					if (guid != null)
						obj = AdmObjectBinder.BindToObject(new Guid(guid), clientContext, pipelined, null);
				}

				// Any other stored type, or a bind that returns null, throws
				// InvalidOperationException and leaves the entry unbound.
				if (obj != null)
				{
					this.Member = obj;
					this.MemberPath = null;
				}
				else
					throw new InvalidOperationException();
			}
		}
	}
}
