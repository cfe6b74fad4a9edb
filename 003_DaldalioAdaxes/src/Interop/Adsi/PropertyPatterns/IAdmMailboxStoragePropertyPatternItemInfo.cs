using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Mailbox storage property pattern item info.
	/// </summary>
	[ComVisible( true ) ]
	[Guid("E7EA0F99-7689-4F93-8E4B-9A4D5D13A1D3")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[Obsolete("Deprecated since Adaxes 2026.2.")]
	public interface IAdmMailboxStoragePropertyPatternItemInfo :
		IAdmPropertyPatternItemInfo
	{
		/// <summary>
		/// Gets mailbox storage selection type.
		/// </summary>
		/// <value>Mailbox storage selection type.</value>
		ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType { get; }

		/// <summary>
		/// Gets allowed mailbox storage database guid list.
		/// </summary>
		/// <value>Allowed mailbox storage database guid list.</value>
		object AllowedMailboxStorageDatabases
		{
			// Read-only snapshot of the allowed databases, marshalled as a VARIANT in the same way
			// as the editable pattern item.
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
		}
	}
}
