using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Mailbox storage property pattern item.
	/// </summary>
	[ComVisible( true ) ]
	[Guid("616B073E-4425-4BD8-BD15-F59E91480A0A")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[Obsolete("Deprecated since Adaxes 2026.2.")]
	public interface IAdmMailboxStoragePropertyPatternItem : IAdmPropertyPatternItem
	{
		/// <summary>
		/// Gets or sets mailbox storage selection type.
		/// </summary>
		/// <value>Mailbox storage selection type.</value>
		ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType { get; set; }

		/// <summary>
		/// Gets or sets allowed mailbox storage database guid list.
		/// </summary>
		/// <value>Allowed mailbox storage database guid list.</value>
		object AllowedMailboxStorageDatabases
		{
			// Marshalled as a VARIANT so that COM clients can pass a SAFEARRAY of database GUIDs;
			// scripting clients also read and assign it as a VARIANT.
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
			// Setting the value takes a VARIANT as well, so a null or empty VARIANT reaches the
			// implementation unchanged.
			[param: MarshalAs( UnmanagedType.Struct )]
			set;
		}

		/// <summary>
		/// Gets next mailbox storage database.
		/// </summary>
		/// <param name="targetObjArg">Target object.</param>
		/// <returns>Next mailbox storage database.</returns>
		IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(
			IAdmTop targetObjArg );

		/// <summary>
		/// Notifies that mailbox storage database is used.
		/// </summary>
		/// <param name="targetObjArg">Target object.</param>
		/// <param name="storageDatabaseArg">Storage database.</param>
		void NotifyMailBoxStorageDataBaseIsUsed(
			IAdmTop targetObjArg,
			IAdmExchangeStorageDatabase storageDatabaseArg );
	}
}
