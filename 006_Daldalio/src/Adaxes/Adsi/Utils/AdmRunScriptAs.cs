using System;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi.Utils
{

	/// <summary>
	/// Used to stores credential information used to execute an Adaxes script.
	/// </summary>
	[
		ComVisible(true)
	]
	public class AdmRunScriptAs : AdmMarshalByRefObject, Daldalio.Adaxes.Interop.Adsi.IAdmRunAs
	{
		#region Ctor

		/// <summary>
		/// Default ctor.
		/// </summary>
		public AdmRunScriptAs()
		{
		}
		#endregion

		#region Properties

		#region Public

		/// <summary>
		/// Gets the username in Kerberos style format.
		/// </summary>
		public string RunAsUsername
		{
			// Unsaved credentials from SetRunAs take precedence over the stored ones.
			get
			{
				if (this.updated)
				{
					return this.username;
				}

				return RunScriptAsHelper.GetRunAsUsername(this.LocalDataStorageGuid);
			}
		}

		/// <summary>
		/// Gets or sets the local data storage identifier associated with this instance.
		/// </summary>
		public string LocalDataStorageId
		{
			get
			{
				// "B" format gives the braced GUID string, which the setter parses back.
				return this.LocalDataStorageGuid.ToString("B");
			}
			set
			{
				this.LocalDataStorageGuid = new Guid(value);
			}
		}
		#endregion

		#region Private
		private Guid LocalDataStorageGuid
		{
			get
			{
				return this.localDataStorageGuid;
			}
			set
			{
				this.localDataStorageGuid = value;
			}
		}

		#endregion
		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Check this instance of AdmRunAs can run scripts as the current Windows user.
		/// </summary>
		/// <param name="principalArg">Username in Kerberos style format.</param>
		/// <param name="passwordArg">Password for specified user.</param>
		public void CanRunAs(string principalArg, string passwordArg)
		{
			RunScriptAsHelper.CanRunAs(principalArg, passwordArg);
		}

		/// <summary>
		/// Updates username and password contained in username and password variables.
		/// </summary>
		/// <param name="principalArg">Username in Kerberos style format.</param>
		/// <param name="passwordArg">Password for specified user.</param>
		public void SetRunAs(string principalArg, string passwordArg)
		{
			this.username = principalArg;
			this.password = passwordArg;
			// Credentials stay in memory until ApplyChanges persists them.
			this.updated = true;
		}

		/// <summary>
		/// Copies user credentials from data storage id.
		/// </summary>
		/// <param name="storageId">Local storage id.</param>
		public void CopyDataFromLocalStorageId(string storageId)
		{
			// The helper returns the storage GUID to use from now on, which may differ from the
			// current one.
			this.LocalDataStorageGuid = RunScriptAsHelper.CopyDataFromLocalStorageId(this.LocalDataStorageGuid, storageId);
		}

		/// <summary>
		/// Copy credentials from another cred obj
		/// </summary>
		/// <param name="srcArg">Cred obj to copy from.</param>
		public void CopyFrom(Daldalio.Adaxes.Interop.Adsi.IAdmRunAs srcArg)
		{
			if (srcArg == null)
			{
				throw new ArgumentNullException("srcArg");
			}

			var src = srcArg as AdmRunScriptAs;
			// Unsaved credentials of another instance are copied directly, because they are not in
			// storage yet.
			if ((null != src) && src.updated)
			{
				SetRunAs(src.username, src.password);
			}
			else
			{
				this.CopyDataFromLocalStorageId(srcArg.LocalDataStorageId);
			}
		}
		#endregion

		#region Internal

		/// <summary>
		/// Store credentials
		/// </summary>
		internal void ApplyChanges()
		{
			if (this.updated)
			{
				// The storage GUID is reassigned from the helper's return value, since saving may
				// allocate a new entry.
				this.LocalDataStorageGuid = Adaxes.Utils.RunScriptAsHelper.SetRunAs(
						this.LocalDataStorageGuid,
						this.username,
						this.password
					);

				// In-memory values are cleared once stored, so later reads go to storage.
				this.updated = false;

				this.username = string.Empty;
				this.password = string.Empty;
			}
		}

		/// <summary>
		/// Returns null when nothing is set: no instance, empty username and password, an empty
		/// storage GUID, or no stored credential.
		/// </summary>
		internal static NetworkCredential GetNetworkCredential(AdmRunScriptAs runAs)
		{
			if (null != runAs)
			{
				if (runAs.updated)
				{
					// The name is normalized to Kerberos style with a resolved domain name before
					// building the credential.
					if (!string.IsNullOrEmpty(runAs.username)
						|| !string.IsNullOrEmpty(runAs.password))
					{
						// resolve normalized domain name
						var principalCracker = new PrincipalCracker(runAs.username);
						// if resolve a kerberos style name and build a network credential
						return PrincipalCracker
									.ToNetworkCredential2(
										PrincipalCracker.ToKerberosStyleName(
											principalCracker.Username,
											principalCracker.NormalizedDomainName
										),
										runAs.password
									);
					}
				}
				else
				{
					// The all-empty GUID means nothing has been stored yet.
					var guid = new Guid(runAs.LocalDataStorageId);
					if (guid != Guid.Empty)
					{
						var cred = RunScriptAsCredentialManager.Instance.GetCredential(guid);
						if (null != cred)
						{
							var username = RunScriptAsHelper.GetRunAsUsername(cred);
							var password = cred.Password;
							if (!string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password))
							{
								// let framework do its job
								return PrincipalCracker.ToNetworkCredential2(username, password);
							}
						}
					}
				}
			}
			return null;
		}

		#endregion

		#endregion

		#region Privates

		private Guid localDataStorageGuid = Guid.Empty;
		private string username = string.Empty;
		private string password = string.Empty;
		private bool updated;
		#endregion
	}
}
