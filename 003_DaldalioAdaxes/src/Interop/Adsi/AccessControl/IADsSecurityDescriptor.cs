/*
 * Imported dual COM interface for a security descriptor. It holds a revision, control flags, an
 * owner, a group and two access lists, and each of the owner, group and lists has its own
 * Defaulted flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("B8C787CA-9BDD-11D0-852C-00C04FD8D503")]
	public interface IADsSecurityDescriptor
	{
		int Revision { get; set; }

		SECURITY_DESCRIPTOR_CONTROL Control { get; set; }

		string Owner { get; set; }

		bool OwnerDefaulted { get; set; }

		string Group { get; set; }

		bool GroupDefaulted { get; set; }

		/// <summary>
		/// The access lists are typed as object and marshaled as IDispatch in both directions, so
		/// the caller must cast them to IADsAccessControlList.
		/// </summary>
		object DiscretionaryAcl { [return: MarshalAs(UnmanagedType.IDispatch)] get; [param: In, MarshalAs(UnmanagedType.IDispatch)]set; }

		bool DaclDefaulted { get; set; }

		object SystemAcl { [return: MarshalAs(UnmanagedType.IDispatch)] get; [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

		bool SaclDefaulted { get; set; }

		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CopySecurityDescriptor();
	}

}
