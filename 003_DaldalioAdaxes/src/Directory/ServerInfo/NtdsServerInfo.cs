/*
 * Holds what is known about one directory connection: its identifier, credential, root DSE and
 * context info, with QueryPolicies and Schema read through ContextInfo. The first constructor
 * fetches the root DSE but leaves context info unset. That info must then be assigned once through
 * the setter before ContextInfo, Schema or QueryPolicies are read, or they throw
 * InvalidOperationException.
 */
using System;
using System.Net;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	internal class NtdsServerInfo
	{
		private NtdsDirectoryIdentifier directoryId;
		private NetworkCredential credential;
		private NtdsRootDse rootDse;
		private NtdsContextInfo contextInfo;

		internal NtdsServerInfo(NtdsDirectoryIdentifier directoryId, NetworkCredential credential)
		{
			this.directoryId = directoryId;
			this.rootDse = NtdsRootDse.GetRootDse(directoryId);
			this.credential = credential;
		}

		internal NtdsServerInfo(NtdsDirectoryIdentifier directoryId, NetworkCredential credential, NtdsRootDse rootDse, NtdsContextInfo contextInfo)
		{
			this.directoryId = directoryId;
			this.credential = credential;
			this.rootDse = rootDse;
			this.contextInfo = contextInfo;
		}

		public NtdsRootDse RootDse
		{
			get
			{
				// Only the four-argument constructor can leave this null, and then every read
				// throws.
				if (this.rootDse == null)
				{
					throw new InvalidOperationException();
				}
				return this.rootDse;
			}
		}

		public NtdsQueryPolicies QueryPolicies
		{
			get { return this.ContextInfo.QueryPolicies; }
		}

		public NtdsSchema Schema
		{
			get { return this.ContextInfo.Schema; }
		}

		public NetworkCredential Credential
		{
			get { return this.credential; }
		}

		public NtdsDirectoryIdentifier DirectoryIdentifier
		{
			get { return this.directoryId; }
		}

		public NtdsContextInfo ContextInfo
		{
			get
			{
				if (this.contextInfo == null)
				{
					throw new InvalidOperationException();
				}
				return this.contextInfo;
			}
			set
			{
				// A second assignment throws; assigning null while unset leaves the field null, so
				// a later assignment is still accepted.
				if (this.contextInfo != null)
				{
					throw new InvalidOperationException();
				}
				this.contextInfo = value;
			}
		}
	}
}
