using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Specifies the object implementing this interface provides an ability to impersonate a specified user.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[GuidAttribute("4EA84D8E-65B1-4A19-905F-0A584C91B3DC")]
	public interface IAdmRunAs
	{
		/// <summary>
		/// Identifies the user whose credentials are used.
		/// </summary>
		/// <value>The name of the user whose credentials is used.</value>
		string RunAsUsername { get; }

		/// <summary>
		/// Determines identifier of the temporary object in the local storage where local data of the object should be kept.
		/// </summary>
		/// <value>The identifier of the temporary profile object.</value>
		string LocalDataStorageId { get; set;  }

		/// <summary>
		/// Checks whether credentials of the current logged-in user can be used to access resources (such as network shares) by the principal user.
		/// If credentials cannot be used, corresponding exception is thrown.
		/// </summary>
		/// <param name="principalArg">The principal user name (e.g. SVC_FileServer).</param> 
		/// <param name="passwordArg">The user's password.</param> 
		void CanRunAs(string principalArg, string passwordArg);

		/// <summary>
		/// Used this method to set credentials of different user with which the given action option should be executed on runtime.
		/// Call this method to enable Adaxes to use this password during action execution.
		/// </summary>
		/// <param name="principalArg">Principal user name (e.g. SVC_RemoteFileServer).</param>
		/// <param name="passwordArg">Secrets that should be used for impersonation: user password.</param>
		void SetRunAs(string principalArg, string passwordArg);

		/// <summary>
		/// Copies user profile data including credentials and action option's local storage.
		/// </summary>
		/// <param name="storageId">The storage identifier.</param> 
		void CopyDataFromLocalStorageId(string storageId);

		/// <summary>
		/// Initializes this action with the specified source action.
		/// </summary>
		/// <param name="srcArg">The source action.</param>
		void CopyFrom(IAdmRunAs srcArg);
	}
}
