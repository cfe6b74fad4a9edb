/*
 * Describes a property pattern item that limits which mailbox storage databases can be chosen,
 * adding a selection type and an untyped set of allowed databases to the base item data. The
 * constructor gives the base a null default value, false for the two generate flags and the
 * required flag, and an empty constraint array. This item therefore brings only its hint and info
 * settings to the base.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

#pragma warning disable 618
	[Serializable]
	[Obsolete("Deprecated since Adaxes 2026.2.")]
	internal class AdmMailboxStoragePropertyPatternItemInfo : AdmPropertyPatternItemInfo, IAdmMailboxStoragePropertyPatternItemInfo {

		private ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType;
		private object allowedMailboxStorageDatabases;

		public AdmMailboxStoragePropertyPatternItemInfo(string propertyName, ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType, object allowedMailboxStorageDatabases, string hint,
				ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode, string customHelpText)
		: base(propertyName, null, false, false, false, new IAdmPropertyPatternConstraintInfo[0], hint, propertyInfoMode, customHelpText) {
			this.mailboxStorageSelectionType = mailboxStorageSelectionType;
			this.allowedMailboxStorageDatabases = allowedMailboxStorageDatabases;
		}

		public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType {
			get { return mailboxStorageSelectionType; }
		}

		public object AllowedMailboxStorageDatabases {
			get {
				// A null database set is not returned as null. The getter throws a not-in-cache
				// error naming homeMDB instead, so callers must be ready to catch it.
				if (allowedMailboxStorageDatabases == null) {
					throw new PropertyNotInCacheExceptionBuilder("homeMDB").CreateException();
				} else {
					return allowedMailboxStorageDatabases;
				}
			}
		}
	}
#pragma warning restore 618

}
