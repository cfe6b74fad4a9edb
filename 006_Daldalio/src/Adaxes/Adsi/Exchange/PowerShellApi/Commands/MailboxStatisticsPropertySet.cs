/*
 * Exposes four mailbox statistics values as typed properties. The constructor registers each name
 * with the converter for its type, and each getter reads the matching entry back through
 * GetValueAs. The setters are internal, so only code in the same assembly writes the entries
 * through them.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <remarks>Internal visibility is required for tests</remarks>
	internal class MailboxStatisticsPropertySet : PSPropertySet
	{
		/// <summary>
		/// Each constant serves both as the Properties key and as the registered name, so the
		/// constructor and the accessors must use the same one.
		/// </summary>
		private const string ItemCountName = "ItemCount";
		private const string LastLoggedOnUserAccountName = "LastLoggedOnUserAccount";
		private const string LastLogonTimeName = "LastLogonTime";
		private const string TotalItemSizeName = "TotalItemSize";

		public MailboxStatisticsPropertySet()
		{
			// ItemCount uses the int converter, to match its int? accessor.
			// LastLoggedOnUserAccount is created with its name only.
			Properties.Add(ItemCountName, new PSProperty(ItemCountName, PrimitivesPSPropertyConverter.IntConverter));
			Properties.Add(LastLoggedOnUserAccountName, new PSProperty(LastLoggedOnUserAccountName));
			Properties.Add(LastLogonTimeName, new PSProperty(LastLogonTimeName, DateTimePropertyConverter.Instance));
			Properties.Add(TotalItemSizeName, new PSProperty(TotalItemSizeName, ByteQuantifiedSizePSPropertyConverter.Instance));
		}

		public int? ItemCount
		{
			get { return Properties[ItemCountName].GetValueAs<int?>(); }
			internal set { Properties[ItemCountName].Value = value; }
		}

		public string LastLoggedOnUserAccount
		{
			get { return Properties[LastLoggedOnUserAccountName].GetValueAs<string>(); }
			internal set { Properties[LastLoggedOnUserAccountName].Value = value; }
		}

		public System.DateTime? LastLogonTime
		{
			get { return Properties[LastLogonTimeName].GetValueAs<System.DateTime?>(); }
			internal set { Properties[LastLogonTimeName].Value = value; }
		}

		public ByteQuantifiedSize? TotalItemSize
		{
			get { return Properties[TotalItemSizeName].GetValueAs<ByteQuantifiedSize?>(); }
			internal set { Properties[TotalItemSizeName].Value = value; }
		}
	}
}
