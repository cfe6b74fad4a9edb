/*
 * Bit flags for directory object type info; values 1 to 64 and 1024 to 8192 are used, leaving bits
 * 7 to 9 free.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	using System;

	[Flags]
	public enum DirectoryObjectListItemTypeInfoFlags
	{
		None = 0,
		/// <summary>
		/// Flags combine with OR, so HasEnabledAccount | HasLockedAccount is 2 | 4 = 6.
		/// </summary>
		HasDisabledAccount = 1 << 0,
		HasEnabledAccount = 1 << 1,
		HasLockedAccount = 1 << 2,
		HasOnPremiseMailbox = 1 << 3,
		HasOnPremiseMailEnabledRecipient = 1 << 4,
		HasExchangeOnlineRecipient = 1 << 5,
		HasNotExchangeRecipient = 1 << 6,
		HasOnPremiseSharedMailbox = 1 << 10,
		HasOnPremiseUserMailbox = 1 << 11,
		HasExchangeExternalRecipient = 1 << 12,
		HasObjectCanBeAddedToGroup = 1 << 13
	}
}
