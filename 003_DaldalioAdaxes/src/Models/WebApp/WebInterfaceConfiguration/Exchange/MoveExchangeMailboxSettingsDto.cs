/*
 * Move-mailbox field settings. Each field carries a value and an optional hidden flag, and the
 * target databases use nullable GUIDs so a field can hold no database.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public class MoveExchangeMailboxSettingsDto
	{
		public FieldOptionsBaseDto<MoveMailboxMode> MoveMailboxMode
		{
			get;
			set;
		}

		public FieldOptionsBaseDto<Guid?> TargetMailboxDb
		{
			get;
			set;
		}

		public FieldOptionsBaseDto<Guid?> TargetArchiveDb
		{
			get;
			set;
		}

		public FieldOptionsBaseDto<int> BadItemLimit
		{
			get;
			set;
		}

		public FieldOptionsBaseDto<int> LargeItemLimit
		{
			get;
			set;
		}
	}
}
