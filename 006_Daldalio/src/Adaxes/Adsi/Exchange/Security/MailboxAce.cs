/*
 * Mailbox permission entry that keeps its mailbox rights as an int in the Ace base and adds an
 * optional auto-mapping flag. The flag takes part in equality and hashing, so entries the base
 * considers equal are still unequal when their auto-mapping values differ.
 */
using System;

using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.Security
{
	internal class MailboxAce : Ace
	{
		private bool? autoMapping;

		public MailboxAce(
            AdmObjectReference user,
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM accessRights,
			bool deny,
			bool isInherited)
			: this(user, accessRights, deny, isInherited, null)
		{
		}

		public MailboxAce(
            AdmObjectReference user,
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM accessRights,
			bool deny,
			bool isInherited,
			bool? autoMapping)
			: base(user, (int)accessRights, deny, isInherited)
		{
			this.autoMapping = autoMapping;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

            // Rejects objects that pass the base check but are not MailboxAce; two null flags
            // compare equal.
            MailboxAce other = obj as MailboxAce;
			if (other == null)
			{
				return false;
			}

            return autoMapping == other.autoMapping;
		}

		public override int GetHashCode()
		{
            // Parses as (base * 397) ^ 1. A bool hashes to 1 for true and 0 for false, so false
            // and null yield the same hash and only true changes it.
            int result = base.GetHashCode() * 397 ^ 1;
			if (AutoMapping != null)
			{
				result = result ^ AutoMapping.GetHashCode();
			}
            return result;
		}

		public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AccessRights
		{
			get
			{
				return (ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)AccessRightsInternal;
			}
			set
			{
				AccessRightsInternal = (int)value;
			}
		}

		public bool? AutoMapping
		{
			get
			{
				return autoMapping;
			}
			set
			{
				autoMapping = value;
			}
		}
	}
}
