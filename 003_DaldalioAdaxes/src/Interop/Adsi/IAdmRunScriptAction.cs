using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that runs a script.
	/// </summary>
	[GuidAttribute("9256D21B-1770-41EC-925F-0458DB2889DD")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmRunScriptAction : IAdmAction
	{
		/// <summary>
		/// Determines the type of the running script.
		/// </summary>
		/// <value>The type of the script to run.</value>
		ADM_SCRIPTTYPE_ENUM ScriptType
		{
			// Running a script needs both the script type and the script text, so callers set them
			// as a pair.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the script description.
		/// </summary>
		/// <value>A string that describes the script.</value>
		string ScriptDescription
		{
			get;
			set;
		}

		/// <summary>
		/// Determines the content of the script.
		/// </summary>
		/// <value>The content of the script to run.</value>
		string Script
		{
			get;
			set;
		}

		/// <summary>
		/// Determines identifier of the temporary object in the local storage where all data that the script may generate should be kept.
		/// </summary>
		/// <value>The identifier of the temporary profile object.</value>
		string LocalDataStorageId 
		{ 
			// Read-only here. Unlike IAdmRunAs, this interface has no setter, so storage can only
			// be brought in through CopyDataFromLocalStorageId.
			get;
		}

		/// <summary>
		/// Specifies the account used to run a script.
		/// </summary>
		/// <value>Specified account in the form DOMAIN\user or user@domain.</value>
		string RunAsUsername 
		{ 
			// Read-only. The account can be changed only through RunAs, which validates the
			// credentials first.
			get;
		}

		/// <summary>
		/// Indicates if PowerShell installed on machine with Adaxes Core service.
		/// </summary>
		/// <value>True if PowerShell is installed on service machine, false otherwise.</value>
		Boolean PowerShellInstalled
		{
			// This tells whether PowerShell is on the service machine, not on the calling client,
			// so callers check it before choosing a PowerShell script type.
			get;
		}

		/// <summary>
		/// Checks whether credentials of the current logged-in user can be used to access resources (such as network shares) by the principal user. 
		/// If credentials cannot be used, corresponding exception is thrown.
		/// The argument <paramref name="principalArg"/> can have any including empty value (except null), <paramref name="passwordArg"/> should be specified unless user's password is blank.
		/// </summary>			
		/// <param name="principalArg">The principal user name (e.g. SVC_FileServer).</param> 
		/// <param name="passwordArg">The user password.</param>
		void CanRunAs(string principalArg, string passwordArg);

		/// <summary>		
		/// Specifies account to run script after successful validation.
		/// Call this method to enable Adaxes to run your script under different users.
		/// The argument <paramref name="principalArg"/> can have any including empty value (except null), <paramref name="passwordArg"/> should be specified unless user's password is blank.
		/// </summary>
		/// <param name="principalArg">The principal user name (e.g. SVC_FileServer).</param> 
		/// <param name="passwordArg">The user password.</param> 
		void RunAs(string principalArg, string passwordArg);

		/// <summary>
		/// Copies temporary user profile data including temporary files and other data created by running scripts.
		/// </summary>
		/// <param name="storageId">The storage identifier.</param> 
		void CopyDataFromLocalStorageId(string storageId);
	}
}
