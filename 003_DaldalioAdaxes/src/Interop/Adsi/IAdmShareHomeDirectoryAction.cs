/*
 * Action interface for sharing a home directory. It holds the share name, a comment, a user limit,
 * and separate access permissions for the user and for everyone.
 */
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("72813866-95A1-426a-A079-7D4CFC0483B5")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmShareHomeDirectoryAction : IAdmAction
	{
		string ShareName
		{
			get;
			set;
		}

		string Comment
		{
			get;
			set;
		}

		int UserLimit
		{
			get;
			set;
		}

		ADM_USERACCESSPERMISSION_ENUM UserAccessPermissions
		{
			get;
			set;
		}

		ADM_USERACCESSPERMISSION_ENUM EveryoneAccessPermissions
		{
			get;
			set;
		}

	}
}
